// Stand-in for the host's user interface (ABB.Robotics.RobotStudio.Environment): command bar
// buttons that the host defines by id and whose UI update and click it raises.
using System;
using System.Collections.Generic;

namespace ABB.Robotics.RobotStudio.Environment
{
    public class UpdateCommandUIEventArgs : EventArgs
    {
        public string Id { get; }
        public bool Enabled { get; set; }
        public UpdateCommandUIEventArgs(string id) { Id = id; }
    }

    public class ExecuteCommandEventArgs : EventArgs
    {
        public string Id { get; }
        public ExecuteCommandEventArgs(string id) { Id = id; }
    }

    public delegate void UpdateCommandUIEventHandler(object sender, UpdateCommandUIEventArgs e);
    public delegate void ExecuteCommandEventHandler(object sender, ExecuteCommandEventArgs e);

    public class CommandBarButton
    {
        private static readonly Dictionary<string, CommandBarButton> defined = new Dictionary<string, CommandBarButton>();

        public string Id { get; }
        public event UpdateCommandUIEventHandler UpdateCommandUI;
        public event ExecuteCommandEventHandler ExecuteCommand;

        /// <summary>The host defines the button (from the add-in's manifest); a new definition replaces the old one.</summary>
        public CommandBarButton(string id)
        {
            Id = id;
            lock (defined) defined[id] = this;
        }

        /// <summary>The host drops the button's definition.</summary>
        public void Undefine()
        {
            lock (defined) if (FromID(Id) == this) defined.Remove(Id);
        }

        public static CommandBarButton FromID(string id)
        {
            lock (defined) return defined.TryGetValue(id, out CommandBarButton b) ? b : null;
        }

        /// <summary>The host refreshes the button; returns whether it is enabled.</summary>
        public bool UpdateUI()
        {
            UpdateCommandUIEventArgs e = new UpdateCommandUIEventArgs(Id);
            UpdateCommandUI?.Invoke(this, e);
            return e.Enabled;
        }

        /// <summary>The user clicks the button.</summary>
        public void Click() => RobotStudioAPI.RunOnMainThread(() => ExecuteCommand?.Invoke(this, new ExecuteCommandEventArgs(Id)));
    }
}
