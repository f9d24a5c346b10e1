/*
 * Builds an SData query URL for one entity on the chosen endpoint and fetches up to 100 records as
 * JSON dictionaries. Each record becomes a code and description item shown in the grid, and OK
 * returns the current row. The search runs on load when both an endpoint and an entity are set,
 * and again on the Search button or Enter. btnOk stays disabled whenever a search returns no rows.
 */
using NordeVan.Administration;
using NordeVan.Connection;
using NordeVan.Sdata;
using NordeVan.Sdata.SortFilter;
using NordeVan.Tools;
using NordeVan.User;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NordeVan.Publisher
{
    /// <summary>
    /// Searches the records of an X3 entity on an endpoint and returns the chosen one (code and
    /// description).
    /// Controls: txtSearch, btnSearch, gridItems (columns code, description), btnOk, btnCancel.
    /// </summary>
    public class X3EntityLookupForm : Form
    {
        /// <summary>
        /// Sent as count= in the URL, so the query asks for at most this many records.
        /// </summary>
        private const int MaxCount = 100;
        // Typed from the start: Mono's grid binds its columns only then; .NET binds them either way.
        private readonly BindingSource bindingSource = new BindingSource { DataSource = typeof(X3EntityItem) };
        private TextBox txtSearch;
        private Button btnSearch;
        private DataGridView gridItems;
        private Button btnOk;
        private Button btnCancel;

        public EndpointEntity Endpoint { get; set; }
        public string X3Entity { get; set; }
        public string X3EntityCode { get; set; }
        public string X3EntityDescription { get; set; }
        public X3EntityItem SelectedItem { get; private set; }

        public X3EntityLookupForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// sdata/{application}/{contract}/{dataset}/{entity}?representation={entity}.$query, ordered
        /// by code, filtered on code or description containing the search text (SdataPage's like).
        /// </summary>
        private string buildUrl(string search)
        {
            SdataPage page = new SdataPage();
            SdataField code = new SdataField(X3EntityCode, X3EntityCode) { filterableUpper = true };
            SdataField description = new SdataField(X3EntityDescription, X3EntityDescription) { filterableUpper = true };
            page.AddField(code);
            page.AddField(description);
            page.sortCriterias.Add(new SortCriteria { field = code, sort = "asc" });
            // The query is built before any filter is added, so at this point it holds only the
            // sort on code; its filter is filled in below.
            QuerySortFilterCriteria query = page.BuildQueryCriteria();
            if (!string.IsNullOrEmpty(search))
            {
                // One criteria object is reused. Its filter is built once on code, then its field
                // is switched to description and the filter is built again, and the two strings
                // are joined with "or". For example, the search "AB" matches records whose code or
                // whose description is like AB.
                FilterCriteria criteria = new FilterCriteria { field = code, filterOperator = "like", filterValue = search };
                page.filterCriterias.Add(criteria);
                string byCode = page.BuildQueryCriteria().filter;
                criteria.field = description;
                query.filter = byCode + " or " + page.BuildQueryCriteria().filter;
            }
            return Session.instance.MakeUrl("/sdata/" + Endpoint.application + "/" + Endpoint.contract + "/" + Endpoint.dataset + "/" + X3Entity
                + "?representation=" + X3Entity + ".$query&count=" + MaxCount) + query.getUrlParameters();
        }

        private void search()
        {
            List<X3EntityItem> items = new List<X3EntityItem>();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                QueryResponse<Dictionary<string, object>> response;
                using (X3WebClient webClient = new X3WebClient())
                {
                    response = webClient.GetJson<QueryResponse<Dictionary<string, object>>>(buildUrl(txtSearch.Text.Trim()));
                }
                // A null response or null resources gives an empty list, the same result as no
                // matches.
                if (response != null && response.resources != null)
                {
                    foreach (Dictionary<string, object> record in response.resources)
                    {
                        items.Add(new X3EntityItem { code = valueOf(record, X3EntityCode), description = valueOf(record, X3EntityDescription) });
                    }
                }
            }
            catch (Exception e)
            {
                // After an error is shown, the grid is still emptied, because items is assigned
                // below in every case.
                MessageHelper.ShowException(e, Text);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            // Assigning a new list as the DataSource resets the current row. It becomes the first
            // item, or no row when the list is empty.
            bindingSource.DataSource = items;
            btnOk.Enabled = items.Count > 0;
        }

        private static string valueOf(Dictionary<string, object> record, string key)
        {
            object value;
            // A null key, a missing key or a null value gives "" instead of throwing an exception.
            return key != null && record.TryGetValue(key, out value) && value != null ? value.ToString() : "";
        }

        private void X3EntityLookupForm_Load(object sender, EventArgs e)
        {
            // buildUrl reads Endpoint and X3Entity, so no search is run on load until both are
            // set.
            if (Endpoint != null && !string.IsNullOrEmpty(X3Entity))
            {
                search();
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            SelectedItem = bindingSource.Current as X3EntityItem;
            // DialogResult.None keeps the form open when no row is current.
            DialogResult = SelectedItem == null ? DialogResult.None : DialogResult.OK;
        }

        private void InitializeComponent()
        {
            txtSearch = new TextBox { Name = "txtSearch", Location = new Point(12, 12), Size = new Size(329, 20) };
            btnSearch = new Button { Name = "btnSearch", Location = new Point(347, 10), Size = new Size(75, 23), Text = "Search" };
            gridItems = new DataGridView
            {
                Name = "gridItems",
                Location = new Point(12, 40),
                Size = new Size(410, 250),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                AutoGenerateColumns = false,
                DataSource = bindingSource,
            };
            gridItems.Columns.Add(new DataGridViewTextBoxColumn { Name = "code", DataPropertyName = "code", HeaderText = "Code", FillWeight = 30 });
            gridItems.Columns.Add(new DataGridViewTextBoxColumn { Name = "description", DataPropertyName = "description", HeaderText = "Description", FillWeight = 70 });
            btnOk = new Button { Name = "btnOk", Location = new Point(266, 300), Size = new Size(75, 23), Text = NordeVanStrings.Get("formOk"), Enabled = false };
            btnCancel = new Button { Name = "btnCancel", Location = new Point(347, 300), Size = new Size(75, 23), Text = NordeVanStrings.Get("formCancel"), DialogResult = DialogResult.Cancel };
            btnSearch.Click += (s, e) => search();
            gridItems.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) btnOk.PerformClick(); };
            btnOk.Click += btnOk_Click;
            AcceptButton = btnSearch;
            CancelButton = btnCancel;
            ClientSize = new Size(434, 335);
            Controls.AddRange(new Control[] { txtSearch, btnSearch, gridItems, btnOk, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "X3EntityLookupForm";
            Load += X3EntityLookupForm_Load;
        }
    }
}
