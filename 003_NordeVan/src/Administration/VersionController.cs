/*
 * Checks a server-reported add-in version against the installed one, which depends on the add-in
 * type, and asks the user at most once per instance; the stored outcome then drives the settings
 * panel label and update button.
 */
using NordeVan.Tools;
using System.Windows.Forms;

namespace NordeVan.Administration
{
	public class VersionController
	{
		public VersionController(AddinType addinType)
		{
			this.addinType = addinType;
		}

		private string installedVersion
		{
			get
			{
				if (addinType == AddinType.Outlook)
					return AddinVersion.Outlook;
				else
					return AddinVersion.Office;
			}
		}

		public bool CompareServerVersionWithInstalled(string serverAddinVersion)
		{
			this.serverAddinVersion = serverAddinVersion;

			// Once the user has been asked, later calls only record the server version and return
			// false.
			if (newVersionQuestionDone)
				return false;

			isNewVersionAvailable = false;

			// Any mismatch counts, not only a higher version; an empty value means none.
			if (!string.IsNullOrEmpty(serverAddinVersion))
				isNewVersionAvailable = this.serverAddinVersion != installedVersion;

			if (isNewVersionAvailable)
			{
				newVersionQuestionDone = true;
				if (MessageHelper.ShowQuestion(NordeVanStrings.Get("newAddinVersion"), NordeVanStrings.Get("newAddinVersionTitle")))
					return true;
			}

			return false;
		}

		public void SetVersionInfoPanel(Label installedLabel, Button updateButton)
		{
			installedLabel.Text = NordeVanStrings.Get("settingAddinInstalled") + " " + installedVersion;

			updateButton.Enabled = isNewVersionAvailable;
			updateButton.Text = NordeVanStrings.Get("settingAddinUpdate") + (isNewVersionAvailable ? " " + serverAddinVersion : "");
		}

		private AddinType addinType;
		private bool newVersionQuestionDone = false;
		private bool isNewVersionAvailable = false;
		private string serverAddinVersion;
	}
}
