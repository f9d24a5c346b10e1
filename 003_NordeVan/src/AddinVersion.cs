/*
 * Version strings for the two add-in builds, both set to the same value.
 */
namespace NordeVan
{
    public static class AddinVersion
    {
        public static string Office = "1.12.0014";
        public static string Outlook = "1.12.0014";
    }
}
