/*
 * A publishing dialog with a required description, owner and storage volume drop-down lists, a
 * read-only check box, tag and team check lists, and OK and Cancel buttons. The controls
 * themselves, not their values, are handed out through properties, so whoever shows the form fills
 * the lists and reads the choices. Localize swaps the designer's English texts for looked-up
 * strings, and the error provider is attached to the form for marking fields.
 */
using System.Windows.Forms;

namespace NordeVan.Publisher
{
    public partial class DocumentForm : Form, IPublishFormCommon
    {
        public DocumentForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call overwrites every visible caption set by InitializeComponent, so calling it
        /// again just sets the same strings again.
        /// </summary>
        public void Localize()
        {
            descriptionBox.Text = NordeVanStrings.Get("publishDocDescriptionBox");
            // The appended asterisk keeps the required-field mark that the designer text shows;
            // this version also has a trailing space.
            descriptionLabel.Text = NordeVanStrings.Get("publishDocDescription") + " * ";
            ownerLabel.Text = NordeVanStrings.Get("publishDocOwner");
            storageVolumeLabel.Text = NordeVanStrings.Get("publishDocStorageVolume");
            isReadOnlyField.Text = NordeVanStrings.Get("publishDocReadOnly");
            tagsAndTeamsBox.Text = NordeVanStrings.Get("publishDocTagsAndTeams");
            tagsLabel.Text = NordeVanStrings.Get("publishDocTags");
            teamsLabel.Text = NordeVanStrings.Get("publishDocTeams");
            btnOk.Text = NordeVanStrings.Get("formOk");
            btnCancel.Text = NordeVanStrings.Get("formCancel");
        }

        /// <summary>
        /// Returning the live controls means a caller's changes show on the form at once.
        /// </summary>
        public TextBox DescriptionField { get { return descriptionField; } }
        public CheckBox IsReadOnlyField { get { return isReadOnlyField; } }
        public ComboBox OwnerField { get { return ownerField; } }
        public CheckedListBox TeamsField { get { return teamsField; } }
        public CheckedListBox TagsField { get { return tagsField; } }
        public ComboBox storageVolume { get { return storageVolumeField; } }
        /// <summary>
        /// The designer gives this button DialogResult.OK, so clicking it closes the dialog with
        /// OK, unless Publisher refuses a field.
        /// </summary>
        public Button OkButton { get { return btnOk; } }
        public ErrorProvider ErrorProvider { get { return errorProvider1; } }
    }
}
