/*
 * Tests what happens around save, undo/redo and the re-initialize signal for a gripper that has
 * already linked. The tests use Host to add the gripper and wait for Linked. They check that a
 * rebuild restores visibility and joint values, that handler counts stay at one, and that
 * re-initialization keeps the gripper's place.
 */
using System.Linq;
using System.Reflection;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;
using static SmartGripper.Tests.Host;

namespace SmartGripper.Tests
{
    /// <summary>Job 12: save, undo/redo and re-initialization of a linked gripper.</summary>
    public class ReInitializationTests
    {
        [Fact]
        public void Save_PausesTheIdleEmulatorUntilItEnds()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();

            // The action passed to Save runs during the save, and a release sent there does not
            // move the fingers for 300 ms; the move completes only afterwards.
            host.Station.Save(() =>
            {
                Command(g, 1);
                System.Threading.Thread.Sleep(300);
                Assert.Equal(0, FingerPosition(g));
            });
            WaitUntil(() => At(g, 0.025));
        }

        [Fact]
        public void UndoAndRedo_RebuildTheGripperAsItWas()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            Property(g, "SmartGripper_Model", "Smart_Gripper_Servo_Camera");
            Property(g, "Version_Fingers", "Long");
            Command(g, 1);
            WaitUntil(() => At(g, 0.025));

            foreach (System.Action change in new System.Action[] { Project.UndoContext.Undo, Project.UndoContext.Redo })
            {
                // Each rebuild replaces the mechanisms, so the mechanism at index 1 must be a new
                // instance, while the chosen model, finger version and the 0.025 joint value stay
                // as they were.
                Mechanism before = Mechanisms(g)[1];
                RobotStudioAPI.RunOnMainThread(change);
                WaitUntil(() => Linked(g));
                Mechanism[] mechs = Mechanisms(g);
                Assert.NotSame(before, mechs[1]);
                Assert.Equal(new[] { false, true, false, false, false }, mechs.Select(m => m.Visible));
                Assert.True(g.GraphicComponents.Single(c => c.Name == "UpFinger_0").Visible);
                Assert.Equal(0.025, mechs[0].GetJointValues()[0]);
            }
            // Each rebuild replaces the gripper's undo, redo and save handlers instead of adding more.
            int Handlers(System.Type type, object owner, string name) =>
                ((System.Delegate)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).GetInvocationList().Length;
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Handlers(typeof(UndoContext), Project.UndoContext, "Undone"),
                Handlers(typeof(UndoContext), Project.UndoContext, "Redone"), Handlers(typeof(Project), host.Station, "Saving"), Handlers(typeof(Project), host.Station, "Saved") });
            // The rebuilt gripper still answers commands.
            Command(g, 2);
            WaitUntil(() => At(g, 0));
        }

        [Fact]
        public void ReInitializeSignal_RebuildsOnlyWhenEnabled_KeepingAttachmentsAndMovingOtherChildrenOut()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            Part flange = new Part { Name = "Flange" };
            host.Station.GraphicComponents.Add(flange);
            Part box = new Part { Name = "Box", Box = new BoundingBox(new Vector3(0, 0, 0), new Vector3(0.01, 0.01, 0.01)) };
            Matrix4 pose = new Matrix4(new Vector3(0.3, 0.2, 0.1));
            RobotStudioAPI.RunOnMainThread(() =>
            {
                g.GraphicComponents.Add(box);
                // The gripper is attached to the flange and the flange is moved, so a rebuild has
                // both an attachment and a pose to keep.
                flange.Attach(g, false, new Matrix4());
                flange.Transform.GlobalMatrix = pose;
            });

            // With re-initialization disabled the trigger changes nothing: the gripper stays
            // linked and the box stays its child.
            Signal(g, "ReInitialize_SmartGripper", 1);
            Assert.True(Linked(g));
            Assert.Same(g, box.Parent);

            // The trigger is reset to 0 so that setting 1 again is a change of value.
            Signal(g, "ReInitialize_SmartGripper", 0);
            Signal(g, "ReInitialization_Enabled", 1);
            Signal(g, "ReInitialize_SmartGripper", 1);
            // Foreign children are moved out to the station, while the flange attachment and the
            // pose at x = 0.3 remain.
            Assert.Same(host.Station, box.Parent);
            Assert.Contains(host.Station.Attachments, a => a.AttachmentParent == flange && a.AttachmentChild == g);
            Assert.Equal(0.3, g.Transform.GlobalMatrix.Translation.x, 9);
            WaitUntil(() => Linked(g));
            // After relinking, the enable flag reads 0 again and all five mechanisms are back.
            Assert.Equal(0, SignalOf(g, "ReInitialization_Enabled"));
            Assert.Equal(5, Mechanisms(g).Length);
        }
    }
}
