using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NordeVan.Sdata.SortFilter;

namespace EldeDex
{
    /// <summary>
    /// Ordering by Field name
    /// </summary>
    public class OrderbyCriteria
    {
        /// <summary>
        /// New criteria start ascending, so a criterion built without an explicit direction still
        /// sorts.
        /// </summary>
        public OrderbyCriteria()
        {
                order = NordeVan.Sdata.SortFilter.SortOperator.asc;
        }

        /// <summary>
        /// Serialized under the "$uuid" key rather than the property name.
        /// </summary>
        [JsonProperty("$uuid")]
        /// <summary>
        ///  composite uniqueIdentifier
        /// </summary>        
        public String uuid { get; set; }

        /// <summary>
        ///  column or value to use to order the result (it generates the $orderby query)
        /// </summary>
        public String name { get; set; }

        /// <summary>
        ///  column title used in the user interface
        /// </summary>
        public String title { get; set; }

        /// <summary>
        /// Sorting direction 
        /// possible value: 
        ///  "asc" - ascending,
        ///  value to use to order the result (it generates the $sort query)
        ///  "desc" - descending,
        ///  "none" - none,       
        /// </summary>
        public String order { get; set; }
    }

    /// <summary>
    /// CVG server template
    /// </summary>
    public class ExcelCvgDataset
    {
        /// <summary>
        /// Both fields hold JSON text that Load parses a second time; proto describes the fields
        /// and data holds the rows.
        /// </summary>
        public string proto;
        public string data;
    }

    /// <summary>
    /// CVG report field
    /// </summary>
    public class ExcelCvgField
    {
        /// <summary>
        /// A unique report field Id for unique searches
        /// </summary>
        [JsonProperty("_name")]
        public string Name { get; set; }

        /// <summary>
        /// The CVG original field name
        /// </summary>
        [JsonProperty("_orgName")]
        public string OrgName { get; set; }

        /// <summary>
        /// The title of the field, normally used for the column names
        /// </summary>
        [JsonProperty("_title")]
        public string Title { get; set; }

        /// <summary>
        /// The dataset type, like string, sequence, image etc.
        /// </summary>
        [JsonProperty("_type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// CVG Dataset cantainer for excel interface built in server side script
    /// </summary>
    public class ExcelCvgContent
    {
        /// <summary>
        /// Dataset FROM REPORT
        /// </summary>
        public ExcelCvgDataset Dataset { get; set; }

        /// <summary>
        /// Dataset proto
        /// </summary>
        public List<ExcelCvgField> Fields { get; set; }

        /// <summary>
        /// One inner list per row, holding cell values in the same order as the field list.
        /// </summary>
        public List<List<string>> Resources { get; set; }

        /// <summary>
        /// Returns null when either proto or data is empty or when any parse fails; a failure is
        /// logged rather than thrown, so callers must check for null.
        /// </summary>
        public static ExcelCvgContent Load(String xmlNodeData)
        {
            ExcelCvgContent excelCvgContent = new ExcelCvgContent();
            try
            {
                excelCvgContent.Dataset = Newtonsoft.Json.JsonConvert.DeserializeObject<ExcelCvgDataset>(xmlNodeData);
                // If the outer JSON is the literal null, Dataset is null here and the exception
                // falls to the catch, which also yields null.
                if (!String.IsNullOrEmpty(excelCvgContent.Dataset.proto) &&
                    !String.IsNullOrEmpty(excelCvgContent.Dataset.data))
                {
                    excelCvgContent.Fields = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ExcelCvgField>>(excelCvgContent.Dataset.proto);
                    excelCvgContent.Resources = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<string>>>(excelCvgContent.Dataset.data);
                    if (NordeVan.Tools.AddinLog.instance.Enabled)
                    {
                        NordeVan.Tools.AddinLog.instance.LogInfo("ExcelCvgContent load " + " proto" + excelCvgContent.Dataset.proto);
                        NordeVan.Tools.AddinLog.instance.LogInfo("ExcelCvgContent load " + " data" + excelCvgContent.Dataset.data);
                    }
                    return excelCvgContent;
                }
                else
                {
                    if (NordeVan.Tools.AddinLog.instance.Enabled)
                    {
                        NordeVan.Tools.AddinLog.instance.LogInfo("ExcelCvgContent load " + " noCvgContent");
                    }
                }
            }
            catch (Exception exp)
            {
                NordeVan.Tools.AddinLog.instance.LogError("ExcelCvgContent load failed " + exp.Message);
                Console.WriteLine(exp.Message);
            }
            return null;
        }
    }
}
