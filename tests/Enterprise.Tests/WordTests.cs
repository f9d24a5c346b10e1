using DrataRen;
using DrataRen.Host;
using Newtonsoft.Json;
using NordeVan;
using NordeVan.User;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>The Word add-in's jobs, driven as Office and the user drive them: the host starts it on an example document, the ribbon and the task pane are clicked, the session and the pane are read back.</summary>
    public class WordTests : IDisposable
    {
        private readonly X3Server.Server server = TestEnvironment.StartServer();
        private readonly string settingsFolder = TestEnvironment.NewSettingsFolder();
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
        private readonly WordHost host = new WordHost();

        public void Dispose()
        {
            foreach (var doc in host.Application?.Documents.ToList() ?? Enumerable.Empty<Microsoft.Office.Interop.Word.Document>())
                doc.Close();
            server.Dispose();
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = null;
        }

        /// <summary>A copy of an example document whose server URL points at the test's server.</summary>
        private string example(string name)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "examples", name)))
                folder = Path.GetDirectoryName(folder);
            string path = Path.Combine(settingsFolder, name);
            File.WriteAllText(path, File.ReadAllText(Path.Combine(folder, "examples", name)).Replace("http://localhost:8124/", server.BaseUrl));
            return path;
        }

        private bool shown(string name) => host.Control(name).Visible;

        private bool enabled(string name) => ((Microsoft.Office.Tools.Ribbon.RibbonControl)host.Control(name)).Enabled;

        private static T find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        private static WordAddinPanel taskPane()
            => Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<WordAddinPanel>()).Single();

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
            Assert.Equal("loginButton is not available", host.Execute("click loginButton"));
        }

        [Fact]
        public void AnAddinDocumentWithoutAServerLeavesLoginEnabledAndOpensTheSettings()
        {
            string path = Path.Combine(settingsFolder, "NoServer.docx");
            File.WriteAllText(path, JsonConvert.SerializeObject(new { text = "", customXml = new[] { "<SyracuseOfficeCustomData>{\"createMode\":\"plain_doc\"}</SyracuseOfficeCustomData>" } }));

            var messages = TestEnvironment.AnswerMessageBoxes(() => host.Start(path));

            Assert.Equal(new[] { NordeVanStrings.Get("NoWebServerUrl") }, messages);
            Assert.Equal(SessionState.DISCONNECTED, Session.instance.State);
            Assert.True(shown("loginButton") && enabled("loginButton"));
            Assert.True(enabled("settingButton"));
            WordAddinPanel panel = taskPane();
            Assert.True(panel.FindForm().Visible);
            Assert.Same(find<TabPage>(panel, "settingTabPage"), find<TabControl>(panel, "tabControl").SelectedTab);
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
            string embedded = JsonConvert.SerializeObject(new { text = "Embedded\r", customXml = new[] { data } });
            string placeholder = Path.Combine(settingsFolder, "V6.docx");
            string documentUrl = "/sdata/syracuse/collaboration/syracuse/documents('d-1')";
            File.WriteAllText(placeholder, JsonConvert.SerializeObject(new { text = "", customXml = new[] { data.Replace("plain_doc", "v6_doc_embedded\",\"documentUrl\":\"" + documentUrl + "\",\"docContent\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(embedded))) } }));

            host.Start(placeholder);

            // Not a zip, so written as V6.doc, then saved again as V6.docx and reopened.
            var doc = host.Application.ActiveDocument;
            Assert.Equal(placeholder, doc.FullName);
            Assert.Equal("Embedded\r", doc.Content.Text);
            Assert.False(File.Exists(Path.Combine(settingsFolder, "V6.doc")));
            Assert.Equal(OfficeCustomData.MODE_V6_DOC, host.AddIn.GetWordPage(doc).CustomData.createMode);
            // The server and document URLs are carried over from the placeholder, which alone had the latter.
            Assert.Equal(server.BaseUrl, host.AddIn.GetWordPage(doc).CustomData.serverUrl);
            Assert.Equal(documentUrl, host.AddIn.GetWordPage(doc).CustomData.documentUrl);
            Assert.Single(host.Application.Documents);
            Assert.True(Session.instance.IsConnected);
        }

        [Fact]
        public void TheSettingsButtonShowsAndHidesTheTaskPaneWithTheSessionsSettings()
        {
            host.Start(example("Order.docx"));

            host.Execute("click settingButton");

            WordAddinPanel panel = taskPane();
            Assert.True(panel.FindForm().Visible);
            // The layout WordAddinPanel.resx gives: the settings groups one below another, each control inside its group.
            var boxes = find<TabPage>(panel, "settingTabPage").Controls.Cast<Control>().OrderBy(c => c.Top).ToList();
            Assert.All(boxes.Zip(boxes.Skip(1), (above, below) => below.Top >= above.Bottom), Assert.True);
            Assert.All(boxes.SelectMany(box => box.Controls.Cast<Control>(), (box, c) => box.ClientRectangle.Contains(c.Bounds)), Assert.True);
            Assert.Equal(server.BaseUrl, find<ComboBox>(panel, "webServerCombobox").SelectedValue);
            Assert.Equal(new[] { "loc-en", "loc-fr" }, find<ComboBox>(panel, "localeCombobox").Items.Cast<LocalePreferenceEntity>().Select(l => l._id));
            Assert.Equal("loc-en", find<ComboBox>(panel, "localeCombobox").SelectedValue);
            Assert.Equal("role-admin", find<ComboBox>(panel, "roleComboBox").SelectedValue);
            Assert.Equal(2, find<ComboBox>(panel, "endpointComboBox").Items.Count);
            Assert.Contains(AddinVersion.Office, find<Label>(panel, "addinInstalledLabel").Text);
            Assert.Equal("Mode: document", find<Label>(panel, "modeLabel").Text);
            Assert.Equal("Template: Order.docx", find<LinkLabel>(panel, "templateLinkLabel").Text);
            Assert.Equal("Order ORD0001", find<LinkLabel>(panel, "documentLinkLabel").Text);

            // The sales role reaches one endpoint only: the profile is fetched again and the lists follow it.
            find<ComboBox>(panel, "roleComboBox").SelectedValue = "role-sales";

            Assert.Equal("role-sales", Session.instance.UserProfile.selectedRole._id);
            Assert.Single(find<ComboBox>(panel, "endpointComboBox").Items);

            string opened = null;
            TestEnvironment.WithForms(() => find<Button>(panel, "webServerEdit").PerformClick(), form =>
            {
                opened = form.GetType().Name;
                form.DialogResult = DialogResult.Cancel;
                return true;
            });
            Assert.Equal("WebServersForm", opened);

            host.Execute("click settingButton");

            Assert.False(panel.FindForm().Visible);
        }
    }
}
