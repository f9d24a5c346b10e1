/*
 * Builds the modal dialog for publishing a document template and exposes its controls to other
 * code. The properties return the designer-created controls themselves, so a caller reads and
 * fills the live controls. Localize replaces the designer's fixed English captions with looked-up
 * strings, so it must run after construction and before the form is shown.
 */
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;

namespace NordeVan.Publisher
{
    public partial class TemplateForm : Form, IPublishFormCommon
    {

        #region Common Props
        /// <summary>
        /// Each getter returns the control instance, not a copy, so setting Text, items or checks
        /// through it changes what the user sees.
        /// </summary>
        public TextBox code { get { return codeField; } }
        public TextBox DescriptionField { get { return descriptionField; } }
        public CheckBox IsReadOnlyField { get { return isReadOnlyField; } }
        public ComboBox OwnerField { get { return ownerField; } }
        public CheckedListBox TeamsField { get { return teamsField; } }
        public CheckedListBox TagsField { get { return tagsField; } }
        #endregion
        
        #region Template specific props
        /// <summary>
        /// The three lookup fields start with a null Endpoint and null entity settings. Callers
        /// must set these before a search button is pressed, because each field copies them only
        /// when clicked.
        /// </summary>
        public ComboBox endpoint { get { return endpointField; } }
        public X3EntityLookupField activityCode { get { return activityCodeLookupField; } }
        public X3EntityLookupField legislation { get { return legislationLookupField; } }
        public X3EntityLookupField company { get { return companyLookupField; } }
        public ComboBox purpose { get { return purposeField; } }
        #endregion

        /// <summary>
        /// The designer gives this button DialogResult.OK, so a click closes the modal dialog with
        /// OK, unless Publisher refuses a field.
        /// </summary>
        public Button OkButton { get { return btnOk; } }
        public ErrorProvider ErrorProvider { get { return errorProvider1; } }

        public TemplateForm()
        {
            InitializeComponent();
        }

        public void Localize() {
            btnOk.Text = NordeVanStrings.Get("formOk");
            btnCancel.Text = NordeVanStrings.Get("formCancel");

            // Description box
            descriptionBox.Text = NordeVanStrings.Get("publishTemplateDescriptionBox");
            // The appended asterisk keeps the designer's required mark on code and description
            // after translation. The other labels take the looked-up text alone.
            codeLabel.Text = NordeVanStrings.Get("publishTemplateCode") + " *";
            descriptionLabel.Text = NordeVanStrings.Get("publishTemplateDescription") + " *";
            ownerLabel.Text = NordeVanStrings.Get("publishTemplateOwner");
            isReadOnlyField.Text = NordeVanStrings.Get("publishTemplateReadOnly");

            // Related to box
            relatedToBox.Text = NordeVanStrings.Get("publishTemplateRelated");
            purposeLabel.Text = NordeVanStrings.Get("publishTemplatePurpose");
            endpointLabel.Text = NordeVanStrings.Get("publishTemplateEndpoint");
            companyLabel.Text = NordeVanStrings.Get("publishTemplateCompany");
            legislationLabel.Text = NordeVanStrings.Get("publishTemplateLegislation");
            activityCodeLabel.Text = NordeVanStrings.Get("publishTemplateActivityCode");

            // Tags and teams
            tagsAndTeamsBox.Text = NordeVanStrings.Get("publishTemplateTagsAndTeams");
            tagsLabel.Text = NordeVanStrings.Get("publishTemplateTags");
            teamsLabel.Text = NordeVanStrings.Get("publishTemplateTeams");
        }
    }
}
