/*
 * Binds the panel to one WordPage at a time and keeps its controls in step with the session
 * singleton. Initialize sets localized captions, the web-server list, the profile choices, the
 * document links and the field tree. While it runs, _initializing makes the combo-box change
 * handlers return at once. After that, a change in a combo box is pushed to the session, and the
 * link labels open a main.html address in a browser with a URL built from the page's datasource or
 * custom data. Double-clicking a tree node inserts a field or a box into Word at the current
 * selection.
 */
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using NordeVan;
using NordeVan.Administration;
using NordeVan.Connection;
using NordeVan.Connection.Server;
using NordeVan.Sdata;
using NordeVan.Tools;
using NordeVan.User;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace DrataRen
{
    public partial class WordAddinPanel : UserControl
    {
        /// <summary>
        /// Image key for layout items that have no Field; both the ImageList built in Initialize
        /// and createItemNode use it.
        /// </summary>
        static string BOX_TYPE = "box";
        /// <summary>
        /// While true, webServerCombobox_SelectedValueChanged and profileItem_SelectedValueChanged
        /// return at once. Setting DataSource or SelectedValue raises SelectedValueChanged, so
        /// without this flag loading the lists would call UpdateWebServerUrl or FetchProfile.
        /// </summary>
        bool _initializing;
        /// <summary>
        /// The page currently shown. OnVisibilityChanged compares it by reference to decide whether
        /// to reload.
        /// </summary>
        WordPage _page;

        public WordAddinPanel() : base()
        {
            InitializeComponent();
        }

        public void Initialize(WordPage page)
        {
            try
            {
                // Assigned first because SetDocumentInfo, ShowFields and the mail-merge check
                // below all read _page.
                _page = page;

                // si pas connecté affiche l'onglet paramétrage
                bool isConnected = NordeVan.User.Session.instance.IsConnected;

                // Raised before any combo box is bound and cleared in the finally block, so a
                // thrown exception cannot leave the handlers muted.
                _initializing = true;
                // Without a strings instance the captions keep the values that the designer
                // resources applied.
                if (WelroDorStrings.instance != null)
                {
                    serverBox.Text = WelroDorStrings.Get("settingServer");
                    profileBox.Text = WelroDorStrings.Get("settingProfile");
                    addinBox.Text = WelroDorStrings.Get("settingAddin");
                    settingTabPage.Text = WelroDorStrings.Get("settingTabPage");
                    fieldsTabPage.Text = WelroDorStrings.Get("fieldsTabPage");
                    modeLabel.Text = WelroDorStrings.Get("modeDocument");
                    resourceLinkLabel.Text = "";
                    drawDefaultButton.Text = WelroDorStrings.Get("drawDefaultButton");
                    templateLinkLabel.Text = "";
                    documentLinkLabel.Text = "";
                    resourceLinkLabel.Enabled = false;
                    templateLinkLabel.Enabled = false;
                    documentLinkLabel.Enabled = false;
                }

                // The version controller receives the label and the button and fills them itself.
                NordeVan.User.Session.instance.VersionController.SetVersionInfoPanel(addinInstalledLabel, updateAddinButton);

                // webServers
                RefreshWebServerList();

                // load les profiles
                UserProfile profile = NordeVan.User.Session.instance.UserProfile;
                // With no profile, the three profile combo boxes are not rebound and keep whatever
                // data source they already had.
                if (profile != null)
                {
                    // SelectedValue below is matched against ValueMember "_id", so the selected
                    // locale, role and endpoint are looked up by id rather than by object.
                    localeCombobox.DataSource = profile.Locales;
                    localeCombobox.DisplayMember = "description";
                    localeCombobox.ValueMember = "_id";
                    if (profile.selectedLocale != null)
                    {
                        localeCombobox.SelectedValue = profile.selectedLocale._id;
                    }

                    roleComboBox.DataSource = profile.Roles;
                    roleComboBox.DisplayMember = "description";
                    roleComboBox.ValueMember = "_id";
                    if (profile.selectedRole != null)
                    {
                        roleComboBox.SelectedValue = profile.selectedRole._id;
                    }

                    endpointComboBox.DataSource = profile.Endpoints;
                    endpointComboBox.DisplayMember = "description";
                    endpointComboBox.ValueMember = "_id";
                    if (profile.selectedEndpoint != null)
                    {
                        endpointComboBox.SelectedValue = profile.selectedEndpoint._id;
                    }
                }

                // The image list is built only once and kept for later calls to Initialize.
                if (treeViewFields.ImageList == null)
                {
                    // Keys are the type strings later read from item.Field.type. Decimal, quantity
                    // and integer share one image, and binary and reference reuse the string
                    // image.
                    ImageList images = new ImageList();
                    images.Images.Add("application/x-string", global::DrataRen.Properties.Resources.s_aw_light_string);
                    images.Images.Add("application/x-decimal", global::DrataRen.Properties.Resources.s_aw_light_decimale);
                    images.Images.Add("application/x-quantity", global::DrataRen.Properties.Resources.s_aw_light_decimale);
                    images.Images.Add("application/x-integer", global::DrataRen.Properties.Resources.s_aw_light_decimale);
                    images.Images.Add("application/x-datetime", global::DrataRen.Properties.Resources.s_aw_light_datetime);
                    images.Images.Add("application/x-date", global::DrataRen.Properties.Resources.s_aw_light_date);
                    images.Images.Add("application/x-boolean", global::DrataRen.Properties.Resources.s_aw_light_boolean);
                    images.Images.Add("application/x-choice", global::DrataRen.Properties.Resources.s_aw_light_choice);
                    images.Images.Add("image", global::DrataRen.Properties.Resources.s_aw_light_image);
                    images.Images.Add("application/x-image", global::DrataRen.Properties.Resources.s_aw_light_image);
                    images.Images.Add("application/x-array", global::DrataRen.Properties.Resources.s_aw_light_collection);
                    images.Images.Add("application/x-graph", global::DrataRen.Properties.Resources.s_aw_light_graph);
                    images.Images.Add("application/x-binary", global::DrataRen.Properties.Resources.s_aw_light_string);
                    images.Images.Add(BOX_TYPE, global::DrataRen.Properties.Resources.s_aw_light_vignette);
                    images.Images.Add("application/x-reference", global::DrataRen.Properties.Resources.s_aw_light_string);

                    treeViewFields.ImageList = images;
                }

                SetDocumentInfo();
                ShowFields();

                // A disconnected user is taken to the settings tab, where the server can be
                // chosen.
                if (isConnected == false)
                {
                    ActivateSettingTab();
                }

                // The button defaults to enabled, so a null page or null custom data leaves it
                // usable; only mail-merge mode disables it.
                drawDefaultButton.Enabled = true;
                if (_page != null && _page.CustomData != null)
                {
                    drawDefaultButton.Enabled = !_page.CustomData.IsMailMergeMode;
                }
            }
            finally
            {
                _initializing = false;
            }
        }

        /// <summary>
        /// A null page only switches to the settings tab when disconnected and keeps the previous
        /// _page. The same page again returns early, so the lists and the tree are not rebuilt.
        /// </summary>
        public void OnVisibilityChanged(WordPage page)
        {
            if (page == null)
            {
                if (NordeVan.User.Session.instance.IsConnected == false)
                {
                    ActivateSettingTab();
                }

                return;
            }

            if (_page == page)
            {
                return;
            }

            Initialize(page);
        }

        /// <summary>
        /// Copies the session's servers into a new list and selects the one whose url equals the
        /// session's WebServerUrl, or else the first. For example, with servers a and b and a
        /// current url of c, a is selected; an empty list selects null. When called outside
        /// Initialize the flag is false, so this selection can run
        /// webServerCombobox_SelectedValueChanged.
        /// </summary>
        public void RefreshWebServerList()
        {
            List<WebServer> urls = new List<WebServer>();
            WebServer currentServer = null;
            foreach (WebServer url in NordeVan.User.Session.instance.WebServerUrls)
            {
                if (url.url == NordeVan.User.Session.instance.WebServerUrl)
                {
                    currentServer = url;
                }
                urls.Add(url);
            }

            webServerCombobox.DataSource = urls;
            webServerCombobox.DisplayMember = "url";
            webServerCombobox.ValueMember = "url";
            if (currentServer == null && urls.Count > 0)
            {
                currentServer = urls[0];
            }

            webServerCombobox.SelectedItem = currentServer;
        }

        /// <summary>
        /// Enabled ou disable les contrôles selon l'état de connexion
        /// </summary>
        public void OnSessionStateChanged()
        {
            // Only the CONNECTED state enables the profile and add-in boxes; the server box stays
            // enabled so a server can still be picked while disconnected.
            bool state = NordeVan.User.Session.instance.State == SessionState.CONNECTED;
       
            profileBox.Enabled = state;
            addinBox.Enabled = state;
        }

        /// <summary>
        /// All three links are reset first so that nothing from a previously shown page remains;
        /// the switch then fills them according to the page's create mode.
        /// </summary>
        public void SetDocumentInfo()
        {
            resourceLinkLabel.LinkVisited = false;
            resourceLinkLabel.Enabled = false;
            resourceLinkLabel.Text = "";

            templateLinkLabel.LinkVisited = false;
            templateLinkLabel.Enabled = false;
            templateLinkLabel.Text = "";

            documentLinkLabel.LinkVisited = false;
            documentLinkLabel.Enabled = false;
            documentLinkLabel.Text = "";

            if (_page != null)
            {
                switch (_page.CustomData.createMode)
                {
                    // Creating a template sets only the mode text, so the template and document
                    // links stay empty.
                    case OfficeCustomData.MODE_CREATE_TEMPLATE:
                        modeLabel.Text = WelroDorStrings.Get("modeCreateTemplate");
                        break;
                    case OfficeCustomData.MODE_EDIT_TEMPLATE:
                        modeLabel.Text = WelroDorStrings.Get("modeEditTemplate");

                        // on retire l'extension
                        string name = _page.CustomData.documentTitle;
                        // With no title, the file name is used with every ".docx" removed, e.g.
                        // "Invoice.docx" becomes "Invoice".
                        if (string.IsNullOrEmpty(name))
                        {
                            name = _page.CustomData.originalFileName;
                            name = name.Replace(".docx", "");
                        }

                        templateLinkLabel.Text = string.Format(WelroDorStrings.Get("templateTitleLabel"), name);
                        break;
                    // Any other mode counts as document mode: the template label shows the
                    // original file name as stored, and the document link shows the title.
                    default:
                        modeLabel.Text = WelroDorStrings.Get("modeDocument");
                        templateLinkLabel.Text = string.Format(WelroDorStrings.Get("templateTitleLabel"), _page.CustomData.originalFileName);
                        documentLinkLabel.Text = _page.CustomData.documentTitle;
                        break;
                }
            }

            if ((_page == null) || (_page.Datasource == null))
            {
                resourceLinkLabel.Text = "";
            }
            else
            {
                resourceLinkLabel.Text = string.Format(WelroDorStrings.Get("representationLabel"), _page.Datasource.representation);
            }

            // A link is clickable only when it has text. For example, in template-creation mode
            // without a datasource, all three links are disabled.
            resourceLinkLabel.Enabled = !String.IsNullOrEmpty(resourceLinkLabel.Text);
            templateLinkLabel.Enabled = !String.IsNullOrEmpty(templateLinkLabel.Text);
            documentLinkLabel.Enabled = !String.IsNullOrEmpty(documentLinkLabel.Text);
        }

        /// <summary>
        /// Opens main.html with the datasource URL, made absolute and URL-encoded, as its "url"
        /// query parameter. Process.Start hands the address to the system's default handler, and
        /// any failure ends in one generic message.
        /// </summary>
        void resourceLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if ((_page == null) || (_page.Datasource == null))
                {
                    return;
                }

                resourceLinkLabel.LinkVisited = true;

                string url = NordeVan.User.Session.instance.MakeUrl(_page.Datasource.url);
                Process.Start(NordeVan.User.Session.instance.MakeUrl("syracuse-main/html/main.html") + "?url=" + System.Web.HttpUtility.UrlEncode(url));
            }
            catch
            {
                MessageBox.Show("Unable to open link");
            }
        }

        /// <summary>
        /// url is declared outside the try so that the error message can show the address that
        /// failed; a failure before it is assigned shows an empty one.
        /// </summary>
        void templateLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string url = "";

            try
            {
                templateLinkLabel.LinkVisited = true;

                string documentUrl = _page.CustomData.documentUrl;
                if (_page.CustomData.createMode != OfficeCustomData.MODE_EDIT_TEMPLATE)
                {
                    // document en cours de création ou associé à un gabarit qui n'existe pas encore
                    string fileName = _page.CustomData.originalFileName;
                    // Outside edit-template mode there is no stored document URL, so a query by
                    // file name is built. Single quotes are doubled, e.g. O'Brien.docx becomes
                    // 'O''Brien.docx'.
                    documentUrl = "sdata/syracuse/collaboration/syracuse/msoWordTemplateDocuments(fileName eq '" + fileName?.Replace("'", "''") + "')";
                }

                documentUrl = NordeVan.User.Session.instance.MakeUrl(documentUrl);
                // Every "/content" segment is removed before the details representation is
                // appended as the query string.
                documentUrl = documentUrl.Replace("/content", "") + "?representation=msoWordTemplateDocument.$details";

                url = NordeVan.User.Session.instance.MakeUrl("syracuse-main/html/main.html");
                url = url + "?url=" + Uri.EscapeDataString(documentUrl);
                Process.Start(url);
            }
            catch
            {
                MessageBox.Show("Unable to open " + url);
            }
        }

        void documentLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string url = "";

            try
            {
                documentLinkLabel.LinkVisited = true;

                // The msoWordDocument representation text is removed, and
                // "representation=document.$details" is appended to what remains before it is
                // escaped into main.html's query.
                string documentUrl = NordeVan.User.Session.instance.MakeUrl(_page.CustomData.documentUrl);
                documentUrl = documentUrl.Replace("representation=msoWordDocument", "") + "representation=document.$details";

                url = NordeVan.User.Session.instance.MakeUrl("syracuse-main/html/main.html");
                url = url + "?url=" + Uri.EscapeDataString(documentUrl);
                Process.Start(url);
            }
            catch
            {
                MessageBox.Show("Unable to open " + url);
            }
        }

        /// <summary>
        /// The list is reloaded only when the dialog returns OK; any other result leaves the combo
        /// box unchanged.
        /// </summary>
        private void webServerEdit_Click(object sender, EventArgs e)
        {
            WebServersForm form = new WebServersForm();
            if (form.ShowDialog() == DialogResult.OK)
            {
                RefreshWebServerList();
            }
        }

        private void webServerCombobox_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_initializing == true) return;

            WebServer url = (WebServer)webServerCombobox.SelectedItem;
            // A null selection or a rejected update puts back the session's current url. The flag
            // is raised around that change so it does not run this handler again.
            if (url == null || NordeVan.User.Session.instance.UpdateWebServerUrl(url.url) == false)
            {
                // le changement a échoué, on remet en place
                _initializing = true;
                webServerCombobox.SelectedValue = NordeVan.User.Session.instance.WebServerUrl;
                _initializing = false;
            }
        }

        private void updateAddinButton_Click(object sender, EventArgs e)
        {
            NordeVan.User.Session.instance.UpdateAddin();
        }

        /// <summary>
        /// Only the combo box that raised the event passes its value; the other two are sent as
        /// null. For example, a role change calls FetchProfile(null, roleId, null). The add-in is
        /// then told that the profile changed, and any exception is shown instead of being thrown.
        /// </summary>
        private void profileItem_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (_initializing == true) return;

                string locale = sender == localeCombobox ? (string)localeCombobox.SelectedValue : null;
                string role = sender == roleComboBox ? (string)roleComboBox.SelectedValue : null;
                string endpoint = sender == endpointComboBox ? (string)endpointComboBox.SelectedValue : null;

                NordeVan.User.Session.instance.FetchProfile(locale, role, endpoint);

                Globals.ThisAddIn.OnUserProfileChanged();
            }
            catch (Exception ex)
            {
                MessageHelper.ShowException(ex);
            }
        }

        public void ReportingTemplatePane_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Nothing is inserted in mail-merge mode, matching the disabled default-template
            // button, and form design is left as it is.
            if (_page.CustomData.IsMailMergeMode) return;
            try
            {
                // Every node comes from createItemNode, which only creates FieldTreeNode
                // instances.
                FieldTreeNode node = (FieldTreeNode)e.Node;
                Range range = Globals.ThisAddIn.Application.Selection.Range;

                // Form design is off while the field or box is inserted. The finally block turns
                // it back on, also after an error.
                _page.FormDesignEnabled = false;
                WordLayoutBuilder builder = new WordLayoutBuilder();

                // Outside a table the selection is collapsed to its end, so the field is inserted
                // after the selected text. Inside a table the range is used as it is. A box is
                // created without the range.
                if (range.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdWithInTable) == false)
                {
                    range.Collapse(WdCollapseDirection.wdCollapseEnd);
                }

                if (node.item.Field == null)
                {
                    builder.CreateTemplateBox(node.item, _page);
                }
                else
                {
                    builder.CreateTemplateField(node.item, _page, range);
                }
            }
            catch (Exception ex)
            {
                MessageHelper.ShowException(ex);
            }
            finally
            {
                _page.FormDesignEnabled = true;
            }
        }

        /// <summary>
        /// Builds one node per layout item. Children that have their own Items recurse; leaf
        /// children take their image from Field.type. For example, a box holding a string field and
        /// a sub-box becomes a box node with a string-image child and a nested box node.
        /// </summary>
        FieldTreeNode createItemNode(SdataPageLayoutItem item)
        {
            FieldTreeNode node = new FieldTreeNode(item.Title, item);
            // The image key is the field's type or BOX_TYPE and must match a key registered in the
            // ImageList built in Initialize.
            node.SelectedImageKey = node.ImageKey = item.Field == null ? BOX_TYPE : item.Field.type;

            if (item.Items != null) // le field sera l'item représentant la box
            {
                foreach (SdataPageLayoutItem subItem in item.Items)
                {
                    FieldTreeNode child;
                    if (subItem.Items != null)
                    {
                        child = createItemNode(subItem);
                    }
                    else
                    {
                        child = new FieldTreeNode(subItem.Title, subItem);
                        child.SelectedImageKey = child.ImageKey = subItem.Field.type;
                    }

                    node.Nodes.Add(child);
                }
            }

            return node;
        }

        /// <summary>
        /// The tree is cleared first, so a page with no layout shows an empty tree.
        /// </summary>
        public void ShowFields()
        {
            treeViewFields.Nodes.Clear();
            if (_page.layout == null)
            {
                return;
            }

            var items = _page.layout.items;
            // When the page is not a detail facet and its layout has a single "$resources" root,
            // that root's children are listed instead of the root itself.
            if ((_page.CustomData.IsDetailFacetType == false) && (items.Count == 1))
            {
                // layout contenant $resources ?
                SdataPageLayoutItem item = items[0];
                if (item.Code == "$resources")
                {
                    items = item.Items;
                }
            }

            // crée l'arborescence dans le treeview
            if (items != null)
            {
                foreach (SdataPageLayoutItem item in items)
                {
                    FieldTreeNode node = createItemNode(item);
                    treeViewFields.Nodes.Add(node);
                }
            }

            // Every level is expanded so that nested fields can be double-clicked without opening
            // their boxes first.
            treeViewFields.ExpandAll();
        }

        public void ActivateSettingTab()
        {
            tabControl.SelectedTab = settingTabPage;
        }

        /// <summary>
        /// The default template is drawn only after the user confirms the question.
        /// </summary>
        private void drawDefaultButton_Click(object sender, EventArgs e)
        {
            if (MessageHelper.ShowQuestion(WelroDorStrings.Get("confirmDrawDefault")))
            {
                _page.CreateDefaultTemplate();
            }
        }
    }
}
