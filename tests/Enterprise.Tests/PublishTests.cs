using DrataRen.Host;
using EldeDex;
using EldeDex.Host;
using Newtonsoft.Json.Linq;
using NordeVan;
using NordeVan.Administration;
using NordeVan.Connection;
using NordeVan.Publisher;
using NordeVan.User;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Enterprise.Tests
{
    /// <summary>
    /// Publishing from both add-ins, driven from the ribbon with the publish forms filled and confirmed by a
    /// timer; the result is read back from the server stand-in and from the document's custom data.
    /// </summary>
    public class PublishTests : IDisposable
    {
        private readonly X3Server.Server server = TestEnvironment.StartServer();
        private readonly string folder = TestEnvironment.NewSettingsFolder();
        private readonly string directory = Environment.CurrentDirectory;
        private readonly List<string> messages = new List<string>();
        private ExcelHost excel;
        private WordHost word;

        public PublishTests()
        {
            // The add-ins save the copy they upload under the document's title, in the current folder.
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            foreach (var doc in word?.Application?.Documents.ToList() ?? Enumerable.Empty<Microsoft.Office.Interop.Word.Document>())
                doc.Close();
            Environment.CurrentDirectory = directory;
            server.Dispose();
        }

        private string copyOf(string example, string createMode = null)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "examples")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            string text = File.ReadAllText(Path.Combine(dir, "examples", example)).Replace("http://localhost:8124/", server.BaseUrl);
            if (createMode != null)
                text = text.Replace("\\\"createMode\\\":\\\"plain_doc\\\"", "\\\"createMode\\\":\\\"" + createMode + "\\\"");
            string file = Path.Combine(folder, example);
            File.WriteAllText(file, text);
            return file;
        }

        private static T find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        private Func<string, string> execute => line => excel != null ? excel.Execute(line) : word.Execute(line);

        private OfficeCustomData CustomData => excel != null ? (OfficeCustomData)excel.AddIn.GetSageWorkbook(null).CustomData : word.AddIn.GetWordPage().CustomData;

        private bool PublishEnabled => ((Microsoft.Office.Tools.Ribbon.RibbonButton)(excel != null ? excel.Control("publishButton") : word.Control("publishButton"))).Enabled;

        /// <summary>The lookups' choices: the code the user picks in each X3 entity's list.</summary>
        private static readonly Dictionary<string, string> picks = new Dictionary<string, string> { { "COMPANY", "C20" }, { "ATABDIV", "FRA" }, { "ACTIV", "FIN" } };

        /// <summary>
        /// Clicks the ribbon button; the publish form it opens is filled (the fill may confirm it), each X3 lookup
        /// it opens takes the code in <see cref="picks"/>, and each message box is answered and kept.
        /// </summary>
        private void click(string button, Action<Form> fill = null)
        {
            string said = null;
            TestEnvironment.WithForms(() => said = execute("click " + button), form =>
            {
                string text = TestEnvironment.MessageBoxText(form);
                if (text != null)
                {
                    messages.Add(text);
                    form.DialogResult = DialogResult.OK;
                    return true;
                }
                if (form is X3EntityLookupForm lookup)
                {
                    var items = (BindingSource)find<DataGridView>(form, "gridItems").DataSource;
                    items.Position = items.List.Cast<X3EntityItem>().ToList().FindIndex(item => item.code == picks[lookup.X3Entity]);
                    find<Button>(form, "btnOk").PerformClick();
                    return true;
                }
                if (!(form is DocumentForm || form is TemplateForm) || fill == null)
                    return false;
                fill(form);
                return true;
            });
            Assert.Equal("clicked " + button, said);
        }

        /// <summary>Confirms the form from its own loop, after the actions, so the timer answers the windows they open.</summary>
        private static void confirm(Form form, params Action[] actions)
        {
            form.BeginInvoke(new Action(() =>
            {
                foreach (Action action in actions)
                    action();
                find<Button>(form, "btnOk").PerformClick();
            }));
        }

        private JObject serverRecord(string url)
        {
            using (var client = new X3WebClient())
                return client.GetJson<JObject>(Session.instance.MakeUrl(url));
        }

        private string serverContent(string url)
        {
            using (var client = new X3WebClient())
                return Encoding.UTF8.GetString(client.DownloadImage(Session.instance.MakeUrl(url)));
        }

        private string[] listed(Form form, string name) => find<ListBox>(form, name).Items.Cast<AdminEntity>().Select(e => e.description).ToArray();

        /// <summary>Publishes the open document as a new document described "Monthly sales", tagged Monthly, and returns its server record.</summary>
        private JObject publishAsDocument()
        {
            string owner = null, storage = null;
            string[] tags = null, teams = null, storages = null;
            click("publishAsDocButton", form =>
            {
                owner = find<ComboBox>(form, "ownerField").Text;
                tags = listed(form, "tagsField");
                teams = listed(form, "teamsField");
                var storageBox = find<ComboBox>(form, "storageVolumeField");
                storages = storageBox.Items.Cast<AdminEntity>().Select(e => e.description).ToArray();
                storage = storageBox.Text;
                find<TextBox>(form, "descriptionField").Text = "Monthly sales";
                find<CheckedListBox>(form, "tagsField").SetItemChecked(0, true);
                confirm(form);
            });

            Assert.Equal("jdoe", owner);
            Assert.Equal(new[] { "Monthly", "Draft" }, tags);
            Assert.Equal(new[] { "Sales team", "Finance team" }, teams);
            Assert.Equal(new[] { "STD", "ARCHIVE" }, storages);
            Assert.Equal("STD", storage);
            Assert.Equal(new[] { NordeVanStrings.Get("publishDocDone") }, messages);
            Assert.Equal("Monthly sales", CustomData.documentTitle);
            Assert.Equal("plain_doc", CustomData.createMode);
            Assert.True(PublishEnabled);
            JObject record = serverRecord(CustomData.documentUrl);
            Assert.Equal("Monthly sales", (string)record["description"]);
            Assert.Equal("u-1", (string)record["owner"]["_id"]);
            Assert.Equal("s-1", (string)record["storageVolume"]["_id"]);
            Assert.Equal("g-1", (string)record["tags"].Single()["_id"]);
            Assert.Equal(CustomData.documentUrl, Session.instance.MakeAdministrationUrl("documents('" + record["_id"] + "')?representation=" + (excel != null ? "msoExcelDocument" : "msoWordDocument")));
            // The uploaded copy carries the document's new address.
            Assert.Contains("documents('" + record["_id"] + "')", serverContent((string)record["url"] + "/content"));
            return record;
        }

        [Fact]
        public void ExcelPublishAsDocumentSavesTheWorkbookOnTheServer()
        {
            excel = new ExcelHost();
            excel.Start(copyOf("Report.xlsx"));
            Assert.False(PublishEnabled);

            publishAsDocument();

            Excel.Worksheet reserved = excel.Application.ActiveWorkbook.Sheets["Sage.X3.ReservedSheet"];
            Assert.Equal(CustomData.documentUrl, reserved.Range["A3"].Value2);
            Assert.Equal("Monthly sales", reserved.Range["A4"].Value2);
        }

        [Fact]
        public void WordPublishAsDocumentSavesTheDocumentOnTheServer()
        {
            word = new WordHost();
            word.Start(copyOf("Order.docx"));
            Assert.False(PublishEnabled);

            publishAsDocument();

            Assert.Contains("Monthly sales", word.Application.ActiveDocument.CustomXMLParts.Cast<Microsoft.Office.Core.CustomXMLPart>().Single().XML);
        }

        [Fact]
        public void ExcelPublishPutsTheNewContent()
        {
            excel = new ExcelHost();
            excel.Start(copyOf("Report.xlsx"));
            JObject record = publishAsDocument();
            excel.Application.ActiveWorkbook.ActiveSheet.Range["B2"].Value2 = "changed after publishing";
            messages.Clear();

            click("publishButton");

            Assert.Equal(new[] { NordeVanStrings.Get("publishDocDone") }, messages);
            Assert.Contains("changed after publishing", serverContent((string)record["url"] + "/content"));
        }

        [Fact]
        public void WordPublishPutsTheNewContent()
        {
            word = new WordHost();
            word.Start(copyOf("Order.docx"));
            JObject record = publishAsDocument();
            word.Application.ActiveDocument.Content.InsertAfter("changed after publishing");
            messages.Clear();

            click("publishButton");

            Assert.Equal(new[] { NordeVanStrings.Get("publishDocDone") }, messages);
            Assert.Contains("changed after publishing", serverContent((string)record["url"] + "/content"));
        }
    }
}
