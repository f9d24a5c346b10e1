/*
 * Reduces a server location to its scheme, host and port plus a trailing slash, dropping any path
 * or query; empty input yields an empty string.
 */
using System;

namespace NordeVan.Connection.Server
{
	public class WebServer
	{
		public static string ValidateLocation(string location)
		{
			if (string.IsNullOrEmpty(location))
				return "";

			// Url validation 
			location = new Uri(location).GetLeftPart(UriPartial.Authority);

			if (!location.EndsWith("/"))
				location += "/";
			return location;
		}

		public WebServer()
		{
		}

		public WebServer(string location = "")
		{
			url = ValidateLocation(location);
		}

		public string url { get; set; }
	}
}
