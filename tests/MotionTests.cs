/*
 * Tests how the gripper maps its model and finger-version choices onto visibility and signals, how
 * hiding works, and how the finger commands move the joints. Most tests add a gripper through Host
 * and set properties or signals, then check what follows at once or after simulation steps. Motion
 * is checked step by step while the simulator runs. The last test stops the simulator and shows
 * the idle emulator continuing the move in real time, then pausing and resuming under
 * di_EmulateJustDuringSim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;
using static SmartGripper.Tests.Host;

namespace SmartGripper.Tests
{
    /// <summary>Jobs 4 to 8: model, finger version, hiding, commands and motion, simulation and idle emulator.</summary>
    public class MotionTests
    {
        [Fact]
        public void Model_PropertyAndSignalShowTheChosenMechanism()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            Mechanism[] mechs = Mechanisms(g);

            // Setting the property shows only mechanism 1 and writes 1 to the model signal;
            // setting the signal to 3 shows mechanism 3 and writes the matching name back to the
            // property.
            Property(g, "SmartGripper_Model", "Smart_Gripper_Servo_Camera");
            Assert.Equal(new[] { false, true, false, false, false }, mechs.Select(m => m.Visible));
            Assert.Equal(1, SignalOf(g, "gi_SmartGripper_Model"));

            Signal(g, "gi_SmartGripper_Model", 3);
            Assert.Equal(new[] { false, false, false, true, false }, mechs.Select(m => m.Visible));
            Assert.Equal("Smart_Gripper_Servo_One_Vacuum_Camera", g.Properties["SmartGripper_Model"].Value);

            // An index past the last clamps to the last.
            Signal(g, "gi_SmartGripper_Model", 9);
            Assert.Equal(new[] { false, false, false, false, true }, mechs.Select(m => m.Visible));
            Assert.Equal(4, SignalOf(g, "gi_SmartGripper_Model"));
        }

        [Fact]
        public void FingerVersion_SwitchesShownFingersAndSensePlanes()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            GraphicComponent Finger(string name) => g.GraphicComponents.Single(c => c.Name == name);

            // "Long" shows the _0 fingers and hides the _1 fingers, and the signal reads 0.
            Property(g, "Version_Fingers", "Long");
            Assert.True(Finger("UpFinger_0").Visible && Finger("DownFinger_0").Visible);
            Assert.False(Finger("UpFinger_1").Visible || Finger("DownFinger_1").Visible);
            Assert.Equal(0, SignalOf(g, "gi_Version_Fingers"));
            // gcLrfsF_I holds one list per finger; each list has a single plane whose parent is
            // the shown finger, so the sensing follows the finger version.
            var planes = (List<GraphicComponent>[])g.StateCache["gcLrfsF_I"];
            Assert.Equal(new[] { "UpFinger_0", "DownFinger_0" }, planes.Select(l => l.Single().Parent.Name));

            // Signal 1 selects the _1 fingers and writes "Standard" back to the property.
            Signal(g, "gi_Version_Fingers", 1);
            Assert.True(Finger("UpFinger_1").Visible);
            Assert.False(Finger("UpFinger_0").Visible);
            Assert.Equal("Standard", g.Properties["Version_Fingers"].Value);
        }

        [Fact]
        public void Hide_HidesAndShowsMechanismAndFingers()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            GraphicComponent up = g.GraphicComponents.Single(c => c.Name == "UpFinger_1");

            // The hide signal acts on the mechanism and the fingers together, in both directions.
            Signal(g, "di_Hide_SC", 1);
            Assert.False(Mechanisms(g)[0].Visible || up.Visible);
            Signal(g, "di_Hide_SC", 0);
            Assert.True(Mechanisms(g)[0].Visible && up.Visible);
        }

        [Fact]
        public void Release_MovesTheFingersOverTheTravelTime_AndHomeReturns()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            Simulator.Start();
            // MaxSpeed 200 gives the 0.02 m/s the timing below is based on.
            Signal(g, "gi_hand_MaxSpeed", 200);
            Command(g, 1);

            // 0.025 m at 0.02 m/s: 1250 ms, 52 steps of 24 ms and the final one.
            Simulator.Step(26);
            double half = FingerPosition(g);
            Assert.InRange(half, 0.012, 0.0128);
            Assert.Equal(half, (double)g.Properties["FingerPosition_Slider"].Value);
            // The position signal is the position times 10000, truncated; for example 0.025 gives
            // 250.
            Assert.Equal((int)(half * 10000), SignalOf(g, "go_hand_ActualPosition"));
            // During the move the speed signal echoes the max speed, and it falls to 0 once the
            // move ends.
            Assert.Equal(200, SignalOf(g, "go_hand_ActualSpeed"));
            // After 52 steps the move is still short of the end; two more steps include the final
            // one and land exactly on 0.025.
            Simulator.Step(26);
            Assert.True(FingerPosition(g) < 0.025);
            Simulator.Step(2);
            Assert.Equal(0.025, FingerPosition(g));
            Assert.Equal(250, SignalOf(g, "go_hand_ActualPosition"));
            Assert.Equal(0, SignalOf(g, "go_hand_ActualSpeed"));

            // Command 2 returns the fingers to 0.
            Command(g, 2);
            StepUntil(() => FingerPosition(g) == 0);
            Assert.Equal(0, SignalOf(g, "go_hand_ActualPosition"));
        }

        [Fact]
        public void Commands_PositionsCalibrationStopAndContinue()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            Simulator.Start();

            // Max and min positions are 0.0001 m per unit, offset by the calibrated zero.
            Property(g, "Calibrated_Zero", 0.002);
            // With a zero of 0.002, max 100 gives 100 * 0.0001 + 0.002 = 0.012 and min 50 gives
            // 0.005 + 0.002 = 0.007; command 3 goes to max and command 4 goes to min.
            Signal(g, "gi_hand_MaxPosition", 100);
            Signal(g, "gi_hand_MinPosition", 50);
            Command(g, 3);
            StepUntil(() => SignalOf(g, "go_hand_SysState") == 6);
            Assert.Equal(0.012, FingerPosition(g), 9);
            // The position signal counts from the calibrated zero: (0.012 - 0.002) * 10000 = 100,
            // and truncation may give 99.
            Assert.InRange(SignalOf(g, "go_hand_ActualPosition"), 99, 100);
            Command(g, 4);
            StepUntil(() => System.Math.Abs(FingerPosition(g) - 0.007) < 1e-9);

            // Calibration takes the current joint value as zero.
            Command(g, 11);
            Assert.Equal(0.007, (double)g.Properties["Calibrated_Zero"].Value, 9);
            Assert.Equal(0, SignalOf(g, "go_hand_ActualPosition"));
            Assert.Equal(6, SignalOf(g, "go_hand_SysState"));
            Command(g, 10);
            Assert.Equal(0, SignalOf(g, "go_hand_SysState"));

            // Stop pulls back to 0, continue ramps up to 0.025; both end in GripSuccess (6).
            Command(g, 5);
            // Stop and continue set their own states at once and reach 6 only after steps.
            Assert.Equal(4, SignalOf(g, "go_hand_SysState"));
            StepUntil(() => SignalOf(g, "go_hand_SysState") == 6);
            Assert.Equal(0, FingerPosition(g));
            Command(g, 6);
            Assert.Equal(5, SignalOf(g, "go_hand_SysState"));
            StepUntil(() => SignalOf(g, "go_hand_SysState") == 6);
            Assert.Equal(0.025, FingerPosition(g));
        }

        [Fact]
        public void BlowoffAndVacuumCommands_MirrorIntoTheirOutputs()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            // Each status output copies its command input without simulation steps.
            Signal(g, "di_hand_CmdBlowoff1", 1);
            Signal(g, "di_hand_CmdBlowoff2", 1);
            Signal(g, "di_hand_CmdVacuum1", 1);
            Signal(g, "di_hand_CmdVacuum2", 1);
            foreach (string status in new[] { "do_hand_StatusBlowoff1", "do_hand_StatusBlowoff2", "do_hand_StatusVacuum1", "do_hand_StatusVacuum2" })
                Assert.Equal(1, SignalOf(g, status));

            // The pressure is set to 0 by hand first, so the 100 after vacuum off is written by
            // the code-behind.
            Signal(g, "go_hand_ActualPressure2", 0);
            Signal(g, "di_hand_CmdVacuum2", 0);
            Assert.Equal(0, SignalOf(g, "do_hand_StatusVacuum2"));
            Assert.Equal(100, SignalOf(g, "go_hand_ActualPressure2"));
        }

        [Fact]
        public void Simulation_StepsMoveTheFingers_ElseTheIdleEmulatorDoes()
        {
            using Host host = new Host();
            SmartComponent g = host.AddGripper();
            var codeBehind = new SC_SmartGripper.CodeBehind();

            // Outside a simulation the code-behind reports Ignored for the gripper, and during one
            // it reports Ready.
            Assert.Equal(SimulationActorState.Ignored, codeBehind.QuerySimulationState(g));
            Assert.Equal(1, Simulator.Start());
            Assert.Equal(SimulationActorState.Ready, codeBehind.QuerySimulationState(g));
            // FingerPosition set by hand moves the joints of every mechanism.
            Property(g, "FingerPosition", 0.01);
            Assert.All(Mechanisms(g), m => Assert.Equal(0.01, m.GetJointValues()[0]));
            Command(g, 1);
            // The simulation is stopped partway through the release, past 0.015.
            StepUntil(() => FingerPosition(g) > 0.015);
            double stopped = FingerPosition(g);
            Simulator.Stop();
            Assert.Equal(SimulationActorState.Ignored, codeBehind.QuerySimulationState(g));

            // Without a simulation the idle emulator takes over: it goes on with the move in real
            // time from where the simulation left it, then its speed is back to 0. Emulating just
            // during simulation pauses it, even when set during one of its steps (here from the
            // step's own joint change): the move waits for the next simulation, and after that the
            // emulator stays paused.
            WaitUntil(() => FingerPosition(g) != stopped);
            // The idle move starts from where the simulation stopped and not from 0.
            Assert.InRange(OnMain(() => FingerPosition(g)), stopped, 0.024);
            WaitUntil(() => At(g, 0.025) && SignalOf(g, "go_hand_ActualSpeed") == 0);
            Mechanism m = Mechanisms(g)[0];
            // This handler sets the pause flag from inside a joint change during the home move,
            // once the joint falls below 0.02.
            EventHandler pause = (s, e) => { if (m.GetJointValues()[0] < 0.02) g.IOSignals["di_EmulateJustDuringSim"].Value = 1; };
            m.JointValuesChanged += pause;
            Command(g, 2);
            WaitUntil(() => SignalOf(g, "di_EmulateJustDuringSim") == 1);
            double paused = OnMain(() => FingerPosition(g));
            Assert.InRange(paused, 0.0001, 0.02);
            // During 300 ms of real time the paused position does not change.
            System.Threading.Thread.Sleep(300);
            Assert.Equal(paused, OnMain(() => FingerPosition(g)));
            // The handler is removed so that later moves are not paused again.
            m.JointValuesChanged -= pause;
            Simulator.Start();
            StepUntil(() => At(g, 0));
            Simulator.Stop();
            // After the simulation finishes the move, the emulator stays paused, so a release
            // command leaves the fingers at 0.
            Command(g, 1);
            System.Threading.Thread.Sleep(300);
            Assert.True(OnMain(() => At(g, 0)));
            // Clearing the flag lets the idle emulator carry out the pending release.
            Signal(g, "di_EmulateJustDuringSim", 0);
            WaitUntil(() => At(g, 0.025));
        }
    }
}
