// Example host run: opens a station, starts the add-in, clicks its button twice, waits until
// both grippers have linked, then prints the log and each gripper's state.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;

// LocalApplicationData, where the add-in finds the installed package, is a folder of the build.
Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(AppContext.BaseDirectory, "xdg"));

Station station = new Station { Name = "Example station" };
Project.ActiveProject = station;

const string buttonId = "Virtual_SmartGripper_AddIn.StartButton";
CommandBarButton button = new CommandBarButton(buttonId);
Virtual_SmartGripper_AddIn.SmartGripperAddIn.AddinMain();
Console.WriteLine(buttonId + " enabled: " + button.UpdateUI());
button.Click();
button.Click();

SmartComponent[] grippers = station.GraphicComponents.OfType<SmartComponent>().ToArray();
Stopwatch watch = Stopwatch.StartNew();
while (!grippers.All(g => g.StateCache.ContainsKey("scParent") && g.StateCache.ContainsKey("component")) && watch.ElapsedMilliseconds < 10000)
    Thread.Sleep(20);

Console.WriteLine("Log:");
foreach (LogMessage message in Logger.Messages)
    Console.WriteLine("  " + message);
foreach (SmartComponent g in grippers)
{
    Console.WriteLine(g.Name + ": linked " + (g.StateCache.ContainsKey("scParent") && g.StateCache.ContainsKey("component"))
        + ", model " + g.Properties["SmartGripper_Model"].Value
        + ", mechanisms " + g.GraphicComponents.OfType<Mechanism>().Count()
        + ", finger versions " + g.Properties["Version_Fingers"].Attributes["AllowedValues"]
        + " (shown " + g.Properties["Version_Fingers"].Value + ")"
        + ", finger position " + g.Properties["FingerPosition"].Value);
}
station.GraphicComponents.Clear();
Project.ActiveProject = null;
return grippers.Length == 2 && watch.ElapsedMilliseconds < 10000 ? 0 : 1;
