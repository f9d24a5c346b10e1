/*
 * Exercises publishing an open Excel workbook or Word document to the test server as a plain
 * document, a template or a mail-merge template. Each test starts one host, which sets either
 * excel or word; execute, CustomData and PublishEnabled pick whichever is set, so the helpers
 * serve both add-ins. click runs a ribbon command while its form handler records message boxes in
 * messages, answers X3 lookups from picks and hands publish forms to a fill action, which usually
 * ends with confirm. Results are checked on the form, in the document's custom data and in the
 * record and content fetched back from the server.
 */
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
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using MenuItem = EldeDex.MenuItem;

namespace Enterprise.Tests
{
    /// <summary>
    /// Publishing from both add-ins, driven from the ribbon with the publish forms filled and confirmed by a
    /// timer; the result is read back from the server stand-in and from the document's custom data.
    /// </summary>
    public class PublishTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server and its own
        /// settings folder.
        /// </summary>
        private readonly X3Server.Server server = TestEnvironment.StartServer();
        private readonly string folder = TestEnvironment.NewSettingsFolder();
        /// <summary>
        /// Field initializers run before the constructor body, so this is the folder from before
        /// the constructor moves into the settings folder; Dispose puts it back.
        /// </summary>
        private readonly string directory = Environment.CurrentDirectory;
        /// <summary>
        /// Texts of every message box click has answered, in order; publishAgain clears it and
        /// refused expects it to stay empty.
        /// </summary>
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// Only one of these two is set in a test; every helper tests excel first and otherwise
        /// uses word, so the test must have set it.
        /// </summary>
        private ExcelHost excel;
        private WordHost word;

        public PublishTests()
        {
            // The add-ins save the copy they upload under the document's title, in the current folder.
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            // In Excel tests word is null, so this passes null.
            TestEnvironment.CloseDocuments(word?.Application);
            Environment.CurrentDirectory = directory;
            server.Dispose();
        }

        /// <summary>
        /// createMode stays null unless a test gives it, as the mail-merge test does with "1".
        /// </summary>
        private string copyOf(string example, string createMode = null) => TestEnvironment.CopyOfExample(example, folder, server.BaseUrl, createMode);

        /// <summary>
        /// As a property, this is evaluated at each use, so it follows whichever host the test has
        /// set by then.
        /// </summary>
        private Func<string, string> execute => line => excel != null ? excel.Execute(line) : word.Execute(line);

        /// <summary>
        /// The cast gives both branches of the conditional operator one common type.
        /// </summary>
        private OfficeCustomData CustomData => excel != null ? (OfficeCustomData)excel.AddIn.GetSageWorkbook(null).CustomData : word.AddIn.GetWordPage().CustomData;

        /// <summary>
        /// Tests expect this disabled on a freshly opened example and enabled once it has been
        /// published as a document.
        /// </summary>
        private bool PublishEnabled => ((Microsoft.Office.Tools.Ribbon.RibbonButton)(excel != null ? excel.Control("publishButton") : word.Control("publishButton"))).Enabled;

        /// <summary>The lookups' choices: the row the user picks in each X3 entity's list, as its code and description cells show it.</summary>
        private static readonly Dictionary<string, string> picks = new Dictionary<string, string> { { "COMPANY", "C20 Demo Trading FR" }, { "ATABDIV", "FRA France" }, { "ACTIV", "FIN Finance" } };

        /// <summary>
        /// Clicks the ribbon button; the publish form it opens is filled (the fill may confirm it), each X3 lookup
        /// it opens takes the row shown as in <see cref="picks"/> (cancelled if none is), and each message box is answered and kept.
        /// </summary>
        private void click(string button, Action<Form> fill = null)
        {
            string said = null;
            // The handler returns true for a form it has dealt with and false to decline it; said
            // keeps the host's reply to the click.
            TestEnvironment.WithForms(() => said = execute("click " + button), form =>
            {
                // A non-null text marks a message box: it is recorded and closed with OK.
                string text = TestEnvironment.MessageBoxText(form);
                if (text != null)
                {
                    messages.Add(text);
                    form.DialogResult = DialogResult.OK;
                    return true;
                }
                if (form is X3EntityLookupForm lookup)
                {
                    var grid = TestEnvironment.Find<DataGridView>(form, "gridItems");
                    // The row's code and description are joined with a space to compare against
                    // picks, e.g. "C20" and "Demo Trading FR" give "C20 Demo Trading FR" for
                    // COMPANY; an entity missing from picks throws KeyNotFoundException.
                    var row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["code"].FormattedValue + " " + r.Cells["description"].FormattedValue == picks[lookup.X3Entity]);
                    if (row != null)
                        grid.CurrentCell = row.Cells["code"];
                    // With no matching row the lookup is cancelled rather than confirmed.
                    TestEnvironment.Find<Button>(form, row != null ? "btnOk" : "btnCancel").PerformClick();
                    return true;
                }
                // Any other form, or a publish form when no fill was given, is declined.
                if (!(form is DocumentForm || form is TemplateForm) || fill == null)
                    return false;
                fill(form);
                return true;
            });
            // The host answers "clicked " and the button name when the command has run.
            Assert.Equal("clicked " + button, said);
        }

        /// <summary>Confirms the form from its own loop, after the actions, so the timer answers the windows they open.</summary>
        private static void confirm(Form form, params Action[] actions)
        {
            // BeginInvoke queues the work on the form's thread, so it runs once the form is shown;
            // the actions run one after another in the given order, and OK is clicked only after
            // the last of them.
            form.BeginInvoke(new Action(() =>
            {
                foreach (Action action in actions)
                    action();
                TestEnvironment.Find<Button>(form, "btnOk").PerformClick();
            }));
        }

        private JObject serverRecord(string url)
        {
            // The relative address is made absolute by the shared Session instance.
            using (var client = new X3WebClient())
                return client.GetJson<JObject>(Session.instance.MakeUrl(url));
        }

        private string serverContent(string url)
        {
            // The downloaded bytes are decoded as UTF-8 only so the tests can search them for
            // expected text.
            using (var client = new X3WebClient())
                return Encoding.UTF8.GetString(client.DownloadImage(Session.instance.MakeUrl(url)));
        }

        /// <summary>
        /// Returns the item descriptions in list order, casting each item to AdminEntity.
        /// </summary>
        private string[] listed(Form form, string name) => TestEnvironment.Find<ListBox>(form, name).Items.Cast<AdminEntity>().Select(e => e.description).ToArray();

        /// <summary>Publishes the open document as a new document described "Monthly sales", tagged Monthly, and returns its server record.</summary>
        private JObject publishAsDocument()
        {
            // Values are read on the form's thread inside the fill and checked only after click
            // has returned.
            string owner = null, storage = null;
            string[] tags = null, teams = null, storages = null;
            click("publishAsDocButton", form =>
            {
                owner = TestEnvironment.Find<ComboBox>(form, "ownerField").Text;
                tags = listed(form, "tagsField");
                teams = listed(form, "teamsField");
                var storageBox = TestEnvironment.Find<ComboBox>(form, "storageVolumeField");
                storages = storageBox.Items.Cast<AdminEntity>().Select(e => e.description).ToArray();
                storage = storageBox.Text;
                TestEnvironment.Find<TextBox>(form, "descriptionField").Text = "Monthly sales";
                // Checks the first tag, which the list shows as "Monthly"; the record must then
                // carry that single tag, g-1.
                TestEnvironment.Find<CheckedListBox>(form, "tagsField").SetItemChecked(0, true);
                confirm(form);
            });

            Assert.Equal("jdoe", owner);
            Assert.Equal(new[] { "Monthly", "Draft" }, tags);
            Assert.Equal(new[] { "Sales team", "Finance team" }, teams);
            Assert.Equal(new[] { "STD", "ARCHIVE" }, storages);
            Assert.Equal("STD", storage);
            // Exactly one message box is expected: the success message.
            Assert.Equal(new[] { NordeVanStrings.Get("publishDocDone") }, messages);
            Assert.Equal("Monthly sales", CustomData.documentTitle);
            Assert.Equal("plain_doc", CustomData.createMode);
            Assert.True(PublishEnabled);
            JObject record = serverRecord(CustomData.documentUrl);
            Assert.Equal("Monthly sales", (string)record["description"]);
            Assert.Equal("u-1", (string)record["owner"]["_id"]);
            Assert.Equal("s-1", (string)record["storageVolume"]["_id"]);
            Assert.Equal("g-1", (string)record["tags"].Single()["_id"]);
            // The document's address combines the record's id with a representation chosen by
            // host, Excel or Word.
            Assert.Equal(CustomData.documentUrl, Session.instance.MakeAdministrationUrl("documents('" + record["_id"] + "')?representation=" + (excel != null ? "msoExcelDocument" : "msoWordDocument")));
            // The uploaded copy carries the document's new address.
            Assert.Contains("documents('" + record["_id"] + "')", serverContent((string)record["url"] + "/content"));
            return record;
        }

        [Fact]
        public void ExcelPublishAsDocumentThenPublishPutsTheNewContent()
        {
            excel = new ExcelHost();
            excel.Start(copyOf("Report.xlsx"));
            Assert.False(PublishEnabled);

            JObject record = publishAsDocument();

            // The workbook keeps the published address in A3 and the title in A4 of this reserved
            // sheet.
            Excel.Worksheet reserved = excel.Application.ActiveWorkbook.Sheets["Sage.X3.ReservedSheet"];
            Assert.Equal(CustomData.documentUrl, reserved.Range["A3"].Value2);
            Assert.Equal("Monthly sales", reserved.Range["A4"].Value2);

            // The edit is made after the first publish so publishAgain can find it only in the
            // newly uploaded content.
            excel.Application.ActiveWorkbook.ActiveSheet.Range["B2"].Value2 = "changed after publishing";
            publishAgain(record);
        }

        [Fact]
        public void WordPublishAsDocumentThenPublishPutsTheNewContent()
        {
            word = new WordHost();
            word.Start(copyOf("Order.docx"));
            Assert.False(PublishEnabled);

            JObject record = publishAsDocument();

            // The Word document is expected to hold exactly one custom XML part, which contains
            // the title.
            Assert.Contains("Monthly sales", word.Application.ActiveDocument.CustomXMLParts.Cast<Microsoft.Office.Core.CustomXMLPart>().Single().XML);

            word.Application.ActiveDocument.Content.InsertAfter("changed after publishing");
            publishAgain(record);
        }

        /// <summary>Publishes the edited document again: the server holds the new content.</summary>
        private void publishAgain(JObject record)
        {
            // Cleared so only this publish's message box is counted.
            messages.Clear();
            click("publishButton");
            Assert.Equal(new[] { NordeVanStrings.Get("publishDocDone") }, messages);
            // The same record url is read again, so its content must now hold the text edited in
            // after the first publish.
            Assert.Contains("changed after publishing", serverContent((string)record["url"] + "/content"));
        }

        /// <summary>
        /// The control is found by the name plus "LookupField", e.g. "company" gives
        /// "companyLookupField".
        /// </summary>
        private X3EntityLookupField lookupField(Form form, string name) => TestEnvironment.Find<X3EntityLookupField>(form, name + "LookupField");

        /// <summary>
        /// The search button opens an X3EntityLookupForm, which click's handler answers from picks.
        /// </summary>
        private void search(Form form, string name) => TestEnvironment.Find<Button>(lookupField(form, name), "searchBtn").PerformClick();

        /// <summary>
        /// Publishes the open document as a template coded SALESTPL, for printing, on the x3 endpoint with a
        /// company, legislation and activity code looked up there (the company once more after a switch of endpoint
        /// cleared it), and returns its server record.
        /// </summary>
        private JObject publishAsTemplate(string repository, string templateType, Action whileOpen = null)
        {
            string[] purposes = null, endpoints = null;
            string cleared = null;
            // lookupsAtFirst starts true and lookupsOnX3 false, so if the fill never ran the
            // assertions below fail rather than pass.
            bool lookupsAtFirst = true, lookupsOnX3 = false;
            click("publishAsTemplateButton", form =>
            {
                // Runs with the form open; the Excel test reads the table here.
                whileOpen?.Invoke();
                purposes = TestEnvironment.Find<ComboBox>(form, "purposeField").Items.Cast<string>().ToArray();
                var endpoint = TestEnvironment.Find<ComboBox>(form, "endpointField");
                endpoints = endpoint.Items.Cast<EndpointEntity>().Select(e => e._id).ToArray();
                // True if any of the three lookups is enabled before an endpoint is chosen.
                lookupsAtFirst = lookupField(form, "company").Enabled || lookupField(form, "legislation").Enabled || lookupField(form, "activityCode").Enabled;
                TestEnvironment.Find<TextBox>(form, "codeField").Text = "SALESTPL";
                TestEnvironment.Find<TextBox>(form, "descriptionField").Text = "Sales template";
                TestEnvironment.Find<ComboBox>(form, "purposeField").SelectedItem = "Printing";
                endpoint.SelectedIndex = Array.IndexOf(endpoints, "ep-x3");
                lookupsOnX3 = lookupField(form, "company").Enabled && lookupField(form, "legislation").Enabled && lookupField(form, "activityCode").Enabled;
                // Order matters: search the company, switch to ep-collab and back to ep-x3, read
                // the company's search text (expected empty after the switch), search the company
                // again, then legislation and activity code, and only then OK.
                confirm(form, () => search(form, "company"), () =>
                {
                    endpoint.SelectedIndex = Array.IndexOf(endpoints, "ep-collab");
                    endpoint.SelectedIndex = Array.IndexOf(endpoints, "ep-x3");
                    cleared = TestEnvironment.Find<TextBox>(lookupField(form, "company"), "searchField").Text;
                }, () => search(form, "company"), () => search(form, "legislation"), () => search(form, "activityCode"));
            });

            Assert.Contains("Printing", purposes);
            // The first endpoint entry has an empty id.
            Assert.Equal(new[] { "", "ep-x3", "ep-collab" }, endpoints);
            Assert.False(lookupsAtFirst);
            Assert.True(lookupsOnX3);
            Assert.Equal("", cleared);
            Assert.Equal(new[] { NordeVanStrings.Get("publishDocDone") }, messages);
            Assert.Equal("rpt_is_tpl", CustomData.createMode);
            Assert.Equal("Sales template", CustomData.documentTitle);
            // E.g. for "msoWordTemplateDocuments" this is .../msoWordTemplateDocuments(code eq
            // 'SALESTPL'); the document's address is that plus "/content".
            string url = "/sdata/syracuse/collaboration/syracuse/" + repository + "(code eq 'SALESTPL')";
            Assert.Equal(url + "/content", CustomData.documentUrl);
            JObject record = serverRecord(url);
            Assert.Equal("Sales template", (string)record["description"]);
            // Each field is cast to string and compared in order with the expected values,
            // templateType depending on the caller.
            Assert.Equal(new[] { "C20", "FRA", "FIN", "Printing", "ep-x3", templateType },
                new[] { record["cpy"], record["leg"], record["activ"], record["templatePurpose"], record["endpoint"]["_id"], record["templateType"] }.Select(v => (string)v));
            // The uploaded template carries its create mode.
            Assert.Contains("rpt_is_tpl", serverContent(url + "/content"));
            return record;
        }

        [Fact]
        public void ExcelPublishAsTemplateSavesTheWorkbookEmptyAndFillsItAgain()
        {
            excel = new ExcelHost();
            excel.Start(copyOf("Report.xlsx"));
            // Binds the sheet to the ORDERS source on ep-x3 so a table of orders fills in before
            // publishing.
            TestEnvironment.WithForms(() => excel.Execute("click datasourceBtn"), form =>
            {
                if (!(form is ExcelDatasourceForm))
                    return false;
                var endpoints = TestEnvironment.Find<ComboBox>(form, "endpointCombo");
                endpoints.SelectedIndex = endpoints.Items.Cast<EndpointEntity>().ToList().FindIndex(e => e._id == "ep-x3");
                var sources = TestEnvironment.Find<ComboBox>(form, "sourceCombo");
                sources.SelectedIndex = sources.Items.Cast<MenuItem>().ToList().FindIndex(item => item.entity == "ORDERS");
                TestEnvironment.Find<Button>(form, "okButton").PerformClick();
                return true;
            });
            // A local function so each call re-reads the sheet's single table; Single throws if
            // there is not exactly one.
            Excel.Range table() => ((Excel.Worksheet)excel.Application.ActiveWorkbook.ActiveSheet).ListObjects.Cast<Excel.ListObject>().Single().Range;
            Assert.Equal("ORD0001", Convert.ToString(table().Cells[2, 1].Value));
            string whileOpen = null;

            JObject record = publishAsTemplate("msoExcelTemplateDocuments", "excelReport", () => whileOpen = Convert.ToString(table().Cells[2, 1].Value));

            // While the publish form was open the first data cell was empty, the uploaded template
            // holds no ORD0001, and afterwards the data is back.
            Assert.Equal("", whileOpen);
            Assert.DoesNotContain("ORD0001", serverContent((string)record["url"] + "/content"));
            Assert.Equal("ORD0001", Convert.ToString(table().Cells[2, 1].Value));
        }

        [Fact]
        public void WordPublishAsTemplateSavesItWithItsLookups()
        {
            word = new WordHost();
            word.Start(copyOf("Order.docx"));

            publishAsTemplate("msoWordTemplateDocuments", "report");
        }

        [Fact]
        public void WordPublishAsMailMergeTemplateTurnsTheDocumentIntoOne()
        {
            word = new WordHost();
            // The example opens with create mode "1"; after publishing it reads "3".
            word.Start(copyOf("ItemList.docx", "1"));

            click("publishMailMergeButton", form =>
            {
                TestEnvironment.Find<TextBox>(form, "codeField").Text = "LETTER";
                TestEnvironment.Find<TextBox>(form, "descriptionField").Text = "Customer letter";
                confirm(form);
            });

            Assert.Equal(new[] { NordeVanStrings.Get("publishDocDone") }, messages);
            Assert.Equal("3", CustomData.createMode);
            // The template is looked up on the server by the code typed in, LETTER.
            JObject record = serverRecord("/sdata/syracuse/collaboration/syracuse/msoWordTemplateDocuments(code eq 'LETTER')");
            Assert.Equal("Customer letter", (string)record["description"]);
            Assert.Equal("mailmerge", (string)record["templateType"]);
        }

        /// <summary>
        /// Fills the publish form the button opens, the field being typed in, and clicks OK; returns the error shown on
        /// the field, whether OK is still enabled and the dialog's result. Then the user's click on Cancel closes the form.
        /// </summary>
        private Tuple<string, bool, DialogResult> refused(string button, string field, Action<Form> fill)
        {
            // seen is set inside the queued action, on the form's thread.
            Tuple<string, bool, DialogResult> seen = null;
            bool cancelled = false;
            click(button, form =>
            {
                fill(form);
                form.BeginInvoke(new Action(() =>
                {
                    var box = TestEnvironment.Find<TextBox>(form, field);
                    box.Focus();
                    var ok = TestEnvironment.Find<Button>(form, "btnOk");
                    ok.PerformClick();
                    // Captures, right after OK, the error on the field, whether OK is enabled and
                    // the dialog's result.
                    seen = Tuple.Create(((IPublishFormCommon)form).ErrorProvider.GetError(box), ok.Enabled, form.DialogResult);
                    var cancel = TestEnvironment.Find<Button>(form, "btnCancel");
                    TestEnvironment.Click(cancel);
                    // A click that closes the dialog leaves its result Cancel; a lost click or a refused close leaves None.
                    cancelled = form.DialogResult == DialogResult.Cancel;
                    // The fallback still closes the dialog so click can return, while cancelled
                    // stays false and the assertion below fails.
                    if (!cancelled)
                        cancel.PerformClick();
                }));
            });
            Assert.True(cancelled);
            // Nothing was published: no message box and no document address.
            Assert.Empty(messages);
            Assert.Null(CustomData.documentUrl);
            return seen;
        }

        [Fact]
        public void AnEmptyDescriptionShowsTheMandatoryErrorAndDisablesOk()
        {
            word = new WordHost();
            word.Start(copyOf("Order.docx"));

            var seen = refused("publishAsDocButton", "descriptionField", form => TestEnvironment.Find<TextBox>(form, "descriptionField").Text = "");

            // An empty description gives the mandatory-field error, OK disabled and no dialog
            // result.
            Assert.Equal(Tuple.Create(NordeVanStrings.Get("mandatoryFieldError"), false, DialogResult.None), seen);
        }

        [Fact]
        public void ATemplateCodeAlreadyTakenIsRefused()
        {
            word = new WordHost();
            word.Start(copyOf("Order.docx"));

            var seen = refused("publishAsTemplateButton", "codeField", form =>
            {
                TestEnvironment.Find<TextBox>(form, "codeField").Text = "ordlist";
                TestEnvironment.Find<TextBox>(form, "descriptionField").Text = "Another order list";
            });

            // The server already holds a template coded "ordlist", and the error names that code.
            Assert.Equal("The code ordlist is already used.", seen.Item1);
            Assert.Equal(DialogResult.None, seen.Item3);
        }
    }
}
