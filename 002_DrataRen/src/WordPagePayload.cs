using NordeVan.Sdata;
using System.Collections.Generic;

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
    }

    public class WordPagePayload : SdataPagePayLoad<SdataDataSource, WordRecordData> { }

}
