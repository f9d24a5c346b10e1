// Stand-in for Microsoft.Office.Tools (the add-in runtime): task panes shown in a window of their own, and the add-in factory.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    /// <summary>A task pane: its UserControl lives in a tool window of its own, shown while Visible.</summary>
    public partial class CustomTaskPane : IDisposable
    {
        internal readonly Form Window;

        internal CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Window = new Form { Text = title, ClientSize = new Size(Math.Max(control.Width, 300), Math.Max(control.Height, 500)), ShowInTaskbar = false };
            control.Dock = DockStyle.Fill;
            Window.Controls.Add(control);
            Window.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Visible = false; } };
        }

        public UserControl Control { get; }
        public event EventHandler VisibleChanged;

        public bool Visible
        {
            get { return Window.Visible; }
            set
            {
                if (value == Window.Visible) return;
                if (value) Window.Show(); else Window.Hide();
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose() { Window.Controls.Clear(); Window.Dispose(); }
    }

    public partial class CustomTaskPaneCollection
    {
        internal readonly List<CustomTaskPane> Panes = new List<CustomTaskPane>();

        public CustomTaskPane Add(UserControl control, string title)
        {
            var pane = new CustomTaskPane(control, title);
            Panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            customTaskPane.Dispose();
            return Panes.Remove(customTaskPane);
        }
    }
}

namespace Microsoft.VisualStudio.Tools.Office
{
    /// <summary>What the runtime hands the add-in's generated Globals.Factory: the ribbon factory.</summary>
    public partial class AddinFactory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();
        public RibbonFactory GetRibbonFactory() => ribbonFactory;
    }
}
