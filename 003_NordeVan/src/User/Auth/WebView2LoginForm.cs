/*
 * Hosts a WebView2 browser that shows the web server's login page and turns a completed sign-in
 * into cookies for the session. OpenLoginForm shows the form, navigates to the login page and
 * pumps messages until the NavigationCompleted handler reaches the main page. That handler copies
 * the browser cookies for Session.instance.WebServerUrl into a CookieContainer and passes them to
 * Session.instance.OnLoginCompleted. The browser environment is created on Load, using
 * Session.instance.SageSettingPath as its user data folder. A user close only hides the form and
 * sets a flag that ends the wait.
 */
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Web;
using System.Windows.Forms;

namespace NordeVan.User.Auth
{
    public class WebView2LoginForm : Form, ILoginForm
    {
        private bool _canceled;
        private LoginState loginState;
        private IContainer components;
        private Microsoft.Web.WebView2.WinForms.WebView2 webView2;
        public WebView2LoginForm()
        {
            InitializeComponent();
            _canceled = false;
            loginState = LoginState.noPage;
        }
        private async void WebView2LoginForm_Load(object sender, EventArgs e) {
            try {
                Session.instance.EnsurePreferencePathExist();
                await this.InitializeCoreWebView2Async(Session.instance.SageSettingPath);
            }
            catch (Exception excep) {
                Tools.AddinLog.instance.LogError("WebView2LoginForm_Load failed " + excep.Message);
                Console.WriteLine(excep.Message);
            }
        }

        private void webView2_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
    
        }

        /// <summary>
        /// A loaded login page only updates the state. Reaching main.html is taken as a successful
        /// login, and setting mainPageLoaded there is what releases the wait loop in OpenLoginForm.
        /// Failed navigations change nothing.
        /// </summary>
        private async void webView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            if (args.IsSuccess)
            {
                if (webView2.Source.ToString().IndexOf("/auth/login/page") >= 0)
                {
                    loginState = LoginState.loginPageLoaded;
                }
                if (webView2.Source.ToString().IndexOf("/syracuse-main/html/main.html") >= 0)
                {
                    var cookies = await webView2.CoreWebView2.CookieManager.GetCookiesAsync(Session.instance.WebServerUrl);
                    CookieContainer netCookies = new CookieContainer();
                    // Each cookie is rebuilt with only its domain, path, name, secure flag and
                    // value, so expiry and HttpOnly are not carried over.
                    foreach (CoreWebView2Cookie cookie in cookies) {
                        netCookies.Add(new Cookie {
                            Domain = cookie.Domain, Path = cookie.Path, Name = cookie.Name, Secure = cookie.IsSecure, Value = cookie.Value
                        });
                    }
                    Session.instance.OnLoginCompleted(netCookies, false);
                    loginState = LoginState.mainPageLoaded;
                }
            }
        }

        private void webView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e) {
        }

        /// <summary>
        /// With an empty folder argument, a new GUID-named folder under the temp path is used,
        /// giving a fresh, empty browser profile on each call.
        /// </summary>
        public async System.Threading.Tasks.Task InitializeCoreWebView2Async(string webCacheDir = "") {
            string folder = webCacheDir;

            if (string.IsNullOrEmpty(folder)) {
                folder = Path.GetTempPath();
                folder = Path.Combine(folder, Guid.NewGuid().ToString("N"));
            }

            CoreWebView2EnvironmentOptions opt = new CoreWebView2EnvironmentOptions();
            opt.AllowSingleSignOnUsingOSPrimaryAccount = true;
            // A null browser folder lets WebView2 use the installed runtime. The user data folder
            // is where cookies and cache are kept.
            CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, folder, opt);
            await this.webView2.EnsureCoreWebView2Async(env);
        }

        public bool OpenLoginForm()
        {
            Session.instance.State = SessionState.CONNECTING;
            _canceled = false;
            Show();
            try {
                this.webView2.Source = Session.instance.MakeUri("/auth/login/page?office=true");
            }
            catch (Exception excep) {
                Tools.AddinLog.instance.LogError("OpenLoginForm failed " + excep.Message);
                Console.WriteLine(excep.Message);
                throw;
            }
            // The loop waits on the UI thread, and DoEvents lets navigation and closing events run
            // meanwhile. It returns true only after the main page has loaded. If the user closes
            // the form, it sets the session to ABORTED and returns false.
            loginState = LoginState.loginPageLoading;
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

        /// <summary>
        /// Deleting all cookies makes the next login start without a prior session. This needs
        /// CoreWebView2 to be initialized already.
        /// </summary>
        public void CloseLoginForm(bool clearCookie = false)
        {
            if (clearCookie)
            {
                this.webView2.CoreWebView2.CookieManager.DeleteAllCookies();
            }
            Close();
        }

        /// <summary>
        /// Only a close by the user is turned into a hide plus cancel, so the form and its browser
        /// can be reused. A Close called from code goes through normally.
        /// </summary>
        private void WebView2LoginForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                _canceled = true;
                Hide();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WebView2LoginForm));
            this.webView2 = new Microsoft.Web.WebView2.WinForms.WebView2();
            ((ISupportInitialize)this.webView2).BeginInit();
            this.SuspendLayout();
            this.webView2.CreationProperties = null;
            this.webView2.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webView2.Dock = DockStyle.Fill;
            this.webView2.Location = new System.Drawing.Point(0, 0);
            this.webView2.Margin = new Padding(2);
            this.webView2.Name = "webView2";
            this.webView2.Size = new System.Drawing.Size(800, 450);
            this.webView2.TabIndex = 2;
            this.webView2.ZoomFactor = 1D;
            this.webView2.CoreWebView2InitializationCompleted += new EventHandler<CoreWebView2InitializationCompletedEventArgs>(this.webView2_CoreWebView2InitializationCompleted);
            this.webView2.NavigationStarting += new EventHandler<CoreWebView2NavigationStartingEventArgs>(this.webView2_NavigationStarting);
            this.webView2.NavigationCompleted += new EventHandler<CoreWebView2NavigationCompletedEventArgs>(this.webView2_NavigationCompleted);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.webView2);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "WebView2LoginForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Ledgerly";
            this.FormClosing += new FormClosingEventHandler(this.WebView2LoginForm_FormClosing);
            this.Load += new EventHandler(this.WebView2LoginForm_Load);
            ((ISupportInitialize)this.webView2).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The explicit interface member forwards to Form.Hide.
        /// </summary>
        void ILoginForm.Hide()
        {
            this.Hide();
        }
    }
}
