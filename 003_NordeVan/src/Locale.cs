/*
 * Plain locale record holding a name and its native and English display names.
 */
namespace NordeVan
{
    public class Locale
    {
        public string name { get; set; }
        public string nativeName { get; set; }
        public string englishName { get; set; }
    }
}
