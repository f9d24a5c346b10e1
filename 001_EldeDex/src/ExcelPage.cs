using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using NordeVan;
using NordeVan.Tools;
using NordeVan.Sdata;
using NordeVan.Sdata.SortFilter;
using Excel = Microsoft.Office.Interop.Excel;

namespace EldeDex
{
    /// <summary>
    /// Page datasource defined based on the Excel table object.
    /// </summary>
    public class ExcelPage : SdataPage
    {
        /// <summary>
        /// The field-column dictionary needs a back reference to this page, so it is wired up here
        /// before any column is added.
        /// </summary>
        public ExcelPage(ExcelPageDatasource datasource, Excel.Worksheet sheet = null)
        {
            Datasource = datasource;
            Sheet = sheet;
            FieldColumns = new ExcelFieldColumnDict();
            FieldColumns.Page = this;
        }

        public ExcelPageDatasource Datasource 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// The datarecords is the raw data results got from server side query result. We save
        /// the datarecords in the page to avoid potential problem using server side again during normal data operation
        /// Server side again is expensive so we want to make sure a get a clean data record from server side, we will refetch
        /// the server side result again.
        /// </summary>
        public List<Dictionary<string, Object>> DataRecords
        {
            get;
            set;
        }

        public bool HyperlinkDisabled
        {
            get;
            set;
        }

        public bool Disposed
        {
            get;
            set;
        }

        public Excel.ListObject ExcelTable
        {
            get;
            set;
        }

        /// <summary>
        /// Dictionary of Excel object column wrapper.
        ///  key= <DS name>_<sddm code>, value=<ExcelFieldColumn>
        /// </summary>
        public ExcelFieldColumnDict FieldColumns
        {
            get;
            set;
        }

        /// <summary>
        /// Excel sheet has been the main container for a datasource. Page object will be destroyed 
        /// and re-created as the sheet is edited.
        /// </summary>
        public Excel.Worksheet Sheet
        {
            get;
            set;
        }

        public SageWorkbook SageWorkbook
        {
            get
            {
                return Datasource.SageWorkbook;
            }
        }

        /// <summary>
        /// Cleanup in-memory variables.
        /// </summary>
        public override void Dispose()
        {
            // Set first so that code reached during teardown can see that the page is going away.
            Disposed = true;

            // ClearTable still reads Datasource, SageWorkbook and FieldColumns, so it must run
            // before those references are nulled below.
            this.ClearTable();

            if(FieldColumns != null) { FieldColumns.Clear(); FieldColumns.Page = null; }
            FieldColumns = null;

            base.Dispose();

            Datasource = null;
            Sheet = null;
            DataRecords = null;
        }

        /// <summary>
        /// A sheet can hold sveral datasource
        /// </summary>
        /// <returns></returns>
        private Excel.ListObject FindTableListObject()
        {
            // Reset first so that a stale table is never returned when no list object on the sheet
            // matches.
            ExcelTable = null;
            foreach (Excel.ListObject tableListObject in Sheet.ListObjects)
            {
                // Matching is by exact name; the datasource name is also the list object name.
                if (tableListObject.Name == Datasource.dsName)
                {
                    ExcelTable = tableListObject;
                    break;
                }
            }
            return ExcelTable;
        }

        /// <summary>
        /// Create the page defined base on selected fieds. If there are previously selected fields,
        /// data will be rendered from top left of the sheet. If not, it will start from the top-right area.
        /// The space for request/filter will be left as is at the very top.
        /// </summary>
        public void CreateTable()
        {
            // Reuse an existing table with the datasource name; only create one when none is
            // found.
            FindTableListObject();
            if (ExcelTable == null)
            {
                // Dynamic create basic table. All columns will be loaded based on sddm.

                // No requestSortFilter in MVP.
                int row = 1;
                int column = 1;
                // A new list object is anchored at the top-left cell and takes its first row as
                // the header.
                ExcelTable = Sheet.ListObjects.Add(
                                        Excel.XlListObjectSourceType.xlSrcRange,
                                        Sheet.Cells[row, column],
                                        Type.Missing, // "" is no need for range 
                                        Excel.XlYesNoGuess.xlYes,
                                        Type.Missing);
                // The name must equal dsName, otherwise FindTableListObject will not find this
                // table again.
                ExcelTable.Name = Datasource.dsName;

                layout.LoadDefaultLayout(fields);

                foreach (SdataPageLayoutItem layoutIt in layout.items)
                {
                    // A column is added for every field in the default layout.
                    FieldColumns.AddColumn(layoutIt.Code, 0); 
                }

                // Empty header row with new list objects.
                ExcelTable.ListColumns[1].Delete();
            }
            else
            {
                // For an existing table, columns are re-bound from workbook names rather than
                // created, so only fields whose header name still exists get a column.
                layout.LoadDefaultLayout(fields);

                // Find all exisitng Header and fieldColumns.               
                foreach (KeyValuePair<string, SdataField> keyValue in fields)
                {
                    string columnName = FieldColumns.FormatOfficeColName(keyValue.Value);
                    Excel.Range headerRange = this.findRangeFromNames(columnName);
                    if (headerRange != null)
                    {
                        // The header cell's sheet column number is used as the list column index,
                        // which only lines up when the table starts in column A.
                        Excel.ListColumn column = ExcelTable.ListColumns[headerRange.Column];
                        FieldColumns.Add(keyValue.Value.code, new ExcelFieldColumn(this, keyValue.Value, column));
                    }
                }
            }
        }

        /// <summary>
        /// Clear all selected fields. Remvoe header and all column beyond the first column. 
        /// The space for sort/filter will be left as is.
        /// </summary>
        public void ClearTable()
        {
            // Saved and restored so that a caller already rendering keeps its state after the
            // clear.
            var oldIsRendering = this.SageWorkbook.IsRendering;
            try
            {
                this.SageWorkbook.IsRendering = true;    // Remove column header will not trigger table updating
                if (FieldColumns.Count > 0)
                {
                    FieldColumns.RemoveAllFieldColumns();
                }
                // Removes workbook names and the list object tied to this datasource's office
                // name.
                string rangeKey = Datasource.OfficeName;
                if(!string.IsNullOrEmpty(rangeKey))
                {
                    this.DeleteRangeFromNames(rangeKey);
                }
                ExcelTable = null;
            }
            finally
            {
                this.SageWorkbook.IsRendering = oldIsRendering    ;
            }
            // Runs after the finally block, so the field list is cleared even though the flag is
            // already restored.
            this.ClearFields();
        }

        public void DeleteRangeFromNames(String rangeKey)
        {
            try
            {
                Excel.Names excelSheetNames = Sheet.Names;
                if(excelSheetNames != null && excelSheetNames.Count > 0)
                {
                    foreach(Excel.Name name in excelSheetNames)
                    {
                        // The key is a column's name or a datasource's, whose column names are
                        // "<key>.<code>"; Excel shows a sheet's name after "<sheet>!".
                        string localName = name.Name.Substring(name.Name.LastIndexOf('!') + 1);
                        if (localName == rangeKey || localName.StartsWith(rangeKey + "."))
                        {
                            name.Delete();
                        }
                    }
                }
                foreach (Excel.ListObject tableListObject in Sheet.ListObjects)
                {
                    if (tableListObject.Name == rangeKey)
                    {
                        tableListObject.Delete();
                        // Only the list object named by the key is deleted.
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                AddinLog.instance.LogError("DeleteRangeFromNames failed " + exp.Message);
            }
        }

        private Excel.Range findRangeFromNames(String rangeKey)
        {
            foreach (Excel.Name name in Sheet.Names)
            {
                // The match is on the name's suffix and the first hit wins.
                if (name.Name.EndsWith(rangeKey))
                {
                    return name.RefersToRange;
                }
            }
            return null;
        }

        /// <summary>
        /// Also clear local datarecords. Used in clearTable/Render/renderMore
        /// </summary>
        public override void ClearFields()
        {
            DataRecords = null;
            base.ClearFields();
        }

        public override void ShowProgressForm(bool show)
        {
            // The show/hide steps are mirrored in reverse order so that the rendering flag covers
            // the whole time events and screen updates are off.
            Excel.Application excelApp = Globals.ThisAddIn.Application;
            if (show)
            {
                // Order is important.  
                this.SageWorkbook.IsRendering = true;            // Stop updating list object when adding to fieldColumns or deleting rows.
                excelApp.ScreenUpdating = false;     // Stop refreshing table when editing
                excelApp.EnableAnimations = false;
                excelApp.EnableEvents = false;
                base.ShowProgressForm(show);
            }
            else
            {
                base.ShowProgressForm(show);
                excelApp.EnableAnimations = true;
                excelApp.EnableEvents = true;
                excelApp.ScreenUpdating = true;

                // The ribbon tab is reactivated before rendering ends, while events are back on.
                Globals.ThisAddIn.Ribbon.ActivateSageTab();

                this.SageWorkbook.IsRendering = false;
            }
        }

        public void Fetch(FetchMode mode = FetchMode.data)
        {
            // Without an entity there is nothing to query, so no request is sent.
            if(string.IsNullOrEmpty(Datasource.entity))
            {
                return;
            }

            switch(mode)
            {
                case FetchMode.all:
                    // Auto becomes a data fetch once fields are known; otherwise it stays auto and
                    // the server decides.
                    if(fields.Count > 0) { mode = FetchMode.data; }
                    break;

                case FetchMode.data:
                    if(fields.Count == 0)
                    {
                        // Report template modes with no fields yet ask only for metadata; other
                        // modes fall back to auto.
                        if (Datasource.CreateMode == OfficeCustomData.MODE_CREATE_TEMPLATE || Datasource.CreateMode == OfficeCustomData.MODE_EDIT_TEMPLATE)
                        {
                            mode = FetchMode.proto;
                        }
                        else
                        {
                            mode = FetchMode.all;
                        }
                    }
                    break;

                case FetchMode.proto:
                    // Metadata is already present, so the request is skipped entirely.
                    if(fields.Count > 0) { return; }
                    break;
            }

            try
            {
                ShowProgressForm(true);
                ProgressDialog.SetFetchingMessage(mode);

                ExcelPagePayload payload = new ExcelPagePayload();

                // fetch result and settings from seb data source to the page.
                using (NordeVan.Connection.X3WebClient webcli = new NordeVan.Connection.X3WebClient())
                {
                    payload.datasource = this.Datasource;

                    // The mode parameter is only added for explicit modes; auto sends no mode.
                    string requestUri = "officeAddins/$service/fetch?addin=" + NordeVan.User.Session.instance.AddinType.ToString();
                    if (mode != FetchMode.all)
                    {
                        requestUri += "&mode=" + mode.ToString();
                    }
                    if (NordeVan.Tools.AddinLog.instance.Enabled)
                    {
                        NordeVan.Tools.AddinLog.instance.LogInfo("ExcelPage fetch " + requestUri + " request=" + JsonConvert.SerializeObject(payload, Formatting.Indented));
                    }
                    // The payload is replaced by the server response; from here on it holds the
                    // returned datasource, fields and result.
                    payload = webcli.PostAdministrationJson<ExcelPagePayload>(requestUri, payload);
                    if (NordeVan.Tools.AddinLog.instance.Enabled)
                    {
                        NordeVan.Tools.AddinLog.instance.LogInfo("ExcelPage fetch " + requestUri + " result=" + JsonConvert.SerializeObject(payload, Formatting.Indented));
                    }
                }

                // get latest available fields from payload.fields if there is one.
                if (mode != FetchMode.data)
                {
                    // In every mode except a data fetch the server's field list replaces the local
                    // one, then sort criteria are rebuilt against the new fields.
                    this.ClearFields();
                    foreach (KeyValuePair<String, SdataField> kvp in payload.fields)
                    {
                        this.AddField(kvp.Value);
                    }

                    if (payload.layout != null)
                    {
                        layout.LoadNewLayout(payload.layout);
                    }

                    // Rebuild request/sort/criteria
                    this.ParseFilter(Datasource.filter);

                    if (Datasource.orderBys != null)
                    {
                        foreach (OrderbyCriteria orderbyCriteria in Datasource.orderBys)
                        {
                            SortCriteria sortCriteria = new SortCriteria();
                            SdataField sortField;
                            // Saved orderings whose field no longer exists are dropped rather than
                            // failing.
                            this.fields.TryGetValue(orderbyCriteria.name, out sortField);
                            sortCriteria.field = sortField;
                            if (sortCriteria.field != null)
                            {
                                sortCriterias.Add(sortCriteria);
                                sortCriteria.sort = orderbyCriteria.order;
                            }
                        }
                    }
                }

                // Pager and url are taken from the response so that later paging continues from
                // the server's position.
                Datasource.pager = payload.datasource.pager;
                Datasource.url = payload.datasource.url;
                Datasource.fullRefresh = false;

                List<Dictionary<string, Object>> fetchedRecords = null;
                if (payload.result != null)
                {
                    fetchedRecords = payload.result.resources;
                }
                // A preloaded datasource keeps its existing rows on a metadata fetch, so rendering
                // is skipped.
                if (Datasource.isPreloaded && mode == FetchMode.proto)
                {
                    return;
                }
                this.Render(fetchedRecords);
            }
            finally
            {
                // Always restores Excel state and the pager buttons, even when the request throws.
                ShowProgressForm(false);
                Globals.ThisAddIn.Ribbon.enableFetchPager();
            }
        }

        public void FillCvgData(ExcelCvgContent cvgContent)
        {
            try
            {
                ShowProgressForm(true);
               // Fields from the report replace the current table, so the old columns and names go
               // first.
               this.ClearTable();
                foreach (ExcelCvgField cvgField in cvgContent.Fields)
                {
                    SdataField sdataField = new SdataField(cvgField.Name, cvgField.Title);
                    sdataField.type = cvgField.Type;
                    this.AddField(sdataField);
                }
                this.FindTableListObject();

                if (this.ExcelTable == null)
                {
                    // Data is only filled when no table with this name remains after the clear.
                    this.CreateTable();
                    List<Dictionary<string, Object>> fetchedRecords = new List<Dictionary<string, Object>>();
                    foreach (List<string> resource in cvgContent.Resources)
                    {
                        Dictionary<string, Object> record = new Dictionary<string, Object>();
                        int i = 0;
                        foreach(SdataPageLayoutItem item in this.layout.items)
                        {
                            // Values are assigned by position, so each row needs at least as many
                            // entries as there are layout items; a shorter row throws.
                            record.Add(item.Code, resource[i++]);
                        }
                        fetchedRecords.Add(record);
                    }
                    this.Render(fetchedRecords);
                }
            }
            finally
            {
                ShowProgressForm(false);
            }
        }

        /// <summary>
        /// Rendering datalist and fields to excel table.
        /// </summary>
        public void Render(List<Dictionary<string, Object>> dataRecords)
        {
            try
            {
                // Render can be called on its own, so it opens the progress form itself when no
                // caller has.
                if (ProgressDialog == null) { ShowProgressForm(true); }
                // If the user cancelled, the method stops here and the finally block still closes
                // the form.
                if (ProgressDialog.Aborted) { return; }

                DataRecords = dataRecords;
                if (DataRecords == null)
                {
                    DataRecords = new List<Dictionary<string, object>>();
                }

                // A null record list is treated as empty, so the loading message and row logic can
                // rely on Count.
                ProgressDialog.SetLoadingRowsMessage(DataRecords.Count);

                // Rename the sheet.
                Sheet.Name = Datasource.title;

                // Create table
                if (ExcelTable == null)
                {
                    CreateTable();
                }
                else
                {
                    // No field is selected in responding to a render event(could be render after server side fetching)
                    // Just check if there are valid columns in the table.
                    FieldColumns.CheckValidColumns();
                }

                // Captured before rows are rebuilt so that the same filter and sort can be
                // reapplied afterwards.
                Excel.AutoFilter excelAutoFilter = ExcelTable.AutoFilter;
                Excel.Sort excelSort = ExcelTable.Sort;

                // Clear excel sort/filter before adding in new row.
                if (excelAutoFilter != null && ExcelTable.ListRows.Count >= 1)
                {
                    // The filter is cleared first; otherwise the delete below would only remove
                    // visible rows.
                    excelAutoFilter.ShowAllData();
                }

                if (ExcelTable.ListRows.Count >= 1)
                {
                    // The body is emptied before new rows are added, so row counts start from
                    // zero.
                    ExcelTable.DataBodyRange.Delete(Excel.XlDeleteShiftDirection.xlShiftUp);
                }

                // Next add will stay in the table and add new row.
                ExcelTable.ListRows.Add(Type.Missing);

                // Add row.
                if (DataRecords.Count >= 1)
                {
                    // Add the rest row.
                    int insertRowCount = DataRecords.Count - ExcelTable.ListRows.Count;
                    if (insertRowCount > 0)
                    {
                        // With one row added above, this inserts Count - 1 more rows; for example,
                        // 200 records give 199 inserted rows.
                        ExcelTable.DataBodyRange.Resize[insertRowCount].Insert(Excel.XlInsertShiftDirection.xlShiftDown);
                    }
                    // Attach data to columns
                    HyperlinkDisabled = false;
                    foreach (KeyValuePair<string, ExcelFieldColumn> pair in FieldColumns)
                    {
                        ExcelFieldColumn efc = pair.Value;

                        // Each column is filled in a single range call, spanning from the first to
                        // the last record row.
                        Excel.Range cellRange = ExcelTable.DataBodyRange.Range[
                                                ExcelTable.DataBodyRange.Cells[1, efc.Column.Index],
                                                ExcelTable.DataBodyRange.Cells[DataRecords.Count, efc.Column.Index]];
                        efc.fillCell(cellRange);
                    }
                }

                if (excelAutoFilter != null)
                {
                    excelAutoFilter.ApplyFilter();
                }
                if (excelSort != null)
                {
                    excelSort.Apply();
                }

                // Runs inside the try; any error is logged and shown to the user instead of being
                // thrown.
                Sheet.Columns.AutoFit();
            }
            catch (Exception exp)
            {
                AddinLog.instance.LogError("Render failed " + exp.Message);
                MessageHelper.ShowError(SageExcelStrings.Get("renderPage") + "\n" + exp.Message);
            }
            finally
            {
                ShowProgressForm(false);
            }
        }
    }
}
