/*
 * Splits an SData resource URL into its parts. A relative URL is first joined to a server base.
 * The path segments then give prefix, application, contract, dataset and entity, and the
 * representation query parameter is split at its dot into a name and a facet.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace NordeVan.Sdata
{
    public class SdataUrl
    {
        public const string ADMIN_APPLICATION = "syracuse";
        public const string ADMIN_CONTRACT = "collaboration";
        /// <summary>
        /// Both comparisons are ordinal and case-sensitive.
        /// </summary>
        public static bool IsAdministrationEndpoint(string application, string contract)
        {
            return application == ADMIN_APPLICATION && contract == ADMIN_CONTRACT;
        }

        /// <summary>
        /// If no absolute URL can be formed and no server is given, the constructor returns early
        /// and every property stays null. Example:
        /// "/sdata/app/contract/SEED/ITEM?representation=ITEM.$query" gives Prefix sdata, Dataset
        /// SEED, Entity ITEM and Facet $query.
        /// </summary>
        public SdataUrl(string url, string server = null)
        {
            // A path starting with "/" is relative to the server (Mono would read it as a file URI).
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || url.StartsWith("/"))
            {
                if (string.IsNullOrEmpty(server))
                {
                    return;
                }
                AbsoluteUrl = server.TrimEnd('/') + "/" + url.TrimStart('/');
            }
            else
            {
                AbsoluteUrl = url;
            }
            Uri = new Uri(AbsoluteUrl);
            // Segments[0] is the root "/", so indexes 1 to 5 are the first five path parts.
            Prefix = Uri.Segments[1].TrimEnd('/');
            Application = Uri.Segments[2].TrimEnd('/');
            Contract = Uri.Segments[3].TrimEnd('/');
            Dataset = Uri.Segments[4].TrimEnd('/');
            Entity = Uri.Segments[5].TrimEnd('/');
            parameters = HttpUtility.ParseQueryString(Uri.Query);
            Representation = parameters.Get("representation");
            string[] parts = Representation.Split('.');
            RepresentationName = parts[0];
            Facet = parts[1];
        }

        public string AbsoluteUrl { get; set; }
        public Uri Uri { get; set; }
        public string Prefix { get; set; }
        public string Application { get; set; }
        public string Contract { get; set; }
        public string Dataset { get; set; }
        public string Entity { get; set; }
        public string Representation { get; set; }
        public string RepresentationName { get; set; }
        public string Facet { get; set; }
        public NameValueCollection parameters { get; set; }
    }
}
