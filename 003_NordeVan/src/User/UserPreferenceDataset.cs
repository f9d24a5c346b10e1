using System.Collections.Generic;
using NordeVan.Connection.Server;

namespace NordeVan.User
{
    // Serialized to a JSON file : {AddinType}.settings
    // Access through Session.WebServerUrls and Session.EnabledLog
    public class UserPreferenceDataset
    {
        /// <summary>
        /// Saved servers, most recently used first. Session makes sure this is never null after
        /// loading.
        /// </summary>
        public List<WebServer> WebServerUrls { get; set; }
        /// <summary>
        /// Force connection as IE11 mode instead of WebView2. For IE11 deprecation, not to be used by Office/Outlook user
        /// </summary>
        public bool IE11Login { get; set; }
        public bool EnabledLog { get; set; }
    }
}
