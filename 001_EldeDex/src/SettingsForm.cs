/*
 * The settings dialog fills its server, profile and add-in sections from the shared Session
 * instance and sends the user's choices back to it. The constructor only builds the controls;
 * Initialize localizes captions, binds the locale and role lists and selects the current web
 * server. While it runs, the _initializing flag stops the binding from triggering profile fetches.
 * Picking a locale or role fetches a new profile and notifies the add-in. Editing the server list
 * reloads the combo box once the editor dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NordeVan.Administration;
using NordeVan.Connection;
using NordeVan.Connection.Server;
using NordeVan.Tools;
using NordeVan.User;

namespace EldeDex
{
    public partial class SettingsForm : Form
    {
        public SettingsForm()
        {
            InitializeComponent();
        }

        public void Initialize()
        {
            try
            {
                // Setting DataSource and SelectedValue below raises SelectedValueChanged, so the
                // flag makes profileItem_SelectedValueChanged return early instead of fetching a
                // profile during binding.
                _initializing = true;
                // Captions are localized only when the string table exists; otherwise the designer
                // texts remain.
                if (SageExcelStrings.instance != null)
                {
                    this.Text = SageExcelStrings.Get("settingsFormTitle");
                    serverBox.Text = SageExcelStrings.Get("settingServer");
                    profileBox.Text = SageExcelStrings.Get("settingProfile");
                    addinBox.Text = SageExcelStrings.Get("settingAddin");
                }

                Session.instance.VersionController.SetVersionInfoPanel(addinInstalledLabel, updateAddinButton);

                RefreshWebServerList();

                UserProfile profile = Session.instance.UserProfile;
                if (profile != null)
                {
                    profileLocaleCombobox.DataSource = profile.Locales;
                    profileLocaleCombobox.DisplayMember = "description";
                    profileLocaleCombobox.ValueMember = "_id";
                    if (profile.selectedLocale != null)
                    {
                        // Selection is by _id, matching the ValueMember set above.
                        profileLocaleCombobox.SelectedValue = profile.selectedLocale._id;
                    }

                    profileRoleComboBox.DataSource = profile.Roles;
                    profileRoleComboBox.DisplayMember = "description";
                    profileRoleComboBox.ValueMember = "_id";
                    if (profile.selectedRole != null)
                    {
                        profileRoleComboBox.SelectedValue = profile.selectedRole._id;
                    }
                }
            }
            finally
            {
                // Clearing the flag in finally keeps later user selections working even if binding
                // throws.
                _initializing = false;
            }
        }

        /// <summary>
        /// Copies the session's servers into a new list and selects the entry whose url equals the
        /// session's current URL, falling back to the first entry; an empty list leaves the
        /// selection null.
        /// </summary>
        public void RefreshWebServerList()
        {
            var urlList = new List<WebServer>();
            WebServer selectedUrl = null;
            foreach (var url in Session.instance.WebServerUrls)
            {
                if (url.url == Session.instance.WebServerUrl)
                {
                    selectedUrl = url;
                }
                urlList.Add(url);
            }

            webServerCombobox.DataSource = urlList;
            webServerCombobox.DisplayMember = "url";
            webServerCombobox.ValueMember = "url";

            if (selectedUrl == null && urlList.Count > 0)
            {
                selectedUrl = urlList[0];
            }

            webServerCombobox.SelectedItem = selectedUrl;
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
        }

        private void webServerEdit_Click(object sender, EventArgs e)
        {
            using (var webServersForm = new WebServersForm())
            {
                // The list is reloaded only when the editor closes with OK.
                if(webServersForm.ShowDialog() == DialogResult.OK)
                {
                    RefreshWebServerList();
                }
            }
        }

        private void profileItem_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (_initializing)
                {
                    return;
                }

                // Only the combo box that raised the event supplies an ID and the other stays
                // null, so changing the locale calls FetchProfile(localeID, null, null).
                string localeID = sender == profileLocaleCombobox ? (string)profileLocaleCombobox.SelectedValue : null;
                string roleID = sender == profileRoleComboBox ? (string)profileRoleComboBox.SelectedValue : null;
                // update the role and locale, omitting others.
                Session.instance.FetchProfile(localeID, roleID, null);

                Globals.ThisAddIn.OnUserProfileChanged();
            }
            catch (Exception ex)
            {
                // Errors are logged and shown rather than escaping the event handler.
                AddinLog.instance.LogError("profileItem_SelectedValueChanged failed " + ex.Message);
                MessageHelper.ShowException(ex, null);
            }
        }

        private void updateAddinButton_Click(object sender, EventArgs e)
        {
            Session.instance.UpdateAddin();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {

        }
    }
}
