/*
 * Checks how a mounted gripper links to the IRC5 controller of the arm it sits on, using a Cell
 * fixture built over a Host. A Cell creates a controller with a Hand_R unit whose signals carry an
 * _R suffix, a T_ROB_R task and an arm mechanism with a Link7 flange, then adds a gripper without
 * mounting it. Tests mount or detach the gripper on that flange, then wait on gripper signals or
 * on the log before checking the controller's signal values, the station connections and the RAPID
 * module that was written. Every wait goes through WaitUntil, because linking happens
 * asynchronously after the mount.
 */
using System;
using System.IO;
using System.Linq;
using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.IOSystemDomain;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;
using static SmartGripper.Tests.Host;

namespace SmartGripper.Tests
{
    /// <summary>Job 11: the link to the robot controller of the arm the gripper is mounted on.</summary>
    public class ControllerTests
    {
        /// <summary>
        /// The list holds 19 names, the same number the connected test expects as station
        /// connections. Each name is added to the unit with the _R suffix.
        /// </summary>
        private static readonly string[] HandSignals = {
            "hand_CmdGripper", "hand_MaxPosition", "hand_MinPosition", "hand_MaxSpeed", "hand_CmdVacuum1", "hand_CmdVacuum2",
            "hand_CmdBlowoff1", "hand_CmdBlowoff2", "hand_SysState", "hand_StatusCalibrated", "hand_ActualPosition", "hand_ActualSpeed",
            "hand_StatusVacuum1", "hand_StatusVacuum2", "hand_StatusBlowoff1", "hand_StatusBlowoff2", "hand_ActualPressure1",
            "hand_ActualPressure2", "di_VirtuallyConnected" };

        /// <summary>A station with a right arm of the given model on a running controller, and a linked gripper.</summary>
        private sealed class Cell : IDisposable
        {
            public readonly Host Host = new Host();
            public readonly string Home;
            public readonly Controller Device;
            public readonly Unit Hand;
            public readonly PartMechanismLink Flange = new PartMechanismLink { Name = "Link7" };
            public readonly SmartComponent Gripper;

            /// <summary>
            /// The model string sets both the arm's name and its model name. Passing unitEnabled
            /// false creates the hand unit disabled, and the gripper is added last, after the arm
            /// exists in the station.
            /// </summary>
            public Cell(string model = "IRB14000_R", bool unitEnabled = true)
            {
                Home = Path.Combine(Host.Xdg, "controller-home");
                Directory.CreateDirectory(Home);
                Device = new Controller("Controller_R", Home);
                Hand = Device.IOSystem.AddUnit("Hand_R", unitEnabled);
                foreach (string s in HandSignals) Hand.AddSignal(s + "_R");
                Device.Rapid.AddTask("T_ROB_R");
                RsIrc5Controller rc = new RsIrc5Controller(Device);
                Host.Station.AddController(rc);
                Mechanism arm = new Mechanism { Name = model, ModelName = model, Task = rc.Tasks.Single() };
                arm.GraphicComponents.Add(Flange);
                Host.Station.GraphicComponents.Add(arm);
                Gripper = Host.AddGripper();
            }

            /// <summary>
            /// Looks up a Hand_R signal by its bare name, appending the _R suffix; Single throws if
            /// the name is absent.
            /// </summary>
            public Signal this[string name] => Device.IOSystem.GetSignals(IOFilterTypes.Signal, "Hand_R").Single(s => s.Name == name + "_R");
            /// <summary>
            /// Counts station connections with the gripper at either end, so both directions are
            /// included.
            /// </summary>
            public int Connections => Host.Station.Connections.Count(c => c.SourceObject == Gripper || c.TargetObject == Gripper);

            /// <summary>
            /// The attach goes through OnMain.
            /// </summary>
            public void Mount() => OnMain(() => Flange.Attach(Gripper, false, new Matrix4()));

            /// <summary>Waits until the emulator's station-logic check has run again (its counter wrapped).</summary>
            public void WaitForCheck()
            {
                // The counter in cac counts up and drops when a check runs. Starting from 0,
                // readings 4, 5 and then 0 report a wrap at 0, because 0 is less than 5.
                int last = 0;
                WaitUntil(() => { int now = (int)Gripper.StateCache["cac"]; bool wrapped = now < last; last = now; return wrapped; });
            }

            public void Dispose() => Host.Dispose();
        }

        [Fact]
        public void Mounted_ConnectsToTheController_BothWays()
        {
            using Cell cell = new Cell();
            // These preset values must be overwritten on connect: MaxSpeed becomes 200 and
            // CmdGripper becomes 0.
            cell["hand_MaxSpeed"].Value = 5;
            cell["hand_CmdGripper"].Value = 3;

            cell.Mount();
            WaitUntil(() => SignalOf(cell.Gripper, "di_VirtuallyConnected") == 1);
            Assert.True(Logged("StationLogic Connected between Controller_R and SC_SmartGripper_1"));
            Assert.Equal(200, cell["hand_MaxSpeed"].Value);
            Assert.Equal(0, cell["hand_CmdGripper"].Value);
            Assert.Equal(1, cell["di_VirtuallyConnected"].Value);
            // This expects the same number of connections as there are names in HandSignals.
            Assert.Equal(19, cell.Connections);
            Assert.True(File.Exists(Path.Combine(cell.Home, "VSG_tooldata.sys")));
            Assert.NotNull(cell.Device.Rapid.GetTask("T_ROB_R").GetModule("VSG_tooldata"));

            // The robot's program drives the gripper, and its position comes back.
            Simulator.Start();
            // The values are set through OnMain while the simulation runs. After ten steps the
            // position must lie strictly between the end values, and the controller must read the
            // same number.
            OnMain(() => { cell["hand_MaxSpeed"].Value = 250; cell["hand_CmdGripper"].Value = 1; return 0; });
            Simulator.Step(10);
            int position = SignalOf(cell.Gripper, "go_hand_ActualPosition");
            Assert.InRange(position, 1, 249);
            Assert.Equal(position, cell["hand_ActualPosition"].Value);

            // FingerPosition moved by hand resets the robot's gripper command.
            Property(cell.Gripper, "FingerPosition", 0.01);
            Assert.Equal(0, cell["hand_CmdGripper"].Value);
            Assert.Equal(0, SignalOf(cell.Gripper, "gi_hand_CmdGripper"));

            // The vacuum property switches the robot's vacuum, which comes back as the command.
            cell["hand_CmdBlowoff1"].Value = 1;
            Property(cell.Gripper, "Attach_detected_object_to_Vacuum_1_or_Detach", true);
            Assert.Equal(1, cell["hand_CmdVacuum1"].Value);
            Assert.Equal(0, cell["hand_CmdBlowoff1"].Value);
            Assert.Equal(1, SignalOf(cell.Gripper, "di_hand_CmdVacuum1"));
        }

        [Fact]
        public void Unmounted_Disconnects()
        {
            using Cell cell = new Cell();
            cell.Mount();
            WaitUntil(() => SignalOf(cell.Gripper, "di_VirtuallyConnected") == 1);

            // Detaching from the flange drops the link: the connected flag returns to 0 and no
            // connections remain.
            OnMain(() => cell.Flange.Detach(cell.Gripper));
            WaitUntil(() => SignalOf(cell.Gripper, "di_VirtuallyConnected") == 0);
            Assert.Equal(0, cell.Connections);
            Assert.True(Logged("StationLogic disconnected for: SC_SmartGripper_1"));
        }

        [Fact]
        public void DisabledHandUnitOrOtherArm_IsNeverConnected()
        {
            using (Cell cell = new Cell(unitEnabled: false))
            {
                cell.Mount();
                // A disabled hand unit is reported in the log and the gripper never connects.
                WaitUntil(() => Logged("IO Unit Hand_R was not Enabled."));
                Assert.Equal(0, cell.Connections);
                Assert.Equal(0, SignalOf(cell.Gripper, "di_VirtuallyConnected"));
            }
            using (Cell cell = new Cell(model: "IRB1200"))
            {
                cell.Mount();
                // Waiting for two wraps ensures that at least one full check ran after the mount,
                // so the missing connection is not just a matter of timing.
                cell.WaitForCheck();
                cell.WaitForCheck();
                Assert.Equal(0, cell.Connections);
                // For an arm of another model, no StationLogic line is logged at all.
                Assert.False(Logged("StationLogic"));
            }
        }
    }
}
