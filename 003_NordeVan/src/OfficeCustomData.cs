/*
 * Base type for the add-in's per-document data, serialized to JSON and stored as the text of a
 * custom XML element named XMLTag, or PPTXMLTag for the presentation part. Subclasses define how
 * the data is written into a document and how URL and title are applied. The base holds server,
 * resource, role, locale, mode and document fields. Its helpers switch mode, shorten the document
 * URL and derive the server URL. createMode carries one of the MODE constants, and the helpers
 * compare against those values.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;

namespace NordeVan
{
    /// <summary>
    /// Exposes the type to COM callers.
    /// </summary>
    [ComVisible(true)]
    public abstract class OfficeCustomData
    {
        //Create a brand new template on the fly
        public const string MODE_CREATE_TEMPLATE = "rpt_build_tpl";
        // Edit an existing template
        public const string MODE_EDIT_TEMPLATE = "rpt_is_tpl";
        // Choose a template according to the context
        public const string MODE_CHOOSE_TEMPLATE = "rpt_fill_tpl";

        // Edit document (embedded) linked to X3 V6 data 
        public const string MODE_V6_DOC_EMBEDDED = "v6_doc_embedded";
        public const string MODE_V6_DOC = "v6_doc";
        public const string MODE_V6_DOC_DOWNLOAD = "v6_doc_download";
        public const string MODE_PLAIN_DOC = "plain_doc";

        // Mail merge create a new document
        public const string MODE_MAIL_MERGE_NEW_EMPTY_DOC = "1";
        // Mail merge create a new document based on word template
        public const string MODE_MAIL_MERGE_NEW_DOC_BY_WORD_TEMPLATE = "2";
        // Mail merge use template
        public const string MODE_MAIL_MERGE_USE_TEMPLATE = "3";

        // CUSTOM_XML_PART element name (Its actual data will be in JSON)
        public const string XMLTag = "SyracuseOfficeCustomData";
        /// <summary>
        /// The "//" prefix selects the element at any depth of the custom XML part.
        /// </summary>
        public const string XMLTagXPath = "//" + XMLTag;

        // CUSTOM_XML_PART element name for the custom part of ppt (Its actual data will be in JSON)
        public const string PPTXMLTag = "SyracusePptCustomData";
        public const string PPTXMLTagXPath = "//" + PPTXMLTag;

        /// <summary>
        /// Called by InitializeV6Doc after the fields are set, so implementations write the updated
        /// values.
        /// </summary>
        public abstract void writeDictionaryToDocument();
        public abstract void setDocumentUrlAddress(string url);
        public abstract void setDocumentTitleAddress(string title);

        /// <summary>
        /// Inserts the JSON text verbatim between the tags, so "{}" becomes "&lt;" + XMLTag +
        /// "&gt;{}&lt;/" + XMLTag + "&gt;".
        /// </summary>
        public static string ToXMLString(string jsonString)
        {
            return "<" + XMLTag + ">" + jsonString + "</" + XMLTag + ">";
        }

        public static string ToPPTXMLString(string jsonString)
        {
            return "<" + PPTXMLTag + ">" + jsonString + "</" + PPTXMLTag + ">";
        }

        public virtual string serverUrl { get; set; }
        public virtual string resourceUrl { get; set; }
        public virtual string syracuseRole { get; set; }
        public virtual string syracuseLocale { get; set; }
        public virtual string syracuseEndpoint { get; set; }
        public virtual string createMode { get; set; }
        /// <summary>
        /// Serialized under the JSON name "datasourcesAddress" instead of the property name.
        /// </summary>
        [JsonProperty("datasourcesAddress")]
        public virtual string datasources { get; set; }
        public virtual string documentUrl { get; set; }
        public virtual string docContent { get; set; }
        public virtual string documentTitle { get; set; }
        public virtual string layoutData { get; set; }
        public virtual string documentRepresentation { get; set; }
        public virtual string originalFileName { get; set; }
        public virtual string publishedDocumentJson { get; set; }
        public virtual string actionType { get; set; }
        public virtual string cookie { get; set; }


        /// <summary>
        /// The base returns null; overriding types may supply the document bytes.
        /// </summary>
        public virtual byte[] GetDocumentContent()
        {
            return null;
        }

        /// <summary>
        /// Not serialized; it is derived from resourceUrl each time it is read.
        /// </summary>
        [JsonIgnore]
        public bool IsDetailFacetType
        {
            get
            {
                // A null resourceUrl gives false instead of throwing.
                return resourceUrl != null && resourceUrl.Contains(".$details");
            }
        }

        /// <summary>
        /// Fields are assigned before writeDictionaryToDocument so the document receives the new
        /// server, URL and MODE_V6_DOC mode.
        /// </summary>
        public void InitializeV6Doc(string serverUrl, string documentUrl)
        {
            this.serverUrl = serverUrl;
            this.documentUrl = documentUrl;
            this.createMode = MODE_V6_DOC;
            writeDictionaryToDocument();
        }

        public void ValidateDocumentUrl()
        {
            if (!string.IsNullOrEmpty(documentUrl) && documentUrl.StartsWith("http"))
            {
                try
                {
                    Uri urlUri = new Uri(documentUrl);
                    documentUrl = urlUri.PathAndQuery;
                }
                catch { }
            }
        }

        public string GetWebServerUrl()
        {
            string url = this.serverUrl;
            if (string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(documentUrl))
            {
                url = (new Uri(documentUrl)).GetLeftPart(UriPartial.Authority);
            }
            return url;
        }
        public void InitChooseTemplate()
        {
            // Only the choose-template mode is converted; it clears URL and title and becomes a
            // plain document, and other modes are left as they are.
            if (createMode == MODE_CHOOSE_TEMPLATE)
            {
                this.documentUrl = "";
                this.documentTitle = "";
                createMode = MODE_PLAIN_DOC;
            }
        }
    }
}
