using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NordeVan.Tools;
using NordeVan.Sdata.SortFilter;
using NordeVan.Sdata;
using NordeVan.Administration;
using NordeVan.User;
using System.Web;
using Newtonsoft.Json.Converters;
using System.Web.UI;

namespace NordeVan.Sdata
{
    /// <summary>
    /// Used inside JResource => item|recordParentId
    /// </summary>
    public class SdataClob
    {
        /// <summary>
        /// Returns null when the token is null.
        /// </summary>
        public static SdataClob DeserializeJValue(JObject value)
        {
            return value?.ToObject<SdataClob>();
        }
        public string url { get; set; }
    }

    /// <summary>
    /// Used inside JResource => item|$attachment
    /// </summary>
    public class SdataBinary
    {
        public static SdataBinary DeserializeJValue(JObject value)
        {
            return value?.ToObject<SdataBinary>();
        }
        public string url { get; set; }
        public string contentType { get; set; }
        public string fileName { get; set; }
        public int length { get; set; }
    }

    /// <summary>
    /// Represent a transaction/query/collaboration 
    /// </summary>
    public class SdataDataSource
    {
        /// <summary>
        /// Manage data result possible rounding due to getting data on clerk client. Modify with care.
        /// </summary>
        public static int DEFAULT_FETCH_LIMIT = 1000;

        public const string DSNAME_PREFIX = "Sage.X3.DS";
        /// <summary>
        /// Length limit for titles.
        /// </summary>
        public const int TITLE_MAX_LENGTH = 29;

        public SdataDataSource()
        {
            pager = new SdataPager();
        }

        /// <summary>
        /// The URL of the result that contains the response to the request, if any. It defines the content of data that will be available in these Values (response content).
        /// </summary>
        [JsonProperty("$url")]
        public string url { get; set; }
        /// <summary>
        /// The unique ID of the response, that can be used to obtain the response (response status).
        /// </summary>
        [JsonProperty("$uuid")]
        public string uuid { get; set; }
        /// <summary>
        /// Target SDATA application name (Bill of material)
        /// </summary>
        public string application { get; set; }
        /// <summary>
        /// Target SDATA contract (X3)
        /// </summary>
        public string contract { get; set; }
        /// <summary>
        /// Exposed DataSource name
        /// </summary>
        public string dsName { get; set; }
        /// <summary>
        /// Exposed DataSource SDATA endpoint
        /// </summary>
        public string endpoint { get; set; }
        public string entity { get; set; }
        public bool fetchAll { get; set; }
        public int fetchLimit { get; set; }
        /// <summary>
        /// Request option
        /// </summary>
        public bool fullRefresh { get; set; }
        public string filter { get; set; }
        public string representation { get; set; }
        public string server { get; set; }
        /// <summary>
        /// Reference template title, used as first header for data displayed..
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// Sort and filter object property
        /// </summary>
        public SdataPager pager{ get; set; }
        /// <summary>
        /// Paging setting managed by SData since data are descoped
        /// </summary>
        public SdataPager requestPager { get; set; }

        [JsonIgnore]
        public string CreateMode { get; set; } // Template field
        [JsonIgnore]
        public bool IsClassicDatasource { get; set; } // Determine if collaboration dataset is classic or not
        [JsonIgnore]
        public string OfficeName
        {
            get
            {
                // Computed once from dsName and cached; OnEntityChanged and a new dsName in
                // ParseUrl clear the cache.
                if (string.IsNullOrEmpty(_officeName) && !string.IsNullOrEmpty(dsName))
                    _officeName = OfficeCodeChecker.EncodeRangePrefix(this.dsName);
                return _officeName;
            }
        }
        [JsonIgnore]
        public bool isX3Datasource
        {
            // Any contract other than "collaboration" counts as X3, including null.
            get { return (contract != "collaboration"); }
        }

        /// <summary>
        /// Page representation url:
        /// html/main.html?profile=runtimepage#Collaboration(representation='representation_5D261CE5D56C1FD64B4464C08461DD6B', idReference='WMI.MODIFY') 
        /// </summary>
        public string MakePageRepresentationUrl(string relativeRepresentationUrl = "")
        {
            System.UriBuilder uriBuilder = new UriBuilder(Session.instance.MakeUrl("syracuse-main/html/main.html"));
            string url;
            // Build page representation
            if (relativeRepresentationUrl.IndexOf("/trans/") >= 0)
                url = relativeRepresentationUrl;
            else
            {
                // http://localhost:8124/syracuse-main/html/main.html?url=/sdata/syracuse/collaboration/syracuse/representation_E2B8135FBDD8034A8E55CF17C3D3BD1A
                url = Session.instance.MakeUrl("sdata/" + application + "/" + contract + "/" + endpoint);
                if (!string.IsNullOrEmpty(url))
                    url += relativeRepresentationUrl;
            }
            // Add url entry to query
            System.Collections.Specialized.NameValueCollection queryParameters = HttpUtility.ParseQueryString(uriBuilder.Query);
            // The target URL is passed as a "url" query parameter and is encoded by the
            // collection's ToString.
            queryParameters.Add("url", url);
            uriBuilder.Query = queryParameters.ToString();

            url = uriBuilder.Uri.ToString();
            return url;
        }

        /// <summary>
        /// Parse url with sdata spec, url can be relative like '/sdata/application/transaction/endpoint'
        /// </summary>
        public SdataUrl ParseUrl(string url = null)
        {
            if (string.IsNullOrEmpty(url))
                url = this.url;
            if (string.IsNullOrEmpty(url))
                return null;

            SdataUrl instance = new SdataUrl(url, server);
            if (instance.Uri == null)
                entity = "";
            else
            {
                this.url = instance.Uri.PathAndQuery;
                // dsName is rebuilt only when the entity or representation changed, so an
                // unchanged source keeps its name; a missing representation counts as unchanged.
                if (entity != instance.Entity || instance.Representation.IndexOf(representation ?? "") < 0)
                {
                    entity = instance.Entity;
                    representation = instance.RepresentationName;
                    dsName = "Sage.X3.DS."+ endpoint + "_" + entity;
                    this._officeName = "";
                    this.validateDSName();
                }
            }
            return instance;
        }

        protected string _officeName;
        protected virtual void validateDSName() { }

        public void SetEndpoint(EndpointEntity endpoint, bool resetEntitySetting = true)
        {
            this.application = endpoint.application;
            this.contract = endpoint.contract;
            this.endpoint = endpoint.dataset;
            // Passing false keeps the entity, title and filter but still resets the pager.
            OnEntityChanged(resetEntitySetting);
        }

        public virtual void OnEntityChanged(bool resetEntitySetting = true)
        {
            if (resetEntitySetting)
            {
                dsName = "";
                this._officeName = "";
                title = "";
                entity = "";
                representation = "";
                filter = "";
            }
            InitializePager();
        }

        public void InitializePager()
        {
            // Sort and filter are reset and requestPager is cleared on every entity change.
            pager = new SdataPager();
            requestPager = null;
        }

        protected string _sdataSort;
    }

    /// <summary>
    /// Used to manage structure X3 metadata 
    /// </summary>
    public class SdataField
    {
        /// <summary>
        /// officeCode is used as record field key (SortFilter feature)
        /// </summary>
        private string _officeCode;
        private string _valueType;
        public SdataField()
        {
            // The type is always STRING after construction; type is null at this point, so the
            // check always passes.
            if (string.IsNullOrEmpty(this.type))
                this.type = SdataFieldType.STRING;
        }
        /// <summary>
        /// Creation
        /// </summary>
        public SdataField(string code, string title) : this()
        {
            this.code = code;
            this.title = title;
            this.filterable = true;
            this.sortable = true;
        }

        public string code { get; set; }
        /// <summary>
        /// Collaboration link URL template like '/syracuse-main/html/main.html?url=/sdata/syracuse/collaboration/syracuse/representation_2780C34CA2BCA85B5A67EB4303A22B82&modal=true&representationUrl=%7BrepresentationUrl%7D&jscontext=%7Bjscontext%7D'
        /// </summary>
        public string format { get; set; }
        public int? scale { get; set; }
        [JsonIgnore]
        public string OfficeCode
        {
            get
            {
                // Cached from code when first read; a later change of code does not update it.
                if (string.IsNullOrEmpty(_officeCode) && !string.IsNullOrEmpty(this.code))
                    _officeCode = OfficeCodeChecker.GetCompatibleValue(this.code);
                return _officeCode;
            }
        }
        [JsonIgnore]
        public string QueryCode
        {
            get
            {
                // Reference fields are queried through valueField when it is set.
                if (string.IsNullOrEmpty(this.valueField))
                    return this.code;
                else
                    return this.valueField;
            }
        }
        /// <summary>
        /// Office code title
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// X3 data type
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// X3 meaning type (reference type to)
        /// </summary>
        public string valueType
        {
            get
            {
                    // Falls back to type when no meaning type is set.
                    if (string.IsNullOrEmpty(this._valueType))
                        return type;
                    return _valueType;
            }
            set
            {
                _valueType = value;
            }
        }
        /// <summary>
        /// A field can be holder of a Reference, ValueField define the X3 X3 FieldName to retrieve value from 'http://localhost:8124/sdata/syracuse/collaboration/syracuse/representation_2780C34CA2BCA85B5A67EB4303A22B82/?count=1000&startIndex=1&filter=@2017-09-23@&filterKey=LNK1.BPLDAT&representation=representation_5D261CE5D56C1FD64B4464C08461DD6B'
        /// </summary>
        public string valueField { get; set; }
        /// <summary>
        /// Used for amount and unitPrice, amountWithTX since they required a Symbol
        /// </summary>
        public string unitField { get; set; }
        public bool filterable { get; set; }

        /// <summary>
        /// Case filters UPPER('a') Like '%A%' or S_INT Like '%123%'. Else get record filter only:  UPPER(field) Like '%A%'
        /// </summary>
        public bool filterableUpper { get; set; }
        public bool sortable { get; set; }
        /// <summary>
        /// Optional ID detail used for blob
        /// </summary>
        public string detailKey { get; set; }
        /// <summary>
        /// Optional URL detail used for blob
        /// </summary>
        public string detailUrl { get; set; }
        public string GetTitle()
        {
            if (!string.IsNullOrEmpty(title))
            {
                return title;
            }
            return code;
        }
        /// <summary>
        /// Complex type fields, keys are x3 {code}
        /// </summary>
        public SdataFieldDict fields { get; set; }
        public SdataField listItemField { get; set; } // List item template
        public string container { get; set; } // fill id (if exist)
        public bool hidden { get; set; }
        public Dictionary<string, string> choiceEnum { get; set; }
    }

    /// <summary>
    /// Children fields for complex type. Key is X3 {code}
    /// </summary>
    public class SdataFieldDict : Dictionary<string, SdataField>
    {
        public SdataField GetField(string key)
        {
            if (!ContainsKey(key))
                return null;
            return this[key];
        }
        public SdataField GetFieldByOfficeCode(string officeCode)
        {
            foreach (var item in this)
            {
                // Linear scan; the first match wins if two codes encode to the same office code.
                if (item.Value.OfficeCode == officeCode)
                    return item.Value;
            }
            return null;
        }
    }

    /// <summary>
    /// Used for field creation
    /// </summary>
    public static class SdataFieldType
    {
        public const string STRING = "application/x-string"; // Office = "application/x-string"
        public const string CHOICE = "application/x-choice";
        public const string REFERENCE = "application/x-reference";
        public const string BOOLEAN = "application/x-boolean";
        public const string INTEGER = "application/x-integer";
        public const string DECIMAL = "application/x-decimal";
        public const string QUANTITY = "application/x-quantity";
        public const string DATE = "application/x-date";
        public const string DATETIME = "application/x-datetime";
        public const string TIME = "application/x-time";
        public const string IMAGE = "application/x-image";
        public const string IMAGE_SHORT = "image";
        public const string ARRAY = "application/x-array";
        public const string GRAPH = "application/x-graph";
        public const string BINARY = "application/x-binary";
        public const string DOCUMENT = "application/x-document"; // Office type
        public const string TEXT_HTML = "text/html"; // Office type
        public const string TEXT_RTF = "text/rtf"; // Office type
        public const string TEXT_PLAIN = "text/plain"; // Office type

        public static bool IsBlob(string type)
        {
            // Only the document and text types count as blobs; BINARY and IMAGE do not.
            if (type == DOCUMENT || type == TEXT_HTML || type == TEXT_RTF || type == TEXT_PLAIN)
                return true;
            return false;
        }
    }
}
