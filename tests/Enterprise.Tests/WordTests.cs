using DrataRen;
using DrataRen.Host;
using Newtonsoft.Json;
using NordeVan;
using NordeVan.User;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>The Word add-in's jobs, driven as Office and the user drive them: the host starts it on an example document, the ribbon and the task pane are clicked, the session and the pane are read back.</summary>
    public class WordTests : IDisposable
    {
        /// <summary>
        /// A new instance per test, so each test has its own server, settings folder, culture and
        /// host.
        /// </summary>
        private readonly X3Server.Server server = TestEnvironment.StartServer();
        private readonly string settingsFolder = TestEnvironment.NewSettingsFolder();
        private readonly Action restoreCulture = TestEnvironment.KeepCulture();
        private readonly WordHost host = new WordHost();

        public void Dispose()
        {
            TestEnvironment.CloseDocuments(host.Application);
            server.Dispose();
            restoreCulture();
        }

        /// <summary>A copy of an example document whose server URL points at the test's server.</summary>
        private string example(string name) => TestEnvironment.CopyOfExample(name, settingsFolder, server.BaseUrl);

        private bool shown(string name) => host.Control(name).Visible;

        /// <summary>
        /// Enabled is read through the RibbonControl type; Visible is read from the control as
        /// host.Control returns it.
        /// </summary>
        private bool enabled(string name) => ((Microsoft.Office.Tools.Ribbon.RibbonControl)host.Control(name)).Enabled;

        [Fact]
        public void OpeningAnAddinDocumentLogsOnByItself()
        {
            host.Start(example("OrderList.docx"));

            Assert.True(Session.instance.IsConnected);
            Assert.Equal(server.BaseUrl, Session.instance.WebServerUrl);
            Assert.True(shown("logoutButton"));
            Assert.False(shown("loginButton"));
            Assert.True(shown("dataGroup"));
            Assert.True(shown("publishGroup"));
            Assert.Equal("sageTab", host.Ribbon.RibbonUI.ActiveTab);
            Assert.Equal("Log off", host.Control("logoutButton").Label);
        }

        [Fact]
        public void ADocumentWithoutTheAddinsDataLeavesLoginAndSettingsDisabled()
        {
            host.Start(example("Blank.docx"));

            Assert.Equal(SessionState.DISCONNECTED, Session.instance.State);
            Assert.False(enabled("loginButton"));
            Assert.False(enabled("settingButton"));
            Assert.False(shown("dataGroup"));
            // The host reports a disabled button instead of clicking it.
            Assert.Equal("loginButton is not available", host.Execute("click loginButton"));
        }

        [Fact]
        public void AnAddinDocumentWithoutAServerLeavesLoginEnabledAndOpensTheSettings()
        {
            string path = Path.Combine(settingsFolder, "NoServer.docx");
            // Custom data with a create mode and no server URL.
            File.WriteAllText(path, JsonConvert.SerializeObject(new { text = "", customXml = new[] { "<SyracuseOfficeCustomData>{\"createMode\":\"plain_doc\"}</SyracuseOfficeCustomData>" } }));

            // The message box raised during start-up is caught and its text returned.
            var messages = TestEnvironment.AnswerMessageBoxes(() => host.Start(path));

            Assert.Equal(new[] { NordeVanStrings.Get("NoWebServerUrl") }, messages);
            Assert.Equal(SessionState.DISCONNECTED, Session.instance.State);
            Assert.True(shown("loginButton") && enabled("loginButton"));
            Assert.True(enabled("settingButton"));
            WordAddinPanel panel = TestEnvironment.WordTaskPane();
            Assert.True(panel.FindForm().Visible);
            Assert.Same(TestEnvironment.Find<TabPage>(panel, "settingTabPage"), TestEnvironment.Find<TabControl>(panel, "tabControl").SelectedTab);
        }

        [Fact]
        public void LogOffThenLogOnAgainFromTheRibbon()
        {
            host.Start(example("OrderList.docx"));

            host.Execute("click logoutButton");

            Assert.Equal(SessionState.DISCONNECTED, Session.instance.State);
            Assert.True(shown("loginButton") && enabled("loginButton"));
            Assert.False(shown("logoutButton"));
            Assert.False(shown("dataGroup"));

            host.Execute("click loginButton");

            Assert.True(Session.instance.IsConnected);
            Assert.True(shown("logoutButton"));
            Assert.False(shown("loginButton"));
        }

        [Fact]
        public void AV6EmbeddedDocumentIsReplacedByTheFileItCarries()
        {
            string data = "<SyracuseOfficeCustomData>{\"serverUrl\":\"" + server.BaseUrl + "\",\"createMode\":\"plain_doc\"}</SyracuseOfficeCustomData>";
            // The embedded document carries its own plain_doc data with a server URL and no
            // document URL.
            string embedded = JsonConvert.SerializeObject(new { text = "Embedded\r", customXml = new[] { data } });
            string documentUrl = "/sdata/syracuse/collaboration/syracuse/documents('d-1')";
            Func<string, string> write = name =>
            {
                string path = Path.Combine(settingsFolder, name);
                // The Replace turns "plain_doc" into "v6_doc_embedded" followed by documentUrl and
                // docContent; the quote that closed "plain_doc" now closes docContent's Base64
                // value.
                File.WriteAllText(path, JsonConvert.SerializeObject(new { text = "", customXml = new[] { data.Replace("plain_doc", "v6_doc_embedded\",\"documentUrl\":\"" + documentUrl + "\",\"docContent\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(embedded))) } }));
                return path;
            };
            string placeholder = write("V6.docx");

            host.Start(placeholder);

            // Not a zip, so written as V6.doc, then saved again as V6.docx and reopened.
            var doc = host.Application.ActiveDocument;
            Assert.Equal(placeholder, doc.FullName);
            Assert.Equal("Embedded\r", doc.Content.Text);
            // The intermediate .doc file does not stay behind.
            Assert.False(File.Exists(Path.Combine(settingsFolder, "V6.doc")));
            Assert.Equal(OfficeCustomData.MODE_V6_DOC, host.AddIn.GetWordPage(doc).CustomData.createMode);
            // The server and document URLs are carried over from the placeholder, which alone had the latter.
            Assert.Equal(server.BaseUrl, host.AddIn.GetWordPage(doc).CustomData.serverUrl);
            Assert.Equal(documentUrl, host.AddIn.GetWordPage(doc).CustomData.documentUrl);
            // The placeholder is replaced, not opened beside the new document.
            Assert.Single(host.Application.Documents);
            Assert.True(Session.instance.IsConnected);

            // A legacy file of the name it would take is kept: the content goes to "Old (1).doc", saved again as "Old (1).docx".
            File.WriteAllText(Path.Combine(settingsFolder, "Old.doc"), "kept");
            host.Application.Documents.Open(write("Old.docx"));

            Assert.Equal("kept", File.ReadAllText(Path.Combine(settingsFolder, "Old.doc")));
            Assert.Equal(Path.Combine(settingsFolder, "Old (1).docx"), host.Application.ActiveDocument.FullName);
            Assert.Equal("Embedded\r", host.Application.ActiveDocument.Content.Text);

            // Neither its folder nor the temp folder takes the file (a folder holds its name there): the user is told, nothing is opened.
            string name = Guid.NewGuid().ToString("N");
            // A folder named <name>.doc in each place blocks the file in both folders.
            Directory.CreateDirectory(Path.Combine(settingsFolder, name + ".doc"));
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name + ".doc"));
            // Only the temp-folder directory is removed here; the other lies under the test's
            // settings folder.
            try
            {
                var messages = TestEnvironment.AnswerMessageBoxes(() => host.Application.Documents.Open(write(name + ".docx")));

                Assert.Contains(name, messages.Single());
                // Still V6.docx and "Old (1).docx", with nothing added.
                Assert.Equal(2, host.Application.Documents.Count);
            }
            finally
            {
                Directory.Delete(Path.Combine(Path.GetTempPath(), name + ".doc"));
            }
        }

        [Fact]
        public void TheSettingsButtonShowsAndHidesTheTaskPaneWithTheSessionsSettings()
        {
            host.Start(example("Order.docx"));

            host.Execute("click settingButton");

            WordAddinPanel panel = TestEnvironment.WordTaskPane();
            Assert.True(panel.FindForm().Visible);
            // The layout WordAddinPanel.resx gives: the settings groups one below another, each control inside its group.
            var boxes = TestEnvironment.Find<TabPage>(panel, "settingTabPage").Controls.Cast<Control>().OrderBy(c => c.Top).ToList();
            // Each group's top is at or below the bottom of the one above, so no two overlap.
            Assert.All(boxes.Zip(boxes.Skip(1), (above, below) => below.Top >= above.Bottom), Assert.True);
            // Each control's bounds lie within its group's client area.
            Assert.All(boxes.SelectMany(box => box.Controls.Cast<Control>(), (box, c) => box.ClientRectangle.Contains(c.Bounds)), Assert.True);
            Assert.Equal(server.BaseUrl, TestEnvironment.Find<ComboBox>(panel, "webServerCombobox").SelectedValue);
            Assert.Equal(new[] { "loc-en", "loc-fr" }, TestEnvironment.Find<ComboBox>(panel, "localeCombobox").Items.Cast<LocalePreferenceEntity>().Select(l => l._id));
            Assert.Equal("loc-en", TestEnvironment.Find<ComboBox>(panel, "localeCombobox").SelectedValue);
            Assert.Equal("role-admin", TestEnvironment.Find<ComboBox>(panel, "roleComboBox").SelectedValue);
            // The admin role reaches two endpoints.
            Assert.Equal(2, TestEnvironment.Find<ComboBox>(panel, "endpointComboBox").Items.Count);
            Assert.Contains(AddinVersion.Office, TestEnvironment.Find<Label>(panel, "addinInstalledLabel").Text);
            Assert.Equal("Mode: document", TestEnvironment.Find<Label>(panel, "modeLabel").Text);
            Assert.Equal("Template: Order.docx", TestEnvironment.Find<LinkLabel>(panel, "templateLinkLabel").Text);
            Assert.Equal("Order ORD0001", TestEnvironment.Find<LinkLabel>(panel, "documentLinkLabel").Text);

            // The sales role reaches one endpoint only: the profile is fetched again and the lists follow it.
            TestEnvironment.Find<ComboBox>(panel, "roleComboBox").SelectedValue = "role-sales";

            Assert.Equal("role-sales", Session.instance.UserProfile.selectedRole._id);
            Assert.Single(TestEnvironment.Find<ComboBox>(panel, "endpointComboBox").Items);

            string opened = null;
            // The dialog opened by the edit button is cancelled after its type is recorded, so the
            // settings stay as they were.
            TestEnvironment.WithForms(() => TestEnvironment.Find<Button>(panel, "webServerEdit").PerformClick(), form =>
            {
                opened = form.GetType().Name;
                form.DialogResult = DialogResult.Cancel;
                return true;
            });
            Assert.Equal("WebServersForm", opened);

            // The second click hides the pane again.
            host.Execute("click settingButton");

            Assert.False(panel.FindForm().Visible);
        }
    }
}
