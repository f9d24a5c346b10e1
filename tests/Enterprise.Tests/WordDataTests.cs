using DrataRen;
using DrataRen.Host;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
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
        private readonly X3Server.Server server = TestEnvironment.StartServer();
        private readonly string settingsFolder = TestEnvironment.NewSettingsFolder();
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
        private readonly WordHost host = new WordHost();

        public void Dispose()
        {
            foreach (var doc in host.Application?.Documents.ToList() ?? Enumerable.Empty<Word.Document>())
                doc.Close();
            server.Dispose();
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = null;
        }

        /// <summary>A copy of an example document whose server URL points at the test's server, its custom data changed as given.</summary>
        private string example(string name, string from = null, string to = null)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "examples", name)))
                folder = Path.GetDirectoryName(folder);
            string text = File.ReadAllText(Path.Combine(folder, "examples", name)).Replace("http://localhost:8124/", server.BaseUrl);
            string path = Path.Combine(settingsFolder, name);
            File.WriteAllText(path, from == null ? text : text.Replace(from, to));
            return path;
        }

        private Word.Document doc => host.Application.ActiveDocument;

        /// <summary>The text of the document's controls with that tag, in order.</summary>
        private string[] controls(string tag) => doc.Content.ContentControls.Where(c => c.Tag == tag).Select(c => c.Range.Text).ToArray();

        /// <summary>The shown rows of a table, a row as its cells' texts.</summary>
        private List<string[]> rows(int table = 1)
            => doc.Tables[table].Rows.Cast<Word.Row>().Where(r => r.Range.Font.Hidden != 1)
                .Select(r => r.Cells.Cast<Word.Cell>().Select(c => c.Range.Text.Replace("\r\a", "")).ToArray()).ToList();

        [Fact]
        public void RefreshFillsAListDocumentTwoRowsARecordInTheDocumentsLocale()
        {
            host.Start(example("ItemList.docx"));

            host.Execute("click refreshButton");

            var shown = rows();
            Assert.Equal(1 + 2 * 6, shown.Count);
            Assert.Equal(new[] { "Item", "Description", "Created", "State", "Price" }, shown[0]);
            Assert.Equal(new[] { "A100", "Desk lamp", "05/03/2025", "Active", "24,50" }, shown[1]);
            Assert.Equal("Desk lamp: light item, sold by the unit.", shown[2][1]);
            Assert.Equal(new[] { "A102", "Paper ream", "02/06/2025", "Blocked", "4,75" }, shown[5]);
            var row = doc.Tables[1].Rows.Cast<Word.Row>().Where(r => r.Range.Font.Hidden != 1).ElementAt(2);
            Assert.Equal(12f, row.Cells[1].Range.InlineShapes[1].Width);
            Assert.Equal(new[] { "596,34" }, controls("$sum($resources.PRICE)"));
            Assert.Equal("Sage.X3.DS.DEMO_ITEM", host.AddIn.GetWordPage().Datasource.dsName);

            // A second refresh draws the rows again in place of the first ones.
            host.Execute("click refreshButton");

            Assert.Equal(13, rows().Count);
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
        }

        [Fact]
        public void PreviewOnATemplateDrawsThePrototypeThenTheRecords()
        {
            host.Start(example("OrderList.docx"));

            host.Execute("click previewButton");

            Assert.True(doc.FormsDesign);
            Assert.Equal(new[] { "Amount" }, controls("$sum($resources.AMOUNT)"));
            Assert.Single(rows());

            host.Execute("click previewButton");

            Assert.False(doc.FormsDesign);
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
    }
}
