using System;
using System.Net;

namespace NordeVan.Connection
{
	/// <summary>
	/// The WebClient X3WebClient sends each request with: uploads ask for gzip or deflate, so the
	/// answers are unpacked as they arrive.
	/// </summary>
	public class CustomWebClient : WebClient
	{
		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest request = base.GetWebRequest(address);
			if (request is HttpWebRequest httpRequest)
			{
				httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			}
			return request;
		}
	}
}
