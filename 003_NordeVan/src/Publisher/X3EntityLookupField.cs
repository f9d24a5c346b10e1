/*
 * Shows a read-only text box with a search button that opens a lookup dialog and keeps the item
 * picked there. Each click passes the five settings to a new dialog, and SelectedItem stores the
 * pick and rewrites the text.
 */
using NordeVan.Administration;
using NordeVan.Properties;
using System;
using System.Windows.Forms;

namespace NordeVan.Publisher
{
    public partial class X3EntityLookupField : UserControl
    {
        X3EntityItem _selectedItem;
        
        public EndpointEntity Endpoint { get; set; }
        public string X3Entity { get; set; }
        public string X3EntityCode { get; set; }
        public string X3EntityDescription { get; set; }
        public string LookupFormTitle { get; set; }

        public X3EntityItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                _selectedItem = value;
                if(_selectedItem != null)
                {
                    // A code of "FR" with description "France" shows "FR: France"; a null or empty
                    // code shows the description alone.
                    searchField.Text = (string.IsNullOrEmpty(_selectedItem.code) ? "" : _selectedItem.code + ": ") + _selectedItem.description;
                }
                else
                {
                    searchField.Text = "";
                }
            }
        }

        public X3EntityLookupField()
        {
            InitializeComponent();
        }

        private void searchBtn_Click(object sender, EventArgs e)
        {
            var lookup = new X3EntityLookupForm();
            lookup.Text = LookupFormTitle;
            lookup.Endpoint = Endpoint;
            lookup.X3Entity = X3Entity;
            lookup.X3EntityCode = X3EntityCode;
            lookup.X3EntityDescription = X3EntityDescription;

            lookup.ShowDialog(this);
            
            // Only OK replaces the selection, through the setter so the text follows. Any other
            // close keeps the earlier item. A form shown with ShowDialog is not disposed on close,
            // hence Dispose.
            if(lookup.DialogResult == DialogResult.OK){
                SelectedItem = lookup.SelectedItem;
            }
            lookup.Dispose();
        }
    }
}
