using NordeVan.Sdata;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace DrataRen
{

    /// <summary>
    /// A record as a field-code-to-value map; GetDataValue returns null for absent codes instead of
    /// throwing.
    /// </summary>
    public class WordRecordData
        : Dictionary<string, object>
    {
        public object GetDataValue(string key)
        {
            if (this.ContainsKey(key))
                return this[key];
            return null;
        }

        /// <summary>
        /// The records of a list value as the server result holds them (an array of objects), or the
        /// list itself; an empty list for null.
        /// </summary>
        public static List<WordRecordData> DeserializeList(object value)
        {
            if (value is List<WordRecordData> list)
                return list;
            if (value is JArray array)
                return array.Select(item => item.ToObject<WordRecordData>()).ToList();
            return new List<WordRecordData>();
        }
    }

    public class WordPagePayload : SdataPagePayload<SdataDataSource, WordRecordData> { }

}
