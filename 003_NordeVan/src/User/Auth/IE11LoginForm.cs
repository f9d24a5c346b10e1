/*
 * Shows the server's login page in a WebBrowser control and blocks the caller by pumping messages
 * until the browser reaches the main page. At that point, the cookies for the server are read from
 * the WinINet store, HttpOnly ones included, and passed to the session. DocumentCompleted moves
 * loginState from the login page on to the main page. When the user closes the window, it is only
 * hidden and _canceled is set, which ends the wait with the session state ABORTED.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace NordeVan.User.Auth
{
    /// <summary>
    /// The login form on the WinForms WebBrowser (IE11) control, opened when the IE11Login
    /// preference is set: the same flow as WebView2LoginForm, cookies read from the browser's store
    /// (HttpOnly ones included, which Document.Cookie leaves out).
    /// </summary>
    public class IE11LoginForm : Form, ILoginForm
    {
        private bool _canceled;
        private LoginState loginState;
        private WebBrowser webBrowser;
        /// <summary>
        /// This flag tells InternetGetCookieEx to include HttpOnly cookies in its answer.
        /// </summary>
        private const int INTERNET_COOKIE_HTTPONLY = 0x2000;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        private static string GetCookies(string url)
        {
            int size = 0;
            // The first call passes a null buffer to learn only the needed size. A false result or
            // a size of 0 means there are no cookies or the call failed, and both return "".
            if (!InternetGetCookieEx(url, null, null, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) || size <= 0)
            {
                return "";
            }
            StringBuilder cookieData = new StringBuilder(size);
            // The second call fills a buffer sized from the first answer; if it fails, "" is
            // returned.
            return InternetGetCookieEx(url, null, cookieData, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) ? cookieData.ToString() : "";
        }

        public IE11LoginForm()
        {
            webBrowser = new WebBrowser { Dock = DockStyle.Fill, Name = "webBrowser", ScriptErrorsSuppressed = true };
            webBrowser.DocumentCompleted += webBrowser_DocumentCompleted;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(webBrowser);
            Name = "IE11LoginForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = NordeVanStrings.Get("addinTitle");
            FormClosing += IE11LoginForm_FormClosing;
            _canceled = false;
            loginState = LoginState.noPage;
        }

        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            string url = webBrowser.Url == null ? "" : webBrowser.Url.ToString();
            // Reaching the login page only records the step; the wait loop ends on the main page
            // alone.
            if (url.IndexOf("/auth/login/page") >= 0)
            {
                loginState = LoginState.loginPageLoaded;
            }
            if (url.IndexOf("/syracuse-main/html/main.html") >= 0 && webBrowser.Document != null)
            {
                // The store answers "name=value; name2=value2" for the server's site.
                CookieContainer netCookies = new CookieContainer();
                Uri server = Session.instance.MakeUri();
                foreach (string pair in GetCookies(server.ToString()).Split(';'))
                {
                    // Each pair is split at its first '=', so a value that itself contains '='
                    // stays whole. For example, "a=1; b=x=y" gives a with 1 and b with x=y. Pairs
                    // without '=' or with an empty name are skipped.
                    int pos = pair.IndexOf('=');
                    if (pos > 0)
                    {
                        // Path "/" and the server's host make each cookie go with every request to
                        // that host.
                        netCookies.Add(new Cookie(pair.Substring(0, pos).Trim(), pair.Substring(pos + 1).Trim(), "/", server.Host));
                    }
                }
                Session.instance.OnLoginCompleted(netCookies, false);
                loginState = LoginState.mainPageLoaded;
            }
        }

        public bool OpenLoginForm()
        {
            // The state is CONNECTING while the login page is open.
            Session.instance.State = SessionState.CONNECTING;
            _canceled = false;
            Show();
            try
            {
                webBrowser.Navigate(Session.instance.MakeUri("/auth/login/page?office=true"));
            }
            catch (Exception excep)
            {
                Tools.AddinLog.instance.LogError("OpenLoginForm failed " + excep.Message);
                // Navigation errors are logged and rethrown; the state set above stays CONNECTING.
                throw;
            }
            loginState = LoginState.loginPageLoading;
            // DoEvents runs DocumentCompleted and the FormClosing handler. The loop ends only when
            // the main page loads or the user cancels.
            while (loginState != LoginState.mainPageLoaded)
            {
                Application.DoEvents();
                if (_canceled)
                {
                    Session.instance.State = SessionState.ABORTED;
                    return false;
                }
            }
            return true;
        }

        public void CloseLoginForm(bool clearCookie = false)
        {
            if (clearCookie && webBrowser.Document != null)
            {
                // Expires every cookie of the page; only those the page's scripts can see go.
                foreach (string pair in (webBrowser.Document.Cookie ?? "").Split(';'))
                {
                    int pos = pair.IndexOf('=');
                    if (pos > 0)
                    {
                        // An empty value with an expiry date in the past makes the browser delete
                        // that cookie.
                        webBrowser.Document.Cookie = pair.Substring(0, pos).Trim() + "=; expires=Thu, 01 Jan 1970 00:00:00 GMT";
                    }
                }
            }
            Close();
        }

        private void IE11LoginForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // A close by the user is cancelled and turned into a hide. The form can then be
                // shown again, and the wait loop sees _canceled. Closes for other reasons, such as
                // CloseLoginForm, go through.
                e.Cancel = true;
                _canceled = true;
                Hide();
            }
        }

        /// <summary>
        /// The explicit interface member sends ILoginForm.Hide to the form's own Hide.
        /// </summary>
        void ILoginForm.Hide()
        {
            this.Hide();
        }
    }
}
