/*
 * Tests finger gripping, vacuum gripping and the static line sensing of the gripper. Each gripping
 * test builds a fresh Host, adds a gripper with the start button, starts the simulator, and drives
 * the gripper with commands and signals. It then steps the simulation and checks properties,
 * signals and station attachments. The line-sensing test calls CheckLineIntersection directly on a
 * bare Station, with boxes laid along the x axis and no Host. Box builds the parts from corner
 * coordinates, and Attached reads the station's attachment list.
 */
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;
using static SmartGripper.Tests.Host;

namespace SmartGripper.Tests
{
    /// <summary>Jobs 9, 10 and 13: finger and vacuum gripping, and line sensing.</summary>
    public class GrippingTests
    {
        /// <summary>
        /// Builds a part that has only a bounding box, from corner (x0,y0,z0) to corner (x1,y1,z1),
        /// so its position comes from the corners and not from its transform.
        /// </summary>
        private static Part Box(string name, double x0, double y0, double z0, double x1, double y1, double z1) =>
            new Part { Name = name, Box = new BoundingBox(new Vector3(x0, y0, z0), new Vector3(x1, y1, z1)) };

        /// <summary>
        /// The child is matched by reference but the parent only by name, so any component named
        /// "HandBase" counts.
        /// </summary>
        private static bool Attached(Station station, GraphicComponent child, string parent) =>
            station.Attachments.Any(a => a.AttachmentChild == child && a.AttachmentParent.Name == parent);

        [Fact]
        public void Fingers_GripWhatIsBetweenThem_CarryItAndReleaseItWhereItIs()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            Simulator.Start();
            Command(g, 1);
            // Opens the fingers fully before the box is placed, so that the 6 mm wide box (x from
            // -0.003 to 0.003) fits between them.
            StepUntil(() => FingerPosition(g) == 0.025);
            Part box = Box("Box", -0.003, -0.01, 0.055, 0.003, 0.01, 0.07);
            host.Station.GraphicComponents.Add(box);

            // Command 7 closes the fingers; the test steps until the attach property turns true.
            Command(g, 7);
            StepUntil(() => (bool)g.Properties["Attach_detected_object_to_Fingers_or_Detach"].Value);
            Assert.Equal("Box", g.Properties["Detected_object_near_the_Fingers"].Value);
            Assert.True(Attached(host.Station, box, "HandBase"));
            double gripped = FingerPosition(g);
            // The fingers stop short of 0 where the box holds them, and not at the fully closed
            // position.
            Assert.InRange(gripped, 0.008, 0.0086);
            // Five more steps leave the position unchanged, so a held grip does not keep closing.
            Simulator.Step(5);
            Assert.Equal(gripped, FingerPosition(g));

            // Moving the gripper to x = 0.1 carries the attached box with it, because the box's
            // transform follows its attachment parent.
            OnMain(() => g.Transform.GlobalMatrix = new Matrix4(new Vector3(0.1, 0, 0)));
            Assert.Equal(0.1, box.Transform.GlobalMatrix.Translation.x, 9);

            // Set by hand: false detaches, true attaches the sensed part again.
            Property(g, "Attach_detected_object_to_Fingers_or_Detach", false);
            Assert.False(Attached(host.Station, box, "HandBase"));
            Property(g, "Attach_detected_object_to_Fingers_or_Detach", true);
            Assert.True(Attached(host.Station, box, "HandBase"));

            // Command sends 0 first, so a second release counts as a new command; releasing clears
            // both the attach flag and the sensed name.
            Command(g, 1);
            StepUntil(() => !(bool)g.Properties["Attach_detected_object_to_Fingers_or_Detach"].Value);
            Assert.DoesNotContain(host.Station.Attachments, a => a.AttachmentChild == box);
            Assert.Equal("", g.Properties["Detected_object_near_the_Fingers"].Value);
            // The gripper goes back to the origin, but the box stays at 0.1, so it was released
            // where it was.
            OnMain(() => g.Transform.GlobalMatrix = Matrix4.Identity);
            Assert.Equal(0.1, box.Transform.GlobalMatrix.Translation.x, 9);
        }

        [Fact]
        public void Fingers_WithNothingBetween_CloseFullyAndAttachNothing()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            Simulator.Start();
            Command(g, 1);
            StepUntil(() => FingerPosition(g) == 0.025);
            // This box lies well away from the fingers, so nothing is between them while they
            // close.
            host.Station.GraphicComponents.Add(Box("Aside", 0.2, 0.2, 0.2, 0.3, 0.3, 0.3));

            Command(g, 7);
            // With no part in the way the fingers run all the way to 0, and nothing is attached
            // under HandBase.
            StepUntil(() => FingerPosition(g) == 0);
            Assert.False((bool)g.Properties["Attach_detected_object_to_Fingers_or_Detach"].Value);
            Assert.DoesNotContain(host.Station.Attachments, a => a.AttachmentParent.Name == "HandBase");
            Assert.Equal(9, SignalOf(g, "go_hand_SysState"));
        }

        [Fact]
        public void Vacuum_SensesAtEachCup_AttachesOnVacuumAndDetachesOff()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            Simulator.Start();
            // A part of the gripper itself on the line of vacuum 1 is never sensed.
            Part cup = Box("Cup", 0.0635, 0.015, 0.033, 0.07, 0.022, 0.04);
            // OnMain takes a Func, so the lambda returns a dummy 0; the cup becomes a child of the
            // gripper itself.
            OnMain(() => { g.GraphicComponents.Add(cup); return 0; });
            Simulator.Step();
            Assert.Equal("", g.Properties["Detected_object_near_Vacuum_1"].Value);
            // The cup is removed so that it does not share the space box1 takes next.
            OnMain(() => { g.GraphicComponents.Remove(cup); return 0; });

            // Box1 has the cup's exact corners, so the only difference is that it belongs to the
            // station; Box2 mirrors it in x, onto the line of vacuum 2.
            Part box1 = Box("Box1", 0.0635, 0.015, 0.033, 0.07, 0.022, 0.04);
            Part box2 = Box("Box2", -0.07, 0.015, 0.033, -0.0635, 0.022, 0.04);
            host.Station.GraphicComponents.Add(box1);
            host.Station.GraphicComponents.Add(box2);
            Simulator.Step();
            Assert.Equal("Box1", g.Properties["Detected_object_near_Vacuum_1"].Value);
            Assert.Equal("Box2", g.Properties["Detected_object_near_Vacuum_2"].Value);

            // After one step with the vacuum on, the sensed box is attached and the pressure
            // signal reads 0; turning the vacuum off detaches it and the signal reads 100.
            Signal(g, "di_hand_CmdVacuum1", 1);
            Simulator.Step();
            Assert.True(Attached(host.Station, box1, "HandBase"));
            Assert.Equal(0, SignalOf(g, "go_hand_ActualPressure1"));
            Assert.True((bool)g.Properties["Attach_detected_object_to_Vacuum_1_or_Detach"].Value);
            Signal(g, "di_hand_CmdVacuum1", 0);
            Simulator.Step();
            Assert.False(Attached(host.Station, box1, "HandBase"));
            Assert.Equal(100, SignalOf(g, "go_hand_ActualPressure1"));
            Assert.False((bool)g.Properties["Attach_detected_object_to_Vacuum_1_or_Detach"].Value);

            // Blow-off blocks the attach.
            Signal(g, "di_hand_CmdBlowoff2", 1);
            Signal(g, "di_hand_CmdVacuum2", 1);
            // Three steps with both blow-off and vacuum on still leave box2 unattached.
            Simulator.Step(3);
            Assert.False(Attached(host.Station, box2, "HandBase"));
            // Blow-off is dropped while vacuum 2 stays on, and box2 attaches on the next step.
            Signal(g, "di_hand_CmdBlowoff2", 0);
            Simulator.Step();
            Assert.True(Attached(host.Station, box2, "HandBase"));
            Assert.Equal(0, SignalOf(g, "go_hand_ActualPressure2"));
        }

        [Fact]
        public void CheckLineIntersection_GivesTheClosestDetectablePartOnTheSegment()
        {
            Station station = new Station();
            // Near spans x 1 to 2 and Far spans x 3 to 4, and both cross the x axis.
            Part near = Box("Near", 1, -0.5, -0.5, 2, 0.5, 0.5), far = Box("Far", 3, -0.5, -0.5, 4, 0.5, 0.5);
            // Far is added first, so taking the first listed part would give Far; the expected
            // Near shows that the closest hit wins.
            station.GraphicComponents.Add(far);
            station.GraphicComponents.Add(near);
            Vector3 start = Vector3.ZeroVector;

            Assert.True(SC_SmartGripper.CodeBehind.CheckLineIntersection(station, start, new Vector3(10, 0, 0), 0, out ProjectObject hit, out Vector3 point));
            Assert.Same(near, hit);
            // The hit point is where the segment enters Near's face at x = 1.
            Assert.Equal(1, point.x, 9);
            // Beyond the segment's end nothing counts.
            Assert.False(SC_SmartGripper.CodeBehind.CheckLineIntersection(station, new Vector3(2.5, 0, 0), new Vector3(2.9, 0, 0), 0, out hit, out point));
            Assert.Null(hit);

            // Hiding Near removes it from the search, so Far becomes the closest hit.
            near.Visible = false;
            SC_SmartGripper.CodeBehind.CheckLineIntersection(station, start, new Vector3(10, 0, 0), 0, out hit, out point);
            Assert.Same(far, hit);

            // A non-detectable part stands for its detectable parent.
            SmartComponent holder = new SmartComponent { Name = "Holder" };
            station.GraphicComponents.Add(holder);
            // Inner, at x 0.5 to 0.6, lies closer than Near; the hit is reported as Holder, and
            // the point is still Inner's face at 0.5.
            Part inner = Box("Inner", 0.5, -0.1, -0.1, 0.6, 0.1, 0.1);
            inner.Detectable = false;
            holder.GraphicComponents.Add(inner);
            SC_SmartGripper.CodeBehind.CheckLineIntersection(station, start, new Vector3(10, 0, 0), 0, out hit, out point);
            Assert.Same(holder, hit);
            Assert.Equal(0.5, point.x, 9);
        }
    }
}
