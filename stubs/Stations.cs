// Stand-in for the host's station model (ABB.Robotics.RobotStudio.Stations): the station and
// its graphic components, parts, smart components with their code-behind, mechanisms,
// attachments, IO connections, the simulator and collision checks. Poses are computed from
// parents, joints and attachments; geometry is one box per part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.Math;
using RobotStudio.API.Internal;

namespace ABB.Robotics.RobotStudio.Stations
{
    public enum PhysicsMotionControl { Uncontrolled }
    public enum SimulationState { Stopped, Starting, Running, Stopping }
    public enum SimulationActorState { Ignored, Ready }
    public enum CollisionType { None, Collision }
    public enum DetectableUsage { GraphicComponent }

    public interface IHasGraphicComponents { GraphicComponentCollection GraphicComponents { get; } }
    public interface IHasTransform { Transform Transform { get; } }
    public interface IAttachableChild { }
    public interface IAttachableParent
    {
        bool Attach(IAttachableChild child, bool mount, Matrix4 offset);
        bool Detach(IAttachableChild child);
    }
    public interface IMechanismLink { }

    public class Frame : ProjectObject
    {
        public bool Visible { get; set; } = true;
        public bool ShowName { get; set; } = true;
    }

    public class Transform
    {
        private readonly GraphicComponent owner;
        internal Transform(GraphicComponent owner) { this.owner = owner; }

        public Matrix4 GlobalMatrix { get => owner.Global; set => owner.Global = value; }
    }

    public class GraphicComponent : ProjectObject, IHasTransform, IAttachableChild, IAttachableParent, IGfxObject
    {
        internal Matrix4 Local = Matrix4.Identity;

        public GraphicComponent() { Transform = new Transform(this); }

        public bool Visible { get; set; } = true;
        public bool Detectable { get; set; } = true;
        public PhysicsMotionControl PhysicsMotionControl { get; set; }
        public List<Frame> Frames { get; } = new List<Frame>();
        public Transform Transform { get; }
        public IEnumerable<GraphicComponent> ChildInstances => GetGraphicComponents(false);

        internal virtual BoundingBox LocalBox => default;
        internal virtual Matrix4 JointPose => Matrix4.Identity;

        /// <summary>Visible itself and in all its parents.</summary>
        internal bool Shown => Visible && (!(Parent is GraphicComponent p) || p.Shown);

        private Attachment AttachedTo => (ContainingProject as Station)?.AttachmentOf(this);
        private Matrix4 ParentGlobal => (Parent as GraphicComponent)?.Global ?? Matrix4.Identity;

        internal Matrix4 Global
        {
            get
            {
                Attachment a = AttachedTo;
                return a != null ? a.AttachmentParent.Global * a.Relative : ParentGlobal * Local * JointPose;
            }
            set
            {
                Attachment a = AttachedTo;
                if (a != null) a.Relative = a.AttachmentParent.Global.Inverse() * value;
                else Local = ParentGlobal.Inverse() * value * JointPose.Inverse();
            }
        }

        public BoundingBox GetBoundingBox(bool includeChildren)
        {
            BoundingBox box = LocalBox.Transformed(Global);
            if (includeChildren)
                foreach (GraphicComponent gc in GetGraphicComponents(false)) box = box.Union(gc.GetBoundingBox(true));
            return box;
        }

        public GfxNode Gfx => new GfxNode(
            (Visible ? GfxRenderFlags.None : GfxRenderFlags.Disable) | (Detectable ? GfxRenderFlags.None : GfxRenderFlags.NonDetectable),
            LocalBox.IsValid() ? new GfxBox(LocalBox) : null, Global);

        /// <summary>The child follows this object from now on; unmounted it keeps where it is.</summary>
        public bool Attach(IAttachableChild child, bool mount, Matrix4 offset)
        {
            Station station = ContainingProject as Station;
            if (!(child is GraphicComponent gc) || gc == this || station == null) return false;
            station.SetAttachment(new Attachment(this, gc, mount ? offset : Global.Inverse() * gc.Global));
            return true;
        }

        public bool Detach(IAttachableChild child)
        {
            Station station = ContainingProject as Station;
            Attachment a = (child as GraphicComponent)?.AttachedTo;
            if (station == null || a == null || a.AttachmentParent != this) return false;
            station.RemoveAttachment(a);
            return true;
        }
    }

    /// <summary>
    /// RobotStudio parts hold bodies of real geometry; in this stub a part's whole shape, for
    /// bounding boxes, ray picking and collision checks, is the one box below.
    /// </summary>
    public class Part : GraphicComponent
    {
        /// <summary>The part's geometry: a box in its own coordinates.</summary>
        public BoundingBox Box { get; set; }
        internal override BoundingBox LocalBox => Box;
    }

    public class PartMechanismLink : Part, IMechanismLink
    {
        internal int JointIndex = -1;
        internal Vector3 Axis;

        /// <summary>
        /// RobotStudio mechanisms also have rotational joints, but here every joint only shifts its
        /// links along their axes: axis (0, 1, 0) with joint value 0.02 gives a translation of 0.02
        /// along y.
        /// </summary>
        internal override Matrix4 JointPose =>
            JointIndex >= 0 && Parent is Mechanism m ? new Matrix4(Axis * m.GetJointValues()[JointIndex]) : Matrix4.Identity;
    }

    public class Mechanism : GraphicComponent, IHasGraphicComponents
    {
        private readonly List<double> values = new List<double>(), lower = new List<double>(), upper = new List<double>(), home = new List<double>();

        public Mechanism()
        {
            GraphicComponents = new GraphicComponentCollection(this, gc => gc is PartMechanismLink);
            AdditionalComponents = new GraphicComponentCollection(this, gc => !(gc is PartMechanismLink));
        }

        public string ModelName { get; set; } = "";
        public RsTask Task { get; set; }
        /// <summary>The mechanism's links.</summary>
        public GraphicComponentCollection GraphicComponents { get; }
        public GraphicComponentCollection AdditionalComponents { get; }
        public event EventHandler JointValuesChanged;

        /// <summary>Adds a joint that moves the given links along their axes.</summary>
        public void AddJoint(double min, double max, double homeValue, params (PartMechanismLink link, Vector3 axis)[] moved)
        {
            lock (values)
            {
                foreach (var (link, axis) in moved) { link.JointIndex = values.Count; link.Axis = axis; }
                lower.Add(min); upper.Add(max); home.Add(homeValue); values.Add(homeValue);
            }
        }

        public double[] GetJointValues() { lock (values) return values.ToArray(); }
        public double[] GetHomePosition() { lock (values) return home.ToArray(); }

        public void GetJointLimits(out double[] lowerLimits, out double[] upperLimits)
        {
            lock (values) { lowerLimits = lower.ToArray(); upperLimits = upper.ToArray(); }
        }

        /// <summary>Sets the joints, clamped to their limits; raises JointValuesChanged when one changed.</summary>
        public bool SetJointValues(double[] jointValues, bool checkLimits)
        {
            bool changed = false;
            lock (values)
            {
                for (int i = 0; i < values.Count && i < jointValues.Length; i++)
                {
                    double v = System.Math.Min(upper[i], System.Math.Max(lower[i], jointValues[i]));
                    changed |= v != values[i];
                    values[i] = v;
                }
            }
            if (changed) JointValuesChanged?.Invoke(this, EventArgs.Empty);
            return changed;
        }
    }

    public class GraphicComponentCollection : IEnumerable<GraphicComponent>
    {
        private readonly ProjectObject owner;
        private readonly Func<GraphicComponent, bool> filter;

        internal GraphicComponentCollection(ProjectObject owner, Func<GraphicComponent, bool> filter = null)
        {
            this.owner = owner;
            this.filter = filter ?? (gc => true);
        }

        /// <summary>Adds or moves the component here; it keeps its place in the world.</summary>
        public void Add(GraphicComponent gc)
        {
            Matrix4 global = gc.Global;
            owner.AddChild(gc);
            gc.Global = global;
        }

        public void Remove(GraphicComponent gc) => Remove(gc, false);

        /// <summary>Takes the component out; attachments in or to it end and it keeps its place in the world. The flag is not used by the stand-in.</summary>
        public void Remove(GraphicComponent gc, bool flag)
        {
            if (gc.Parent != owner) return;
            Matrix4 global = gc.Global;
            (gc.ContainingProject as Station)?.RemoveAttachmentsWithin(gc);
            owner.RemoveChild(gc);
            gc.Local = global;
        }

        public void Clear()
        {
            foreach (GraphicComponent gc in this.ToArray()) Remove(gc);
        }

        /// <summary>Reads the library file, adds what it describes and, for a smart component, starts its code-behind.</summary>
        public GraphicComponent AddLibraryComponent(string path)
        {
            GraphicComponent gc = Library.Load(path);
            if (gc == null) return null;
            Add(gc);
            if (gc is SmartComponent sc) sc.CodeBehind?.OnLoad(sc);
            return gc;
        }

        public IEnumerator<GraphicComponent> GetEnumerator() => owner.Children.OfType<GraphicComponent>().Where(filter).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class SmartComponentCodeBehind
    {
        public virtual void OnLoad(SmartComponent component) { }
        public virtual void OnInitialize(SmartComponent component) { }
        public virtual void OnLibraryReplaced(SmartComponent component) { }
        public virtual void OnIOSignalValueChanged(SmartComponent component, IOSignal signal) { }
        public virtual void OnPropertyValueChanged(SmartComponent component, DynamicProperty changedProperty, object oldValue) { }
        public virtual SimulationActorState QuerySimulationState(SmartComponent component) => SimulationActorState.Ready;
        public virtual void OnSimulationStart(SmartComponent component) { }
        public virtual void OnSimulationStep(SmartComponent component, double simulationTime, double previousTime) { }
        public virtual void OnSimulationStop(SmartComponent component) { }
    }

    /// <summary>Values a code-behind keeps on its component; safe to use from timer threads.</summary>
    public class SmartComponentStateCache
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; }
        }
        public void Add(string key, object value) { lock (values) values.Add(key, value); }
        public bool TryGetValue(string key, out object value) { lock (values) return values.TryGetValue(key, out value); }
        public bool ContainsKey(string key) { lock (values) return values.ContainsKey(key); }
        public bool Remove(string key) { lock (values) return values.Remove(key); }
        public void Clear() { lock (values) values.Clear(); }
    }

    /// <summary>Attributes of a property; adding a key again replaces its value.</summary>
    public class PropertyAttributes : Dictionary<string, string>
    {
        public new void Add(string key, string value) => this[key] = value;
    }

    public class DynamicProperty
    {
        private object value;
        internal SmartComponent Owner;

        public DynamicProperty(string name, Type valueType, object value)
        {
            Name = name; ValueType = valueType; this.value = value;
        }

        public string Name { get; }
        public Type ValueType { get; }
        public PropertyAttributes Attributes { get; } = new PropertyAttributes();

        /// <summary>A new value calls the code-behind's OnPropertyValueChanged.</summary>
        public object Value
        {
            get => value;
            set
            {
                object newValue = Convert.ChangeType(value, ValueType, System.Globalization.CultureInfo.InvariantCulture);
                object old = this.value;
                if (Equals(old, newValue)) return;
                this.value = newValue;
                Owner?.CodeBehind?.OnPropertyValueChanged(Owner, this, old);
            }
        }
    }

    /// <summary>
    /// Only digital types exist in this stub, and every signal value is kept as an int, while
    /// RobotStudio smart components also have analog signals.
    /// </summary>
    public enum IOSignalType { DigitalInput, DigitalOutput, DigitalGroupInput, DigitalGroupOutput }

    public class IOSignal
    {
        private int value;
        internal SmartComponent Owner;

        public IOSignal(string name, IOSignalType signalType, int value = 0)
        {
            Name = name; SignalType = signalType; this.value = value;
        }

        public string Name { get; }
        public IOSignalType SignalType { get; }

        /// <summary>A new value calls the code-behind's OnIOSignalValueChanged, then goes on along the component's own and the station's IO connections.</summary>
        public object Value
        {
            get => value;
            set
            {
                int newValue = Convert.ToInt32(value);
                if (newValue == this.value) return;
                this.value = newValue;
                if (Owner == null) return;
                Owner.CodeBehind?.OnIOSignalValueChanged(Owner, this);
                foreach (var (from, to) in Owner.SignalLinks)
                    if (from == Name) Owner.IOSignals[to].Value = newValue;
                (Owner.ContainingProject as Station)?.Connections.Propagate(Owner, Name, newValue);
            }
        }
    }

    public class NamedCollection<T> : IEnumerable<T>
    {
        private readonly Dictionary<string, T> items = new Dictionary<string, T>();
        private readonly List<T> order = new List<T>();

        internal void Add(string name, T item) { items.Add(name, item); order.Add(item); }
        public T this[string name] => items.TryGetValue(name, out T t) ? t : throw new KeyNotFoundException(name + " not found");
        public bool Contains(string name) => items.ContainsKey(name);
        public IEnumerator<T> GetEnumerator() => order.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SmartComponent : GraphicComponent, IHasGraphicComponents
    {
        internal SmartComponentCodeBehind CodeBehind;
        internal readonly List<(string from, string to)> SignalLinks = new List<(string, string)>();

        public SmartComponent() { GraphicComponents = new GraphicComponentCollection(this); }

        public GraphicComponentCollection GraphicComponents { get; }
        public NamedCollection<DynamicProperty> Properties { get; } = new NamedCollection<DynamicProperty>();
        public NamedCollection<IOSignal> IOSignals { get; } = new NamedCollection<IOSignal>();
        public SmartComponentStateCache StateCache { get; } = new SmartComponentStateCache();

        public void AddProperty(DynamicProperty property) { property.Owner = this; Properties.Add(property.Name, property); }
        public void AddSignal(IOSignal signal) { signal.Owner = this; IOSignals.Add(signal.Name, signal); }

        /// <summary>Starts the code-behind again, as after a paste.</summary>
        public void InitializeCodeBehind() => CodeBehind?.OnInitialize(this);
    }

    public class Attachment
    {
        internal Matrix4 Relative;

        internal Attachment(GraphicComponent parent, GraphicComponent child, Matrix4 relative)
        {
            AttachmentParent = parent; AttachmentChild = child; Relative = relative;
        }

        public GraphicComponent AttachmentParent { get; }
        public GraphicComponent AttachmentChild { get; }
        public override string ToString() => AttachmentChild.Name + " attached to " + AttachmentParent.Name;
    }

    public class IOConnection
    {
        public IOConnection(ProjectObject sourceObject, string sourceSignal, ProjectObject targetObject, string targetSignal)
        {
            SourceObject = sourceObject; SourceSignal = sourceSignal; TargetObject = targetObject; TargetSignal = targetSignal;
        }

        public ProjectObject SourceObject { get; }
        public string SourceSignal { get; }
        public ProjectObject TargetObject { get; }
        public string TargetSignal { get; }
        public override string ToString() => SourceObject.Name + "." + SourceSignal + " -> " + TargetObject.Name + "." + TargetSignal;
    }

    /// <summary>The station's IO connections; a value change on a source sets its targets.</summary>
    public class ConnectionCollection : IEnumerable<IOConnection>
    {
        private readonly List<IOConnection> connections = new List<IOConnection>();

        public void Add(IOConnection connection)
        {
            ReadSignal(connection.SourceObject, connection.SourceSignal);
            ReadSignal(connection.TargetObject, connection.TargetSignal);
            lock (connections) connections.Add(connection);
        }

        public bool Remove(IOConnection connection) { lock (connections) return connections.Remove(connection); }

        internal void Propagate(ProjectObject source, string signal, object value)
        {
            foreach (IOConnection c in this.Where(c => c.SourceObject == source && c.SourceSignal == signal))
            {
                if (c.TargetObject is SmartComponent sc) sc.IOSignals[c.TargetSignal].Value = value;
                else if (c.TargetObject is RsIrc5Controller rc) rc.ControllerConnection.IOSystem.FindSignal(c.TargetSignal).Value = Convert.ToSingle(value);
            }
        }

        private static object ReadSignal(ProjectObject owner, string signal) =>
            owner is SmartComponent sc ? sc.IOSignals[signal].Value
            : owner is RsIrc5Controller rc ? rc.ControllerConnection.IOSystem.FindSignal(signal)?.Value ?? throw new KeyNotFoundException(signal + " not found")
            : throw new ArgumentException(owner + " has no signals");

        public IEnumerator<IOConnection> GetEnumerator() { lock (connections) return connections.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Station : Project, IHasGraphicComponents, IGfxObject
    {
        private readonly List<Attachment> attachments = new List<Attachment>();

        public Station() { GraphicComponents = new GraphicComponentCollection(this); }

        public static Station ActiveStation => ActiveProject as Station;
        public static bool IsLoading { get; set; }

        public GraphicComponentCollection GraphicComponents { get; }
        public ConnectionCollection Connections { get; } = new ConnectionCollection();
        public IEnumerable<Attachment> Attachments { get { lock (attachments) return attachments.ToArray(); } }
        public GfxNode Gfx => new GfxNode(GfxRenderFlags.None, null, Matrix4.Identity);

        /// <summary>Puts a running controller into the station.</summary>
        public void AddController(RsIrc5Controller controller) => AddChild(controller);

        internal Attachment AttachmentOf(GraphicComponent child)
        {
            lock (attachments) return attachments.FirstOrDefault(a => a.AttachmentChild == child);
        }

        internal void SetAttachment(Attachment attachment)
        {
            lock (attachments)
            {
                attachments.RemoveAll(a => a.AttachmentChild == attachment.AttachmentChild);
                attachments.Add(attachment);
            }
        }

        /// <summary>Ends the attachment; the child keeps where it is.</summary>
        internal void RemoveAttachment(Attachment attachment)
        {
            GraphicComponent child = attachment.AttachmentChild;
            Matrix4 global = child.Global;
            lock (attachments) attachments.Remove(attachment);
            child.Global = global;
        }

        internal void RemoveAttachmentsWithin(GraphicComponent root)
        {
            foreach (Attachment a in Attachments.Where(a => Within(a.AttachmentParent, root) || Within(a.AttachmentChild, root)))
                RemoveAttachment(a);
        }

        private static bool Within(ProjectObject po, ProjectObject root)
        {
            for (; po != null; po = po.Parent) if (po == root) return true;
            return false;
        }
    }

    public static class StationOperation
    {
        public static bool Locked { get; set; }
    }

    /// <summary>The host's simulator; the host starts, steps and stops it.</summary>
    public static class Simulator
    {
        private static double time;

        public static SimulationState State { get; private set; } = SimulationState.Stopped;
        /// <summary>Step length in milliseconds.</summary>
        public static double Resolution { get; set; } = 24;

        private static void ForEachActor(Action<SmartComponentCodeBehind, SmartComponent> action) =>
            RobotStudioAPI.RunOnMainThread(() =>
            {
                foreach (SmartComponent sc in Station.ActiveStation?.GetGraphicComponents(true).OfType<SmartComponent>().ToArray() ?? new SmartComponent[0])
                    if (sc.CodeBehind != null) action(sc.CodeBehind, sc);
            });

        /// <summary>Starts a simulation; returns how many smart components answered Ready.</summary>
        public static int Start()
        {
            time = 0;
            State = SimulationState.Starting;
            int ready = 0;
            ForEachActor((cb, sc) =>
            {
                cb.OnSimulationStart(sc);
                if (cb.QuerySimulationState(sc) == SimulationActorState.Ready) ready++;
            });
            State = SimulationState.Running;
            return ready;
        }

        public static void Step(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                double previous = time;
                time += Resolution;
                ForEachActor((cb, sc) => cb.OnSimulationStep(sc, time, previous));
            }
        }

        public static void Stop()
        {
            State = SimulationState.Stopping;
            ForEachActor((cb, sc) => cb.OnSimulationStop(sc));
            State = SimulationState.Stopped;
        }
    }

    public static class CollisionDetector
    {
        /// <summary>
        /// Checks the first object's box against the second object, or, when that is null, against
        /// every detectable, shown part of the station; gives the first part touched.
        /// </summary>
        public static CollisionType CheckCollision(GraphicComponent object1, GraphicComponent object2, double nearMissDistance, DetectableUsage usage,
            bool ignoreHidden, bool firstOnly, out Part part1, out Part part2)
        {
            part1 = object1 as Part;
            part2 = null;
            // Collision is judged on world-aligned boxes, not on the parts' geometry as in
            // RobotStudio, and the near-miss distance only widens the first box, so a near miss
            // comes back as Collision, whereas RobotStudio reports near misses as a type of their
            // own.
            BoundingBox box = object1.GetBoundingBox(false).Expand(nearMissDistance);
            IEnumerable<GraphicComponent> others = object2 != null ? new[] { object2 }
                : (object1.ContainingProject as Station)?.GetGraphicComponents(true) ?? Enumerable.Empty<GraphicComponent>();
            foreach (Part p in others.OfType<Part>())
            {
                if (p == object1 || !p.Detectable || !p.Shown || !box.Overlaps(p.GetBoundingBox(false))) continue;
                part2 = p;
                return CollisionType.Collision;
            }
            return CollisionType.None;
        }
    }

    /// <summary>A robot controller in the station, running as the given virtual controller.</summary>
    public class RsIrc5Controller : ProjectObject
    {
        public RsIrc5Controller(Controllers.Controller controller)
        {
            Name = controller.Name;
            SystemId = controller.SystemId.ToString();
            ControllerConnection = controller;
            controller.StationController = this;
            foreach (Controllers.RapidDomain.Task task in controller.Rapid.Tasks) AddChild(new RsTask { Name = task.Name });
        }

        public string SystemId { get; }
        public Controllers.Controller ControllerConnection { get; }
        public IEnumerable<RsTask> Tasks => Children.OfType<RsTask>();
    }

    public class RsTask : ProjectObject { }
}
