namespace DrataRen.Properties
{
    /// <summary>
    /// Strongly typed access to Properties/Resources.resx (the ribbon's and the task pane's images), as the resource generator writes it.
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
                    resourceMan = new System.Resources.ResourceManager("DrataRen.Properties.Resources", typeof(Resources).Assembly);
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

        internal static System.Drawing.Bitmap preview
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("preview", Culture); }
        }

        internal static System.Drawing.Bitmap designForm
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("designForm", Culture); }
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

        internal static System.Drawing.Bitmap mailmerge
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("mailmerge", Culture); }
        }

        internal static System.Drawing.Bitmap edit
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("edit", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_string
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_string", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_decimale
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_decimale", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_datetime
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_datetime", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_date
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_date", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_boolean
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_boolean", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_choice
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_choice", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_image
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_image", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_collection
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_collection", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_graph
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_graph", Culture); }
        }

        internal static System.Drawing.Bitmap s_aw_light_vignette
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("s_aw_light_vignette", Culture); }
        }
    }
}
