/*
 * Holds the cell address of each stored setting, and Validate supplies a default address for any
 * that is null or empty. ReservedSheet serializes an instance as JSON into A1 and reads every
 * setting through these addresses.
 */
namespace EldeDex
{
    public class ReservedSheetMap
    {
        /// <summary>
        /// ReservedSheet reads and writes the JSON at the literal "A1", not through this constant
        /// or dictionnaryAddress, so changing either does not move the map.
        /// </summary>
        public const string DICTIONARY_ADDRESS = "A1";

        // Map of all parameters stored in a reserved Excel sheet, by their addresses in the sheet
        public string dictionnaryAddress { get; set; }

        // Server connection
        public string serverUrlAddress { get; set; }

        // Document connection
        public string documentUrlAddress { get; set; }
        public string documentTitleAddress { get; set; }

        // Used data sources
        public string datasourcesAddress { get; set; }

        // Server info
        public string SIParametersAddress { get; set; }

        // Syracuse parameters
        public string syracuseRole { get; set; }
        public string syracuseLocale { get; set; }
        public string syracuseEndpoint { get; set; }

        /// <summary>
        /// Only null or empty values are replaced, so addresses read from JSON are kept. For
        /// example, a map with serverUrlAddress "B2" and nothing else keeps B2 and gets A3 for
        /// documentUrlAddress, A5 for datasourcesAddress, and so on.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(dictionnaryAddress)) dictionnaryAddress = DICTIONARY_ADDRESS;
            if (string.IsNullOrEmpty(serverUrlAddress)) serverUrlAddress = "A2";
            if (string.IsNullOrEmpty(documentUrlAddress)) documentUrlAddress = "A3";
            if (string.IsNullOrEmpty(documentTitleAddress)) documentTitleAddress = "A4";
            if (string.IsNullOrEmpty(datasourcesAddress)) datasourcesAddress = "A5";
            if (string.IsNullOrEmpty(SIParametersAddress)) SIParametersAddress = "A6";
            if (string.IsNullOrEmpty(syracuseRole)) syracuseRole = "A8";
            if (string.IsNullOrEmpty(syracuseLocale)) syracuseLocale = "A9";
            if (string.IsNullOrEmpty(syracuseEndpoint)) syracuseEndpoint = "A10";
        }

    }
}
