/*
 * Drives the add-in's Word ribbon: it sets localized labels, decides which buttons are visible and
 * enabled for the current page, and sends clicks to the active WordPage, to the Session or to the
 * Publisher. CheckButtonsState reads the page's CustomData and the session state. Nothing in this
 * class calls it, so its result holds only until it is called again. Every click handler except
 * logout fetches the page afresh through Globals.ThisAddIn.GetWordPage and does nothing when there
 * is no page or the page has no CustomData. The three publish-as buttons share one handler that
 * tells them apart by sender.
 */
using Microsoft.Office.Tools.Ribbon;
using System.Web;
using NordeVan.User;
using NordeVan.Publisher;
using NordeVan;
namespace DrataRen
{
    public partial class Ribbon 
    {

        /// <summary>
        /// Reads each label from WelroDorStrings by key, replacing the resource text applied in
        /// InitializeComponent.
        /// </summary>
        public void Localize()
        {
            // Main Group
            mainGroup.Label = WelroDorStrings.Get("ribbonMainGroup");
            dataGroup.Label = WelroDorStrings.Get("ribbonDataGroup");
            publishGroup.Label = WelroDorStrings.Get("ribbonPublishGroup");
          
            // Login Button
            loginButton.Label = WelroDorStrings.Get("ribbonLoginButton"); 
            // Logout Button
            logoutButton.Label = WelroDorStrings.Get("ribbonLogoutButton");
            // Setting Button
            settingButton.Label = WelroDorStrings.Get("ribbonSettingButton");
            // Data Group
            // Refresh Button
            refreshButton.Label = WelroDorStrings.Get("ribbonRefreshButton");
            // Publish Group
            // Publish Button
            publishButton.Label = WelroDorStrings.Get("ribbonPublishButton");
           publishAsDocButton.Label = WelroDorStrings.Get("ribbonPublishAsDocButton"); // Publish Button
           publishAsTemplateButton.Label = WelroDorStrings.Get("ribbonPublishAsTemplateButton"); // Publish Button

            designFormButton.Label = WelroDorStrings.Get("ribbonDesignForm");

            previewButton.Label= WelroDorStrings.Get("ribbonPreview");
    }

        public void CheckButtonsState(WordPage page)
        {
            // ocDocument is true only when a page exists and carries CustomData, which marks it as
            // a document this add-in handles.
            bool ocDocument = (page != null) && (page.CustomData != null);

            // Requires both an add-in document and a CONNECTED session, so a connected session
            // still shows login, not logout, on an ordinary Word document.
            bool bLoggedOn = ocDocument && Session.instance.State == SessionState.CONNECTED;
            logoutButton.Enabled = bLoggedOn;logoutButton.Visible = bLoggedOn;
            loginButton.Enabled = !bLoggedOn; loginButton.Visible = !bLoggedOn;
            // While a logon is under way (state CONNECTING), login is disabled even on an add-in document.
            if (bLoggedOn == false && Session.instance.State == SessionState.CONNECTING)
            {
                loginButton.Enabled = false;
            }
            settingButton.Visible = true;
            dataGroup.Visible = bLoggedOn;
            publishGroup.Visible = bLoggedOn;
          
            // On a non-add-in document, login and settings stay visible but disabled, and the
            // mode-specific buttons below are not touched.
            if (ocDocument == false)
            {
                logoutButton.Enabled = false;
                loginButton.Enabled = false;
                settingButton.Enabled = false;
                return;
            }

            settingButton.Enabled = true;

            // In template modes preview takes the place of refresh. In mail-merge modes the whole
            // data group is hidden, overriding the value just set from bLoggedOn, and the document
            // and template publish buttons are hidden.
            switch (page.CustomData.createMode)
            {
            case OfficeCustomData.MODE_CREATE_TEMPLATE: case OfficeCustomData.MODE_EDIT_TEMPLATE:
                refreshButton.Visible = false;
                 previewButton.Visible = true;
                designFormButton.Visible = true;
                publishMailMergeButton.Visible = false;
                break;
            case OfficeCustomData.MODE_CHOOSE_TEMPLATE:  case OfficeCustomData.MODE_PLAIN_DOC:
                refreshButton.Visible = true;
                previewButton.Visible = false;
                designFormButton.Visible = true;
                publishMailMergeButton.Visible = false;
                break;
            case OfficeCustomData.MODE_MAIL_MERGE_NEW_EMPTY_DOC:
            case OfficeCustomData.MODE_MAIL_MERGE_NEW_DOC_BY_WORD_TEMPLATE:
            case OfficeCustomData.MODE_MAIL_MERGE_USE_TEMPLATE:
                dataGroup.Visible = false;
                publishAsDocButton.Visible = false;
                publishAsTemplateButton.Visible = false;
                break;
            default:
                break;
            }
            // The toggle's checked state is synced from page.FormDesignEnabled only while the
            // toggle is shown.
            if (designFormButton.Visible) {
               CheckDesignFormButton(page.FormDesignEnabled);
            }

            // Publish is enabled only once the document has a URL. A null or empty documentUrl
            // leaves it disabled.
            publishButton.Enabled = !string.IsNullOrEmpty(page.CustomData.documentUrl);

        }

        public void CheckDesignFormButton(bool designForm)
        {
            designFormButton.Checked = designForm;
        }

        /// <summary>
        /// Flips the page's stored panel flag first, then shows or hides the panel to match it.
        /// </summary>
        private void settingButton_Click(object sender, RibbonControlEventArgs e)
        {
            WordPage page = Globals.ThisAddIn.GetWordPage();
            if (page == null || page.CustomData == null)
                return;
            page.PanelVisible = !page.PanelVisible;
            page.ShowAddinPanel(page.PanelVisible);
        }

        public void ActivateSageTab()
        {
            // The ID matches the Name given to the tab in InitializeComponent.
            RibbonUI.ActivateTab("sageTab");
        }

        /// <summary>
        /// This handler is also wired to previewButton's Click, so both buttons call
        /// OnRefreshClick.
        /// </summary>
        private void refreshButton_Click(object sender, RibbonControlEventArgs e)
        {
            WordPage page = Globals.ThisAddIn.GetWordPage();
            if (page == null || page.CustomData == null)
                return;
            page.OnRefreshClick();
        }

        private void designFormButton_Click(object sender, RibbonControlEventArgs e)
        {
            WordPage page = Globals.ThisAddIn.GetWordPage();
            if (page == null || page.CustomData == null)
                return;
            page.OnDesignFormClick();
        }

        private void buttonPublish_Click(object sender, RibbonControlEventArgs e)
        {
            WordPage page = Globals.ThisAddIn.GetWordPage();
            if (page == null || page.CustomData == null) {
                return;
            }
            Publisher.publishDocument(page.CustomData);
        }

        private void logoutButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Needs no page, because it acts on the shared session instance.
            Session.instance.Logout();
        }

        private void loginButton_Click(object sender, RibbonControlEventArgs e)
        {
            WordPage page = Globals.ThisAddIn.GetWordPage();
            if (page == null || page.CustomData == null)
                return;
            page.Logon();
        }

        private void publishAs_Click(object sender, RibbonControlEventArgs e)
        {
            WordPage page = Globals.ThisAddIn.GetWordPage();
            if (page == null || page.CustomData == null)
                return;
            // Defaults to NewDocument, so publishAsDocButton, or any sender other than the two
            // checked below, publishes as a new document.
            PublishAsType pType = PublishAsType.NewDocument;
            if (sender == publishAsTemplateButton) {
                pType = PublishAsType.WordTemplate;
            }
            else if (sender == publishMailMergeButton) {
                pType = PublishAsType.MailMergeTemplate;
            }
            page.PublishAs(pType);
        }
    }
}
