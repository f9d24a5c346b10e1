namespace EldeDex
{
    /// <summary>
    /// The part the add-in runtime generates: the host application, the ribbon collection and the
    /// start and end calls the runtime makes.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        internal Microsoft.Office.Interop.Excel.Application Application;

        public event System.EventHandler Startup;
        public event System.EventHandler Shutdown;

        public ThisAddIn(Microsoft.VisualStudio.Tools.Office.AddinFactory factory, Microsoft.Office.Interop.Excel.Application application)
        {
            Globals.Factory = factory;
            Globals.ThisAddIn = this;
            Globals.Ribbons = new ThisRibbonCollection(factory.GetRibbonFactory());
            this.Application = application;
            this.InternalStartup();
        }

        /// <summary>The runtime asks for the ribbons before it starts the add-in.</summary>
        public Microsoft.Office.Tools.Ribbon.RibbonBase[] CreateRibbonObjects()
        {
            return new Microsoft.Office.Tools.Ribbon.RibbonBase[] { new Ribbon() };
        }

        public void OnStartup() { this.Startup?.Invoke(this, System.EventArgs.Empty); }

        public void OnShutdown() { this.Shutdown?.Invoke(this, System.EventArgs.Empty); }
    }

    internal sealed partial class Globals
    {
        private Globals() { }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.VisualStudio.Tools.Office.AddinFactory Factory { get; set; }

        internal static ThisRibbonCollection Ribbons { get; set; }
    }
}
