/*
 * Looks up localized strings by key through the static Get, which reads the shared instance;
 * constructing one also replaces and loads the NordeVan string set.
 */
namespace EldeDex
{
    using Microsoft.Office.Interop.Excel;
    using NordeVan;
    using NordeVan.Tools;

    public class SageExcelStrings : LocaleStringsManager
    {
        public static string Get(string key) => instance.GetValue(key);

        /// <summary>
        /// Must be assigned before any Get call, because the constructor does not set it.
        /// </summary>
        public static SageExcelStrings instance;
        public SageExcelStrings()
        {
            NordeVanStrings.instance = new NordeVanStrings();
            Load();
        }

        public override void Load(string code = null)
        {
            NordeVanStrings.instance.Load(code);
            base.Load(System.Reflection.Assembly.GetExecutingAssembly(), code);
        }
    }
}
