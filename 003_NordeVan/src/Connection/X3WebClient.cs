using Newtonsoft.Json;
using NordeVan.Connection.Server;
using NordeVan.Tools;
using NordeVan.User;
using System;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Windows.Forms;

namespace NordeVan.Connection
{
	/// <summary>
	/// Values match the System.Net.SecurityProtocolType constants, so a combination of these flags
	/// can be cast to that type.
	/// </summary>
	[Flags]
	public enum MySecurityProtocolType
	{
		Ssl3 = 48,
		Tls = 192,
		Tls11 = 768,
		Tls12 = 3072,
	}

	/// <summary>
	/// This class provides a web client to communicate with result server.
	/// </summary>
	public class X3WebClient : IDisposable
	{
		private int tryCount;
		private CustomWebClient webClient;

		static X3WebClient()
		{
			// Set once per AppDomain before any request; it changes every ServicePointManager
			// connection in the process, not only this client.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
		}

		/// <summary>
		/// Class constructor.
		/// </summary>
		public X3WebClient()
		{
			// Retry budget shared by all calls on this instance and never reset, so after six
			// retried failures every later gateway or timeout error is rethrown.
			this.tryCount = 6;
		}

		/// <summary>
		/// Create and initialize a new Web Client.
		/// </summary>
		/// <param name="uri"></param>
		/// <returns></returns>
		private CustomWebClient createWebClient(Uri uri)
		{
			// Each request gets a fresh client, so headers set for the previous call never carry
			// over; the old one is disposed first.
			if (webClient != null)
				webClient.Dispose();

			webClient = new CustomWebClient();

			if (WebRequest.DefaultWebProxy != null)
			{
				webClient.Proxy = WebRequest.DefaultWebProxy;
				// The proxy authenticates with the logged-on Windows user's credentials.
				webClient.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}

			// Retreive authentication cookie
			string authCookie = Session.instance.CookieContainer.GetCookieHeader(uri);
			// Requests carry the session cookie copied from the shared container, so they run as
			// the logged-in user.
			webClient.Headers.Add(HttpRequestHeader.Cookie, authCookie);
			webClient.Headers.Add("user-agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; Trident/7.0; rv:11.0) like Gecko");

			webClient.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

			// The server replies in the locale chosen for the session.
			webClient.Headers[HttpRequestHeader.AcceptLanguage] = Session.instance.SelectedLocaleCode;
			return webClient;
		}

		/// <summary>
		/// Manage web exception.
		/// </summary>
		/// <param name="webEx"></param>
		/// <returns>true if request must be tried again.</returns>
		private bool manageWebException(WebException webEx)
		{
			// Only request timeout, bad gateway, service unavailable and gateway timeout are
			// retried; every other error, or a response that is not HTTP, is rethrown.
			if (webEx.Response is HttpWebResponse response)
			{
				switch (response.StatusCode)
				{
					case HttpStatusCode.RequestTimeout:
					case HttpStatusCode.BadGateway:
					case HttpStatusCode.ServiceUnavailable:
					case HttpStatusCode.GatewayTimeout:
						if (tryCount > 0)
						{
							tryCount--;
							return true;
						}
						break;
					default:
						break;
				}
			}

			// Rethrowing this way resets the exception's stack trace to this method.
			throw webEx;
		}

		/// <summary>
		/// Dispose X3WebClient.
		/// </summary>
		public void Dispose()
		{
			if (webClient != null)
				webClient.Dispose();

			webClient = null;
		}

		/// <summary>
		/// Request administration server.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="relativeUrl"></param>
		/// <returns></returns>
		public T GetAdministrationJson<T>(string relativeUrl)
		{
			return GetJson<T>(Session.instance.MakeAdministrationUrl(relativeUrl));
		}

		/// <summary>
		/// Post Request administration server.
		/// </summary>
		/// <typeparam name="R"></typeparam>
		/// <param name="relativeUrl"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public R PostAdministrationJson<R>(string relativeUrl, object data = null)
		{
			return PostJson<R>(Session.instance.MakeAdministrationUrl(relativeUrl), data, "POST");
		}

		/// <summary>
		/// Request result server.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="url"></param>
		/// <returns></returns>
		public T GetJson<T>(string url)
		{
			// Returns default(T) if the body deserializes to null.
			T res = default(T);
			Uri uri = new Uri(url);

			try
			{
				createWebClient(uri);

				webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
				webClient.Headers[HttpRequestHeader.Accept] = "application/json;vnd.sage=syracuse; charset=utf-8";
				webClient.Headers[HttpRequestHeader.Referer] = uri.ToString();

				webClient.Encoding = Encoding.UTF8;

				res = JsonConvert.DeserializeObject<T>(webClient.DownloadString(uri));
			}
			catch (WebException webEx)
			{
				// A retry recurses with the same arguments; the depth is bounded by tryCount.
				if (manageWebException(webEx))
					return GetJson<T>(url);
			}

			return res;
		}

		/// <summary>
		/// Fetches a raw text body, sending the given media type as both Content-Type and Accept.
		/// </summary>
		public string GetClob(string url, string type)
		{
			string res = string.Empty;
			Uri uri = new Uri(url);

			try
			{
				createWebClient(uri);

				webClient.Headers[HttpRequestHeader.ContentType] = type;
				webClient.Headers[HttpRequestHeader.Accept] = type;
				string referer = uri.ToString();
				// The referer is cut at the first "(", so "…/items('A1')" is sent as "…/items".
				int idx = referer.IndexOf("(");
				if (idx >= 0)
				{
					referer = referer.Substring(0, idx);
				}
				webClient.Headers[HttpRequestHeader.Referer] = referer;

				webClient.Encoding = Encoding.UTF8;

				res = webClient.DownloadString(uri);
			}
			catch (WebException webEx)
			{
				if (manageWebException(webEx))
					return GetClob(url, type);
			}

			return res;
		}


		/// <summary>
		/// Post the data at the url and returns the answer.
		/// </summary>
		/// <param name="url"></param>
		/// <param name="data"></param>
		/// <param name="method"></param>
		/// <returns></returns>
		public string PostJson(string url, object data = null, string method = "POST")
		{
			string res = null;
			Uri uri = new Uri(url);

			try
			{
				createWebClient(uri);

				webClient.Headers[HttpRequestHeader.ContentType] = "application/json";

				webClient.Encoding = Encoding.UTF8;

				// With null data an empty body is sent instead of the JSON literal "null".
				res = webClient.UploadString(uri, method, data == null ? string.Empty : JsonConvert.SerializeObject(data, Formatting.Indented));
			}
			catch (WebException webEx)
			{
				if (manageWebException(webEx))
					return PostJson(url, data, method);
			}

			return res;
		}

		/// <summary>
		/// Post the data at the url and returns the converted answer.
		/// </summary>
		/// <typeparam name="R"></typeparam>
		/// <param name="url"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public R PostJson<R>(string url, object data = null, string method = "POST")
		{
			// A null response deserializes to default(R).
			return JsonConvert.DeserializeObject<R>(PostJson(url, data, method));
		}

		/// <summary>
		/// Download a file from url.
		/// </summary>
		/// <param name="url"></param>
		/// <param name="filename"></param>
		public void DownloadFile(string url, string filename)
		{
			Uri uri = new Uri(url);

			try
			{
				createWebClient(uri);
				webClient.DownloadFile(uri, filename);
			}
			catch (WebException webEx)
			{
				if (manageWebException(webEx))
					DownloadFile(url, filename);
			}
		}

		public byte[] DownloadImage(string url)
		{
			Uri uri = new Uri(url);
			byte[] res = null;

			try
			{
				createWebClient(uri);
				webClient.Headers[HttpRequestHeader.Accept] = "text/html";
				res = webClient.DownloadData(uri);
			}
			catch (WebException webEx)
			{
				if (manageWebException(webEx))
					return DownloadImage(url);
			}

			return res;
		}

		/// <summary>
		/// Upload a file from a url.
		/// </summary>
		/// <param name="url"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool UploadFile(string url, byte[] data, string fileName = null, string method = "PUT")
		{
			// Stays null when UploadData throws, so false means the upload failed.
			byte[] res = null;
			Uri uri = new Uri(url);
 
			try
			{
				createWebClient(uri);

				string applicationName = AppDomain.CurrentDomain.FriendlyName;
				string contentType = "text/plain";
				// The content type and file extension follow the host AppDomain name: Word gives
				// .docx, Excel gives .xlsx, anything else is sent as text/plain with the name
				// unchanged.
				if (applicationName.StartsWith("DrataRen"))
				{
					contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
					if (fileName != null && !fileName.EndsWith(".docx"))
						fileName += ".docx";
				}
				else if (applicationName.StartsWith("EldeDex"))
				{
					contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
					if (fileName != null && !fileName.EndsWith(".xlsx"))
						fileName += ".xlsx";
				}

				webClient.Headers.Add(HttpRequestHeader.ContentType, contentType);
				webClient.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
				webClient.Headers.Add("x-file-name", fileName);

				res = webClient.UploadData(uri, method, data);
			}
			catch (WebException webEx)
			{
				if (manageWebException(webEx))
					return UploadFile(url, data, fileName, method);
			}		

			return res != null;
		}
	}
}
