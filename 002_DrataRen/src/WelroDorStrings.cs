using NordeVan;

namespace DrataRen
{
    /// <summary>
    /// Localized strings of this add-in; loading it also loads the NordeVan strings, so both come
    /// from the same language code.
    /// </summary>
    public class WelroDorStrings: LocaleStringsManager
    {
        public static WelroDorStrings instance;
        /// <summary>
        /// The static instance must be set before Get is called.
        /// </summary>
        public static string Get(string key)
        {
            return instance.GetValue(key);
        }

        public WelroDorStrings()
        {
            NordeVanStrings.instance = new NordeVanStrings(); // load the NordeVanStrings constant strings
            this.Load(); // loading this object loads all strings
        }

        /// <summary>
        /// The NordeVan strings are reloaded with the same code so both sets switch language
        /// together.
        /// </summary>
        public override void Load(string code = null)
        {
            NordeVan.NordeVanStrings.instance.Load(code); // load the NordeVanStrings constant string
            base.Load(System.Reflection.Assembly.GetExecutingAssembly(), code);
        }
    }
}
