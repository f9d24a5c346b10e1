/*
 * A two-tab control whose grids edit a page's filter criteria (field, operator, value) and sort
 * criteria (field, order), each through a BindingSource. SetPage binds both grids to an SdataPage
 * and fills the combo columns with the page's fields and fixed operator lists, or unbinds
 * everything when given null. Each grid's context menu deletes the selected criteria from the page
 * list and resets the source. On Mono the constructor adds handlers that show a combo cell's title
 * while storing its code. CommitEdit pushes any open cell edit before a caller reads the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace NordeVan.Sdata.SortFilter
{
    public partial class SortFilterTabControl : UserControl
    {
        /// <summary>
        /// Null until SetPage gets a page, and again after SetPage(null); the menu Opening handlers
        /// cancel while it is null, so the delete Click handlers only run with a page set.
        /// </summary>
        private SdataPage page;

        public SortFilterTabControl()
        {
            InitializeComponent();
            // Mono's grids do by these handlers what .NET's do themselves (on .NET they are not added).
            if (Type.GetType("Mono.Runtime") == null)
            {
                return;
            }
            foreach (DataGridView grid in new[] { filterGrid, sortGrid })
            {
                // The cast holds because the designer sets each grid's DataSource to its
                // BindingSource; the foreach variable is fresh on each pass, so each lambda
                // captures its own grid and source.
                BindingSource source = (BindingSource)grid.DataSource;
                // A row added from the empty last row keeps an empty row below it, so Mono adds it once.
                source.ListChanged += (s, e) => { if (e.ListChangedType == ListChangedType.ItemAdded) { grid.AllowUserToAddRows = false; grid.AllowUserToAddRows = true; } };
                // The added criteria is kept, so the next added row does not cancel it.
                grid.UserAddedRow += (s, e) => source.EndEdit();
                // Both grids share these handlers; they act only on combo columns with a
                // DataSource, so the value text column passes through unchanged.
                grid.CellFormatting += criteriaGrid_CellFormatting;
                grid.CellValueChanged += criteriaGrid_CellValueChanged;
                grid.EditingControlShowing += criteriaGrid_EditingControlShowing;
            }
        }

        /// <summary>A combo cell shows the title of the item its code stands for.</summary>
        private void criteriaGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The cast yields null for the text column, and the null-conditional check below then
            // skips it.
            DataGridViewComboBoxColumn column = ((DataGridView)sender).Columns[e.ColumnIndex] as DataGridViewComboBoxColumn;
            if (column?.DataSource != null)
            {
                // Turns a code into its title: a stored "ge" finds the operator item whose code is
                // "ge" and shows that item's title; a value with no matching item, such as null on
                // a new row, is shown as it is.
                e.Value = lookUp(column, e.Value, column.ValueMember, column.DisplayMember) ?? e.Value;
            }
        }

        /// <summary>A combo cell stores the code of the item whose title was picked.</summary>
        private void criteriaGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            // A negative row index is a header cell, which holds no value to translate.
            DataGridViewComboBoxColumn column = e.RowIndex < 0 ? null : grid.Columns[e.ColumnIndex] as DataGridViewComboBoxColumn;
            // The reverse lookup, from title to code, matching a title picked from the drop-down.
            object code = column?.DataSource == null ? null : lookUp(column, grid[e.ColumnIndex, e.RowIndex].Value, column.DisplayMember, column.ValueMember);
            if (code != null)
            {
                // Setting the value raises this event again; on that pass the code is looked up as
                // a title, which matches nothing unless some title equals a code, so the loop
                // stops.
                grid[e.ColumnIndex, e.RowIndex].Value = code;
            }
        }

        /// <summary>A combo cell's drop-down opens on the cell's own item, not on the first.</summary>
        private void criteriaGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is ComboBox combo)
            {
                // The formatted value is the title from CellFormatting; when no item has that
                // exact text, FindStringExact gives -1, which leaves nothing selected.
                combo.SelectedIndex = combo.FindStringExact(Convert.ToString(((DataGridView)sender).CurrentCell.FormattedValue));
            }
        }

        /// <summary>The member "to" of the column's item whose member "from" equals the value; null if none.</summary>
        private static object lookUp(DataGridViewComboBoxColumn column, object value, string from, string to)
        {
            // A linear scan that reads members by name through TypeDescriptor; the column's
            // DataSource must be an IList, as the operator lists built in SetPage are.
            foreach (object item in (IList)column.DataSource)
            {
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
                // The static Equals treats two nulls as equal, so a null value matches an item
                // whose member is null.
                if (Equals(properties[from].GetValue(item), value))
                {
                    // With duplicates, the first matching item wins.
                    return properties[to].GetValue(item);
                }
            }
            return null;
        }

        public void Localize()
        {
            // Without loaded strings the designer's tab texts stay; column headers are set by
            // SetPage instead.
            if (NordeVanStrings.instance == null)
            {
                return;
            }

            sortTabPage.Text = NordeVanStrings.Get("datasourceSortTab");
            filterTabPage.Text = NordeVanStrings.Get("datasourceFilterTab");
        }

        public void CommitEdit()
        {
            // Commits the cell still being edited in either grid, so a half-typed value is kept
            // rather than lost.
            sortGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            filterGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        public void SetPage(SdataPage sdataPage)
        {            
            // Passing null unbinds both grids; a page rebinds them and rebuilds every column's
            // list and header.
            if (sdataPage == null)
            {
                // Each grid lets go of its source first: Mono's would otherwise move to a row of the emptied list.
                filterGrid.DataSource = null;
                sortGrid.DataSource = null;
                // The page is cleared before the sources, so the Opening handlers see no page from
                // here on.
                this.page = null;
                filterGridSource.DataSource = null;
                // Only the field lists are cleared; the operator columns keep their lists until
                // the next page is set.
                filterGridFieldCbCol.DataSource = null;
                // Passing true tells bound controls that the list's shape changed too, so they
                // reread everything.
                filterGridSource.ResetBindings(true);

                sortGridSource.DataSource = null;
                sortGridFieldCbCol.DataSource = null;
                sortGridSource.ResetBindings(true);
            }
            else
            {
                // Headers and members are set again on each call, so each new page picks up the
                // current strings.
                filterGridFieldCbCol.DataPropertyName = "name";
                filterGridFieldCbCol.HeaderText = NordeVanStrings.Get("sortFilterField");
                filterGridFieldCbCol.ValueMember = "code";
                filterGridFieldCbCol.DisplayMember = "title";

                filterOperatorComboBoxCol.DataPropertyName = "filterOperator";
                filterOperatorComboBoxCol.HeaderText = NordeVanStrings.Get("sortFilterFilterOperator");

                // The codes are fixed and only the titles are localized; the list order is the
                // drop-down order.
                List<FilterOperator> filterOperatorList = new List<FilterOperator>();
                filterOperatorList.Add(new FilterOperator("like", NordeVanStrings.Get("filterOperator_like")));
                filterOperatorList.Add(new FilterOperator("like_s", NordeVanStrings.Get("filterOperator_like_s")));
                filterOperatorList.Add(new FilterOperator("like_e", NordeVanStrings.Get("filterOperator_like_e")));
                filterOperatorList.Add(new FilterOperator("ge", NordeVanStrings.Get("filterOperator_ge")));
                filterOperatorList.Add(new FilterOperator("gt", NordeVanStrings.Get("filterOperator_gt")));
                filterOperatorList.Add(new FilterOperator("le", NordeVanStrings.Get("filterOperator_le")));
                filterOperatorList.Add(new FilterOperator("lt", NordeVanStrings.Get("filterOperator_lt")));
                filterOperatorList.Add(new FilterOperator("eq", NordeVanStrings.Get("filterOperator_eq")));
                filterOperatorList.Add(new FilterOperator("ne", NordeVanStrings.Get("filterOperator_ne")));
                filterOperatorList.Add(new FilterOperator("empty", NordeVanStrings.Get("filterOperator_empty")));
                filterOperatorList.Add(new FilterOperator("notempty", NordeVanStrings.Get("filterOperator_notempty")));

                filterOperatorComboBoxCol.DataSource = filterOperatorList;
                filterOperatorComboBoxCol.ValueMember = "code";
                filterOperatorComboBoxCol.DisplayMember = "title";

                filterValueTextBoxCol.HeaderText = NordeVanStrings.Get("sortFilterFilterValue");
                filterValueTextBoxCol.DataPropertyName = "filterValue";

                sortGridFieldCbCol.DataPropertyName = "name";
                sortGridFieldCbCol.HeaderText = NordeVanStrings.Get("sortFilterField");
                sortGridFieldCbCol.ValueMember = "code";
                sortGridFieldCbCol.DisplayMember = "title";

                sortGridSortCbCol.DataPropertyName = "sort";
                sortGridSortCbCol.HeaderText = NordeVanStrings.Get("sortFilterSortOrder");

                List<SortOperator> sortOperatorList = new List<SortOperator>();
                // Descending comes first, so it heads the drop-down.
                sortOperatorList.Add(new SortOperator(SortOperator.desc, NordeVanStrings.Get("sortOperatorDesc")));
                sortOperatorList.Add(new SortOperator(SortOperator.asc, NordeVanStrings.Get("sortOperatorAsc")));
                sortGridSortCbCol.DataSource = sortOperatorList;
                sortGridSortCbCol.ValueMember = "code";
                sortGridSortCbCol.DisplayMember = "title"; 
                
                // The page must be set before its field and criteria lists are read below.
                this.page = sdataPage;

                // The field list is set before the grid is rebound, so the rows shown next have
                // their codes to look up.
                filterGridFieldCbCol.DataSource = page.GetFilterableFields();
                filterGridSource.DataSource = page.filterCriterias;
                // Reattached here because the null branch detaches the grid from its source.
                filterGrid.DataSource = filterGridSource;
                filterGridSource.ResetBindings(true);

                sortGridFieldCbCol.DataSource = page.GetSortableFields();
                sortGridSource.DataSource = page.sortCriterias;
                sortGrid.DataSource = sortGridSource;
                sortGridSource.ResetBindings(true);
            }            
        }
        private void filterGridDeleteMenu_Click(object sender, EventArgs e)
        {
            if (filterGrid.SelectedRows.Count == 0)
            {
                return;
            }

            // MultiSelect is off, so at most one row is selected.
            FilterCriteria criteria = (FilterCriteria) filterGrid.SelectedRows[0].DataBoundItem;
            int index = page.filterCriterias.IndexOf(criteria);
            // An item not found in the page list gives -1, and nothing is removed.
            if (index >= 0)
            {
                page.filterCriterias.Remove(criteria);
                // The removal goes straight to the page list rather than through the binding
                // source, so the source is reset for the grid to show the shorter list.
                filterGridSource.ResetBindings(true);
            }
        }

        private void filterGridMenu_Opening(object sender, CancelEventArgs e)
        {
            // The menu opens only if at least one criteria passes validation. With no page or an
            // empty list it never opens.
            foreach (FilterCriteria fc in page?.filterCriterias ?? new List<FilterCriteria>())
            {
                // With no page, the fallback empty list means this line is never reached.
                if (page.ValidateFilterCriteria(fc))
                {
                    return;
                }
            }

            e.Cancel = true;
        }

        private void sortGridDeleteMenu_Click(object sender, EventArgs e)
        {
            if (sortGrid.SelectedRows.Count == 0)
            {
                return;
            }

            // The same steps as the filter delete, applied to the sort list.
            SortCriteria criteria = (SortCriteria)sortGrid.SelectedRows[0].DataBoundItem;
            int index = page.sortCriterias.IndexOf(criteria);
            if (index >= 0)
            {
                page.sortCriterias.Remove(criteria);
                sortGridSource.ResetBindings(true);
            }
        }

        private void sortGridMenu_Opening(object sender, CancelEventArgs e)
        {
            // The same rule as the filter menu: it opens only if some sort criteria passes the
            // page's validation.
            foreach (SortCriteria sc in page?.sortCriterias ?? new List<SortCriteria>())
            {
                if (page.ValidateSortCriteria(sc))
                {
                    return;
                }
            }

            e.Cancel = true;
        }

        private void filterGridSource_DataError(object sender, BindingManagerDataErrorEventArgs e)
        {

        }

        private void sortGridSource_DataError_1(object sender, BindingManagerDataErrorEventArgs e)
        {

        }
    }
}
