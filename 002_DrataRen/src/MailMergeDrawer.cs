/*
 * Builds a Word mail merge for a page. Render can first move the page onto a new document picked
 * through Word's File New dialog. createMailMergeDataFile then writes the page records into a
 * temporary data-source document, and createMailMergeFields inserts merge fields for the list
 * columns in the modes that need them. Finally the page's custom data is moved into a custom XML
 * part and the merge is set to output into a new document. Every step reads and updates the shared
 * Page, so it must be set before Render, while DatasourceFilename is only filled in by the
 * data-file step.
 */
using System.IO;
using Microsoft.Office.Interop.Word;
using NordeVan;

namespace DrataRen
{
    public class MailMergeDrawer
    {
        public WordPage Page { get; set; }

        /// <summary>
        /// Path of the temporary data-source document; it stays null until createMailMergeDataFile
        /// runs.
        /// </summary>
        public string DatasourceFilename { get; set; }

        public MailMergeDrawer(WordPage page)
        {
            Page = page;
        }

        public void Render()
        {
            Document previousDoc = null;

            // Mode "2" means the merge goes into a new document chosen by the user; once it is
            // chosen, the current document is kept aside and closed later.
            if (Page.CustomData.createMode == OfficeCustomData.MODE_MAIL_MERGE_NEW_DOC_BY_WORD_TEMPLATE)
            {
                // The name is read before Page.Doc is replaced, so the new document can take it as
                // its title.
                var docName = Page.Doc.Name;
                Page.ShowProgressForm(false);
                var dialog = Globals.ThisAddIn.Application.Dialogs[WdWordDialog.wdDialogFileNew];
                object dummy = System.Reflection.Missing.Value;
                // Show returns -1 when the user confirms the dialog, and the document it creates
                // then becomes the page document. On cancel the page keeps its current document,
                // but the mode below is switched anyway.
                if (dialog.Show(ref dummy) == -1)
                {
                    previousDoc = Page.Doc;
                    Page.Doc = Globals.ThisAddIn.Application.ActiveDocument;
                    Page.Doc.BuiltInDocumentProperties[WdBuiltInProperty.wdPropertyTitle] = docName;
                    Page.CustomData.WordDoc = Page.Doc;
                    // The node pointed into the old document, so it is dropped here; it is set
                    // again further down if a custom data payload remains.
                    Page.CustomDataXMLNode = null;
                }
                Page.CustomData.createMode = OfficeCustomData.MODE_MAIL_MERGE_USE_TEMPLATE;
                Page.CustomData.writeDictionaryToDocument();
                Page.ShowProgressForm(true);
            }

            // The data source is created in every mode, and before any merge fields are added.
            createMailMergeDataFile();

            switch (Page.CustomData.createMode)
            {
                case OfficeCustomData.MODE_MAIL_MERGE_NEW_EMPTY_DOC:
                case OfficeCustomData.MODE_MAIL_MERGE_NEW_DOC_BY_WORD_TEMPLATE:
                    createMailMergeFields();
                    break;
            }
            // Remove hands back the custom data payload, which is added again as a custom XML part
            // of the current document. When the payload is empty, CustomDataXMLNode is left as it
            // is.
            var customDataXMLPayload = Page.CustomData.Remove();

            Page.Doc.MailMerge.Destination = WdMailMergeDestination.wdSendToNewDocument;

            if (!string.IsNullOrEmpty(customDataXMLPayload))
            {
                var customDataXMLPart = Page.Doc.CustomXMLParts.Add(customDataXMLPayload);
                Page.CustomDataXMLNode =
                    customDataXMLPart.SelectSingleNode("//SyracuseOfficeCustomData");
            }

            if (previousDoc != null)
            {
                // The document that was swapped out for the one from the dialog is closed only
                // after the merge is set up on the new one.
                Globals.ThisAddIn.DelayCloseDoc(previousDoc);
            }
        }

        /// <summary>
        /// Adds one merge field per entry of the $resources list at the current selection, each
        /// followed by a new paragraph, in dictionary order. Unlike the data-file step, it does not
        /// check for a missing $resources entry.
        /// </summary>
        void createMailMergeFields()
        {
            var selection = Globals.ThisAddIn.Application.Selection;
            var fields = Page.Doc.MailMerge.Fields;
            foreach (var pair in Page.fields["$resources"].fields)
            {
                var field = pair.Value;
                fields.Add(selection.Range, field.code);
                selection.TypeParagraph();
            }
        }

        void createMailMergeDataFile()
        {
            var originalWindowState = Page.Doc.Application.WindowState;
            Document dataSourceDoc = null;
            try
            {
                // Word's locale list separator joins the header codes, so the header record is
                // split into columns the way Word expects for the user's settings.
                string listSeparator = Globals.ThisAddIn.Application.International[WdInternationalIndex.wdListSeparator].ToString();
                var headerCodes = new System.Collections.Generic.List<string>();
                NordeVan.Sdata.SdataFieldDict subFieldDict;
                if (Page.fields.ContainsKey("$resources")) {
                  subFieldDict = Page.fields["$resources"].fields;
                } else {
                  subFieldDict = new NordeVan.Sdata.SdataFieldDict();
                }
                // Columns come from the $resources list fields; when that list is missing or has
                // no fields, the top-level page fields are used instead.
                var fieldDict = subFieldDict.Count > 0 ? subFieldDict : Page.fields;
                foreach (var pair in fieldDict)
                {
                    headerCodes.Add(pair.Value.code);
                }
                var colCount = headerCodes.Count;
                var headerStr = string.Join(listSeparator, headerCodes.ToArray());
                // The temporary name is given a .docx extension, so the data source is written as
                // a Word document.
                DatasourceFilename = Path.GetTempFileName().Replace(".tmp", ".docx");
                Page.Doc.MailMerge.CreateDataSource(DatasourceFilename, HeaderRecord: headerStr);
                if (originalWindowState == WdWindowState.wdWindowStateMaximize)
                {
                    // we have to minimize the document before we open another word document or else the other word document will open maximized
                    Page.Doc.Application.WindowState = WdWindowState.wdWindowStateMinimize;
                }
                Page.ShowProgressForm(true); // opening merge table can take time too show it in progress form
                Page.Doc.Application.ScreenUpdating = false;
                dataSourceDoc = Globals.ThisAddIn.Application.Documents.Open(DatasourceFilename);
                var recordsData = WordRecordData.DeserializeList(Page.Data.GetDataValue("resources"));
                // Row 1 of the data-source table is the header, and the first record goes into the
                // row that already follows it, so rows are added only from the second record on.
                // Record i, column j lands in cell (i + 2, j + 1); for example, the third record's
                // first value goes to cell (4, 1).
                var table = dataSourceDoc.Tables[1];
                for (int i = 0; i < recordsData.Count; ++i)
                {
                    if (i > 0)
                    {
                        table.Rows.Add();
                    }
                    var recordData = recordsData[i];
                    for (int j = 0; j < colCount; j++)
                    {
                        var code = headerCodes[j];
                        var columnData = recordData.GetDataValue(code);
                        // Each value is drawn by WordItemDrawer using the field stored under the
                        // same code in fieldDict.
                        var drawer = new WordItemDrawer(table.Cell(i + 2, j + 1).Range, fieldDict[code], Page);
                        drawer.Render(columnData, dataSourceDoc, recordData, table);
                    }
                }
                // Saved here because the finally block closes the document without saving.
                dataSourceDoc.Save();
            }
            finally
            {
                // Runs on failure too, so the data document is closed and screen updating, the
                // progress form and a maximized window are restored in every case.
                if (dataSourceDoc != null)
                {
                    ((_Document)dataSourceDoc).Close(SaveChanges: false);
                }
                Page.Doc.Application.ScreenUpdating = true;
                Page.ShowProgressForm(false);
                if (originalWindowState == WdWindowState.wdWindowStateMaximize)
                {
                    Page.Doc.Application.WindowState = originalWindowState;
                }
            }
        }
    }
}
