// Stand-in for Microsoft.Office.Tools.Ribbon (the add-in runtime's ribbon): tabs, groups and buttons that hold their state.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public partial class RibbonControlEventArgs : EventArgs
    {
    }

    /// <summary>Creates the ribbon's controls and keeps the ribbons built with it.</summary>
    public partial class RibbonFactory
    {
        internal readonly List<RibbonBase> Ribbons = new List<RibbonBase>();

        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonToggleButton CreateRibbonToggleButton() => new RibbonToggleButton();
    }

    public partial class RibbonComponent : Component
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Visible { get; set; } = true;
        /// <summary>
        /// These three do nothing here, and the same holds for SuspendLayout and ResumeLayout on
        /// the ribbon itself; the add-in runtime's ribbon holds back its layout between
        /// SuspendLayout and ResumeLayout and lays the controls out on PerformLayout.
        /// </summary>
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public partial class RibbonControl : RibbonComponent
    {
        public bool Enabled { get; set; } = true;
    }

    public partial class RibbonTab : RibbonComponent
    {
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public partial class RibbonGroup : RibbonComponent
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public partial class RibbonButton : RibbonControl
    {
        public RibbonControlSize ControlSize { get; set; }
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public event RibbonControlEventHandler Click;

        /// <summary>Clicks the button as the user would; a disabled or hidden button does nothing.</summary>
        public virtual void PerformClick()
        {
            if (Enabled && Visible) Click?.Invoke(this, new RibbonControlEventArgs());
        }
    }

    public partial class RibbonToggleButton : RibbonButton
    {
        public bool Checked { get; set; }

        public override void PerformClick()
        {
            if (!Enabled || !Visible) return;
            Checked = !Checked;
            base.PerformClick();
        }
    }

    public partial class RibbonBase : Component
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public IRibbonUI RibbonUI { get; } = new RibbonUI();
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }

        /// <summary>The tab, group or control of that name, or null.</summary>
        public RibbonComponent FindControl(string name)
        {
            IEnumerable<RibbonComponent> all = Tabs.Cast<RibbonComponent>()
                .Concat(Tabs.SelectMany(t => t.Groups))
                .Concat(Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items));
            return all.FirstOrDefault(c => c.Name == name);
        }
    }

    public partial class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;
        protected RibbonCollectionBase(RibbonFactory factory) { this.factory = factory; }
        protected T GetRibbon<T>() where T : RibbonBase => factory.Ribbons.OfType<T>().FirstOrDefault();
    }
}
