namespace NordeVan.Sdata.SortFilter
{
    partial class SortFilterTabControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sortFilterTab = new System.Windows.Forms.TabControl();
            this.filterTabPage = new System.Windows.Forms.TabPage();
            this.filterGrid = new System.Windows.Forms.DataGridView();
            this.filterGridFieldCbCol = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.filterGridMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.filterGridDeleteMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.filterOperatorComboBoxCol = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.filterValueTextBoxCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.filterGridSource = new System.Windows.Forms.BindingSource(this.components);
            this.sortTabPage = new System.Windows.Forms.TabPage();
            this.sortGrid = new System.Windows.Forms.DataGridView();
            this.sortGridFieldCbCol = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.sortGridSortCbCol = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.sortGridMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.sortGridDeleteMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.sortGridSource = new System.Windows.Forms.BindingSource(this.components);
            this.sortFilterTab.SuspendLayout();
            this.filterTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filterGrid)).BeginInit();
            this.filterGridMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filterGridSource)).BeginInit();
            this.sortTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sortGrid)).BeginInit();
            this.sortGridMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sortGridSource)).BeginInit();
            this.SuspendLayout();
            // 
            // sortFilterTab
            // 
            this.sortFilterTab.Controls.Add(this.filterTabPage);
            this.sortFilterTab.Controls.Add(this.sortTabPage);
            this.sortFilterTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sortFilterTab.Location = new System.Drawing.Point(0, 0);
            this.sortFilterTab.Name = "sortFilterTab";
            this.sortFilterTab.SelectedIndex = 0;
            this.sortFilterTab.Size = new System.Drawing.Size(629, 293);
            this.sortFilterTab.TabIndex = 1;
            // 
            // filterTabPage
            // 
            this.filterTabPage.Controls.Add(this.filterGrid);
            this.filterTabPage.Location = new System.Drawing.Point(4, 22);
            this.filterTabPage.Name = "filterTabPage";
            this.filterTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.filterTabPage.Size = new System.Drawing.Size(621, 267);
            this.filterTabPage.TabIndex = 1;
            this.filterTabPage.Text = "Filter";
            this.filterTabPage.UseVisualStyleBackColor = true;
            // 
            // filterGrid
            // 
            this.filterGrid.AutoGenerateColumns = false;
            this.filterGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.filterGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.filterGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.filterGridFieldCbCol,
            this.filterOperatorComboBoxCol,
            this.filterValueTextBoxCol});
            this.filterGrid.ContextMenuStrip = this.filterGridMenu;
            this.filterGrid.DataSource = this.filterGridSource;
            this.filterGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterGrid.Location = new System.Drawing.Point(3, 3);
            this.filterGrid.MultiSelect = false;
            this.filterGrid.Name = "filterGrid";
            this.filterGrid.RowHeadersVisible = false;
            this.filterGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.filterGrid.Size = new System.Drawing.Size(615, 261);
            this.filterGrid.TabIndex = 1;
            // 
            // filterGridFieldCbCol
            // 
            this.filterGridFieldCbCol.ContextMenuStrip = this.filterGridMenu;
            this.filterGridFieldCbCol.DataPropertyName = "name";
            this.filterGridFieldCbCol.HeaderText = "name";
            this.filterGridFieldCbCol.Name = "filterGridFieldCbCol";
            this.filterGridFieldCbCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.filterGridFieldCbCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // filterGridMenu
            // 
            this.filterGridMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.filterGridDeleteMenu});
            this.filterGridMenu.Name = "criteriaGridViewMenu";
            this.filterGridMenu.Size = new System.Drawing.Size(147, 26);
            this.filterGridMenu.Opening += new System.ComponentModel.CancelEventHandler(this.filterGridMenu_Opening);
            // 
            // filterGridDeleteMenu
            // 
            this.filterGridDeleteMenu.Name = "filterGridDeleteMenu";
            this.filterGridDeleteMenu.Size = new System.Drawing.Size(146, 22);
            this.filterGridDeleteMenu.Text = "Delete criteria";
            this.filterGridDeleteMenu.Click += new System.EventHandler(this.filterGridDeleteMenu_Click);
            // 
            // filterOperatorComboBoxCol
            // 
            this.filterOperatorComboBoxCol.DataPropertyName = "filterOperator";
            this.filterOperatorComboBoxCol.HeaderText = "filterOperator";
            this.filterOperatorComboBoxCol.Name = "filterOperatorComboBoxCol";
            this.filterOperatorComboBoxCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.filterOperatorComboBoxCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // filterValueTextBoxCol
            // 
            this.filterValueTextBoxCol.DataPropertyName = "filterValue";
            this.filterValueTextBoxCol.HeaderText = "filterValue";
            this.filterValueTextBoxCol.Name = "filterValueTextBoxCol";
            // 
            // filterGridSource
            // 
            this.filterGridSource.DataSource = typeof(FilterCriteria);
            this.filterGridSource.DataError += new System.Windows.Forms.BindingManagerDataErrorEventHandler(this.filterGridSource_DataError);
            // 
            // sortTabPage
            // 
            this.sortTabPage.Controls.Add(this.sortGrid);
            this.sortTabPage.Location = new System.Drawing.Point(4, 22);
            this.sortTabPage.Name = "sortTabPage";
            this.sortTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.sortTabPage.Size = new System.Drawing.Size(621, 267);
            this.sortTabPage.TabIndex = 0;
            this.sortTabPage.Text = "Sort";
            this.sortTabPage.UseVisualStyleBackColor = true;
            // 
            // sortGrid
            // 
            this.sortGrid.AutoGenerateColumns = false;
            this.sortGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.sortGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sortGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.sortGridFieldCbCol,
            this.sortGridSortCbCol});
            this.sortGrid.ContextMenuStrip = this.sortGridMenu;
            this.sortGrid.DataSource = this.sortGridSource;
            this.sortGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sortGrid.Location = new System.Drawing.Point(3, 3);
            this.sortGrid.MultiSelect = false;
            this.sortGrid.Name = "sortGrid";
            this.sortGrid.RowHeadersVisible = false;
            this.sortGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sortGrid.Size = new System.Drawing.Size(615, 261);
            this.sortGrid.TabIndex = 1;
            // 
            // sortGridFieldCbCol
            // 
            this.sortGridFieldCbCol.DataPropertyName = "name";
            this.sortGridFieldCbCol.HeaderText = "field";
            this.sortGridFieldCbCol.Name = "sortGridFieldCbCol";
            this.sortGridFieldCbCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.sortGridFieldCbCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // sortGridSortCbCol
            // 
            this.sortGridSortCbCol.DataPropertyName = "sort";
            this.sortGridSortCbCol.FillWeight = 40F;
            this.sortGridSortCbCol.HeaderText = "sort";
            this.sortGridSortCbCol.Name = "sortGridSortCbCol";
            this.sortGridSortCbCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.sortGridSortCbCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // sortGridMenu
            // 
            this.sortGridMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sortGridDeleteMenu});
            this.sortGridMenu.Name = "sortGridMenu";
            this.sortGridMenu.Size = new System.Drawing.Size(147, 26);
            this.sortGridMenu.Opening += new System.ComponentModel.CancelEventHandler(this.sortGridMenu_Opening);
            // 
            // sortGridDeleteMenu
            // 
            this.sortGridDeleteMenu.Name = "sortGridDeleteMenu";
            this.sortGridDeleteMenu.Size = new System.Drawing.Size(146, 22);
            this.sortGridDeleteMenu.Text = "Delete criteria";
            this.sortGridDeleteMenu.Click += new System.EventHandler(this.sortGridDeleteMenu_Click);
            // 
            // sortGridSource
            // 
            this.sortGridSource.DataSource = typeof(SortCriteria);
            this.sortGridSource.DataError += new System.Windows.Forms.BindingManagerDataErrorEventHandler(this.sortGridSource_DataError_1);
            // 
            // SortFilterTabControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.sortFilterTab);
            this.Name = "SortFilterTabControl";
            this.Size = new System.Drawing.Size(629, 293);
            this.sortFilterTab.ResumeLayout(false);
            this.filterTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.filterGrid)).EndInit();
            this.filterGridMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.filterGridSource)).EndInit();
            this.sortTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sortGrid)).EndInit();
            this.sortGridMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sortGridSource)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl sortFilterTab;
        private System.Windows.Forms.TabPage sortTabPage;
        private System.Windows.Forms.TabPage filterTabPage;
        private System.Windows.Forms.BindingSource filterGridSource;
        private System.Windows.Forms.ContextMenuStrip filterGridMenu;
        private System.Windows.Forms.ToolStripMenuItem filterGridDeleteMenu;
        private System.Windows.Forms.DataGridView filterGrid;
        private System.Windows.Forms.DataGridViewComboBoxColumn filterGridFieldCbCol;
        private System.Windows.Forms.DataGridViewComboBoxColumn filterOperatorComboBoxCol;
        private System.Windows.Forms.DataGridViewTextBoxColumn filterValueTextBoxCol;
        private System.Windows.Forms.BindingSource sortGridSource;
        private System.Windows.Forms.ContextMenuStrip sortGridMenu;
        private System.Windows.Forms.ToolStripMenuItem sortGridDeleteMenu;
        private System.Windows.Forms.DataGridView sortGrid;
        private System.Windows.Forms.DataGridViewComboBoxColumn sortGridFieldCbCol;
        private System.Windows.Forms.DataGridViewComboBoxColumn sortGridSortCbCol;
    }
}
