/*
 * Tests the Session against a test server started per test: logon through the login window,
 * logout, profile fetches with a chosen locale or role, and logons that fail, are aborted or end
 * unauthorized. statusOf turns an action into the HTTP status of the WebException it throws, or
 * null if it completes, so session checks can be asserted as values. endedCookie gives a cookie
 * the server has since ended, for testing how logon and login completion treat it.
 */
using NordeVan;
using NordeVan.Sdata;
using NordeVan.User;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>The session's jobs against the server stand-in: log on through the login window, log off, change profile, and the refusals.</summary>
    public class SessionTests : IDisposable
    {
        private readonly X3Server.Server server = TestEnvironment.StartServer();
        /// <summary>
        /// FetchProfile changes the thread's UI culture, so the culture kept here is restored in
        /// Dispose.
        /// </summary>
        private readonly Action restoreCulture = TestEnvironment.KeepCulture();

        public void Dispose()
        {
            server.Dispose();
            restoreCulture();
        }

        private static HttpStatusCode? statusOf(Action action)
        {
            // Null on success, and also for a WebException without an HTTP response; other
            // exception types propagate.
            try { action(); return null; }
            catch (WebException e) { return (e.Response as HttpWebResponse)?.StatusCode; }
        }

        [Fact]
        public void LogonSignsInThroughTheLoginWindowAndLoadsTheProfile()
        {
            Session session = TestEnvironment.NewSession(AddinType.Word, server.BaseUrl);
            int profileChanges = 0;
            // Counts profile-change events; exactly one is expected from a logon.
            session.OnUserProfileChanged += () => profileChanges++;

            Assert.True(session.Logon());

            Assert.Equal(SessionState.CONNECTED, session.State);
            // The server's session cookie must be stored for its base address.
            Assert.NotNull(session.CookieContainer.GetCookies(new Uri(server.BaseUrl))[X3Server.Server.CookieName]);
            Assert.Null(statusOf(session.CheckSessionLife));
            Assert.Equal(1, profileChanges);
            Assert.Equal("jdoe", session.UserProfile.User.login);
            Assert.Equal("en-US", session.SelectedLocaleCode);
            Assert.Equal(AddinVersion.Office, session.UserProfile.AddinVersion);
            Assert.Equal(2, session.UserProfile.Roles.Count);
        }

        [Fact]
        public void LogoutDisconnectsAndTheServerRefusesTheOldCookie()
        {
            Session session = TestEnvironment.NewSession(AddinType.Excel, server.BaseUrl);
            Assert.True(session.Logon());
            // Kept because Logout leaves CookieContainer null, as asserted below.
            CookieContainer cookies = session.CookieContainer;

            session.Logout();

            Assert.Equal(SessionState.DISCONNECTED, session.State);
            Assert.Null(session.CookieContainer);
            // The old cookies are put back to show the server now answers 401 for them.
            session.CookieContainer = cookies;
            Assert.Equal(HttpStatusCode.Unauthorized, statusOf(session.CheckSessionLife));
        }

        [Fact]
        public void FetchProfileAppliesTheChosenLocaleAndRole()
        {
            Session session = TestEnvironment.NewSession(AddinType.Word, server.BaseUrl);
            // Logs on with no locale, role-admin and the ep-collab endpoint.
            Assert.True(session.Logon(null, "role-admin", "ep-collab"));
            Assert.Equal("ep-collab", session.UserProfile.selectedEndpoint._id);

            // Applying loc-fr sets the session locale, the format culture and the UI culture to
            // fr-FR, and the strings to "fr-fr".
            session.FetchProfile("loc-fr");

            Assert.Equal("fr-FR", session.SelectedLocaleCode);
            Assert.Equal("fr-FR", SdataCulture.instance.FormatLocalCulture.Name);
            Assert.Equal("fr-FR", Thread.CurrentThread.CurrentUICulture.Name);
            Assert.Equal("fr-fr", NordeVanStrings.instance.CurrentCode);

            // The other role reaches only the x3 endpoint; the locale chosen before stays.
            session.FetchProfile(null, "role-sales");

            Assert.Equal("SALES", session.UserProfile.selectedRole.code);
            Assert.Equal("ep-x3", session.UserProfile.selectedEndpoint._id);
            Assert.Equal("fr-FR", session.SelectedLocaleCode);
        }

        [Fact]
        public void AProfileWithoutALocaleLoadsInEnglish()
        {
            // A server whose user has no locale: the profile comes back without one.
            string data = Path.Combine(TestEnvironment.NewSettingsFolder(), "data");
            // Copies the server's data files from the folder beside its assembly into a fresh
            // folder, then strips the locale entry from profile.json by exact text replacement.
            Directory.CreateDirectory(data);
            string original = Path.Combine(Path.GetDirectoryName(new Uri(typeof(X3Server.Server).Assembly.CodeBase).LocalPath), "data");
            foreach (string file in Directory.GetFiles(original))
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            string profile = Path.Combine(data, "profile.json");
            File.WriteAllText(profile, File.ReadAllText(profile).Replace("\"locale\": \"loc-en\", ", ""));
            using (X3Server.Server noLocale = TestEnvironment.StartServer(data))
            {
                Session session = TestEnvironment.NewSession(AddinType.Excel, noLocale.BaseUrl);
                bool done = false;

                // Returns the texts of any message boxes shown during logon; none are expected.
                var texts = TestEnvironment.AnswerMessageBoxes(() => done = session.Logon());

                Assert.Empty(texts);
                Assert.True(done);
                Assert.Null(session.UserProfile.selectedLocale);
                Assert.Equal("en-US", session.SelectedLocaleCode);
            }
        }

        /// <summary>A cookie the server gave and then ended: signed in, then logged out through the session.</summary>
        private CookieContainer endedCookie(Session session)
        {
            // Signs in directly, hands the cookie to the session and marks it connected, so that
            // Logout ends it on the server.
            CookieContainer cookies = TestEnvironment.SignIn(server.BaseUrl);
            session.CookieContainer = cookies;
            session.State = SessionState.CONNECTED;
            session.Logout();
            return cookies;
        }

        [Fact]
        public void AnEndedCookieSendsTheUserThroughTheLoginWindowAgain()
        {
            Session session = TestEnvironment.NewSession(AddinType.Excel, server.BaseUrl);
            CookieContainer ended = endedCookie(session);
            // Logout left the session without cookies, so the ended cookie is handed back.
            session.CookieContainer = ended;

            Assert.True(session.Logon());

            Assert.Equal(SessionState.CONNECTED, session.State);
            // Logon must have replaced the ended cookie with a new container.
            Assert.NotSame(ended, session.CookieContainer);
            Assert.Null(statusOf(session.CheckSessionLife));
        }

        [Fact]
        public void ALoginThatHandsOverARefusedCookieLeavesTheSessionUnauthorized()
        {
            Session session = TestEnvironment.NewSession(AddinType.Excel, server.BaseUrl);
            CookieContainer ended = endedCookie(session);

            // Login completion is called directly with the ended cookie, without the login window.
            session.OnLoginCompleted(ended);

            Assert.Equal(SessionState.UNAUTHORIZED, session.State);
            Assert.False(session.IsConnected);
        }

        [Fact]
        public void LogonWithoutServerUrlShowsTheError()
        {
            // The session is created without a server address.
            Session session = TestEnvironment.NewSession(AddinType.Excel);
            bool done = true;

            var texts = TestEnvironment.AnswerMessageBoxes(() => done = session.Logon());

            Assert.False(done);
            Assert.Equal(new[] { NordeVanStrings.Get("NoWebServerUrl") }, texts);
            // Makes sure the match is on real message text.
            Assert.NotEqual("", texts[0]);
            Assert.Equal(SessionState.DISCONNECTED, session.State);
        }

        [Fact]
        public void ClosingTheLoginWindowAbortsTheLogon()
        {
            // Nobody listens there any more: the page never loads and the user gives up.
            string url = server.BaseUrl;
            // The URL is kept, then the server stopped before the session is made.
            server.Dispose();
            Session session = TestEnvironment.NewSession(AddinType.Excel, url);
            bool done = true;

            TestEnvironment.WithForms(() => done = session.Logon(), form =>
            {
                // Only the login window is closed; other forms are declined.
                if (form.Name != "WebView2LoginForm")
                    return false;
                form.Close();
                return true;
            });

            Assert.False(done);
            // Closing the window leaves the session ABORTED with no cookies.
            Assert.Equal(SessionState.ABORTED, session.State);
            Assert.Null(session.CookieContainer);
        }
    }
}
