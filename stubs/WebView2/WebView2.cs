// Stands in for the WebView2 WinForms browser control (Microsoft.Web.WebView2.WinForms): loads pages over HTTP with its own cookies, draws nothing.
using Microsoft.Web.WebView2.Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control, ISupportInitialize
    {
        private readonly CoreWebView2CookieManager cookieManager = new CoreWebView2CookieManager();
        private Uri source;

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;
        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; }
        public double ZoomFactor { get; set; }
        public CoreWebView2 CoreWebView2 { get; private set; }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// The environment argument is ignored and no browser starts, unlike the real control;
        /// CoreWebView2 only wraps this control's cookie manager, and the completed event fires at
        /// once, on the first call only.
        /// </summary>
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2(cookieManager);
                CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Setting it starts the load on a worker thread; NavigationCompleted comes later on the UI
        /// thread (a WinForms timer waits for the load), with Source moved to the URL the redirects
        /// ended on.
        /// </summary>
        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                NavigationStarting?.Invoke(this, new CoreWebView2NavigationStartingEventArgs());
                CookieContainer cookies = cookieManager.Container;
                // Only the HTTP request chain runs: no page is parsed, rendered or scripted,
                // unlike the real control, and the HTML that comes back is discarded.
                Task<Uri> load = Task.Run(() => Load(value, cookies));
                Timer timer = new Timer { Interval = 10 };
                timer.Tick += (s, e) =>
                {
                    if (!load.IsCompleted)
                        return;
                    timer.Stop();
                    timer.Dispose();
                    bool ok = load.Status == TaskStatus.RanToCompletion;
                    if (ok)
                        source = load.Result;
                    NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs { IsSuccess = ok });
                };
                timer.Start();
            }
        }

        // Follows redirects one by one so every Set-Cookie on the way lands in the container.
        private static Uri Load(Uri uri, CookieContainer cookies)
        {
            for (int hops = 0; hops < 20; hops++)
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.CookieContainer = cookies;
                request.AllowAutoRedirect = false;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    int status = (int)response.StatusCode;
                    string location = response.Headers[HttpResponseHeader.Location];
                    if (status >= 300 && status < 400 && !string.IsNullOrEmpty(location))
                    {
                        uri = new Uri(uri, location);
                        continue;
                    }
                    return uri;
                }
            }
            throw new WebException("Too many redirects");
        }
    }
}
