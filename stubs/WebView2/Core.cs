// Stands in for the WebView2 browser runtime's Core types (Microsoft.Web.WebView2.Core): environment, cookies, event args.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
        public bool AllowSingleSignOnUsingOSPrimaryAccount { get; set; }
    }

    public class CoreWebView2Environment
    {
        /// <summary>
        /// Every argument is ignored here and no browser process starts, unlike the WebView2
        /// runtime, whose CreateAsync uses the given browser folder, user-data folder and options.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder, CoreWebView2EnvironmentOptions options)
        {
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2
    {
        internal CoreWebView2(CoreWebView2CookieManager cookieManager)
        {
            CookieManager = cookieManager;
        }

        public CoreWebView2CookieManager CookieManager { get; private set; }
    }

    public class CoreWebView2Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool IsSecure { get; set; }
    }

    /// <summary>
    /// The browser's cookie store: every page load of the control goes through Container.
    /// </summary>
    public class CoreWebView2CookieManager
    {
        internal CookieContainer Container = new CookieContainer();

        public Task<List<CoreWebView2Cookie>> GetCookiesAsync(string uri)
        {
            List<CoreWebView2Cookie> list = new List<CoreWebView2Cookie>();
            foreach (Cookie c in Container.GetCookies(new Uri(uri)))
            {
                list.Add(new CoreWebView2Cookie { Name = c.Name, Value = c.Value, Domain = c.Domain, Path = c.Path, IsSecure = c.Secure });
            }
            return Task.FromResult(list);
        }

        public void DeleteAllCookies()
        {
            Container = new CookieContainer();
        }
    }

    public class CoreWebView2CreationProperties
    {
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; }
    }
}
