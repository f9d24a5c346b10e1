namespace EldeDex.Properties
{
    /// <summary>
    /// Strongly typed access to Properties/Resources.resx (the ribbon's images), as the resource generator writes it.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("EldeDex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap connect
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("connect", Culture); }
        }

        internal static System.Drawing.Bitmap logout
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("logout", Culture); }
        }

        internal static System.Drawing.Bitmap settings
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("settings", Culture); }
        }

        internal static System.Drawing.Bitmap refreshData
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("refreshData", Culture); }
        }

        internal static System.Drawing.Bitmap datasourceSettings
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("datasourceSettings", Culture); }
        }

        internal static System.Drawing.Bitmap moveToFirst
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("moveToFirst", Culture); }
        }

        internal static System.Drawing.Bitmap moveToPrevious
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("moveToPrevious", Culture); }
        }

        internal static System.Drawing.Bitmap moveToNext
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("moveToNext", Culture); }
        }

        internal static System.Drawing.Bitmap moveToLast
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("moveToLast", Culture); }
        }

        internal static System.Drawing.Bitmap save
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("save", Culture); }
        }

        internal static System.Drawing.Bitmap sauvegarder
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("sauvegarder", Culture); }
        }

        internal static System.Drawing.Bitmap sauvegarder2
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("sauvegarder2", Culture); }
        }

        internal static System.Drawing.Bitmap edit
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("edit", Culture); }
        }
    }
}
