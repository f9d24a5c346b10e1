// Stands in for the ERP web server and its sign-in: answers the add-ins' requests from the JSON files in data/.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace X3Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The port comes from the first argument, else 8124; int.Parse throws on an argument
            // that is not a number.
            int port = args.Length > 0 ? int.Parse(args[0]) : 8124;
            using (var server = new Server(port))
            {
                server.Start();
                Console.WriteLine("Listening on " + server.BaseUrl + " (Enter or Ctrl+C stops)");
                // The server stops when this event is set, either by Ctrl+C or by a line read from
                // the console.
                var stop = new ManualResetEvent(false);
                // Cancelling the Ctrl+C keeps the process alive, so control returns to Main and
                // the using block disposes the listener.
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                // The reader is a background thread, so it does not hold the process open. A
                // closed input, where ReadLine gives null, does not stop the server, and then only
                // Ctrl+C does.
                new Thread(() => { try { if (Console.In.ReadLine() != null) stop.Set(); } catch { } }) { IsBackground = true }.Start();
                stop.WaitOne();
            }
        }
    }

    /// <summary>An answer with a status other than 200.</summary>
    class HttpError : Exception
    {
        /// <summary>
        /// onContext sends this number as the HTTP status, with the exception message as
        /// {"message": ...}.
        /// </summary>
        public int Status;
        public HttpError(int status, string message) : base(message) { Status = status; }
    }

    /// <summary>One signed-in browser or add-in: its choice of locale, role and endpoint.</summary>
    class SignIn
    {
        /// <summary>
        /// Each field stays null until a getProfile call sets it, and the lookups fall back to
        /// profile.json's defaults until then.
        /// </summary>
        public string Locale, Role, Endpoint;
    }

    /// <summary>A blob or document body with its type.</summary>
    class Content
    {
        /// <summary>
        /// Data is the raw request body, Type is the request's Content-Type and FileName is its
        /// x-file-name header; each may be null when the header is absent.
        /// </summary>
        public byte[] Data;
        public string Type, FileName;
    }

    /// <summary>
    /// Serves the JSON data in memory over HttpListener. Each request gets its own callback, and
    /// the handlers that touch shared state take sync.
    /// </summary>
    public class Server : IDisposable
    {
        /// <summary>
        /// Set by the sign-in page and checked on every request by sessionId.
        /// </summary>
        public const string CookieName = "x3sid";
        /// <summary>
        /// The prefix shared by the add-in services and the document repositories. It starts with
        /// /sdata/, so a GET under it that matches no repository falls through to getEntity.
        /// </summary>
        const string Admin = "/sdata/syracuse/collaboration/syracuse/";

        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Requests run concurrently on listener callbacks. The session table, the saved documents,
        /// their contents and the entity data are read and changed under this lock.
        /// </summary>
        readonly object sync = new object();
        /// <summary>
        /// Keyed by the session id, a 32-digit hex GUID, which is the cookie's value.
        /// </summary>
        readonly Dictionary<string, SignIn> signIns = new Dictionary<string, SignIn>();
        /// <summary>
        /// Keyed by a saved document's _id. Holds the body of its last content upload.
        /// </summary>
        readonly Dictionary<string, Content> contents = new Dictionary<string, Content>();
        /// <summary>
        /// Loaded from profile.json and publish.json. saveDocument adds new documents to publish's
        /// arrays in memory.
        /// </summary>
        readonly JObject profile, publish;
        /// <summary>
        /// One entry for each other *.json file in the data folder.
        /// </summary>
        readonly List<Entity> entities = new List<Entity>();

        int Port { get; set; }
        public string BaseUrl { get { return "http://localhost:" + Port + "/"; } }

        public Server(int port, string dataFolder = null)
        {
            // Port 0 asks for a free port: a loopback listener bound to port 0 gets one from the
            // OS, and it is released right away so HttpListener can take it.
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            // CodeBase: where the assembly was loaded from, even when a test runner shadow-copies it.
            dataFolder = dataFolder ?? Path.Combine(Path.GetDirectoryName(new Uri(typeof(Server).Assembly.CodeBase).LocalPath), "data");
            // The file name alone decides what a file holds: profile, publish, or else an entity.
            foreach (string file in Directory.GetFiles(dataFolder, "*.json"))
            {
                JObject data = parse(File.ReadAllText(file));
                switch (Path.GetFileNameWithoutExtension(file))
                {
                    case "profile": profile = data; break;
                    case "publish": publish = data; break;
                    default: entities.Add(new Entity(data)); break;
                }
            }
            // Both files are needed, because sign-in, the profile, the forms and the document
            // repositories all read them.
            if (profile == null || publish == null)
                throw new FileNotFoundException("profile.json and publish.json are needed in " + dataFolder);
            // Requests are not accepted until Start is called.
            listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            // Accepting one request at a time: each callback arms the next accept.
            listener.BeginGetContext(onContext, null);
        }

        public void Dispose()
        {
            // Closing twice throws ObjectDisposedException, which is ignored, so Dispose can be
            // called more than once.
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        void onContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                // Once the listener is closed, EndGetContext or BeginGetContext throws, and the
                // return ends the accept chain without rearming it.
                context = listener.EndGetContext(ar);
                // The next accept is armed before this request is handled, so a slow request does
                // not hold up the others.
                listener.BeginGetContext(onContext, null);
            }
            catch (Exception) { return; } // stopped
            // Any failure becomes a JSON {"message"} answer: an HttpError keeps its status, and
            // anything else gives 500.
            try
            {
                handle(context.Request, context.Response);
            }
            catch (HttpError e)
            {
                write(context.Response, new JObject { ["message"] = e.Message }, e.Status);
            }
            catch (Exception e)
            {
                write(context.Response, new JObject { ["message"] = e.Message }, 500);
            }
            finally
            {
                // The response is closed in every case, which ends the exchange. A client that is
                // already gone makes Close throw, and that is ignored.
                try { context.Response.Close(); } catch (Exception) { }
            }
        }

        static void write(HttpListenerResponse response, JToken json, int status = 200)
        {
            // A null token is sent as the literal null. Other tokens are sent as compact JSON.
            write(response, Encoding.UTF8.GetBytes(json == null ? "null" : json.ToString(Formatting.None)), "application/json; charset=utf-8", status);
        }

        static void write(HttpListenerResponse response, byte[] data, string type, int status = 200)
        {
            response.StatusCode = status;
            response.ContentType = type;
            // The length is set before writing, so the body is sent with a Content-Length header.
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }

        static byte[] readBody(HttpListenerRequest request)
        {
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        static JObject readJson(HttpListenerRequest request)
        {
            return parse(Encoding.UTF8.GetString(readBody(request)));
        }

        /// <summary>Dates stay the strings they are.</summary>
        static JObject parse(string text)
        {
            // An empty or whitespace-only body gives an empty object. JSON that is not an object,
            // such as an array, makes JObject.Load throw, which gives a 500.
            if (string.IsNullOrWhiteSpace(text)) return new JObject();
            // With dates kept as text, an ISO date is compared and filtered as a string by
            // Entity.Compare and Where.
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        string sessionId(HttpListenerRequest request)
        {
            // A cookie counts only while its value is a live key in signIns. A logged-out or
            // unknown id gives null, the same as having no cookie.
            Cookie cookie = request.Cookies[CookieName];
            lock (sync)
                return cookie != null && signIns.ContainsKey(cookie.Value) ? cookie.Value : null;
        }

        void handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            // The path is cut at the first '?' and unescaped, and the query is parsed apart from
            // it. For example, /sdata/x3/erp/SEED/BPC?count=5 gives the path
            // /sdata/x3/erp/SEED/BPC and count=5.
            string raw = request.RawUrl;
            int q = raw.IndexOf('?');
            string path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
            var query = HttpUtility.ParseQueryString(q < 0 ? "" : raw.Substring(q));
            string method = request.HttpMethod;
            string sid = sessionId(request);
            string host = request.Url.GetLeftPart(UriPartial.Authority);

            // Sign-in: any visit of the sign-in page signs the one user in.
            if (method == "GET" && path == "/auth/login/page")
            {
                // Every visit creates a new session, and earlier sessions stay valid until logout.
                string id = Guid.NewGuid().ToString("N");
                lock (sync) signIns[id] = new SignIn();
                response.AppendCookie(new Cookie(CookieName, id, "/") { HttpOnly = true });
                // The redirect to the main page comes with the cookie, so a browser that follows
                // it lands signed in.
                response.Redirect(host + "/syracuse-main/html/main.html");
                return;
            }
            if (method == "GET" && path == "/syracuse-main/html/main.html")
            {
                // The main page is served before the session check, so it answers both signed-in
                // and anonymous visitors.
                string who = sid == null ? "not signed in" : "signed in as " + (string)profile["user"]["login"];
                write(response, Encoding.UTF8.GetBytes("<html><body><p>Main page, " + HttpUtility.HtmlEncode(who) + ".</p></body></html>"), "text/html; charset=utf-8");
                return;
            }
            // Every route below this point needs a live session, and a request without one gets
            // 401.
            if (sid == null)
                throw new HttpError(401, "No live session.");
            if (method == "POST" && path == "/sessionMonitor/checkLife")
            {
                write(response, new JObject());
                return;
            }
            if (method == "POST" && path == "/logout")
            {
                lock (sync) signIns.Remove(sid);
                // A cookie with an expiry date in the past makes the client drop it. The session
                // itself was already removed from signIns.
                response.AppendCookie(new Cookie(CookieName, "", "/") { Expires = new DateTime(2000, 1, 1) });
                write(response, new JObject());
                return;
            }
            // Any .msi path under /msoffice/ returns profile.json's installerText as the installer
            // body.
            if (method == "GET" && path.StartsWith("/msoffice/") && path.EndsWith(".msi"))
            {
                write(response, Encoding.UTF8.GetBytes((string)profile["installerText"]), "application/x-msi");
                return;
            }
            // The whole service call runs under the lock, including reading the request body.
            if (path.StartsWith(Admin + "officeAddins/$service/"))
            {
                string service = path.Substring((Admin + "officeAddins/$service/").Length);
                lock (sync)
                    serve(service, method, query, request, response, sid, host);
                return;
            }
            // A saved document: repository(selector)[/content].
            Match document = Regex.Match(path, "^" + Regex.Escape(Admin) + @"(?<repo>\w+)\((?<sel>.*)\)(?<content>/content)?$");
            // The repository name must be a key of publish.documents; for example,
            // documents('abc')/content. Other names fall through to the generic /sdata/ reads, or
            // to 404.
            if (document.Success && publish["documents"][document.Groups["repo"].Value] != null)
            {
                lock (sync)
                    serveDocument(document, method, request, response);
                return;
            }
            if (method == "GET" && path.StartsWith("/sdata/"))
            {
                lock (sync)
                    getEntity(path, query, response, host);
                return;
            }
            throw new HttpError(404, "Nothing at " + path);
        }

        void serve(string service, string method, System.Collections.Specialized.NameValueCollection query, HttpListenerRequest request, HttpListenerResponse response, string sid, string host)
        {
            // Dispatches on the method and the service name together, for example "POST
            // getProfile", so a known service called with the wrong method gets 404.
            switch (method + " " + service)
            {
                case "POST getProfile":
                    // Each of the three query values may be absent, and getProfile then keeps the
                    // session's earlier choice.
                    write(response, getProfile(signIns[sid], query["locale"], query["role"], query["endpoint"]));
                    break;
                case "POST fetch":
                    write(response, fetch(readJson(request), query["addin"], query["mode"], host));
                    break;
                case "GET menu":
                    write(response, menu(query["endpoint"]));
                    break;
                case "GET initializeDocumentForm":
                case "GET initializeTemplateForm":
                    // Both forms carry publish's owners, teams, tags and storages lists.
                    var form = new JObject();
                    foreach (string name in new[] { "owners", "teams", "tags", "storages" })
                        form[name] = publish[name].DeepClone();
                    if (service == "initializeTemplateForm")
                    {
                        // The template form adds the signed-in role's endpoints and the purposes
                        // for the template class. A purpose whose classes list is empty fits every
                        // class; otherwise its classes must contain the query's templateClass.
                        form["endpoints"] = new JArray(roleEndpoints(role(signIns[sid])).Select(e => e.DeepClone()));
                        string templateClass = query["templateClass"];
                        form["purposes"] = new JArray(publish["purposes"]
                            .Where(p => !p["classes"].Any() || p["classes"].Any(c => (string)c == templateClass))
                            .Select(p => p["purpose"]));
                    }
                    write(response, form);
                    break;
                case "GET checkPublishInput":
                    // template=true checks against the add-in's template repository, and anything
                    // else checks against documents. Both values arrive quoted and are unquoted
                    // first, and an absent value skips its check.
                    string problem = checkPublishInput(query["template"] == "true" ? templateRepository(query["addin"]) : "documents",
                        unquote(query["code"]), unquote(query["description"]));
                    // success is true and message is null when nothing is wrong.
                    write(response, new JObject { ["success"] = problem == null, ["message"] = problem });
                    break;
                case "POST saveDocument":
                    write(response, saveDocument(query["docEntity"], readJson(request)));
                    break;
                case "POST saveDocumentContent":
                    // The repository name is docEntity plus "s", and docId is wrapped in quotes so
                    // that findDocument matches it as an _id. For example, docEntity=document and
                    // docId=abc look up documents('abc').
                    JObject doc = findDocument(query["docEntity"] + "s", "'" + query["docId"] + "'");
                    saveContent(doc, request);
                    write(response, doc);
                    break;
                default:
                    throw new HttpError(404, "No service " + method + " " + service);
            }
        }

        // ---------- profile ----------

        static JObject find(IEnumerable<JToken> list, string key)
        {
            // A choice may be given by _id or by code (locales, roles) or dataset (endpoints).
            if (string.IsNullOrEmpty(key)) return null;
            // The first object whose _id, code or dataset equals the key wins. An empty or null
            // key matches nothing.
            return list.OfType<JObject>().FirstOrDefault(o => (string)o["_id"] == key || (string)o["code"] == key || (string)o["dataset"] == key);
        }

        JObject role(SignIn signIn)
        {
            // Before any getProfile call, Role is null, so profile.json's default role is used.
            return find(profile["roles"], signIn.Role ?? (string)profile["defaults"]["role"]);
        }

        IEnumerable<JObject> roleEndpoints(JObject role)
        {
            // Endpoints come back in profile.json's order, not in the order the role lists their
            // ids.
            var ids = role["endpoints"].Select(t => (string)t).ToList();
            return profile["endpoints"].Children<JObject>().Where(e => ids.Contains((string)e["_id"]));
        }

        JObject getProfile(SignIn signIn, string locale, string role, string endpoint)
        {
            // Unknown choices keep the previous one; an endpoint the role doesn't reach gives way to the role's first.
            signIn.Locale = (string)find(profile["locales"], locale)?["_id"] ?? signIn.Locale ?? (string)profile["defaults"]["locale"];
            signIn.Role = (string)find(profile["roles"], role)?["_id"] ?? signIn.Role ?? (string)profile["defaults"]["role"];
            // The endpoint list depends on the role chosen just above, so the role has to be
            // settled first.
            var roleObject = this.role(signIn);
            var endpoints = roleEndpoints(roleObject).ToList();
            signIn.Endpoint = (string)find(endpoints, endpoint)?["_id"] ?? signIn.Endpoint ?? (string)profile["defaults"]["endpoint"];
            // A saved or default endpoint outside the role's list is replaced by the role's first
            // endpoint. A role without endpoints makes endpoints[0] throw, which gives a 500.
            if (find(endpoints, signIn.Endpoint) == null)
                signIn.Endpoint = (string)endpoints[0]["_id"];
            // selectedLocale is null when the locale id matches no locale entry. Roles are reduced
            // by roleEntity.
            return new JObject
            {
                ["AddinVersion"] = profile["AddinVersion"],
                ["selectedRole"] = roleEntity(roleObject),
                ["selectedEndpoint"] = find(endpoints, signIn.Endpoint).DeepClone(),
                ["selectedLocale"] = find(profile["locales"], signIn.Locale)?.DeepClone(),
                ["user"] = profile["user"].DeepClone(),
                ["endpoints"] = new JArray(endpoints.Select(e => e.DeepClone())),
                ["roles"] = new JArray(profile["roles"].Select(roleEntity)),
                ["locales"] = profile["locales"].DeepClone(),
            };
        }

        static JObject roleEntity(JToken role)
        {
            // Only _id, description and code are sent, so a role's other fields, such as its
            // endpoint ids, stay on the server.
            return new JObject { ["_id"] = role["_id"], ["description"] = role["description"], ["code"] = role["code"] };
        }

        // ---------- entities and fetch ----------

        JObject endpointOf(string dataset)
        {
            // Matched by dataset or _id; the result is null when no endpoint matches.
            return profile["endpoints"].Children<JObject>().FirstOrDefault(e => (string)e["dataset"] == dataset || (string)e["_id"] == dataset);
        }

        Entity entity(string dataset, string name)
        {
            // Both the dataset and the name must match exactly, with case.
            var found = entities.FirstOrDefault(e => e.Dataset == dataset && e.Name == name);
            if (found == null)
                throw new HttpError(404, "No entity " + name + " on endpoint " + dataset);
            return found;
        }

        JObject menu(string endpoint)
        {
            // The endpoint may be named by its _id, code or dataset.
            JObject ep = find(profile["endpoints"], endpoint) ?? throw new HttpError(404, "No endpoint " + endpoint);
            // Lists the entities of the endpoint's dataset that do not have menu set to false. For
            // example, application x3, contract erp, dataset SEED and entity BPC give the url
            // /sdata/x3/erp/SEED/BPC?representation=BPC.$query.
            var items = entities.Where(e => e.Dataset == (string)ep["dataset"] && e.InMenu).Select(e => new JObject
            {
                ["_id"] = "m-" + e.Name.ToLowerInvariant(), ["code"] = e.Name, ["title"] = e.Title,
                ["linkType"] = "$representation", ["entity"] = e.Name, ["representation"] = e.Name, ["facet"] = "$query",
                ["url"] = "/sdata/" + ep["application"] + "/" + ep["contract"] + "/" + ep["dataset"] + "/" + e.Name + "?representation=" + e.Name + ".$query",
            });
            return new JObject { ["resources"] = new JArray(items) };
        }

        /// <summary>
        /// Matches NAME or NAME('key'). The key keeps its doubled quotes: BPC('A''B') gives the
        /// name BPC and the raw key A''B.
        /// </summary>
        static readonly Regex entityKey = new Regex(@"^(?<name>[^(]+)(\('(?<key>.*)'\))?$");

        JObject fetch(JObject payload, string addin, string mode, string host)
        {
            // No mode means all. proto drops the result and data drops the fields, and any other
            // value gives 400.
            mode = mode ?? "all";
            if (mode != "all" && mode != "proto" && mode != "data")
                throw new HttpError(400, "Unknown mode " + mode);
            // A body without a datasource object gives 400.
            JObject ds = payload["datasource"] as JObject ?? throw new HttpError(400, "No datasource");
            // The entity and its endpoint come from the url (/sdata/app/contract/dataset/entity?...), else from the datasource.
            string url = (string)ds["$url"] ?? "";
            int q = url.IndexOf('?');
            // Splitting /sdata/x3/erp/SEED/BPC('C1')?x=1 gives sdata, x3, erp, SEED and BPC('C1'),
            // so index 3 is the dataset and index 4 is the entity with its key. A url with fewer
            // than five segments falls back to the datasource's endpoint and entity fields.
            string[] segments = Uri.UnescapeDataString(q < 0 ? url : url.Substring(0, q)).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string dataset = segments.Length >= 5 ? segments[3] : (string)ds["endpoint"];
            string entityName = segments.Length >= 5 ? segments[4] : (string)ds["entity"];
            Match match = entityKey.Match(entityName ?? "");
            Entity e = entity(dataset, match.Groups["name"].Value);
            // A doubled quote in the key stands for one quote, so A''B looks up the record whose
            // key is A'B.
            string key = match.Groups["key"].Success ? match.Groups["key"].Value.Replace("''", "'") : null;
            JObject ep = endpointOf(dataset);
            string prefix = "/sdata/" + ep["application"] + "/" + ep["contract"] + "/" + dataset + "/" + e.Name;
            // With no url given, the query url is built, so the datasource sent back always has
            // one.
            if (url == "")
                url = prefix + "?representation=" + e.Name + ".$query";

            JToken result;
            var pager = new JObject();
            // A key asks for that one record, which gives 404 when it is not there.
            if (key != null)
            {
                JObject record = e.Records.FirstOrDefault(r => (string)r[e.Key] == key) ?? throw new HttpError(404, "No " + e.Name + " " + key);
                JObject shown = e.Show(record, prefix, host);
                // Word receives the record alone, and any other add-in receives it as a one-item
                // resources list.
                result = addin == "Word" ? (JToken)shown : new JObject { ["resources"] = new JArray(shown) };
                pager["totalResult"] = 1;
                pager["startIndex"] = 1;
            }
            else
            {
                List<JObject> records = e.Query((string)ds["filter"], ds["orderBys"] as JArray);
                // The page size is every record when fetchAll is true, with at least 1 so the
                // paging arithmetic never divides by zero. Otherwise it is fetchLimit when that is
                // positive, else 1000.
                int count = (bool?)ds["fetchAll"] == true ? Math.Max(records.Count, 1) : ((int?)ds["fetchLimit"] > 0 ? (int)ds["fetchLimit"] : 1000);
                // The start comes from the pager link the add-in sent back; see startIndex.
                int start = startIndex(ds["requestPager"] as JObject);
                pager["totalResult"] = records.Count;
                pager["startIndex"] = start;
                // Only non-collaboration endpoints get first, previous, next and last links.
                // Collaboration results carry just the totals.
                if ((string)ep["contract"] != "collaboration")
                {
                    // x3 endpoints page by links.
                    string baseUrl = Regex.Replace(url, @"[&?](startIndex|count)=[^&]*", "");
                    // Any earlier startIndex and count are removed, and then both are appended.
                    // For example, ...BPC?representation=BPC.$query&startIndex=21&count=20 becomes
                    // ...BPC?representation=BPC.$query&count=20&startIndex=, and each link adds
                    // its start to that.
                    baseUrl += (baseUrl.Contains("?") ? "&" : "?") + "count=" + count + "&startIndex=";
                    // The start of the last page. With 45 records and a count of 20, this is (44 /
                    // 20) * 20 + 1 = 41. With no records, (-1 / 20) is 0, so the result is 1.
                    int last = Math.Max(1, ((records.Count - 1) / count) * count + 1);
                    // Past the first page there are first and previous links, and previous never
                    // goes below 1. For example, start 11 with count 20 gives previous 1.
                    if (start > 1)
                    {
                        pager["first"] = baseUrl + 1;
                        pager["previous"] = baseUrl + Math.Max(1, start - count);
                    }
                    // next and last appear only if a record lies beyond this page. With 45 records
                    // and count 20, start 21 gets next 41 and last 41, while start 41 gets
                    // neither.
                    if (start + count <= records.Count)
                    {
                        pager["next"] = baseUrl + (start + count);
                        pager["last"] = baseUrl + last;
                    }
                }
                // A start beyond the last record gives an empty page, while totalResult still
                // counts every match.
                var page = new JArray(records.Skip(start - 1).Take(count).Select(r => e.Show(r, prefix, host)));
                result = new JObject { ["resources"] = page };
            }
            // The datasource goes back with the pager and the url filled in, so the add-in can
            // send it again for another page.
            ds["pager"] = pager;
            ds["$url"] = url;
            return new JObject
            {
                ["datasource"] = ds,
                ["layout"] = e.Layout.DeepClone(),
                ["fields"] = mode == "data" ? null : e.Fields.DeepClone(),
                ["result"] = mode == "proto" ? null : result,
            };
        }

        static int startIndex(JObject requestPager)
        {
            if (requestPager == null) return 1;
            // The first link that is set, in the order first, previous, next, last, decides the
            // start. For example, a pager holding only next=...&startIndex=21 gives 21, and a link
            // without startIndex gives 1.
            foreach (string link in new[] { "first", "previous", "next", "last" })
            {
                string url = (string)requestPager[link];
                if (!string.IsNullOrEmpty(url))
                {
                    Match m = Regex.Match(url, @"[&?]startIndex=(\d+)");
                    return m.Success ? Math.Max(1, int.Parse(m.Groups[1].Value)) : 1;
                }
            }
            // Without any link, the pager's own startIndex is used, with 1 as the lowest value and
            // as the default.
            return Math.Max(1, (int?)requestPager["startIndex"] ?? 1);
        }

        void getEntity(string path, System.Collections.Specialized.NameValueCollection query, HttpListenerResponse response, string host)
        {
            // /sdata/app/contract/dataset/entity[('key')[/field]]
            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Five segments name an entity or one of its records, and six name a blob field of a
            // record. Any other count gives 404.
            if (segments.Length < 5 || segments.Length > 6)
                throw new HttpError(404, "Nothing at " + path);
            Match match = entityKey.Match(segments[4]);
            Entity e = entity(segments[3], match.Groups["name"].Value);
            // The prefix is the path without the key, for example /sdata/x3/erp/SEED/BPC, so the
            // blob URLs in Show point back here.
            string prefix = "/" + string.Join("/", segments.Take(4)) + "/" + e.Name;
            if (!match.Groups["key"].Success)
            {
                // sdataWhere uses the same syntax as fetch's filter, and sdataOrderBy is turned
                // into orderBys by orderBy.
                List<JObject> records = e.Query(query["sdataWhere"], orderBy(query["sdataOrderBy"]));
                // A missing, unparsable or lower start gives 1, and a missing or non-positive
                // count gives 1000. Unlike fetch, no paging links are added.
                int start = Math.Max(1, int.TryParse(query["startIndex"], out int s) ? s : 1);
                int count = int.TryParse(query["count"], out int c) && c > 0 ? c : 1000;
                write(response, new JObject
                {
                    ["resources"] = new JArray(records.Skip(start - 1).Take(count).Select(r => e.Show(r, prefix, host))),
                    ["totalResult"] = records.Count,
                    ["startIndex"] = start,
                });
                return;
            }
            // As in fetch, a doubled quote in the key is one quote.
            string key = match.Groups["key"].Value.Replace("''", "'");
            JObject record = e.Records.FirstOrDefault(r => (string)r[e.Key] == key) ?? throw new HttpError(404, "No " + e.Name + " " + key);
            // Five segments return the record as shown by Show.
            if (segments.Length == 5)
            {
                write(response, e.Show(record, prefix, host));
                return;
            }
            // A blob: an image (base64 data) or a text (text).
            JObject blob = record[segments[5]] as JObject ?? throw new HttpError(404, "No " + segments[5] + " on " + e.Name + " " + key);
            // Base64 data is decoded and sent with its contentType, or octet-stream when there is
            // none. A text blob is sent as UTF-8 with the field's declared type, or text/plain
            // when there is none. Data that is not valid base64 throws, which gives a 500.
            if (blob["data"] != null)
                write(response, Convert.FromBase64String((string)blob["data"]), (string)blob["contentType"] ?? "application/octet-stream");
            else
                write(response, Encoding.UTF8.GetBytes((string)blob["text"] ?? ""), (string)e.Fields[segments[5]]?["type"] ?? "text/plain");
        }

        static JArray orderBy(string sort)
        {
            // "CODE asc,NAME desc" as orderBys.
            var list = new JArray();
            if (!string.IsNullOrEmpty(sort))
                foreach (string part in sort.Split(','))
                {
                    string[] words = part.Trim().Split(' ');
                    // A missing direction means asc. Split on single spaces, so "CODE  desc" gives
                    // an empty second word and therefore the order "", which Query sorts
                    // ascending, because only "desc" descends.
                    list.Add(new JObject { ["name"] = words[0], ["order"] = words.Length > 1 ? words[1] : "asc" });
                }
            return list;
        }

        // ---------- publishing ----------

        static string unquote(string value)
        {
            // null stays null, which the callers read as "not given, skip the check".
            if (value == null) return null;
            value = value.Trim();
            // Surrounding quotes are stripped and doubled quotes undone only when both ends are
            // quotes: 'O''Neil' gives O'Neil, while O'Neil and a lone ' stay as they are after
            // trimming.
            if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
                value = value.Substring(1, value.Length - 2).Replace("''", "'");
            return value;
        }

        static string templateRepository(string addin)
        {
            // Any add-in other than Excel, null included, gets the Word template repository.
            return addin == "Excel" ? "msoExcelTemplateDocuments" : "msoWordTemplateDocuments";
        }

        JArray repository(string name)
        {
            // The name must be an array under publish.documents; otherwise the result is 400.
            return publish["documents"][name] as JArray ?? throw new HttpError(400, "No document entity " + name);
        }

        string checkPublishInput(string repositoryName, string code, string description)
        {
            // The checks stop at the first problem, code before description, and that message is
            // returned; null means the input passes.
            var saved = repository(repositoryName).Children<JObject>().ToList();
            if (code != null)
            {
                // From 1 to 20 characters, each an ASCII letter, a digit or _.
                if (!Regex.IsMatch(code, "^[A-Za-z0-9_]{1,20}$"))
                    return "The code may hold only letters, digits and _ (at most 20).";
                // Uniqueness ignores case, so abc clashes with an existing ABC.
                if (saved.Any(d => string.Equals((string)d["code"], code, StringComparison.OrdinalIgnoreCase)))
                    return "The code " + code + " is already used.";
            }
            if (description != null)
            {
                // The description arrives trimmed by unquote here, so a value made only of spaces
                // counts as empty.
                if (description.Length == 0)
                    return "The description is mandatory.";
                if (saved.Any(d => string.Equals((string)d["description"], description, StringComparison.OrdinalIgnoreCase)))
                    return "The description " + description + " is already used.";
            }
            return null;
        }

        JObject saveDocument(string docEntity, JObject doc)
        {
            string repositoryName = docEntity + "s";
            JArray saved = repository(repositoryName);
            // A plain document's code is not checked (null). For a template, a missing code
            // becomes "" and fails the pattern, and a missing description becomes "" and is
            // reported as mandatory.
            string problem = checkPublishInput(repositoryName, repositoryName == "documents" ? null : (string)doc["code"] ?? "", (string)doc["description"] ?? "");
            if (problem != null)
                throw new HttpError(400, problem);
            // The one new id serves as _id and uuid and goes into url.
            string id = Guid.NewGuid().ToString("N");
            doc["_id"] = id;
            doc["uuid"] = id;
            // The url takes the same repository('id') form that handle routes to serveDocument,
            // for example /sdata/syracuse/collaboration/syracuse/documents('abc').
            doc["url"] = Admin + repositoryName + "('" + id + "')";
            saved.Add(doc);
            return doc;
        }

        JObject findDocument(string repositoryName, string selector)
        {
            // 'id' or code eq 'CODE'
            Match m = Regex.Match(selector, @"^(?:'(?<id>.*)'|code eq '(?<code>.*)')$");
            // An id must match _id exactly. A code matches exactly with case, after doubled quotes
            // are undone. A selector in neither form gives 404.
            JObject doc = !m.Success ? null : repository(repositoryName).Children<JObject>().FirstOrDefault(d => m.Groups["id"].Success
                ? (string)d["_id"] == m.Groups["id"].Value : (string)d["code"] == m.Groups["code"].Value.Replace("''", "'"));
            return doc ?? throw new HttpError(404, "No document " + repositoryName + "(" + selector + ")");
        }

        void saveContent(JObject doc, HttpListenerRequest request)
        {
            // A new upload replaces any earlier content of the same document.
            var content = new Content { Data = readBody(request), Type = request.ContentType, FileName = request.Headers["x-file-name"] };
            contents[(string)doc["_id"]] = content;
            // The metadata is copied onto the document itself, so later reads of the document show
            // the file name, type and byte length.
            doc["fileName"] = content.FileName;
            doc["contentType"] = content.Type;
            doc["length"] = content.Data.Length;
        }

        void serveDocument(Match m, string method, HttpListenerRequest request, HttpListenerResponse response)
        {
            JObject doc = findDocument(m.Groups["repo"].Value, m.Groups["sel"].Value);
            // A GET without /content returns the document, a PUT to /content stores a body, and a
            // GET of /content returns it; any other combination gives 405.
            if (!m.Groups["content"].Success && method == "GET")
                write(response, doc);
            else if (m.Groups["content"].Success && method == "PUT")
            {
                saveContent(doc, request);
                write(response, doc);
            }
            else if (m.Groups["content"].Success && method == "GET")
            {
                // A document that has never received content gives 404.
                Content content = contents.TryGetValue((string)doc["_id"], out Content c) ? c : throw new HttpError(404, "The document has no content yet.");
                write(response, content.Data, content.Type ?? "application/octet-stream");
            }
            else
                throw new HttpError(405, method + " is not allowed here.");
        }
    }

    /// <summary>An entity of the data files: its fields, layout and records, with the filter, order and display rules.</summary>
    class Entity
    {
        /// <summary>
        /// Dataset is the file's endpoint value, which matches an endpoint's dataset. Key names the
        /// field that holds each record's key.
        /// </summary>
        public string Dataset, Name, Title, Key;
        public bool InMenu;
        public JObject Fields, Layout;
        public List<JObject> Records;

        public Entity(JObject data)
        {
            Dataset = (string)data["endpoint"];
            Name = (string)data["name"];
            Title = (string)data["title"];
            Key = (string)data["key"];
            // An entity appears in the menu unless its file sets menu to false.
            InMenu = (bool?)data["menu"] ?? true;
            Fields = (JObject)data["fields"];
            // Without a layout, each field becomes one layout item, in the order of the fields.
            Layout = data["layout"] as JObject ?? new JObject { ["items"] = new JArray(Fields.Properties().Select(p => new JObject { ["code"] = p.Name })) };
            Records = data["records"].Children<JObject>().ToList();
        }

        string type(string code)
        {
            return (string)Fields[code]?["type"] ?? "application/x-string";
        }

        /// <summary>
        /// The filter is compiled once by Where into a predicate, and the sort keys are applied in
        /// their given order: the first with OrderBy and the rest with ThenBy. LINQ's sort is
        /// stable, so ties keep the file's order.
        /// </summary>
        public List<JObject> Query(string filter, JArray orderBys)
        {
            IEnumerable<JObject> records = Records;
            if (!string.IsNullOrWhiteSpace(filter))
            {
                Func<JObject, bool> test = new Where(filter, this).Parse();
                records = records.Where(test);
            }
            IOrderedEnumerable<JObject> ordered = null;
            // No orderBys, or an empty list, leaves the records in file order.
            foreach (JObject order in (orderBys ?? new JArray()).Children<JObject>())
            {
                string code = (string)order["name"];
                if (Fields[code] == null)
                    throw new HttpError(400, "Unknown field " + code + " in the order");
                // Each key compares by its own field's type through Compare.
                var comparer = Comparer<JToken>.Create((a, b) => Compare(a, b, type(code)));
                bool desc = (string)order["order"] == "desc";
                ordered = ordered == null
                    ? (desc ? records.OrderByDescending(r => r[code], comparer) : records.OrderBy(r => r[code], comparer))
                    : (desc ? ordered.ThenByDescending(r => r[code], comparer) : ordered.ThenBy(r => r[code], comparer));
            }
            // Filtering and sorting run only here, when the list is built.
            return (ordered ?? records).ToList();
        }

        public static string Text(JToken value)
        {
            // A missing or null value is "", which is what filters and comparisons treat as empty.
            if (value == null || value.Type == JTokenType.Null) return "";
            // Numbers go through decimal in the invariant culture, so 1.50 gives 1.5 and 42 gives
            // 42, whatever the machine's locale.
            if (value.Type == JTokenType.Float || value.Type == JTokenType.Integer) return ((decimal)value).ToString(CultureInfo.InvariantCulture);
            if (value.Type == JTokenType.Boolean) return (bool)value ? "true" : "false";
            return value.ToString();
        }

        /// <summary>Compares two values by the field's type: numbers as numbers, the rest (ISO dates included) as text.</summary>
        public static int Compare(JToken a, JToken b, string fieldType)
        {
            string x = Text(a), y = Text(b);
            // Empty values sort first and are equal to each other. For example, "" against "5"
            // gives 0 - 1 = -1.
            if (x == "" || y == "") return (x == "" ? 0 : 1) - (y == "" ? 0 : 1);
            // The comparison is numeric only when both values parse and the type ends in integer,
            // decimal or choice. On a decimal field 10 follows 9, while on a string field the
            // ordinal order puts "10" before "9".
            if (decimal.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal dx)
                && decimal.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal dy)
                && (fieldType.EndsWith("integer") || fieldType.EndsWith("decimal") || fieldType.EndsWith("choice")))
                return dx.CompareTo(dy);
            return string.CompareOrdinal(x, y);
        }

        /// <summary>A record as sent: choices as their text, blobs as absolute urls, lines likewise.</summary>
        public JObject Show(JObject record, string prefix, string host)
        {
            return show(record, Fields, host + prefix + "('" + Text(record[Key]).Replace("'", "''") + "')/");
        }

        /// <summary>
        /// Properties are copied in the record's order, and a property with no field definition is
        /// copied unchanged.
        /// </summary>
        static JObject show(JObject record, JObject fields, string blobUrl)
        {
            var shown = new JObject();
            foreach (JProperty p in record.Properties())
            {
                JObject field = fields[p.Name] as JObject;
                string fieldType = (string)field?["type"];
                // Choices are replaced by their choiceEnum entry keyed by the value's text, for
                // example 2 by choiceEnum["2"], and values without an entry stay. Array fields
                // show each line through the line's own fields, using the parent record's blob
                // URL.
                JToken value = p.Value.DeepClone();
                if (fieldType == "application/x-choice" && field["choiceEnum"]?[Text(value)] != null)
                    value = field["choiceEnum"][Text(value)];
                else if (fieldType == "application/x-array" && value is JArray lines)
                    value = new JArray(lines.Children<JObject>().Select(l => show(l, (JObject)field["fields"] ?? new JObject(), blobUrl)));
                else if (value is JObject blob && (blob["data"] != null || blob["text"] != null))
                {
                    // A blob becomes a link ending in the property name, which getEntity serves as
                    // the sixth path segment.
                    var binary = new JObject { ["url"] = blobUrl + p.Name };
                    if (blob["data"] != null)
                    {
                        binary["contentType"] = blob["contentType"];
                        binary["fileName"] = blob["fileName"];
                        // The length is the decoded byte count, not the length of the base64 text.
                        // Text blobs get only the url.
                        binary["length"] = Convert.FromBase64String((string)blob["data"]).Length;
                    }
                    value = binary;
                }
                shown[p.Name] = value;
            }
            return shown;
        }
    }

    /// <summary>
    /// The where-syntax of the add-ins: (CODE op value) joined by and/or, with parentheses; op is like, eq, ne,
    /// gt, ge, lt or le; the code may be wrapped in upper(); values are 'quoted' ('' for a quote), @yyyy-MM-dd@
    /// dates, numbers or bare words; like takes % and _ as wildcards; eq '' and ne '' test emptiness.
    /// </summary>
    class Where
    {
        /// <summary>
        /// The filter is split into tokens once, in the constructor, and pos is the read cursor
        /// that the parser methods advance.
        /// </summary>
        readonly List<string> tokens = new List<string>();
        readonly Entity entity;
        int pos;

        public Where(string text, Entity entity)
        {
            this.entity = entity;
            // Matches a quoted string, in which '' stands for a quote, an @...@ date, a single
            // parenthesis, or a run of other non-space characters.
            const string token = @"'(?:[^']|'')*'|@[^@]*@|[()]|[^\s()'@]+";
            foreach (Match m in Regex.Matches(text, token))
                tokens.Add(m.Value);
            // Any text the tokens did not cover makes the filter invalid. For example, in 'abc the
            // run abc is a token and the lone quote is left over, which gives 400.
            if (Regex.Replace(text, token, "").Trim() != "")
                throw new HttpError(400, "Bad filter: " + text);
        }

        /// <summary>
        /// peek gives null at the end, while next throws there, because a term that runs out of
        /// tokens is incomplete.
        /// </summary>
        string peek() { return pos < tokens.Count ? tokens[pos] : null; }
        string next() { return pos < tokens.Count ? tokens[pos++] : throw new HttpError(400, "The filter ends too early."); }
        void expect(string token) { if (next() != token) throw new HttpError(400, "Expected " + token + " in the filter."); }

        /// <summary>
        /// "and" binds tighter than "or", so A eq 1 or B eq 2 and C eq 3 reads as A or (B and C). A
        /// token left over after the whole expression gives 400.
        /// </summary>
        public Func<JObject, bool> Parse()
        {
            var test = or();
            if (peek() != null)
                throw new HttpError(400, "Unexpected " + peek() + " in the filter.");
            return test;
        }

        Func<JObject, bool> or()
        {
            var left = and();
            while (string.Equals(peek(), "or", StringComparison.OrdinalIgnoreCase))
            {
                pos++;
                var l = left; var r = and();
                // l and r are copies taken before left is reassigned; a lambda that captured left
                // itself would call itself once left points to it.
                left = rec => l(rec) || r(rec);
            }
            return left;
        }

        Func<JObject, bool> and()
        {
            var left = term();
            while (string.Equals(peek(), "and", StringComparison.OrdinalIgnoreCase))
            {
                pos++;
                var l = left; var r = term();
                // The same copy of operands as in or() keeps each "and" node bound to its own two
                // sides.
                left = rec => l(rec) && r(rec);
            }
            return left;
        }

        Func<JObject, bool> term()
        {
            // A parenthesis starts a full or-expression, which must be closed by ")".
            if (peek() == "(")
            {
                pos++;
                var inner = or();
                expect(")");
                return inner;
            }
            string code = next();
            bool upper = false;
            // upper is taken as a function only when a "(" follows, so a field named upper can
            // still be filtered.
            if (code.Equals("upper", StringComparison.OrdinalIgnoreCase) && peek() == "(")
            {
                pos++;
                code = next();
                expect(")");
                upper = true;
            }
            // The field must be defined in the entity's fields; otherwise the result is 400.
            if (entity.Fields[code] == null)
                throw new HttpError(400, "Unknown field " + code + " in the filter.");
            string fieldType = (string)entity.Fields[code]["type"];
            // Operators are matched without case, so EQ and eq are the same.
            string op = next().ToLowerInvariant();
            string literal = next();
            string value = literal;
            // A quoted value loses its quotes and its doubled quotes, and an @2024-01-31@ date
            // becomes 2024-01-31. Numbers and bare words are used as written.
            if (literal.StartsWith("'"))
                value = literal.Substring(1, literal.Length - 2).Replace("''", "'");
            else if (literal.StartsWith("@"))
                value = literal.Trim('@');
            // upper() changes only the record's text, not the literal: upper(NAME) eq 'smith'
            // compares SMITH with smith, so it never matches.
            Func<JObject, string> read = rec => upper ? Entity.Text(rec[code]).ToUpperInvariant() : Entity.Text(rec[code]);
            switch (op)
            {
                case "like":
                    // Regex.Escape leaves % and _ alone, so they can become .* and . here. The
                    // match is anchored and case-sensitive, and Singleline lets % span line
                    // breaks. For example, 'AB%' becomes ^AB.*$.
                    var regex = new Regex("^" + Regex.Escape(value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.Singleline);
                    return rec => regex.IsMatch(read(rec));
                // Choice fields are compared by their stored value, not by the choiceEnum text
                // that Show sends.
                case "eq": return rec => compare(read(rec), value, fieldType) == 0;
                case "ne": return rec => compare(read(rec), value, fieldType) != 0;
                // An empty record value never passes gt, ge, lt or le.
                case "gt": return rec => read(rec) != "" && compare(read(rec), value, fieldType) > 0;
                case "ge": return rec => read(rec) != "" && compare(read(rec), value, fieldType) >= 0;
                case "lt": return rec => read(rec) != "" && compare(read(rec), value, fieldType) < 0;
                case "le": return rec => read(rec) != "" && compare(read(rec), value, fieldType) <= 0;
                default: throw new HttpError(400, "Unknown operator " + op + " in the filter.");
            }
        }

        static int compare(string recordValue, string value, string fieldType)
        {
            // For booleans, 1 and 0 count as true and false and the rest is lower-cased, so a
            // stored true equals the literal 1.
            if (fieldType == "application/x-boolean")
            {
                recordValue = recordValue == "1" ? "true" : recordValue == "0" ? "false" : recordValue.ToLowerInvariant();
                value = value == "1" ? "true" : value == "0" ? "false" : value.ToLowerInvariant();
            }
            // An empty side is compared as text, so eq '' matches only empty values and ne ''
            // matches only non-empty ones.
            if (value == "" || recordValue == "")
                return string.CompareOrdinal(recordValue, value);
            // Otherwise the field type decides, as in sorting: numeric for integer, decimal and
            // choice fields when both sides parse, and ordinal text for the rest.
            return Entity.Compare(recordValue, value, fieldType);
        }
    }
}
