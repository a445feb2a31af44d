using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartGripper.Tests
{
    /// <summary>
    /// Plays the host for one test: a temp LocalApplicationData (XDG_DATA_HOME) holding the package,
    /// an open station, the start button and the started add-in.
    /// </summary>
    public sealed class Host : IDisposable
    {
        public const string ButtonId = "Virtual_SmartGripper_AddIn.StartButton";
        public readonly string Xdg = Path.Combine(Path.GetTempPath(), "sg-test-" + Guid.NewGuid().ToString("N"));
        public readonly Station Station = new Station { Name = "Test station" };
        public readonly CommandBarButton Button = new CommandBarButton(ButtonId);

        public Host(bool withPackage = true)
        {
            // The emulator's timer ticks run on pool threads, which wait while the test holds the
            // main thread; with the pool's few default threads a tick could come a second late.
            ThreadPool.SetMinThreads(16, 16);
            Logger.Clear();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Xdg);
            string packages = Path.Combine(Xdg, "ABB", "DistributionPackages");
            Directory.CreateDirectory(packages);
            if (withPackage)
                Directory.CreateSymbolicLink(Path.Combine(packages, "Virtual_SmartGripper-2.0"), AppContext.BaseDirectory);
            Project.ActiveProject = Station;
            Virtual_SmartGripper_AddIn.SmartGripperAddIn.AddinMain();
        }

        /// <summary>Clicks the start button and waits until the new gripper has linked.</summary>
        public SmartComponent AddGripper()
        {
            var before = Station.GraphicComponents.ToArray();
            Button.Click();
            SmartComponent g = Station.GraphicComponents.Except(before).OfType<SmartComponent>().Single();
            WaitUntil(() => Linked(g));
            return g;
        }

        public static bool Linked(SmartComponent g) =>
            g.StateCache.ContainsKey("scParent") && g.StateCache.ContainsKey("component") && g.StateCache.ContainsKey("b_store_SG_Detached");

        /// <summary>Polls the condition on the host's main thread, up to the bound.</summary>
        public static void WaitUntil(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            bool met = false;
            while (!(met = OnMain(condition)) && watch.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(10);
            Assert.True(met, "condition not met within " + milliseconds + " ms");
        }

        public static T OnMain<T>(Func<T> f)
        {
            T result = default;
            RobotStudioAPI.RunOnMainThread(() => result = f());
            return result;
        }

        /// <summary>Steps the simulation until the condition holds, up to the bound.</summary>
        public static void StepUntil(Func<bool> done, int maxSteps = 200)
        {
            for (int i = 0; i < maxSteps && !OnMain(done); i++) Simulator.Step();
            Assert.True(OnMain(done), "not reached within " + maxSteps + " steps");
        }

        /// <summary>A new gripper command (after NoAct, so that the same command counts again).</summary>
        public static void Command(SmartComponent g, int command)
        {
            Signal(g, "gi_hand_CmdGripper", 0);
            Signal(g, "gi_hand_CmdGripper", command);
        }

        public static void Signal(SmartComponent g, string name, int value) => RobotStudioAPI.RunOnMainThread(() => g.IOSignals[name].Value = value);
        public static void Property(SmartComponent g, string name, object value) => RobotStudioAPI.RunOnMainThread(() => g.Properties[name].Value = value);
        public static int SignalOf(SmartComponent g, string name) => Convert.ToInt32(g.IOSignals[name].Value);
        public static double FingerPosition(SmartComponent g) => (double)g.Properties["FingerPosition"].Value;

        public static Mechanism[] Mechanisms(SmartComponent g) => g.GraphicComponents.OfType<Mechanism>().ToArray();

        /// <summary>
        /// A move has ended at the position: the joints stand on it, and FingerPosition is within the
        /// 0.00001 that the code-behind leaves it (a move timed by the clock can end that close to it).
        /// </summary>
        public static bool At(SmartComponent g, double position) =>
            Mechanisms(g)[0].GetJointValues()[0] == position && Math.Abs(FingerPosition(g) - position) <= 0.00001;

        public static bool Logged(string text) => Logger.Messages.Any(m => m.Text.Contains(text));

        public void Dispose()
        {
            if (Simulator.State != SimulationState.Stopped) Simulator.Stop();
            RobotStudioAPI.RunOnMainThread(() =>
            {
                Station.GraphicComponents.Clear();
                Project.ActiveProject = null;
            });
            Directory.Delete(Xdg, true);
        }
    }
}
