namespace DrataRen
{
    /// <summary>
    /// The part the add-in runtime generates: the host application, the task panes and the start
    /// and end calls the runtime makes.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        internal Microsoft.Office.Interop.Word.Application Application;

        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;

        public event System.EventHandler Startup;
        public event System.EventHandler Shutdown;

        public ThisAddIn(Microsoft.VisualStudio.Tools.Office.AddinFactory factory, Microsoft.Office.Interop.Word.Application application)
        {
            Globals.Factory = factory;
            Globals.ThisAddIn = this;
            this.Application = application;
            this.CustomTaskPanes = new Microsoft.Office.Tools.CustomTaskPaneCollection();
            this.InternalStartup();
        }

        public void OnStartup() { this.Startup?.Invoke(this, System.EventArgs.Empty); }

        public void OnShutdown() { this.Shutdown?.Invoke(this, System.EventArgs.Empty); }
    }

    internal sealed partial class Globals
    {
        private Globals() { }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.VisualStudio.Tools.Office.AddinFactory Factory { get; set; }
    }
}
