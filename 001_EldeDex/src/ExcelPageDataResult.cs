using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NordeVan.Sdata;

namespace EldeDex
{
    /// <summary>
    /// Each record maps a field code to its raw value as returned by the server.
    /// </summary>
    public class ExcelPageDataResult
    {
        /// <summary>
        /// SData query Result containing fetched data.
        /// </summary>
        public List<Dictionary<string, Object>> resources { get; set; }
    }
}
