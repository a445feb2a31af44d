// Stand-in for the robot controller and its PC SDK (ABB.Robotics.Controllers): a virtual
// controller device with IO units and signals, RAPID tasks and modules, a HOME folder on this
// machine, mastership and the connection by system id. The real controller is a device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ABB.Robotics.Controllers.FileSystemDomain;
using ABB.Robotics.Controllers.IOSystemDomain;
using ABB.Robotics.Controllers.RapidDomain;

namespace ABB.Robotics.Controllers
{
    public enum ConnectionType { Standalone, RobotStudio }

    public class Controller
    {
        private static readonly List<Controller> running = new List<Controller>();
        private readonly string home;
        internal bool MastershipHeld;
        internal RobotStudio.Stations.RsIrc5Controller StationController;

        /// <summary>Starts a virtual controller whose HOME folder is the given folder.</summary>
        public Controller(string name, string homeDirectory)
        {
            Name = name;
            home = homeDirectory;
            IOSystem = new IOSystem(this);
            // Each controller stays in this process-wide list, which Connect searches and nothing
            // removes from. No controller actually runs here, unlike the PC SDK, whose controllers
            // are separate devices or processes.
            lock (running) running.Add(this);
        }

        public string Name { get; }
        public Guid SystemId { get; } = Guid.NewGuid();
        public IOSystem IOSystem { get; }
        public Rapid Rapid { get; } = new Rapid();
        public FileSystem FileSystem { get; } = new FileSystem();

        public static Controller Connect(Guid systemId, ConnectionType connectionType, bool useSeparateThread)
        {
            // The connection type and thread flag are not read. Only controllers constructed in
            // this process can be found, and an unknown id throws InvalidOperationException.
            lock (running) return running.FirstOrDefault(c => c.SystemId == systemId) ?? throw new InvalidOperationException("No controller with system id " + systemId);
        }

        /// <summary>
        /// Only HOME resolves here, to the folder given at construction, and any other name gives
        /// null, though a real controller has further environment variables.
        /// </summary>
        public string GetEnvironmentVariable(string name) => name == "HOME" ? home : null;
    }

    public sealed class Mastership : IDisposable
    {
        private readonly Controller controller;
        private Mastership(Controller controller) { this.controller = controller; }

        public static Mastership Request(Controller controller)
        {
            lock (controller)
            {
                if (controller.MastershipHeld) throw new InvalidOperationException("Mastership is held");
                controller.MastershipHeld = true;
            }
            return new Mastership(controller);
        }

        public void Dispose() { lock (controller) controller.MastershipHeld = false; }
    }
}

namespace ABB.Robotics.Controllers.IOSystemDomain
{
    public enum IOFilterTypes { Signal }
    public enum UnitLogicalState { Disabled, Enabled }

    public class UnitState
    {
        public UnitLogicalState LogicalState { get; }
        internal UnitState(UnitLogicalState state) { LogicalState = state; }
    }

    public class Unit
    {
        internal readonly List<Signal> Signals = new List<Signal>();
        internal Controller Controller;

        public string Name { get; internal set; }
        public bool Enabled { get; set; }
        public UnitState LogicalState => new UnitState(Enabled ? UnitLogicalState.Enabled : UnitLogicalState.Disabled);

        public Signal AddSignal(string name)
        {
            Signal s = new Signal(name, this);
            Signals.Add(s);
            return s;
        }
    }

    public class Signal
    {
        private float value;
        private readonly Unit unit;

        internal Signal(string name, Unit unit) { Name = name; this.unit = unit; }

        public string Name { get; }

        /// <summary>A new value goes on along the station's IO connections from this controller.</summary>
        public float Value
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                RobotStudio.Stations.RsIrc5Controller rc = unit.Controller.StationController;
                (rc?.ContainingProject as RobotStudio.Stations.Station)?.Connections.Propagate(rc, Name, value);
            }
        }
    }

    public class SignalCollection : IEnumerable<Signal>
    {
        private readonly List<Signal> signals;
        internal SignalCollection(IEnumerable<Signal> signals) { this.signals = signals.ToList(); }
        public IEnumerator<Signal> GetEnumerator() => signals.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class IOSystem
    {
        private readonly List<Unit> units = new List<Unit>();
        private readonly Controller controller;
        internal IOSystem(Controller controller) { this.controller = controller; }

        public Unit AddUnit(string name, bool enabled)
        {
            Unit u = new Unit { Name = name, Enabled = enabled, Controller = controller };
            units.Add(u);
            return u;
        }

        public Unit GetUnit(string name) => units.FirstOrDefault(u => u.Name == name);

        public SignalCollection GetSignals(IOFilterTypes filter, string unitName) => new SignalCollection(GetUnit(unitName)?.Signals ?? new List<Signal>());

        internal Signal FindSignal(string name) => units.SelectMany(u => u.Signals).FirstOrDefault(s => s.Name == name);
    }
}

namespace ABB.Robotics.Controllers.RapidDomain
{
    public enum RapidLoadMode { Add, Replace }

    public class Module
    {
        public string Name { get; internal set; }
    }

    public class Task
    {
        private readonly List<Module> modules = new List<Module>();
        public string Name { get; internal set; }

        public Module GetModule(string name) { lock (modules) return modules.FirstOrDefault(m => m.Name == name); }

        /// <summary>Reads the module file (its MODULE line names it) into the task.</summary>
        public void LoadModuleFromFile(string path, RapidLoadMode mode)
        {
            // The path is read on this machine and only the module's name is kept. The RAPID code
            // is neither loaded nor checked, and no mastership is needed, unlike the PC SDK, which
            // needs RAPID mastership to load a module.
            string header = File.ReadLines(path).Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("MODULE ", StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidDataException(path + " holds no MODULE");
            string name = header.Substring(7).Split('(', ' ')[0].Trim();
            lock (modules)
            {
                if (modules.Any(m => m.Name == name) && mode != RapidLoadMode.Replace) throw new InvalidOperationException("Module " + name + " exists");
                modules.RemoveAll(m => m.Name == name);
                modules.Add(new Module { Name = name });
            }
        }
    }

    public class Rapid
    {
        private readonly List<Task> tasks = new List<Task>();

        public IEnumerable<Task> Tasks => tasks.ToArray();
        public Task AddTask(string name)
        {
            Task t = new Task { Name = name };
            tasks.Add(t);
            return t;
        }
        public Task GetTask(string name) => tasks.FirstOrDefault(t => t.Name == name);
    }
}

namespace ABB.Robotics.Controllers.FileSystemDomain
{
    /// <summary>The controller's file system: remote paths are folders on this machine.</summary>
    public class FileSystem
    {
        public string RemoteDirectory { get; set; } = "";
        public string LocalDirectory { get; set; } = "";

        public bool FileExists(string path) => File.Exists(Path.Combine(RemoteDirectory, path));

        /// <summary>
        /// A plain local File.Copy between two folders of this machine, where the PC SDK transfers
        /// the file to the controller.
        /// </summary>
        public void PutFile(string localFile, string remoteFile, bool overwrite) =>
            File.Copy(Path.Combine(LocalDirectory, localFile), Path.Combine(RemoteDirectory, remoteFile), overwrite);
    }
}
