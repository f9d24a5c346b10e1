/*
 * Manages the add-in's connection to the web server, shared through the static instance. It holds
 * the login cookies, the connection state, the fetched user profile and the persisted list of
 * server URLs. Logon opens a login form when no cookies exist. OnLoginCompleted, called when login
 * finishes, stores the cookies, checks the session with the server and sets State to CONNECTED;
 * Logon then runs FetchProfile, which may reload locale strings. Setting State to DISCONNECTED or
 * ABORTED drops the cookies, and every State change raises OnSessionStateChanged. Preferences are
 * read from a JSON settings file at construction and rewritten on each change, with the most
 * recently used URL first.
 */
using Newtonsoft.Json;
using NordeVan.Administration;
using NordeVan.Connection;
using NordeVan.Connection.Server;
using NordeVan.Sdata;
using NordeVan.Tools;
using NordeVan.User;
using NordeVan.User.Auth;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace NordeVan.User
{
    /// <summary>
    /// Session object manage user's connection with syracuse server
    /// All session parameters and user profile information are stored here
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Installer file names; UpdateAddin downloads one of them from the server's /msoffice/
        /// path into SageSettingPath.
        /// </summary>
        public const string SageX3OutlookAddInMsi = "SageX3OutlookAddIn.msi";
        public const string SageX3OfficeAddInMsi = "SageX3OfficeAddIn.msi";

        /// <summary>
        /// MakeUri, FetchProfile and UpdateAddin read this static field instead of this, so it must
        /// be assigned before they run.
        /// </summary>
        public static Session instance;

        /// <summary>
        /// Folder under local application data that holds the settings file and the downloaded
        /// installer.
        /// </summary>
        public string SageSettingPath { get; set; }

        private UserProfile userProfile;
        /// <summary>
        /// Created on first use by openLoginForm and reused on later logons; it is released only
        /// after a declined untrusted-certificate prompt.
        /// </summary>
        private ILoginForm _loginForm = null;                   // Connection login form
        public AddinType AddinType { get; set; }

        // Session cookies container to access and manage session persitent cookies 
        public CookieContainer CookieContainer { get; set; }
        /// <summary>
        /// Raised on every State assignment, including ones made while reading IsConnected.
        /// </summary>
        public event SessionStateChangedHandler OnSessionStateChanged;
        /// <summary>
        /// Raised by FetchProfile after userProfile has been replaced.
        /// </summary>
        public event UserProfileChangedHandler OnUserProfileChanged;

        // Verify vsto addin version
        public NordeVan.Administration.VersionController VersionController { get; }

        // Custom Data from new doc.
        public OfficeCustomData CustomData { get; set; }
        /// <summary>
        /// True only when State is CONNECTED and a cookie container exists; reading it with
        /// CONNECTED but no cookies switches State to DISCONNECTED, which raises
        /// OnSessionStateChanged.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (this.State == SessionState.CONNECTED)
                {
                    if (this.CookieContainer != null)
                    {
                        return true;
                    }
                    else
                    {
                        // The webClient owning the cookies have been Garbage collected
                        this.State = SessionState.DISCONNECTED;
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        SessionState _state;
        /// <summary>
        /// Filled on first read of WebServerUrl, or by its setter, and already passed through
        /// saveWebServerUrl.
        /// </summary>
        string _webServerUrl; // Cache of the current url

        // Preferences settings file
        string preferenceFilename;
        /// <summary>
        /// Never null after construction, because loadPreferences substitutes a new dataset with an
        /// empty URL list.
        /// </summary>
        UserPreferenceDataset preferenceDataset;

        // If clear or selected user change, reload session strings
        private LocaleStringsManager localeStringsManager;

        public Session(AddinType addinType, LocaleStringsManager localeStringsManager)
        {
            AddinType = addinType;
            State = SessionState.DISCONNECTED;

            VersionController = new VersionController(addinType);

            // Get Folder to User Application Data
            SageSettingPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Sage";
            // AddinType.Outlook uses one settings file name and every other add-in type uses the
            // other.
            preferenceFilename = SageSettingPath
                                + (AddinType == AddinType.Outlook ? "\\PrideRen.settings" : "\\FennoRex.settings");
            // Preferences are loaded before localeStringsManager is stored; loading does not use
            // it.
            loadPreferences();

            this.localeStringsManager = localeStringsManager;
        }

        public SessionState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Cookies are cleared before the event fires, so handlers already see IsConnected
                // as false after a disconnect.
                _state = value;
                if (value == SessionState.ABORTED || value == SessionState.DISCONNECTED)
                {
                    this.CookieContainer = null;
                }
                if (OnSessionStateChanged != null)
                {
                    OnSessionStateChanged();
                }
            }
        }

        public bool EnabledLog
        {
            get
            {
                // False when no dataset exists or the flag is unset in the settings file.
                return preferenceDataset != null && preferenceDataset.EnabledLog;
            }
        }

        /// <summary>
        /// Profile of the connected user
        /// </summary>
        public UserProfile UserProfile
        {
            get
            {
                return userProfile;
            }
        }

        /// <summary>
        /// Current selected locale code
        /// </summary>
        public string SelectedLocaleCode
        {
            get
            {
                if (userProfile == null || userProfile.selectedLocale == null)
                {
                    // Falls back to "en-US" with no profile or no selected locale; otherwise it
                    // returns the profile's code, which can itself be null.
                    return "en-US";
                }
                return userProfile.selectedLocale.code;
            }
        }

        public System.Collections.Generic.List<WebServer> WebServerUrls
        {
            get
            {
                return preferenceDataset.WebServerUrls;
            }
            // Replacing the list writes the settings file immediately.
            set
            {
                preferenceDataset.WebServerUrls = value;
                savePreferences();
            }
        }

        public string WebServerUrl
        {
            get
            {
                // Resolution order is the cached value, then the custom data's server URL, then
                // the first stored entry, which is the most recently used one.
                if (_webServerUrl != null)
                {
                    return _webServerUrl;
                }

                string url = null;
                if (this.CustomData != null)
                {
                    url = CustomData.GetWebServerUrl();
                }

                if (string.IsNullOrEmpty(url) && this.WebServerUrls.Count > 0)
                {
                    url = this.WebServerUrls[0].url;  // last used
                }

                if (!string.IsNullOrEmpty(url))
                {
                    // Passing through saveWebServerUrl normalizes the URL and records it as most
                    // recent; null is returned when no source yields a URL.
                    _webServerUrl = saveWebServerUrl(url);
                }

                return _webServerUrl;
            }
            set
            {
                // Assignments of the current value skip saving, so the settings file is not
                // rewritten.
                if (_webServerUrl != value)
                {
                    _webServerUrl = saveWebServerUrl(value);
                }
            }
        }

        public Uri MakeUri(string relativeUrl = "")
        {
            return new Uri(new Uri(instance.WebServerUrl), relativeUrl);
        }

        public string MakeUrl(string relativeUrl = "")
        {
            return MakeUri(relativeUrl).ToString();
        }

        /// <summary>
        /// Plain concatenation, so the path is joined directly after WebServerUrl with no separator
        /// added.
        /// </summary>
        public string MakeAdministrationUrl(string relativeUrl = "")
        {
            return this.WebServerUrl + "sdata/syracuse/collaboration/syracuse/" + relativeUrl;
        }

        /// <summary>
        /// Change the web server url to connect to
        /// </summary>
        /// <param name="newWebServerUrl"></param>
        /// <returns></returns>
        public bool UpdateWebServerUrl(string newWebServerUrl)
        {
            // Returns false if validation leaves nothing, true without changes if the URL is
            // already current, and false if a connected user declines the switch.
            newWebServerUrl = WebServer.ValidateLocation(newWebServerUrl);

            if (string.IsNullOrEmpty(newWebServerUrl))
            {
                return false;
            }

            if (WebServerUrl == newWebServerUrl)
            {
                return true;
            }

            if (IsConnected)
            {
                if (!MessageHelper.ShowQuestion(NordeVanStrings.Get("updateWebServerLocation"), null))
                {
                    return false;
                }
                // Logging out first drops the cookies tied to the old server before the URL
                // changes.
                Logout();
            }

            WebServerUrl = newWebServerUrl;

            return true;
        }

        /// <summary>
        /// Shows an error and returns false when no server URL is known. With cookies it only
        /// rechecks the session; otherwise it opens the login form. It returns true, after fetching
        /// the profile with the given selections, only if the session is connected when this method
        /// reaches the check.
        /// </summary>
        public bool Logon(string selectedLocale = null, string selectedRole = null, string selectedEndpoint = null)
        {
            try
            {
                if (string.IsNullOrEmpty(WebServerUrl))
                {
                    MessageHelper.ShowError(NordeVanStrings.Get("NoWebServerUrl"), null);
                    return false;
                }

                if (CookieContainer == null)
                {
                    openLoginForm();
                }
                else
                {
                    CheckSessionLife();
                    State = SessionState.CONNECTED;
                }
            }
            catch (System.Net.WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                // A WebException without an HTTP response hides the form and is rethrown.
                if (response == null)
                {
                    // Closed
                    hideLoginForm();
                    throw e;
                }
                HttpStatusCode status = response.StatusCode;
                // An expired or unauthorized session (401 or 410) reopens the login form; any
                // other status is rethrown.
                if (status == HttpStatusCode.Unauthorized || status == HttpStatusCode.Gone)
                {
                    // Cancel loging
                    openLoginForm();
                }
                else
                {
                    throw e;
                }
            }
            catch (Exception e)
            {
                hideLoginForm();
                throw e;
            }
            // After the form path this is true only if login already completed; otherwise the
            // method returns false without fetching a profile.
            if (IsConnected)
            {
                FetchProfile(selectedLocale, selectedRole, selectedEndpoint);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Call when login process complete
        /// </summary>
        /// <param name="cookieContainer"></param>
        public void OnLoginCompleted(CookieContainer cookieContainer, bool onTrustForced = false)
        {
            // At this step cookied was filled
            try
            {
                // The cookies must be stored before CheckSessionLife, because its request needs
                // the new session.
                this.CookieContainer = cookieContainer;
                // Verify session
                CheckSessionLife();
                State = SessionState.CONNECTED;
            }
            catch (WebException we)
            {
                if (we.Status == WebExceptionStatus.TrustFailure)
                {
                    // onTrustForced is true on the retry below, so the user is asked at most once
                    // per login.
                    if (!onTrustForced && MessageHelper.ShowQuestion(NordeVanStrings.Get("ForceUnTrustConnection"), null))
                    {
                        // Untrusted certificates are only accepted from the web server host the user agreed to
                        string trustedHost = MakeUri().Host;
                        // The callback is static on ServicePointManager, so it stays in force for
                        // every later request in the process, not just this login; certificates
                        // without policy errors still pass.
                        ServicePointManager.ServerCertificateValidationCallback = delegate (object s, X509Certificate ce, X509Chain ca, System.Net.Security.SslPolicyErrors p)
                        {
                            if (p == System.Net.Security.SslPolicyErrors.None)
                            {
                                return true;
                            }
                            // Only HttpWebRequest senders can be matched by host; any other sender
                            // with a policy error is refused.
                            HttpWebRequest request = s as HttpWebRequest;
                            return request != null && string.Equals(request.RequestUri.Host, trustedHost, StringComparison.OrdinalIgnoreCase);
                        };
                        // Retries the same cookies with the relaxed validation; a second trust
                        // failure goes to the disconnect branch.
                        this.OnLoginCompleted(cookieContainer, true);
                    }
                    else
                    {
                        // A declined prompt disconnects, closes the form and releases it so the
                        // next logon builds a new one.
                        State = SessionState.DISCONNECTED;
                        this._loginForm.CloseLoginForm(true);
                        this._loginForm = null;
                    }
                }
                else
                {
                    // A 401 marks the session UNAUTHORIZED; other failures leave State unchanged.
                    HttpWebResponse response = we.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        State = SessionState.UNAUTHORIZED;
                    }
                }
            }
            // Runs on every outcome; the null check in hideLoginForm covers the case where the
            // form was just released.
            hideLoginForm();
        }

        private void hideLoginForm()
        {
            if(_loginForm != null)
            {
                _loginForm.Hide();
            }
        }

        /// <summary>
        /// Posts to the getProfile service with the add-in type and any non-empty selections. For
        /// AddinType Outlook and locale "fr-FR" the query is "?addin=Outlook&amp;locale=fr-FR". It
        /// replaces userProfile, then raises OnUserProfileChanged. Any failure is shown to the user
        /// and rethrown.
        /// </summary>
        public void FetchProfile(string locale = null, string role = null, string endpoint = null)
        {
            try
            {
                // Captured before the request so a change of selected locale id can be detected
                // afterwards.
                string oldLocale = (userProfile != null && userProfile.selectedLocale != null) ? userProfile.selectedLocale._id : null;
                // Load profile
                string suffix = $"?addin={AddinType.ToString()}";
                if (!string.IsNullOrEmpty(locale)) { suffix += "&locale=" + locale; }
                if (!string.IsNullOrEmpty(role)) { suffix += "&role=" + role; }
                if (!string.IsNullOrEmpty(endpoint)) { suffix += "&endpoint=" + endpoint; }

                using (X3WebClient webClient = new X3WebClient())
                {
                    userProfile = webClient.PostAdministrationJson<UserProfile>("officeAddins/$service/getProfile" + suffix, null);
                }

                // Thread culture and strings are reloaded only when the locale id changed;
                // failures there are ignored so the new profile still takes effect.
                if (oldLocale != userProfile.selectedLocale?._id && SelectedLocaleCode != null)
                {
                    try
                    {
                        SdataCulture.instance.SetThreadCulture(instance.SelectedLocaleCode);
                        localeStringsManager.Load(SelectedLocaleCode);
                    }
                    catch { }
                }

                if (OnUserProfileChanged != null)
                {
                    OnUserProfileChanged();
                }
            }
            catch (Exception e)
            {
                MessageHelper.ShowException(e, "Loading of user profile failed");
                throw e;
            }
        }

        //---------------------------------
        // Logout
        //---------------------------------
        public void Logout()
        {
            try
            {
                // The wait cursor is reset in finally whether or not the request fails.
                Cursor.Current = Cursors.WaitCursor;
                // The server logout is sent only while connected; errors are shown and not
                // rethrown.
                if (IsConnected)
                {
                    using (X3WebClient webClient = new X3WebClient())
                    {
                        webClient.PostJson(MakeUrl("/logout"), null, "POST");
                    }
                }
            }
            catch (Exception e)
            {
                MessageHelper.ShowError(e.Message, "Logout");
            }
            finally
            {
                // Always ends DISCONNECTED, which also clears the cookies through the State
                // setter.
                State = SessionState.DISCONNECTED;
                Cursor.Current = Cursors.Default;
            }
        }

        //---------------------------------
        // CheckSessionLife disconnect
        //---------------------------------
        /// <summary>
        /// Check the life of session on the server
        /// By default server provide a cookie valid during 1 hour
        /// </summary>
        public void CheckSessionLife()
        {
            // Throws WebException when the server rejects the session; Logon and OnLoginCompleted
            // act on that exception.
            using (X3WebClient webClient = new X3WebClient())
            {
                webClient.PostJson(MakeUrl("/sessionMonitor/checkLife"), null, "POST");
            }
        }

        private void openLoginForm()
        {
            // The form type is chosen once from the IE11Login preference; later changes take
            // effect only after the form is released.
            if (_loginForm == null)
            {
                // Popup form               
                if (preferenceDataset.IE11Login)
                {
                    _loginForm = new IE11LoginForm();
                }
                else
                {
                    _loginForm = new WebView2LoginForm();
                }

            }
            // Display login Form as 
            _loginForm.OpenLoginForm();
        }

        // Check Profile Addin version
        public void CheckAddinVersion()
        {
            // Must follow FetchProfile, because it reads userProfile.AddinVersion.
            if (VersionController.CompareServerVersionWithInstalled(userProfile.AddinVersion))
            {
                UpdateAddin();
            }
        }

        public void UpdateAddin()
        {
            // The localized text has its literal "'Office'" replaced by the add-in type name.
            MessageBox.Show(NordeVanStrings.Get("updateAddinRestart").Replace("'Office'", this.AddinType.ToString()), NordeVanStrings.Get("updateAddinRestartTitle"));

            string fileName = instance.AddinType == AddinType.Outlook ? SageX3OutlookAddInMsi : SageX3OfficeAddInMsi;

            String url = "/msoffice/" + fileName;

            // Update session url and copy it locally
            url = instance.MakeUrl(url);
            // The installer is saved into the settings folder and then launched; any download or
            // launch error is shown with the source URL.
            string strLocalPath = SageSettingPath + "/" + fileName;

            try
            {
                using (X3WebClient webClient = new X3WebClient())
                {
                    webClient.DownloadFile(url, strLocalPath);
                }

                Process.Start(strLocalPath);
            }
            catch (Exception e)
            {
                MessageHelper.ShowError($"Update addin from {url} has failed.\n{e.Message}", NordeVanStrings.Get("addinUpdateTitle"));
            }
        }

        //---------------------------------
        // Save webServer localisation to persistent dataset
        //---------------------------------
        private string saveWebServerUrl(string url)
        {
            // Normalizes the URL, then moves an existing entry to the front or appends a new one,
            // saving in either case. From [A, B, C], saving C gives [C, A, B], while a new D gives
            // [A, B, C, D]. The normalized URL is returned either way.
            url = WebServer.ValidateLocation(url);

            WebServer ws = new WebServer(url);
            // Search the url in the list
            for (int i = 0, count = WebServerUrls.Count; i < count; i++)
            {
                WebServer webUrl = WebServerUrls[i];
                if (webUrl.url == ws.url)
                {
                    // Define the last used
                    if (i > 0)
                    {
                        // Index 0 marks the most recently used server, which WebServerUrl reads
                        // when nothing else supplies a URL.
                        preferenceDataset.WebServerUrls.RemoveAt(i);
                        preferenceDataset.WebServerUrls.Insert(0, webUrl);
                        savePreferences();
                    }
                    return url;
                }
            }
            WebServerUrls.Add(ws);
            savePreferences();
            return url;
        }


        //---------------------------------
        // Make sure Nordevan directory exist
        //---------------------------------
        public void EnsurePreferencePathExist()
        {
            // Called before each save so the first write can create the folder.
            if (!Directory.Exists(SageSettingPath))
            {
                Directory.CreateDirectory(SageSettingPath);
            }
        }

        //---------------------------------
        // Data persistence
        //---------------------------------
        private void loadPreferences()
        {
            preferenceDataset = null;
            if (File.Exists(preferenceFilename))
            {
                try
                {
                    // An unreadable or invalid file is ignored and replaced by defaults below.
                    preferenceDataset = JsonConvert.DeserializeObject<UserPreferenceDataset>(File.ReadAllText(preferenceFilename));
                }
                catch (Exception)
                {

                }
            }
            if (preferenceDataset == null)
            {
                preferenceDataset = new UserPreferenceDataset();
            }
            if (preferenceDataset.WebServerUrls == null)
            {
                preferenceDataset.WebServerUrls = new System.Collections.Generic.List<WebServer>();
            }
            // Writing back at once creates the file on first run and stores any defaults that were
            // filled in.
            savePreferences();
        }

        private void savePreferences()
        {
            try
            {
                EnsurePreferencePathExist();
                // Failures to write are ignored; the preferences stay in memory for this session.
                File.WriteAllText(preferenceFilename, JsonConvert.SerializeObject(preferenceDataset, Formatting.Indented));
            }
            catch (Exception)
            {

            }
        }
    }
}
