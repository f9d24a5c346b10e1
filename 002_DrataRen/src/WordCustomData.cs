/*
 * Holds a Word document's add-in settings, which are stored as JSON text inside a custom XML part
 * of the document. The constructor parses that text twice. The first pass produces a raw
 * dictionary, which keeps keys that have no property, such as the per-collection mapped row keys.
 * The second pass produces a typed object whose values are copied onto this instance.
 * RefreshDictionary puts the current property values back into the dictionary, and
 * writeDictionaryToDocument serializes it into the page's XML node. GetDocumentContent saves the
 * Word document through temporary files to get its bytes, and Remove deletes the first part
 * holding the settings node.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NordeVan;
using NordeVan.Connection;
using NordeVan.Sdata;
using NordeVan.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System.Runtime.InteropServices;

namespace DrataRen
{
    [ComVisible(true)]
    public class WordCustomData : OfficeCustomData
    {
        [JsonIgnore]
        public WordPage Page { get; set; }

        [JsonIgnore]
        public Document WordDoc { get; set; }

        [JsonIgnore]
        public Dictionary<String, Object> Dictionary { get; set; }

        /// <summary>
        /// With null or empty text, the properties keep their defaults and Dictionary starts empty.
        /// Otherwise both parses read the same text, so extra keys survive until the next write,
        /// because RefreshDictionary only overwrites its fixed keys.
        /// </summary>
        public WordCustomData(String xmlNodeText = null)
        {
            if (!String.IsNullOrEmpty(xmlNodeText))
            {
                Dictionary = JsonConvert.DeserializeObject<Dictionary<String, Object>>(xmlNodeText);
                WordCustomData cdata = JsonConvert.DeserializeObject<WordCustomData>(xmlNodeText);
                this.serverUrl = cdata.serverUrl;
                this.resourceUrl = cdata.resourceUrl;
                this.syracuseRole = cdata.syracuseRole;
                this.syracuseLocale = cdata.syracuseLocale;
                this.syracuseEndpoint = cdata.syracuseEndpoint;
                this.createMode = cdata.createMode;
                this.datasources = cdata.datasources;
                // The URL check runs on the parsed copy before documentUrl is copied, so this
                // instance receives the value as that call leaves it.
                cdata.ValidateDocumentUrl();
                this.documentUrl = cdata.documentUrl;
                this.docContent = cdata.docContent;
                this.documentTitle = cdata.documentTitle;
                this.layoutData = cdata.layoutData;
                this.documentRepresentation = cdata.documentRepresentation;
                this.originalFileName = cdata.originalFileName;
                this.publishedDocumentJson = cdata.publishedDocumentJson;
                this.actionType = cdata.actionType;
                this.cookie = cdata.cookie;
                // Defaults are filled only after every value has been copied. An empty create mode
                // becomes plain-document mode.
                if(String.IsNullOrEmpty(this.createMode))
                {
                    this.createMode = OfficeCustomData.MODE_PLAIN_DOC;
                }
                // A missing title falls back to the original file name only in template-editing
                // and template-based mail-merge modes; other modes keep the empty title.
                if (String.IsNullOrEmpty(this.documentTitle))
                {
                    switch (this.createMode)
                    {
                        case OfficeCustomData.MODE_EDIT_TEMPLATE:
                        case OfficeCustomData.MODE_MAIL_MERGE_USE_TEMPLATE:
                            this.documentTitle = this.originalFileName;
                            break;
                        default:
                            break;
                    }
                }
                // Runs only when text was given, after the create mode and title defaults are
                // settled.
                InitChooseTemplate();
            }
            if (Dictionary == null)
            {
                Dictionary = new Dictionary<String, Object>();
            }
        }

        /// <summary>
        /// True for the three mail-merge create modes; template editing and plain documents return
        /// false.
        /// </summary>
        [JsonIgnore]
        public bool IsMailMergeMode
        {
            get
            {
                switch (this.createMode)
                {
                    case OfficeCustomData.MODE_MAIL_MERGE_NEW_EMPTY_DOC:
                    case OfficeCustomData.MODE_MAIL_MERGE_NEW_DOC_BY_WORD_TEMPLATE:
                    case OfficeCustomData.MODE_MAIL_MERGE_USE_TEMPLATE:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Shows an error and returns null when no Word document is attached. Otherwise it saves to
        /// a temporary file, copies that file to a second GUID-named path, and reads the bytes from
        /// the copy. It then saves the document again under documentTitle, and both temporary files
        /// are deleted afterwards.
        /// </summary>
        public override byte[] GetDocumentContent()
        {
            if (WordDoc == null)
            {
                MessageHelper.ShowError(WelroDorStrings.Get("errorNoDoc"));
                return null;
            }

            String tempFile = System.IO.Path.GetTempFileName();
            String path = System.IO.Path.GetTempPath();
            String tempFile2 = path + Guid.NewGuid().ToString();

            // The main document type is set to not-a-merge-document before saving, so the saved
            // bytes are those of an ordinary document; the open document keeps this setting.
            WordDoc.MailMerge.MainDocumentType = WdMailMergeMainDocType.wdNotAMergeDocument;
            WordDoc.SaveAs2(tempFile, WdSaveFormat.wdFormatDocumentDefault);

            File.Copy(tempFile, tempFile2);

            byte[] content = File.ReadAllBytes(tempFile2);

            WordDoc.SaveAs2(documentTitle, WdSaveFormat.wdFormatDocumentDefault);

            Globals.ThisAddIn.Ribbon.ActivateSageTab();
            
            File.Delete(tempFile);
            File.Delete(tempFile2);
            return content;
        }

        /// <summary>
        /// Returns the same dictionary instance, not a copy. Note that datasources is stored under
        /// the key "datasourcesAddress".
        /// </summary>
        public Dictionary<String, object> RefreshDictionary()
        {
            //Dictionary is a hash of strings in word file
            Dictionary["serverUrl"] = this.serverUrl;
            Dictionary["resourceUrl"] = this.resourceUrl;
            Dictionary["syracuseRole"] = this.syracuseRole;
            Dictionary["syracuseLocale"] = this.syracuseLocale;
            Dictionary["syracuseEndpoint"] = this.syracuseEndpoint;
            Dictionary["createMode"] = this.createMode;
            Dictionary["datasourcesAddress"] = this.datasources;
            Dictionary["documentUrl"] = this.documentUrl;
            Dictionary["docContent"] = this.docContent;
            Dictionary["documentTitle"] = this.documentTitle;
            Dictionary["layoutData"] = this.layoutData;
            Dictionary["documentRepresentation"] = this.documentRepresentation;
            Dictionary["originalFileName"] = this.originalFileName;
            Dictionary["publishedDocumentJson"] = this.publishedDocumentJson;
            Dictionary["actionType"] = this.actionType;
            Dictionary["serverUrl"] = this.serverUrl;
            Dictionary["cookie"] = this.cookie;
            return Dictionary;
        }

        /// <summary>
        /// The lookup key is the prefix plus the collection name, so "mappedRowsStart-" and "lines"
        /// give "mappedRowsStart-lines". The method returns null when the key is absent, its value
        /// is null, or the text is not an integer.
        /// </summary>
        private int? getMappedValue(String key, String collectionName)
        {
            key = key + collectionName;
            if (Dictionary.ContainsKey(key))
            {
                String strVal = (String)Dictionary[key];
                if (strVal != null)
                {
                    int intVal;
                    if (int.TryParse(strVal, out intVal))
                    {
                        return intVal;
                    }
                }
            }
            return null;
        }

        public int? GetMappedRowsStart(String collectionName)
        {
            return getMappedValue("mappedRowsStart-", collectionName);
        }

        public int? GetMappedRowsCount(String collectionName)
        {
            return getMappedValue("mappedRowsCount-", collectionName);
        }

        /// <summary>
        /// Values are stored as text so that getMappedValue can parse them back, for example 5 is
        /// stored as "5".
        /// </summary>
        public void SetMappedRowsStart(String collectionName, int value)
        {
            Dictionary["mappedRowsStart-" + collectionName] = value.ToString();
        }
        public void SetMappedRowsCount(String collectionName, int value)
        {
            Dictionary["mappedRowsCount-" + collectionName] = value.ToString();
        }

        public override void setDocumentUrlAddress(String url)
        {
            this.documentUrl = url;
        }

        public override void setDocumentTitleAddress(String title)
        {
            this.documentTitle = title;
        }

        /// <summary>
        /// Page must be set before this is called. An existing node is reused; otherwise a new part
        /// is built from ToXMLString(""), and the node is found by XPath before the JSON is written
        /// into it.
        /// </summary>
        public override void writeDictionaryToDocument()
        {
            String text = JsonConvert.SerializeObject(RefreshDictionary());
            if (Page.CustomDataXMLNode != null)
            {
                Page.CustomDataXMLNode.Text = text;
            }
            else
            {
                CustomXMLPart part = Page.Doc.CustomXMLParts.Add(ToXMLString(""));
                Page.CustomDataXMLNode = part.SelectSingleNode("//SyracuseOfficeCustomData");
                Page.CustomDataXMLNode.Text = text;
            }
        }

        /// <summary>
        /// Scans the parts in order and stops at the first one containing the settings node. It
        /// deletes only that part and returns its XML, or returns null when no part matches.
        /// </summary>
        public String Remove()
        {
            String content = null;
            CustomXMLPart actualCustom = null;

            foreach (CustomXMLPart custom in Page.Doc.CustomXMLParts)
            {
                if (custom.SelectSingleNode("//SyracuseOfficeCustomData") != null)
                {
                    actualCustom = custom;
                    content = custom.XML;
                    break;
                }
            }

            if (actualCustom != null)
            {
                actualCustom.Delete();
            }

            return content;
        }
    }
}
