/*
 * Locale preference entity with a code and a computed display label.
 */
using Newtonsoft.Json;
using NordeVan.Administration;

namespace NordeVan
{
    public class LocalePreferenceEntity : AdminEntity
    {
        public string code { get; set; }

        /// <summary>
        /// Not serialized; it joins code and the inherited description, so "fr-FR" and "French"
        /// give "fr-FR - French".
        /// </summary>
        [JsonIgnore]
        public string fullDescription
        {
            get
            {
                return this.code + " - " + this.description;
            }
        }
    }
}
