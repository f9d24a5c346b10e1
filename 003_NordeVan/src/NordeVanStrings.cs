namespace NordeVan
{
    public class NordeVanStrings : LocaleStringsManager
    {
        // NordeVanStrings is loaded outside of static context. Otherwise, it would throw exception if locale file is not in the manifest
        public static NordeVanStrings instance;

        /// <summary>
        /// Get localized value for an addin String 
        /// </summary>
        /// <param name="key">A string identifier</param>
        /// <returns></returns>
        public static string Get(string key)
        {
            // instance must be assigned before the first call, or this throws
            // NullReferenceException.
            return instance.GetValue(key);
        }
    }
}
