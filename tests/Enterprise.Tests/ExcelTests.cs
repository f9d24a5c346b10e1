/*
 * Drives the Excel add-in end to end, the way Office and a user would: each test opens a copy of
 * an example workbook through an ExcelHost, clicks ribbon controls or answers the forms and
 * message boxes that appear, and then reads back Session.instance, the ribbon and the workbook.
 * xUnit creates a new instance for every test, so the field initializers give each test its own
 * server, settings folder, saved culture and host. Dispose undoes the server and the culture. The
 * update tests call newVersionOnServer before starting the host, so that the server reports a
 * different add-in version from the one installed.
 */
using EldeDex.Host;
using Newtonsoft.Json.Linq;
using NordeVan;
using NordeVan.Administration;
using NordeVan.Connection.Server;
using NordeVan.User;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Enterprise.Tests
{
    /// <summary>The Excel add-in's jobs, driven as Office and the user drive them: the host starts it on an example workbook, the ribbon is clicked, the workbook and the ribbon are read back.</summary>
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// Not readonly, because newVersionOnServer stops this server and puts a replacement in its
        /// place.
        /// </summary>
        private X3Server.Server server = TestEnvironment.StartServer();
        private readonly string settingsFolder = TestEnvironment.NewSettingsFolder();
        /// <summary>
        /// KeepCulture returns the action that puts the culture back; Dispose calls it after
        /// stopping the server.
        /// </summary>
        private readonly Action restoreCulture = TestEnvironment.KeepCulture();
        private readonly ExcelHost host = new ExcelHost();

        public void Dispose()
        {
            // Stops whichever server is current, including the one started by newVersionOnServer.
            server.Dispose();
            restoreCulture();
        }

        /// <summary>A copy of an example workbook whose server URL points at the test's server.</summary>
        private string example(string name) => TestEnvironment.CopyOfExample(name, settingsFolder, server.BaseUrl);

        /// <summary>A server whose add-in version differs from the installed one.</summary>
        private void newVersionOnServer()
        {
            // The default server must be stopped before a second one is started on the copied
            // data.
            server.Dispose();
            string data = Path.Combine(settingsFolder, "data");
            Directory.CreateDirectory(data);
            // CodeBase is a URI, and LocalPath turns it into a file path; the server's data folder
            // sits beside its assembly.
            string original = Path.Combine(Path.GetDirectoryName(new Uri(typeof(X3Server.Server).Assembly.CodeBase).LocalPath), "data");
            foreach (string file in Directory.GetFiles(original))
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            string profile = Path.Combine(data, "profile.json");
            // The replacement only happens when profile.json holds the exact text "AddinVersion":
            // "<installed version>" with one space after the colon. Otherwise the profile stays as
            // it was and the server reports the installed version.
            File.WriteAllText(profile, File.ReadAllText(profile).Replace("\"AddinVersion\": \"" + AddinVersion.Office + "\"", "\"AddinVersion\": \"9.0.0001\""));
            server = TestEnvironment.StartServer(data);
        }

        /// <summary>
        /// The file the update tests expect the download to produce. It exists only after the user
        /// accepts the update.
        /// </summary>
        private string installer => Path.Combine(settingsFolder, "Sage", Session.SageX3OfficeAddInMsi);

        private bool shown(string name) => host.Control(name).Visible;

        [Fact]
        public void OpeningAWorkbookThatCarriesAServerLogsOn()
        {
            // Report.xlsx already carries the server URL, so opening it logs on with no click.
            host.Start(example("Report.xlsx"));

            Assert.True(Session.instance.IsConnected);
            Assert.Equal(server.BaseUrl, Session.instance.WebServerUrl);
            Assert.True(shown("logoutButton"));
            Assert.False(shown("loginButton"));
            Assert.True(shown("dataGroup"));
            Assert.True(shown("publishGroup"));
            Assert.Equal("sageTab", host.Ribbon.RibbonUI.ActiveTab);
        }

        [Fact]
        public void LogonFromTheRibbonSetsUpABlankWorkbook()
        {
            // Blank.xlsx has no server, so the session starts disconnected and Login is offered.
            host.Start(example("Blank.xlsx"));
            Assert.False(Session.instance.IsConnected);
            Assert.True(host.Control("loginButton").Visible);
            // Gives the Login click a server to log on to.
            Session.instance.WebServerUrl = server.BaseUrl;

            host.Execute("click loginButton");

            Assert.True(shown("logoutButton"));
            Excel.Workbook workbook = host.Application.ActiveWorkbook;
            // Logging on adds this sheet to the workbook. It stays hidden, and Sheet1 stays
            // active.
            Excel.Worksheet reserved = workbook.Sheets["Sage.X3.ReservedSheet"];
            Assert.Equal(Excel.XlSheetVisibility.xlSheetHidden, reserved.Visible);
            Assert.Equal("Sheet1", workbook.ActiveSheet.Name);
            Assert.Equal(server.BaseUrl, host.AddIn.GetSageWorkbook(workbook).CustomData.serverUrl);
            Assert.Equal(server.BaseUrl, reserved.Range["A2"].Value2);
            // A5 holds a JSON object. Single throws unless it has exactly one property, the data
            // source created for Sheet1.
            JProperty datasource = JObject.Parse(reserved.Range["A5"].Value2).Properties().Single();
            Assert.Equal("Sheet1", (string)datasource.Value["dsName"]);
            Assert.Equal(server.BaseUrl, (string)datasource.Value["server"]);
        }

        [Fact]
        public void LogonIsDisabledWhileTheLoginWindowIsOpenAndAvailableAfterItIsClosed()
        {
            host.Start(example("Blank.xlsx"));
            // The login window is closed as soon as it appears, so this address is never actually
            // reached.
            Session.instance.WebServerUrl = "http://localhost:1/";
            var login = (Microsoft.Office.Tools.Ribbon.RibbonButton)host.Control("loginButton");
            bool? enabledDuringLogon = null;

            // The callback returns false for forms it does not handle and closes the login window
            // itself.
            TestEnvironment.WithForms(() => host.Execute("click loginButton"), form =>
            {
                if (!(form is NordeVan.User.Auth.WebView2LoginForm))
                    return false;
                // Read while the window is still open, which is the only moment Login should be
                // disabled.
                enabledDuringLogon = login.Enabled;
                form.Close();
                return true;
            });

            Assert.False(enabledDuringLogon);
            // Closing the window aborts the logon: Login is usable again, and no reserved sheet is
            // created.
            Assert.Equal(SessionState.ABORTED, Session.instance.State);
            Assert.True(login.Visible && login.Enabled);
            Assert.DoesNotContain(host.Application.ActiveWorkbook.Worksheets.Cast<Excel.Worksheet>(), sheet => sheet.Name == "Sage.X3.ReservedSheet");
        }

        [Fact]
        public void LogoffFromTheRibbonEnablesLogonAgain()
        {
            host.Start(example("Report.xlsx"));
            Assert.True(Session.instance.IsConnected);

            host.Execute("click logoutButton");

            Assert.Equal(SessionState.DISCONNECTED, Session.instance.State);
            Assert.True(shown("loginButton"));
            Assert.True(((Microsoft.Office.Tools.Ribbon.RibbonButton)host.Control("loginButton")).Enabled);
            Assert.False(shown("logoutButton"));
            Assert.False(shown("dataGroup"));
            Assert.False(shown("publishGroup"));
        }

        [Fact]
        public void SettingsAreAvailableAgainInAWorkbookOpenedAfterAllWereClosed()
        {
            host.Start(example("Report.xlsx"));
            var settings = (Microsoft.Office.Tools.Ribbon.RibbonButton)host.Control("settingButton");
            // With no workbook left open, logging off leaves Settings disabled; the next line
            // checks that precondition.
            host.Application.ActiveWorkbook.Close();
            host.Execute("click logoutButton");
            Assert.False(settings.Enabled);

            // Opening any workbook, even without a server, must enable Settings and Login again.
            host.Application.Workbooks.Open(example("Blank.xlsx"));

            Assert.True(settings.Visible && settings.Enabled);
            Assert.True(((Microsoft.Office.Tools.Ribbon.RibbonButton)host.Control("loginButton")).Enabled);
        }

        [Fact]
        public void SettingsShowTheProfileChangeTheRoleAndKeepAnAddedServer()
        {
            host.Start(example("Report.xlsx"));
            string added = "http://localhost:9/";
            string[] servers = null, locales = null, roles = null;
            string installed = null;
            bool settingsSeen = false;

            // Two windows are handled. SettingsForm is seen first; its webServerEdit button opens
            // WebServersForm, where a server is added and OK is clicked.
            TestEnvironment.WithForms(() => host.Execute("click settingButton"), form =>
            {
                if (form is WebServersForm)
                {
                    TestEnvironment.Find<TextBox>(form, "txtUrl").Text = added;
                    TestEnvironment.Find<Button>(form, "btnAdd").PerformClick();
                    TestEnvironment.Find<Button>(form, "btnOk").PerformClick();
                    return true;
                }
                // settingsSeen makes sure only the first SettingsForm is driven.
                if (form.GetType().Name != "SettingsForm" || settingsSeen)
                    return false;
                settingsSeen = true;
                var roleBox = TestEnvironment.Find<ComboBox>(form, "profileRoleComboBox");
                locales = TestEnvironment.Find<ComboBox>(form, "profileLocaleCombobox").Items.Cast<LocalePreferenceEntity>().Select(l => l.code).ToArray();
                roles = roleBox.Items.Cast<RoleEntity>().Select(r => r.code).ToArray();
                installed = TestEnvironment.Find<Label>(form, "addinInstalledLabel").Text;
                // Setting the value on the combo box changes the session's role; it is checked as
                // code SALES below.
                roleBox.SelectedValue = "role-sales";
                // Clicked from the form's own loop, so that the timer goes on to answer the window it opens.
                form.BeginInvoke(new Action(() =>
                {
                    TestEnvironment.Find<Button>(form, "webServerEdit").PerformClick();
                    // Read after WebServersForm has closed, so the list already includes the added
                    // server.
                    servers = TestEnvironment.Find<ComboBox>(form, "webServerCombobox").Items.Cast<WebServer>().Select(s => s.url).ToArray();
                    form.Close();
                }));
                return true;
            });

            Assert.Equal(new[] { "en-US", "fr-FR" }, locales);
            Assert.Equal(new[] { "ADMIN", "SALES" }, roles);
            Assert.Contains(AddinVersion.Office, installed);
            Assert.Equal("SALES", Session.instance.UserProfile.selectedRole.code);
            Assert.Equal(new[] { server.BaseUrl, added }, servers);
            // A new Session loads the saved settings, which shows that the added server was
            // persisted and not just held in memory.
            var reread = new Session(AddinType.Excel, NordeVanStrings.instance);
            Assert.Contains(added, reread.WebServerUrls.Select(s => s.url));
        }

        [Fact]
        public void ANewVersionIsDownloadedWhenTheUserAcceptsTheUpdate()
        {
            newVersionOnServer();

            // The host is started with every message box answered Yes. The texts of the boxes come
            // back in the order they were shown.
            var questions = TestEnvironment.AnswerMessageBoxes(() => host.Start(example("Report.xlsx")), DialogResult.Yes);

            Assert.Equal(NordeVanStrings.Get("newAddinVersion"), questions.First());
            // Accepting the update downloads the installer, and the logon still completes.
            Assert.True(File.Exists(installer));
            Assert.True(Session.instance.IsConnected);
        }

        [Fact]
        public void AnUpdateDeclinedAtLogonIsOfferedInTheSettings()
        {
            newVersionOnServer();
            // Declining at logon downloads nothing, so the offer has to reappear in the settings.
            TestEnvironment.AnswerMessageBoxes(() => host.Start(example("Report.xlsx")), DialogResult.No);
            Assert.False(File.Exists(installer));
            bool enabled = false;

            TestEnvironment.WithForms(() => host.Execute("click settingButton"), form =>
            {
                // Any message box shown while the settings open is dismissed with OK.
                if (TestEnvironment.MessageBoxText(form) != null)
                {
                    form.DialogResult = DialogResult.OK;
                    return true;
                }
                if (form.GetType().Name != "SettingsForm")
                    return false;
                var update = TestEnvironment.Find<Button>(form, "updateAddinButton");
                enabled = update.Enabled;
                // Clicked from the form's own loop, as in the settings test, so that the timer
                // goes on to answer what the click opens.
                form.BeginInvoke(new Action(() =>
                {
                    update.PerformClick();
                    form.Close();
                }));
                return true;
            });

            Assert.True(enabled);
            Assert.True(File.Exists(installer));
        }
    }
}
