/*
 * Loads localized UI strings from JSON files embedded in an assembly and returns them by key. Load
 * always reads the default "en" dictionary first. It then overlays entries for the requested code,
 * or for that code's language part when the full code has no resource, so keys missing from a
 * translation keep their default text. GetValue reads from the merged dictionary.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace NordeVan
{
    public class LocaleStringsManager
    {
        private const string DEFAULT_CODE = "en";
        public Dictionary<string, string> Strings { get; set; }
        public string CurrentCode { get; set; }
        public string Name { get; set; }


        /// <summary>
        /// Load must run first, because Strings is only assigned there; an unknown key gives an
        /// empty string instead of throwing.
        /// </summary>
        public string GetValue(string key)
        {
            if (Strings.ContainsKey(key) == false)
            {
                return "";
            }
            else
            {
                return Strings[key];
            }
        }

        /// <summary>
        /// Uses the assembly that contains this code, so resources are looked up next to this class
        /// unless a subclass overrides.
        /// </summary>
        public virtual void Load(string code = null)
        {
            Load(Assembly.GetExecutingAssembly(), code);
        }

        public void Load(Assembly assembly, string code = null)
        {
            if (string.IsNullOrEmpty(code))
            {
                code = DEFAULT_CODE;
            }

            // The comparison uses the code as passed, before lowercasing, so a repeat call with
            // the same text skips reloading entirely.
            if (CurrentCode == code)
            {
                return;
            }

            CurrentCode = code.ToLower();

            // Name must be set before any LoadDictionary call, since the resource name is built
            // from it; "Foo, Version=…" yields "Foo".
            Name = assembly.FullName.Split(',')[0];

            Strings = LoadDictionary(assembly, DEFAULT_CODE);
            if (Strings == null)
            {
                Strings = new Dictionary<string, string>();
            }

            if (CurrentCode != DEFAULT_CODE)
            {
                var dict = LoadDictionary(assembly, CurrentCode);
                if (dict == null)
                {
                    // For "fr-ca" with no resource, this tries "fr"; a code with no dash or a
                    // language of "en" is not retried because the base is already loaded.
                    var coarseCode = CurrentCode.Split('-')[0];
                    if (coarseCode != CurrentCode && coarseCode != DEFAULT_CODE)
                    {
                        dict = LoadDictionary(assembly, coarseCode);
                    }
                }

                if (dict != null)
                {
                    foreach (var kvp in dict)
                    {
                        // The indexer overwrites default entries and adds new keys, so the overlay
                        // wins on duplicates.
                        Strings[kvp.Key] = kvp.Value;
                    }
                }
            }
        }

        private Dictionary<string, string> LoadDictionary(Assembly assembly, string code)
        {
            // With Name "Foo" and code "fr" this looks for "Foo.Resources.Foo-fr.json"; a missing
            // resource returns null rather than throwing.
            string resourceName = string.Format("{0}.Resources.{0}-{1}.json", Name, code);
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
                }
            }
        }
    }
}
