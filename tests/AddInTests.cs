/*
 * Checks the add-in's entry points, its start button and the grippers it adds to a station, all
 * against a shared Host fixture. Each test builds a fresh Host in a using block so its station and
 * log are discarded afterwards, then drives the add-in through the hooked button or through
 * AddGripper. The tests check log lines, the station's graphic components, what a loaded gripper
 * holds in its properties, state cache and attachments, and the driver files it copies into
 * RobotWare folders under Host.Xdg.
 */
using System.IO;
using System.Linq;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;
using static SmartGripper.Tests.Host;

namespace SmartGripper.Tests
{
    /// <summary>Jobs 1 to 3: the add-in starts, adds grippers, and a gripper loads and links.</summary>
    public class AddInTests
    {
        /// <summary>
        /// Builds a bare smart component with the given name; with marker set it also carries the
        /// string property that the counting test uses to tell real grippers from components that
        /// only share the name pattern.
        /// </summary>
        private static SmartComponent Marked(string name, bool marker)
        {
            SmartComponent sc = new SmartComponent { Name = name };
            if (marker) sc.AddProperty(new DynamicProperty("Unique_Id_SC_SmartGripper", typeof(string), "Flow_112358132134"));
            return sc;
        }

        [Fact]
        public void AddinMain_HooksTheStartButton_AndAnUnknownIdOnlyWarns()
        {
            using Host host = new Host();
            // A button whose id the add-in hooked reports enabled, while a button with any other
            // id stays disabled.
            Assert.True(host.Button.UpdateUI());
            Assert.False(new CommandBarButton("Other.Button").UpdateUI());

            // Undefining the button makes the next lookup in AddinMain fail, which must only log a
            // warning and not throw.
            host.Button.Undefine();
            Virtual_SmartGripper_AddIn.SmartGripperAddIn.AddinMain();
            Assert.True(Logged("Failed to get button from ID: " + ButtonId));

            // The add-in of the other version hooks the button too; its content root, two folders
            // above its assembly, holds no package here.
            CommandBarButton other = new CommandBarButton(ButtonId);
            // The second add-in class hooks the same button id, so a newly defined button must
            // also report enabled after its AddinMain runs.
            Virtual_SmartGripper_AddIn.Class_Virtual_SmartGripper_AddIn.AddinMain();
            Assert.True(other.UpdateUI());
            other.Click();
            Assert.True(Logged("Virtual_SmartGripper_AddIn: --> Project content could not be found"));
        }

        [Fact]
        public void Click_AddsTheLowestFreeNumber_CountingMarkedGrippersOnly()
        {
            using Host host = new Host();
            // Grippers 1 and 3 carry the marker and 2 does not, so only 1 and 3 count as taken.
            // The lowest free number is therefore 2, even though an unmarked component already has
            // that name.
            host.Station.GraphicComponents.Add(Marked("SC_SmartGripper_1", true));
            host.Station.GraphicComponents.Add(Marked("SC_SmartGripper_2", false));
            host.Station.GraphicComponents.Add(Marked("SC_SmartGripper_3", true));

            SmartComponent added = host.AddGripper();

            Assert.Equal("SC_SmartGripper_2", added.Name);
            // Three prepared components plus the one added give four.
            Assert.Equal(4, host.Station.GraphicComponents.Count());
        }

        [Fact]
        public void Click_WithoutStationOrPackage_WarnsAndAddsNothing()
        {
            // Without a package the click logs the missing content and the station stays empty.
            using (Host host = new Host(withPackage: false))
            {
                host.Button.Click();
                Assert.True(Logged("Project content could not be found"));
                Assert.Empty(host.Station.GraphicComponents);
            }
            using (Host host = new Host())
            {
                // Clearing the active project leaves no station to add into, which only logs a
                // warning.
                Project.ActiveProject = null;
                host.Button.Click();
                Assert.True(Logged("No Active Station, cannot add Virtual SmartGripper"));
                Assert.Empty(host.Station.GraphicComponents);
            }
        }

        [Fact]
        public void LoadedGripper_LinksItsMechanismsAndFingerVersions()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();

            // The gripper stores itself under scParent in its own state cache.
            Assert.Same(g, g.StateCache["scParent"]);
            Mechanism[] mechs = Mechanisms(g);
            // Of the five mechanisms only the first is visible after loading.
            Assert.Equal(new[] { true, false, false, false, false }, mechs.Select(m => m.Visible));
            Assert.Equal("Long;Standard", g.Properties["Version_Fingers"].Attributes["AllowedValues"]);
            // Standard is version 1: its fingers show and follow the finger links of the first mechanism.
            GraphicComponent up = g.GraphicComponents.Single(c => c.Name == "UpFinger_1");
            Assert.True(up.Visible);
            Assert.False(g.GraphicComponents.Single(c => c.Name == "UpFinger_0").Visible);
            // The visible finger hangs off a link named UpFinger that belongs to the first
            // mechanism, so moving that mechanism's link moves the finger graphic.
            Attachment a = host.Station.Attachments.Single(x => x.AttachmentChild == up);
            Assert.Equal("UpFinger", a.AttachmentParent.Name);
            Assert.Same(mechs[0], a.AttachmentParent.Parent);
            // The idle emulator runs: a command moves the fingers without a simulation.
            Signal(g, "gi_hand_CmdGripper", 1);
            // Setting the command input alone must move the finger to 0.025 in global y, checked
            // to six decimals, with no error in the log.
            WaitUntil(() => At(g, 0.025));
            Assert.Equal(0.025, up.Transform.GlobalMatrix.Translation.y, 6);
            Assert.DoesNotContain(Logger.Messages, m => m.Severity == LogMessageSeverity.Error);
        }

        [Fact]
        public void Load_ReplacesOutdatedDriverFiles_AndLeavesCurrentOnesAlone()
        {
            using Host host = new Host();
            // Three install roots are prepared: two RobotControl versions with lowercase rapid
            // folders, and one SmartGripper root with an uppercase RAPID folder. Each gets an old
            // driver, old configs and an extra Hand_EIO_2.cfg.
            string robotWare = Path.Combine(host.Xdg, "ABB", "RobotWare");
            string package = System.AppContext.BaseDirectory;
            string rw6 = Path.Combine(robotWare, "RobotControl_6.15", "options", "SmartGripper");
            string rw6Current = Path.Combine(robotWare, "RobotControl_6.16", "options", "SmartGripper");
            string rw7 = Path.Combine(robotWare, "SmartGripper_1.0");
            foreach (var (root, rapid) in new[] { (rw6, "rapid"), (rw6Current, "rapid"), (rw7, "RAPID") })
            {
                Directory.CreateDirectory(Path.Combine(root, rapid));
                Directory.CreateDirectory(Path.Combine(root, "config"));
                File.WriteAllText(Path.Combine(root, rapid, "HandDriver.sys"), "MODULE HandDriver\nENDMODULE\n");
                foreach (string cfg in new[] { "Hand_EIO.cfg", "Hand_MMC.cfg", "Hand_EIO_2.cfg" })
                    File.WriteAllText(Path.Combine(root, "config", cfg), "old");
            }
            // Only the 6.16 root receives the package's SAY driver, so it counts as current, while
            // 6.15 keeps the old text.
            File.Copy(Path.Combine(package, "RAPID", "SAY", "HandDriver.sys"), Path.Combine(rw6Current, "rapid", "HandDriver.sys"), true);

            host.AddGripper();

            // Outdated roots get the package files of their scope, SAY for the lowercase layout
            // and DAY for the uppercase one, and lose Hand_EIO_2.cfg.
            foreach (var (root, rapid, scope) in new[] { (rw6, "rapid", "SAY"), (rw7, "RAPID", "DAY") })
            {
                Assert.Equal(File.ReadAllText(Path.Combine(package, "RAPID", scope, "HandDriver.sys")), File.ReadAllText(Path.Combine(root, rapid, "HandDriver.sys")));
                Assert.Equal(File.ReadAllText(Path.Combine(package, "RAPID", scope, "Hand_MMC.cfg")), File.ReadAllText(Path.Combine(root, "config", "Hand_MMC.cfg")));
                Assert.False(File.Exists(Path.Combine(root, "config", "Hand_EIO_2.cfg")));
            }
            // The current root is left untouched: its configs keep "old" and the extra file stays.
            Assert.Equal("old", File.ReadAllText(Path.Combine(rw6Current, "config", "Hand_EIO.cfg")));
            Assert.True(File.Exists(Path.Combine(rw6Current, "config", "Hand_EIO_2.cfg")));
        }
    }
}
