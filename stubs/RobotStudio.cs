// Stand-in for the robot simulation host's core API (ABB.Robotics.RobotStudio): log, main thread,
// project objects, the open project with its save and undo events. The real host is Windows only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ABB.Robotics.RobotStudio
{
    public enum LogMessageSeverity { Information, Warning, Error }

    public class LogMessage
    {
        public string Text { get; }
        public string Title { get; }
        public string Detail { get; }
        public LogMessageSeverity Severity { get; }

        public LogMessage(string text) : this(text, "", "", LogMessageSeverity.Information) { }
        public LogMessage(string text, LogMessageSeverity severity) : this(text, "", "", severity) { }
        public LogMessage(string text, string title, string detail) : this(text, title, detail, LogMessageSeverity.Information) { }
        public LogMessage(string text, string title, string detail, LogMessageSeverity severity)
        {
            Text = text; Title = title; Detail = detail; Severity = severity;
        }

        public override string ToString() => Severity + ": " + Text + (string.IsNullOrEmpty(Detail) ? "" : " (" + Detail + ")");
    }

    /// <summary>The host's output window; messages are kept for the host to read.</summary>
    public static class Logger
    {
        private static readonly List<LogMessage> messages = new List<LogMessage>();

        public static void AddMessage(LogMessage message) { lock (messages) messages.Add(message); }
        public static void AddMessage(string text, LogMessageSeverity severity) => AddMessage(new LogMessage(text, severity));

        public static LogMessage[] Messages { get { lock (messages) return messages.ToArray(); } }
        public static void Clear() { lock (messages) messages.Clear(); }
    }

    public static class RobotStudioAPI
    {
        private static readonly object mainThread = new object();

        public static Version Version => typeof(RobotStudioAPI).Assembly.GetName().Version;

        /// <summary>Runs the action as the host's main thread does: one action at a time.</summary>
        public static void RunOnMainThread(Action action)
        {
            lock (mainThread) action();
        }
    }

    public class ProjectObject
    {
        private readonly List<ProjectObject> children = new List<ProjectObject>();

        public string Name { get; set; } = "";
        public bool UIVisible { get; set; } = true;
        public ProjectObject Parent { get; private set; }
        /// <summary>Library file this object is still linked to, null once disconnected.</summary>
        public string LibraryPath { get; internal set; }

        public IEnumerable<ProjectObject> Children { get { lock (children) return children.ToArray(); } }

        public Project ContainingProject
        {
            get
            {
                ProjectObject po = this;
                while (po != null && !(po is Project)) po = po.Parent;
                return po as Project;
            }
        }

        internal void AddChild(ProjectObject child)
        {
            child.Parent?.RemoveChild(child);
            lock (children) children.Add(child);
            child.Parent = this;
        }

        internal bool RemoveChild(ProjectObject child)
        {
            bool removed;
            lock (children) removed = children.Remove(child);
            if (removed) child.Parent = null;
            return removed;
        }

        public IEnumerable<Stations.GraphicComponent> GetGraphicComponents(bool recursive) =>
            Children.OfType<Stations.GraphicComponent>().SelectMany(gc => recursive ? new[] { gc }.Concat(gc.GetGraphicComponents(true)) : new[] { gc });

        /// <summary>Nearest enclosing object of type T, this object included.</summary>
        public T GetInternalParentOfType<T>() where T : class
        {
            for (ProjectObject po = this; po != null; po = po.Parent)
                if (po is T t) return t;
            return null;
        }

        public void DisconnectFromLibrary() => LibraryPath = null;

        public override string ToString() => Name;
    }

    public class UndoContext
    {
        public event EventHandler Undone, Redone;

        /// <summary>The host's undo and redo commands.</summary>
        public void Undo() => Undone?.Invoke(this, EventArgs.Empty);
        public void Redo() => Redone?.Invoke(this, EventArgs.Empty);
    }

    public class Project : ProjectObject
    {
        private readonly UndoContext undoContext = new UndoContext();

        public static Project ActiveProject { get; set; }
        public static UndoContext UndoContext => ActiveProject?.undoContext;

        public event EventHandler Saving, Saved;

        /// <summary>The host's save: raises Saving, runs what the host does meanwhile, then Saved.</summary>
        public void Save(Action whileSaving = null)
        {
            Saving?.Invoke(this, EventArgs.Empty);
            whileSaving?.Invoke();
            Saved?.Invoke(this, EventArgs.Empty);
        }
    }
}
