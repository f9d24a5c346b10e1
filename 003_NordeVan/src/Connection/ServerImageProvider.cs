using NordeVan.Tools;
using NordeVan.User;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace NordeVan.Connection
{
	/// <summary>
	/// Local copies of images for the documents: server images fetched with the session's cookie,
	/// and a transparent placeholder for fields without an image.
	/// </summary>
	public static class ServerImageProvider
	{
		/// <summary>
		/// Downloads the image at url (relative to the web server or absolute) into a temporary file
		/// and returns its path, or "" when nothing could be fetched.
		/// </summary>
		public static string Download(string url)
		{
			if (string.IsNullOrEmpty(url))
				return "";
			try
			{
				byte[] data;
				using (X3WebClient webClient = new X3WebClient())
				{
					data = webClient.DownloadImage(Session.instance.MakeUrl(url));
				}
				if (data == null || data.Length == 0)
					return "";
				string fileName = Path.GetTempFileName();
				File.WriteAllBytes(fileName, data);
				return fileName;
			}
			catch (Exception e)
			{
				AddinLog.instance?.LogError("ServerImageProvider.Download " + url + " failed " + e.Message);
				return "";
			}
		}

		/// <summary>
		/// Path of a transparent 96x96 PNG in the temporary folder, written again when it is missing
		/// (the Word page deletes it after each render). It keeps a picture's slot, and a picture drawn
		/// in its place later is shrunk to fit it, so it is an inch wide, not a dot.
		/// </summary>
		public static string getTransparentImage()
		{
			string fileName = Path.Combine(Path.GetTempPath(), "NordeVanTransparent.png");
			if (!File.Exists(fileName))
			{
				using (Bitmap bitmap = new Bitmap(96, 96, PixelFormat.Format32bppArgb))
				{
					bitmap.SetPixel(0, 0, Color.Transparent);
					bitmap.Save(fileName, ImageFormat.Png);
				}
			}
			return fileName;
		}
	}
}
