namespace NordeVan.Properties
{
    /// <summary>
    /// Strongly typed access to Properties/Resources.resx, as the resource generator writes it.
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
                    resourceMan = new System.Resources.ResourceManager("NordeVan.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap search
        {
            get
            {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("search", Culture);
            }
        }
    }
}
