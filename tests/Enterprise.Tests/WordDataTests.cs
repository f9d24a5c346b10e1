using DrataRen;
using DrataRen.Host;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace Enterprise.Tests
{
    /// <summary>The Word add-in's data jobs, driven from the host on the example documents against the server stand-in, read back from the document.</summary>
    public class WordDataTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own server, settings
        /// folder, culture and host, and disposes them in Dispose.
        /// </summary>
        private readonly X3Server.Server server = TestEnvironment.StartServer();
        private readonly string settingsFolder = TestEnvironment.NewSettingsFolder();
        private readonly Action restoreCulture = TestEnvironment.KeepCulture();
        private readonly WordHost host = new WordHost();

        public void Dispose()
        {
            // The documents are closed while the host and server are still up; the culture is put
            // back last.
            TestEnvironment.CloseDocuments(host.Application);
            server.Dispose();
            restoreCulture();
        }

        /// <summary>A copy of an example document whose server URL points at the test's server.</summary>
        private string example(string name) => TestEnvironment.CopyOfExample(name, settingsFolder, server.BaseUrl);

        /// <summary>
        /// Read anew on each use, so after Documents.Open it is the newly opened document, as
        /// dataSource and the detail test rely on.
        /// </summary>
        private Word.Document doc => host.Application.ActiveDocument;

        /// <summary>The text of the document's controls with that tag, in order.</summary>
        private string[] controls(string tag) => doc.Content.ContentControls.Where(c => c.Tag == tag).Select(c => c.Range.Text).ToArray();

        /// <summary>The shown rows of a table, a row as its cells' texts.</summary>
        private List<string[]> rows(int table = 1)
            => doc.Tables[table].Rows.Cast<Word.Row>().Where(r => r.Range.Font.Hidden != 1)
                .Select(r => r.Cells.Cast<Word.Cell>().Select(c => c.Range.Text.Replace("\r\a", "")).ToArray()).ToList();

        /// <summary>The field tree, its tab selected.</summary>
        private static TreeView fieldTree()
        {
            var tabs = TestEnvironment.Find<TabControl>(TestEnvironment.WordTaskPane(), "tabControl");
            tabs.SelectedTab = tabs.TabPages["fieldsTabPage"];
            return (TreeView)tabs.SelectedTab.Controls["treeViewFields"];
        }

        private static string[] texts(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

        /// <summary>Puts the caret at the end of the document and double-clicks the field tree's node.</summary>
        private void doubleClick(TreeNode node)
        {
            // The caret goes to the end so the insert lands after the existing content rather than
            // over a selection.
            Word.Range end = doc.Content;
            end.Collapse(Word.WdCollapseDirection.wdCollapseEnd);
            end.Select();
            // OnNodeMouseDoubleClick is protected, so reflection raises the tree's
            // NodeMouseDoubleClick without a real mouse: left button, two clicks, at 0,0.
            typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(node.TreeView, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
        }

        [Fact]
        public void RefreshFillsAListDocumentTwoRowsARecordInTheDocumentsLocale()
        {
            host.Start(example("ItemList.docx"));

            host.Execute("click refreshButton");

            var shown = rows();
            // A header row plus two shown rows for each of six records: 1 + 2 * 6 = 13.
            Assert.Equal(1 + 2 * 6, shown.Count);
            Assert.Equal(new[] { "Item", "Description", "Created", "State", "Price" }, shown[0]);
            // Day-first dates and a comma decimal come from the document's locale; the Order.docx
            // tests read "1/8/2026" and "4288.90".
            Assert.Equal(new[] { "A100", "Desk lamp", "05/03/2025", "Active", "24,50" }, shown[1]);
            // A record's second row carries the item's note in its second cell.
            Assert.Equal("Desk lamp: light item, sold by the unit.", shown[2][1]);
            Assert.Equal(new[] { "A102", "Paper ream", "02/06/2025", "Blocked", "4,75" }, shown[5]);
            var row = doc.Tables[1].Rows.Cast<Word.Row>().Where(r => r.Range.Font.Hidden != 1).ElementAt(2);
            Assert.Equal(12f, row.Cells[1].Range.InlineShapes[1].Width);
            Assert.Equal(new[] { "596,34" }, controls("$sum($resources.PRICE)"));
            Assert.Equal("Sage.X3.DS.DEMO_ITEM", host.AddIn.GetWordPage().Datasource.dsName);

            // A second refresh draws the rows again in place of the first ones.
            host.Execute("click refreshButton");

            Assert.Equal(13, rows().Count);
            // Index 11 is the first row of the sixth record: 1 + 2 * 5. Still 13 rows, so the
            // second refresh did not append.
            Assert.Equal(new[] { "A105", "Wall clock", "12/01/2026", "Blocked", "19,99" }, rows()[11]);
        }

        [Fact]
        public void RefreshFillsADetailDocumentFromItsRecord()
        {
            host.Start(example("Order.docx"));

            host.Execute("click refreshButton");

            Assert.Equal(new[] { "ORD0001" }, controls("NUM"));
            Assert.Equal(new[] { "1/8/2026" }, controls("DAT"));
            Assert.Equal(new[] { "Blue Harbor Ltd" }, controls("$title:CUSTOMER"));
            Assert.Equal(new[] { "Open" }, controls("STATUS"));
            Assert.Equal(new[] { "4288.90" }, controls("AMOUNT"));
            Assert.Equal(new[] { new[] { "Item", "Quantity", "Price" }, new[] { "A103", "11", "389.90" } }, rows());

            // A list's control outside any table shows the list's first record.
            host.Application.Documents.Open(document("/sdata/x3/erp/DEMO/ORDERS('ORD0004')?representation=ORDERS.$details", text: "First item\r"));
            // Type.Missing fills Word's optional range argument over COM.
            object missing = Type.Missing;
            // "First item" is ten characters, so the control covers the whole text before the
            // paragraph mark.
            doc.Range(0, 10).ContentControls.Add(Word.WdContentControlType.wdContentControlText, ref missing).Tag = "LINES.ITEM";

            host.Execute("click refreshButton");

            // A103 is the first of ORD0004's lines; the tree test finds three lines in that order.
            Assert.Equal(new[] { "A103" }, controls("LINES.ITEM"));
        }

        [Fact]
        public void PreviewOnATemplateDrawsThePrototypeThenTheRecords()
        {
            host.Start(example("OrderList.docx"));
            // The heading in a control whose tag names no field: the prototype has no title for it.
            object missing = Type.Missing;
            doc.Range(0, 6).ContentControls.Add(Word.WdContentControlType.wdContentControlText, ref missing).Tag = "NOPE";

            host.Execute("click previewButton");

            // The first click enters design mode: titles in place of values, the untitled control
            // left as a single space, the table down to its header.
            Assert.True(doc.FormsDesign);
            Assert.Equal(new[] { " " }, controls("NOPE"));
            Assert.Equal(new[] { "Amount" }, controls("$sum($resources.AMOUNT)"));
            Assert.Single(rows());

            host.Execute("click previewButton");

            Assert.False(doc.FormsDesign);
            // The header plus five orders.
            Assert.Equal(6, rows().Count);
            Assert.Equal(new[] { "ORD0001", "1/8/2026", "Blue Harbor Ltd", "Open", "4288.90" }, rows()[1]);
            Assert.Equal(new[] { "9674.50" }, controls("$sum($resources.AMOUNT)"));
        }

        [Fact]
        public void DesignModeShowsTheFieldTitlesAndBringsTheRecordsBack()
        {
            host.Start(example("Order.docx"));
            host.Execute("click refreshButton");

            host.Execute("click designFormButton");

            Assert.True(doc.FormsDesign);
            Assert.Equal(new[] { "Order" }, controls("NUM"));
            Assert.Equal(new[] { "Status" }, controls("STATUS"));
            Assert.Single(rows());

            host.Execute("click designFormButton");

            Assert.False(doc.FormsDesign);
            Assert.Equal(new[] { "ORD0001" }, controls("NUM"));
            Assert.Equal(new[] { "A103", "11", "389.90" }, rows()[1]);
        }

        /// <summary>An add-in document on the server's data at that url, of that create mode, with that text.</summary>
        private string document(string resourceUrl, string createMode = "plain_doc", string text = "")
        {
            string path = Path.Combine(settingsFolder, "Data.docx");
            // The JSON is written into an XML element and resource URLs carry "&", as in
            // "&count=5", so it is escaped.
            string data = JsonConvert.SerializeObject(new { serverUrl = server.BaseUrl, resourceUrl, createMode }).Replace("&", "&amp;");
            // The host opens this JSON as a document: its text and its custom XML parts.
            File.WriteAllText(path, JsonConvert.SerializeObject(new { text, customXml = new[] { "<SyracuseOfficeCustomData>" + data + "</SyracuseOfficeCustomData>" } }));
            return path;
        }

        /// <summary>The rows of the mail merge's data source, opened in Word.</summary>
        private List<string[]> dataSource()
        {
            // Opening the data source makes it the active document, so rows() reads its first
            // table.
            host.Application.Documents.Open(doc.MailMerge.DataSource);
            return rows();
        }

        [Fact]
        public void ADoubleClickInTheFieldTreeInsertsAFieldOrATableForAnArray()
        {
            host.Start(document("/sdata/x3/erp/DEMO/ORDERS('ORD0004')?representation=ORDERS.$details"));
            host.Execute("click refreshButton");
            host.Execute("click settingButton");
            TreeView tree = fieldTree();
            Assert.Equal(new[] { "Order (NUM)", "Date (DAT)", "Customer (CUSTOMER)", "Status (STATUS)", "Amount (AMOUNT)", "Lines (LINES)" }, texts(tree.Nodes));
            Assert.Equal(new[] { "Item (LINES.ITEM)", "Quantity (LINES.QTY)", "Price (LINES.PRICE)" }, texts(tree.Nodes[5].Nodes));

            // The array goes in first as a table, then the field after it, since each double-click
            // moves the caret to the end.
            doubleClick(tree.Nodes[5]);
            doubleClick(tree.Nodes[0]);

            Assert.True(doc.FormsDesign);
            Assert.Equal(new[] { "Item", "Quantity", "Price" }, rows().Single());
            Assert.Equal(new[] { "Order" }, controls("NUM"));

            host.Execute("click designFormButton");

            Assert.Equal(new[] { "ORD0004" }, controls("NUM"));
            // The header plus ORD0004's three lines.
            Assert.Equal(4, rows().Count);
            Assert.Equal(new[] { "A101", "11", "149.00" }, rows()[3]);
        }

        [Fact]
        public void ABoxGoesInWithItsTitleAndFieldsAndTheDefaultLayoutWithAllOfThem()
        {
            host.Start(document("/sdata/x3/erp/DEMO/ITEM('A100')?representation=ITEM.$details"));
            host.Execute("click refreshButton");
            host.Execute("click settingButton");
            TreeView tree = fieldTree();
            Assert.Equal(new[] { "Item", "Details" }, texts(tree.Nodes));
            Assert.Equal(new[] { "Picture (PICTURE)", "Note (NOTE)" }, texts(tree.Nodes[1].Nodes));

            doubleClick(tree.Nodes[1]);
            // The confirmation is answered Yes, and the questions shown are returned to be
            // checked.
            var questions = TestEnvironment.AnswerMessageBoxes(() => TestEnvironment.Find<Button>(TestEnvironment.WordTaskPane(), "drawDefaultButton").PerformClick(), DialogResult.Yes);

            Assert.Equal(new[] { WelroDorStrings.Get("confirmDrawDefault") }, questions);
            Assert.True(doc.FormsDesign);
            Assert.Equal(new[] { "Description" }, controls("NAME"));

            host.Execute("click designFormButton");

            string note = "Desk lamp: light item, sold by the unit.\r";
            // The box appears twice: once from the double-click, once more in the default layout,
            // which draws every field.
            Assert.Equal("Details\r\r" + note + "Item\rA100\rDesk lamp\rLight\r24.50\rDetails\r\r" + note, doc.Content.Text);
            // The pictures keep their size: the design mode's placeholder is a box they fit in.
            Assert.All(doc.Content.ContentControls.Where(c => c.Tag == "PICTURE"), c => Assert.Equal(12f, c.Range.InlineShapes[1].Width));
        }

        [Fact]
        public void MailMergeGetsItsFieldsAndADataSourceARowPerRecord()
        {
            // Create mode "1" with count=5: merge fields in the document and five records in the
            // data source.
            host.Start(document("/sdata/x3/erp/DEMO/ORDERS?representation=ORDERS.$query&count=5", "1"));

            Assert.Equal(new[] { "NUM", "DAT", "CUSTOMER", "STATUS", "AMOUNT", "LINES" }, doc.Content.Fields.Select(f => f.Code.Text.Trim().Replace("MERGEFIELD ", "")));
            Assert.Equal(Word.WdMailMergeDestination.wdSendToNewDocument, doc.MailMerge.Destination);
            // A single custom XML part: the add-in's data is not written a second time.
            Assert.Single(doc.CustomXMLParts);
            var source = dataSource();
            // The header row plus the five records.
            Assert.Equal(6, source.Count);
            Assert.Equal(new[] { "NUM", "DAT", "CUSTOMER", "STATUS", "AMOUNT" }, source[0].Take(5));
            Assert.Equal(new[] { "ORD0005", "1/20/2026", "C003", "Cancelled", "563.50" }, source[5].Take(5));
        }

        [Fact]
        public void MailMergeOnAWordTemplateAsksForItFirst()
        {
            string template = Path.Combine(settingsFolder, "Letter.dotx");
            File.WriteAllText(template, JsonConvert.SerializeObject(new { text = "Dear customer,\r" }));
            // Word is open on another document when the user opens the mail merge, and the template is the one picked in File New.
            host.Start(template);
            // The host's File New dialog will answer with this template.
            host.Application.Dialogs.FileNewTemplate = template;
            doc.Close();

            host.Application.Documents.Open(document("/sdata/x3/erp/DEMO/ORDERS?representation=ORDERS.$query&count=5", "2"));
            // Waits up to 100 × 20 ms = 2 s for the mode "2" document to be swapped for one made
            // from the template; the loop ends as soon as one document is left.
            for (int i = 0; i < 100 && host.Application.Documents.Count > 1; i++)
            {
                // The swap runs as queued work, which only runs while messages are pumped.
                Application.DoEvents();
                Thread.Sleep(20);
            }

            // The old document is closed, the page now on the new one, in mode 3: a data source and no fields.
            Assert.Single(host.Application.Documents);
            Assert.Equal("Dear customer,\r", doc.Content.Text);
            // The new document takes its title from the file it replaced.
            Assert.Equal("Data.docx", (string)doc.BuiltInDocumentProperties[Word.WdBuiltInProperty.wdPropertyTitle].Value);
            Assert.Empty(doc.Content.Fields);
            WordPage page = host.AddIn.GetWordPage();
            Assert.Same(doc, page.Doc);
            Assert.Equal("3", page.CustomData.createMode);
            Assert.Single(doc.CustomXMLParts);
            // Its ribbon is the logged-on one of a mail merge document: no data group, publishing as a mail merge template.
            Assert.EndsWith("mainGroup (Connection): logoutButton settingButton" + Environment.NewLine + "publishGroup (Publish): [publishButton] publishMailMergeButton", host.Execute("show"));
            Assert.Equal(6, dataSource().Count);

            // File New cancelled: the page stays on its document, which stays open, in mode 3.
            host.Application.Dialogs.FileNewCancelled = true;
            Word.Document kept = host.Application.Documents.Open(document("/sdata/x3/erp/DEMO/ORDERS?representation=ORDERS.$query&count=5", "2"));
            // No count change to wait for here, so a fixed 20 × 20 ms is pumped before checking
            // the document is still open.
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }

            Assert.Contains(kept, host.Application.Documents);
            Assert.Same(kept, host.AddIn.GetWordPage(kept).Doc);
            Assert.Equal("3", host.AddIn.GetWordPage(kept).CustomData.createMode);
        }
    }
}
