/*
 * Keeps the server URL, document URL and title of a linked SageWorkbook in step with its reserved
 * sheet, and stores the workbook's custom data as JSON in a custom XML part. When a workbook is
 * attached, setting serverUrl or documentUrl also copies the value to the reserved sheet.
 * writeDictionaryToDocument needs SageWorkbook to be set. It updates the cached XML node, or adds
 * a part and caches its node the first time. GetDocumentContent saves a copy at the path held in
 * documentTitle and returns that file's bytes.
 */
using System;
using Newtonsoft.Json;

using NordeVan.Tools;

using Excel = Microsoft.Office.Interop.Excel;
using VSTO = Microsoft.VisualStudio.Tools.Office;
using System.Windows.Forms;

namespace EldeDex
{
    public class ExcelCustomData : NordeVan.OfficeCustomData
    {
        public ExcelCustomData()
        {
        }

        /// <summary>
        /// Left out of the JSON, so serializing this object does not walk into the workbook.
        /// </summary>
        [JsonIgnore]
        public SageWorkbook SageWorkbook { get; set; }

        public override string serverUrl
        {
            get
            {
                return base.serverUrl;
            }
            set
            {
                base.serverUrl = value;
                // With no workbook attached yet, only the base value is stored.
                if (this.SageWorkbook != null)
                {
                    this.SageWorkbook.ReservedSheet.serverUrl = value;
                }
            }
        }

        public override string documentUrl
        {
            get
            {
                return base.documentUrl;
            }
            set
            {
                base.documentUrl = value;
                if (this.SageWorkbook != null)
                {
                    this.SageWorkbook.ReservedSheet.documentUrl = value;
                }
            }
        }

        public void CleanupReportTemplateData()
        {
            // Going through the setters also clears the reserved sheet's copies before the emptied
            // data is written out.
            this.serverUrl = "";
            this.documentUrl = "";
            writeDictionaryToDocument();
        }

        public override void writeDictionaryToDocument()
        {
            String jsonString = JsonConvert.SerializeObject(this.SageWorkbook.CustomData);

            // After the first write, the node is cached, so later writes replace its text instead
            // of adding another part.
            if (this.SageWorkbook.CustomDataXMLNode != null)
            {
                this.SageWorkbook.CustomDataXMLNode.Text = jsonString;
            }
            else
            {
                Microsoft.Office.Core.CustomXMLPart cxmlPart
                            = this.SageWorkbook.Workbook.CustomXMLParts.Add(ToXMLString(jsonString));
                this.SageWorkbook.CustomDataXMLNode = cxmlPart.SelectSingleNode("//SyracuseOfficeCustomData");
            }
        }

        public override byte[] GetDocumentContent()
        {
            if (this.SageWorkbook.Workbook == null)
            {
                MessageHelper.ShowError(SageExcelStrings.Get("errorNoDoc"));
                return null;
            }
            try
            {
                // If saving the copy fails, the error is shown and no content is returned, as with
                // no workbook, rather than reading an older copy or a missing file.
                this.SageWorkbook.Workbook.SaveCopyAs(this.documentTitle); 
            }
            catch (Exception exp)
            {
                MessageHelper.ShowException(exp);
                return null;
            }
            return System.IO.File.ReadAllBytes(this.documentTitle);
        }

        public override void setDocumentUrlAddress(String url)
        {
            // Unlike the property setter, this method requires SageWorkbook to be set.
            this.documentUrl = url;
            this.SageWorkbook.ReservedSheet.documentUrl = url;
        }

        public override void setDocumentTitleAddress(String title)
        {
            this.documentTitle = title;
            this.SageWorkbook.ReservedSheet.documentTitle = title;
        }
    }
}
