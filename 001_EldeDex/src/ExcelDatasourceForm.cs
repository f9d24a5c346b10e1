/*
 * Edits the datasource of the active sheet and applies the edits to its table. Initialize must run
 * first: it sets SageWorkbook and Datasource, which every handler and OK use, then fills the
 * endpoint and source combos from the user profile and the server's menu. It also loads the page's
 * fields into columnItems. The _initializing flag makes the combo handlers ignore selections the
 * form sets itself. Choosing a source changes the datasource at once and refetches its fields. OK
 * commits the grids, rebuilds the table's columns, saves the sort and filter, resets paging if the
 * page size changed, then refreshes the sheet and saves the datasources.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NordeVan;
using NordeVan.Administration;
using NordeVan.Connection;
using NordeVan.Publisher;
using NordeVan.Sdata;
using NordeVan.Sdata.SortFilter;
using NordeVan.Tools;
using NordeVan.User;

namespace EldeDex
{
    /// <summary>
    /// The data source of the active sheet: the endpoint, the source from the server's menu, the fields
    /// shown as columns and their order, the sort and filter, and how many records a fetch brings.
    /// Choosing another source reloads the fields at once; OK applies the rest, saves the datasources
    /// and fetches the sheet.
    /// </summary>
    public partial class ExcelDatasourceForm : Form
    {
        /// <summary>A field of the page as a row of the columns grid.</summary>
        public class FieldColumnItem
        {
            /// <summary>
            /// Bound to the grid's check box column; only checked rows become table columns on OK.
            /// </summary>
            public bool Shown { get; set; }
            /// <summary>
            /// The key applyColumns uses to match rows with the table's columns.
            /// </summary>
            public string code { get; set; }
            public string title { get; set; }
        }

        /// <summary>
        /// True while the form sets combo selections itself, so the SelectedIndexChanged handlers
        /// return at once; each setter clears it in a finally block.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// loadPage replaces this list rather than clearing it, so columnsSource has to be rebound
        /// to each new list.
        /// </summary>
        private List<FieldColumnItem> columnItems = new List<FieldColumnItem>();

        public ExcelDatasourceForm()
        {
            InitializeComponent();
            columnsSource.DataSource = columnItems;
            new DataGridReorder<FieldColumnItem>(columnsGrid, upButton, downButton);
        }

        public SageWorkbook SageWorkbook { get; private set; }

        public ExcelPageDatasource Datasource { get; private set; }

        /// <summary>
        /// The form expects this call before it is shown; without it Datasource is null and the
        /// handlers fail.
        /// </summary>
        public void Initialize(SageWorkbook sageWorkbook)
        {
            SageWorkbook = sageWorkbook;
            Datasource = sageWorkbook.ActiveSheetDatasource;
            try
            {
                // Binding DataSource and setting SelectedIndex below raise SelectedIndexChanged;
                // the flag turns those calls into no-ops.
                _initializing = true;
                // When a strings instance is null, the default English texts set in
                // InitializeComponent stay.
                if (SageExcelStrings.instance != null)
                {
                    Text = SageExcelStrings.Get("ribbonDatasourceButton");
                }
                if (NordeVanStrings.instance != null)
                {
                    okButton.Text = NordeVanStrings.Get("formOk");
                    cancelButton.Text = NordeVanStrings.Get("formCancel");
                }
                sortFilterTabControl.Localize();
                UserProfile profile = Session.instance.UserProfile;
                // Without a datasource (not connected) there is nothing to edit.
                if (Datasource == null || profile == null)
                {
                    okButton.Enabled = false;
                    return;
                }

                endpointCombo.DisplayMember = "description";
                endpointCombo.ValueMember = "_id";
                endpointCombo.DataSource = profile.Endpoints;
                // The datasource's own endpoint, else the one last chosen here, else the profile's.
                EndpointEntity endpoint = profile.Endpoints.FirstOrDefault(ep => ep.dataset == Datasource.endpoint && ep.application == Datasource.application && ep.contract == Datasource.contract)
                    ?? ExcelPageDatasource.DefaultEndpoint ?? profile.selectedEndpoint;
                // If no endpoint was found or it is missing from the list, FindIndex gives -1,
                // nothing is selected and loadMenu offers no sources.
                endpointCombo.SelectedIndex = profile.Endpoints.FindIndex(ep => ep._id == endpoint?._id);
                loadMenu();

                fetchAllCheckBox.Checked = Datasource.fetchAll;
                // NumericUpDown throws when Value is outside its range, so the saved limit is
                // clamped: 0 becomes 1 and 250000 becomes 100000.
                fetchLimitUpDown.Value = Math.Max(fetchLimitUpDown.Minimum, Math.Min(fetchLimitUpDown.Maximum, Datasource.fetchLimit));
                fetchLimitUpDown.Enabled = !Datasource.fetchAll;

                // A reopened workbook keeps its filled table (preloaded) and has no fields yet: load
                // them without rendering, then bind the table's columns.
                if (!string.IsNullOrEmpty(Datasource.entity) && Datasource.Page.fields.Count == 0)
                {
                    Datasource.Page.Fetch(FetchMode.proto);
                    // A table is created only if none is bound yet and the fetch returned fields.
                    if (Datasource.Page.ExcelTable == null && Datasource.Page.fields.Count > 0)
                    {
                        Datasource.Page.CreateTable();
                    }
                }
                loadPage();
            }
            catch (Exception ex)
            {
                // The error is logged and shown, and the form stays open with whatever was loaded
                // before the failure.
                AddinLog.instance.LogError("ExcelDatasourceForm.Initialize failed " + ex.Message);
                MessageHelper.ShowException(ex);
            }
            finally
            {
                // Also runs after the early return for a missing datasource or profile.
                _initializing = false;
            }
        }

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        private EndpointEntity SelectedEndpoint
        {
            get { return endpointCombo.SelectedItem as EndpointEntity; }
        }

        /// <summary>
        /// Used by loadMenu to preselect the datasource's own source, and by the source handler to
        /// ignore that preselection.
        /// </summary>
        private bool isCurrentSource(MenuItem item)
        {
            return SelectedEndpoint != null && SelectedEndpoint.dataset == Datasource.endpoint && item.entity == Datasource.entity;
        }

        /// <summary>The sources the server offers on the chosen endpoint; the datasource's own is selected.</summary>
        private void loadMenu()
        {
            // Stays empty when no endpoint is selected or the reply has no resources, so the combo
            // is bound to an empty list.
            List<MenuItem> items = new List<MenuItem>();
            if (SelectedEndpoint != null)
            {
                using (X3WebClient client = new X3WebClient())
                {
                    // A failing request propagates to the caller's catch block.
                    items = client.GetAdministrationJson<QueryResponse<MenuItem>>("officeAddins/$service/menu?addin=Excel&endpoint=" + SelectedEndpoint._id).resources ?? items;
                }
            }
            sourceCombo.DisplayMember = "title";
            sourceCombo.DataSource = items;
            // -1 when the datasource's source is not in this endpoint's menu.
            sourceCombo.SelectedIndex = items.FindIndex(isCurrentSource);
        }

        /// <summary>The fields as columns (the table's, in their order, then the others) and the sort and filter.</summary>
        private void loadPage()
        {
            // Checked rows come first in the table's column order, then the unchecked fields; OK
            // takes this list order as the wanted column order.
            ExcelFieldColumnDict fieldColumns = Datasource.Page.FieldColumns;
            columnItems = new List<FieldColumnItem>();
            foreach (ExcelFieldColumn column in fieldColumns.GetOrderedList())
            {
                columnItems.Add(new FieldColumnItem { Shown = true, code = column.Field.code, title = column.Field.GetTitle() });
            }
            foreach (SdataField field in fieldColumns.GetHiddenFields().Values)
            {
                columnItems.Add(new FieldColumnItem { Shown = false, code = field.code, title = field.GetTitle() });
            }
            columnsSource.DataSource = columnItems;
            // false: the list's item type is the same, only the rows changed.
            columnsSource.ResetBindings(false);
            sortFilterTabControl.SetPage(Datasource.Page);
        }

        /// <summary>
        /// The flag is set while the menu is reloaded so that rebinding sourceCombo does not move
        /// the datasource to whichever source ends up selected.
        /// </summary>
        private void endpointCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_initializing)
            {
                return;
            }
            try
            {
                _initializing = true;
                loadMenu();
            }
            catch (Exception ex)
            {
                MessageHelper.ShowException(ex);
            }
            finally
            {
                _initializing = false;
            }
        }

        /// <summary>Another source: the datasource moves to it and its fields are fetched.</summary>
        private void sourceCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            MenuItem item = sourceCombo.SelectedItem as MenuItem;
            if (_initializing || item == null || isCurrentSource(item))
            {
                return;
            }
            // The datasource is changed here, before OK; Cancel only closes the form.
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The new source empties the criteria lists that the grids are bound to: they are unbound first.
                sortFilterTabControl.SetPage(null);
                Datasource.SetEndpoint(SelectedEndpoint);
                Datasource.server = Session.instance.WebServerUrl;
                Datasource.ParseUrl(item.url);
                Datasource.Page.Fetch(FetchMode.proto);
                loadPage();
            }
            catch (Exception ex)
            {
                AddinLog.instance.LogError("ExcelDatasourceForm source change failed " + ex.Message);
                MessageHelper.ShowException(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Makes the table's columns the shown rows, in their order: missing ones are added, the others
        /// removed, then each misplaced one is moved before the column that holds its place.
        /// </summary>
        private void applyColumns()
        {
            // Example: shown is [B, A] and the table holds [A, B, D]. D is removed, giving [A, B].
            // At i = 0, A holds B's place, so B is removed and recreated before A, giving [B, A].
            // At i = 1, A is already in place.
            ExcelFieldColumnDict fieldColumns = Datasource.Page.FieldColumns;
            List<string> shown = columnItems.Where(item => item.Shown).Select(item => item.code).ToList();
            // With no table, or with every row unchecked, the columns are left as they are.
            if (Datasource.Page.ExcelTable == null || shown.Count == 0)
            {
                return;
            }
            foreach (string code in shown.Where(code => fieldColumns.GetValidColumn(code) == null))
            {
                fieldColumns.AddColumn(code);
            }
            foreach (ExcelFieldColumn column in fieldColumns.GetOrderedList().Where(column => !shown.Contains(column.Field.code)))
            {
                fieldColumns.RemoveFieldColumn(column.Field.code);
            }
            for (int i = 0; i < shown.Count; i++)
            {
                // Read again on each pass because each move shifts the list. The places before i
                // already match, so the moved column lands at i.
                string inPlace = fieldColumns.GetOrderedList()[i].Field.code;
                if (inPlace != shown[i])
                {
                    fieldColumns.RemoveFieldColumn(shown[i]);
                    fieldColumns.CreateColumnAt(new List<SdataPageLayoutItem> { new SdataPageLayoutItem(shown[i]) }, inPlace);
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Commits a check box still being edited, so Shown is current before applyColumns
                // reads it.
                columnsGrid.EndEdit();
                sortFilterTabControl.CommitEdit();
                applyColumns();
                Datasource.SaveSortFilterCriteria();
                int fetchLimit = (int)fetchLimitUpDown.Value;
                // Another page size starts the paging again.
                if (Datasource.fetchAll != fetchAllCheckBox.Checked || Datasource.fetchLimit != fetchLimit)
                {
                    Datasource.fetchAll = fetchAllCheckBox.Checked;
                    Datasource.fetchLimit = fetchLimit;
                    // Runs only when fetchAll or the limit actually differs from the saved values.
                    Datasource.InitializePager();
                }
                // Initialize falls back to this endpoint for a datasource whose own endpoint is
                // not in the profile.
                ExcelPageDatasource.DefaultEndpoint = SelectedEndpoint;
                SageWorkbook.RefreshSheet(true);
                SageWorkbook.SaveReservedSheetDatasources();
                // As at logon: Refresh is offered once the workbook holds datasources.
                Globals.ThisAddIn.Ribbon.refreshButton.Enabled = SageWorkbook.ReservedSheet.datasources != "";
                // Set last, so the dialog closes only when every step succeeded; on an exception
                // it stays open.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                AddinLog.instance.LogError("ExcelDatasourceForm OK failed " + ex.Message);
                MessageHelper.ShowException(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The two grid columns are bound by DataPropertyName to Shown and title of
        /// FieldColumnItem; AutoGenerateColumns is off, so code gets no column.
        /// </summary>
        private void InitializeComponent()
        {
            columnsSource = new BindingSource();
            var endpointLabel = new Label { Name = "endpointLabel", Location = new Point(12, 15), Size = new Size(80, 20), Text = "Endpoint" };
            endpointCombo = new ComboBox { Name = "endpointCombo", Location = new Point(100, 12), Size = new Size(480, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            var sourceLabel = new Label { Name = "sourceLabel", Location = new Point(12, 42), Size = new Size(80, 20), Text = "Source" };
            sourceCombo = new ComboBox { Name = "sourceCombo", Location = new Point(100, 39), Size = new Size(480, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            upButton = new ToolStripButton { Name = "upButton", Text = "Up" };
            downButton = new ToolStripButton { Name = "downButton", Text = "Down" };
            var columnsToolStrip = new ToolStrip { Name = "columnsToolStrip", Dock = DockStyle.None, GripStyle = ToolStripGripStyle.Hidden, Location = new Point(12, 68) };
            columnsToolStrip.Items.AddRange(new ToolStripItem[] { upButton, downButton });
            columnsGrid = new DataGridView
            {
                Name = "columnsGrid",
                Location = new Point(12, 96),
                Size = new Size(200, 250),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowDrop = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                AutoGenerateColumns = false,
                DataSource = columnsSource,
            };
            columnsGrid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "shownColumn", DataPropertyName = "Shown", HeaderText = "", FillWeight = 20 });
            columnsGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "titleColumn", DataPropertyName = "title", HeaderText = "Field", ReadOnly = true, FillWeight = 80 });
            sortFilterTabControl = new SortFilterTabControl { Name = "sortFilterTabControl", Location = new Point(220, 68), Size = new Size(360, 278) };
            fetchAllCheckBox = new CheckBox { Name = "fetchAllCheckBox", Location = new Point(12, 356), Size = new Size(100, 20), Text = "Fetch all" };
            var fetchLimitLabel = new Label { Name = "fetchLimitLabel", Location = new Point(120, 358), Size = new Size(80, 20), Text = "Fetch limit" };
            fetchLimitUpDown = new NumericUpDown { Name = "fetchLimitUpDown", Location = new Point(200, 356), Size = new Size(80, 20), Minimum = 1, Maximum = 100000, Value = SdataDataSource.DEFAULT_FETCH_LIMIT };
            okButton = new Button { Name = "okButton", Location = new Point(424, 390), Size = new Size(75, 23), Text = "OK" };
            cancelButton = new Button { Name = "cancelButton", Location = new Point(505, 390), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };
            endpointCombo.SelectedIndexChanged += endpointCombo_SelectedIndexChanged;
            sourceCombo.SelectedIndexChanged += sourceCombo_SelectedIndexChanged;
            fetchAllCheckBox.CheckedChanged += (s, e) => fetchLimitUpDown.Enabled = !fetchAllCheckBox.Checked;
            okButton.Click += okButton_Click;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(592, 425);
            Controls.AddRange(new Control[] { endpointLabel, endpointCombo, sourceLabel, sourceCombo, columnsToolStrip, columnsGrid, sortFilterTabControl,
                fetchAllCheckBox, fetchLimitLabel, fetchLimitUpDown, okButton, cancelButton });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "ExcelDatasourceForm";
            Text = "Data source";
        }

        private BindingSource columnsSource;
        private ComboBox endpointCombo;
        private ComboBox sourceCombo;
        private ToolStripButton upButton;
        private ToolStripButton downButton;
        private DataGridView columnsGrid;
        private SortFilterTabControl sortFilterTabControl;
        private CheckBox fetchAllCheckBox;
        private NumericUpDown fetchLimitUpDown;
        private Button okButton;
        private Button cancelButton;
    }
}
