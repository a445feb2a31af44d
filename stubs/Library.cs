// Stand-in for the host's library files (.rslib). The host's own format is binary; the stand-in
// reads a plain-text form, one item per line ('#' starts a comment):
//   smartcomponent <name>            a smart component; then
//     codebehind <type>, <assembly>  the code-behind the host creates and starts (OnLoad)
//     property <name> <double|string|bool> [value]
//     allowed <property> <v1;v2;...> the property's AllowedValues
//     signal <name> <DigitalInput|DigitalOutput|DigitalGroupInput|DigitalGroupOutput> [value]
//     connect <signal> <signal>      a connection inside the component
//   mechanism <name> [model name]    a mechanism; then
//     link <name> [box ...]
//     joint <min> <max> <home> <link> <ax> <ay> <az> [<link> <ax> <ay> <az> ...]
//     frame <name>
//   part <name> [box ...]            a part; then
//     part <name> <parent> [box ...] child parts
// A box is "box <minx> <miny> <minz> <maxx> <maxy> <maxz>" in metres.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    internal static class Library
    {
        private static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);

        private static BoundingBox Box(string[] t, int at) =>
            t.Length > at + 6 && t[at] == "box" ? new BoundingBox(new Vector3(D(t[at + 1]), D(t[at + 2]), D(t[at + 3])), new Vector3(D(t[at + 4]), D(t[at + 5]), D(t[at + 6]))) : default;

        /// <summary>Builds what the file describes; null when there is no such file.</summary>
        public static GraphicComponent Load(string path)
        {
            if (!File.Exists(path)) return null;
            GraphicComponent root = null;
            Dictionary<string, GraphicComponent> named = new Dictionary<string, GraphicComponent>();
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Split('#')[0].Trim();
                if (line == "") continue;
                string[] t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                string rest = line.Substring(t[0].Length).Trim();
                SmartComponent sc = root as SmartComponent;
                Mechanism mech = root as Mechanism;
                switch (t[0])
                {
                    case "smartcomponent": root = new SmartComponent { Name = t[1] }; break;
                    case "mechanism": root = new Mechanism { Name = t[1], ModelName = t.Length > 2 ? t[2] : t[1] }; break;
                    case "part" when root == null: root = new Part { Name = t[1], Box = Box(t, 2) }; break;
                    case "part":
                        Part part = new Part { Name = t[1], Box = Box(t, 3) };
                        (t[2] == root.Name ? root : named[t[2]]).AddChild(part);
                        named[t[1]] = part;
                        break;
                    case "codebehind":
                        Type type = Type.GetType(rest) ?? throw new InvalidDataException(path + ": code-behind " + rest + " not found");
                        sc.CodeBehind = (SmartComponentCodeBehind)Activator.CreateInstance(type);
                        break;
                    case "property":
                        Type vt = t[2] == "double" ? typeof(double) : t[2] == "bool" ? typeof(bool) : typeof(string);
                        string value = t.Length > 3 ? t[3] : "";
                        sc.AddProperty(new DynamicProperty(t[1], vt, vt == typeof(string) ? value : Convert.ChangeType(value == "" ? "0" : value, vt, CultureInfo.InvariantCulture)));
                        break;
                    case "allowed": sc.Properties[t[1]].Attributes.Add("AllowedValues", t[2]); break;
                    case "signal": sc.AddSignal(new IOSignal(t[1], Enum.Parse<IOSignalType>(t[2]), t.Length > 3 ? int.Parse(t[3]) : 0)); break;
                    case "connect": sc.SignalLinks.Add((sc.IOSignals[t[1]].Name, sc.IOSignals[t[2]].Name)); break;
                    case "link":
                        PartMechanismLink link = new PartMechanismLink { Name = t[1], Box = Box(t, 2) };
                        mech.GraphicComponents.Add(link);
                        named[t[1]] = link;
                        break;
                    case "joint":
                        mech.AddJoint(D(t[1]), D(t[2]), D(t[3]), Enumerable.Range(0, (t.Length - 4) / 4)
                            .Select(i => ((PartMechanismLink)named[t[4 + 4 * i]], new Vector3(D(t[5 + 4 * i]), D(t[6 + 4 * i]), D(t[7 + 4 * i])))).ToArray());
                        break;
                    case "frame": mech.Frames.Add(new Frame { Name = t[1] }); break;
                    default: throw new InvalidDataException(path + ": unknown line " + line);
                }
            }
            root.LibraryPath = path;
            return root;
        }
    }
}
