using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using NordeVan.Administration;
using NordeVan.Tools;
using NordeVan.Sdata;
using NordeVan.Sdata.SortFilter;
using Excel = Microsoft.Office.Interop.Excel;

namespace EldeDex
{
    public class ExcelPageDatasource : SdataDataSource, IDisposable
    {
        /// <summary>
        /// Shared across all instances.
        /// </summary>
        public static EndpointEntity DefaultEndpoint = null;

        /// <summary>
        /// Field ordering. This field is used to describe the order of fields selected in excel column.
        /// </summary>
        public List<OrderbyCriteria> orderBys { get; set; }
        #region Properties
        /// <remarks>
        /// Excel interface stores the fileds visibility and position in the excel table itself,
        /// xml layout will not written.
        /// </remarks>

        [JsonIgnore]
        public Boolean Disposed { get; set; }

        [JsonIgnore]
        public ExcelPage Page { get; set; }

        /// <summary>
        /// Indicates whether this object was pre-loaded as the result of a plugin call.
        /// </summary>
        [JsonIgnore]
        public Boolean isPreloaded { get; set; }

        /// <summary>
        /// Track the workbook current page belongs
        /// </summary>
        [JsonIgnore]
        public SageWorkbook SageWorkbook { get; set; }
        #endregion

        #region Page synchronized
        /// <summary>
        /// The page is rebuilt around the given sheet, and any previous page is disposed first so
        /// it releases its table references.
        /// </summary>
        public void AttachWorksheet(SageWorkbook sageWorkbook, Excel.Worksheet sheet)
        {
            this.SageWorkbook = sageWorkbook;

            this.ParseUrl(null);

            if (this.Page != null)
            {
                this.Page.Dispose();
            }
            this.Page = new ExcelPage(this, sheet);
          
            // Table can be user changed, but support it if possible.
            this.title = ValidateSheetTitle(this.title);


            if (this.pager == null)
            {
                // Default page will be 200 if no url is specified.
                this.InitializePager();
            }
            else
            {
                // Existing table. Open with last saved request histortory.
                this.requestPager = new SdataPager();
                // Restores the saved position so that reopening a workbook continues from the last
                // request.
                this.requestPager.totalResult = this.pager.totalResult;
                this.requestPager.startIndex = this.pager.startIndex;
            }
            
        }

        protected override void validateDSName()
        {
            // Parentheses and quotes are stripped from the datasource name before it is used as a
            // table name.
            dsName = dsName.Replace("(", "_").Replace("'", "").Replace(")", "");

            // All XML attribute should keep unique
            String origDsName = dsName;
            int namesuffix = 1;
            // Adds _1, _2 and so on until no list object in any sheet of the workbook has this
            // name; for example, with "Orders" and "Orders_1" taken, the name becomes "Orders_2".
            while(FindTableListObject())
            {
                dsName = origDsName + "_" + namesuffix++;
            }

            // Title match validation is lazy, but server need a unique sheet title.
            title = ValidateSheetTitle(dsName);
        }

        public bool FindTableListObject()
        {
            foreach(Excel.Worksheet workSheet in this.SageWorkbook.Workbook.Worksheets)
            {
                foreach (Excel.ListObject tableListObject in workSheet.ListObjects)
                {
                    if (tableListObject.Name == this.dsName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void OnEntityChanged(bool resetEntitySetting = true)
        {
            if(this.Page != null)
            {
                Page.ClearTable();
            }

            if(resetEntitySetting) 
            { 
                orderBys = null;
            }
            base.OnEntityChanged(resetEntitySetting);
        }

        public string ValidateSheetTitle(string title)
        {
            // An empty title falls back to a fixed default name.
            if (string.IsNullOrEmpty(title)) title = "Sage.X3.DS.Sheet";                 // Blank name.

            if(title.Length > SdataDataSource.TITLE_MAX_LENGTH)                          // Make it no longer than 29 chars.
            {
                // Truncated to 29 characters to leave room for a uniqueness suffix within Excel's
                // 31-character sheet name limit, as long as the suffix stays below 10.
                title = title.Substring(0, SdataDataSource.TITLE_MAX_LENGTH);                             
            }
            title = OfficeCodeChecker.EncodeRangePrefix(title);                         // Encode unrecognized chars.

            // Table name doesn't not allow duplicate, even if the sheets are not related.
            int count = 1;
            String baseTitle = title;
            // The check is a prefix match, so a title is rejected when any other sheet's name
            // merely starts with it, in any letter case, as Excel compares sheet names.
            while (!this.isTitleUnique(title))
            {
                title = baseTitle + "_" + count++;
            }
            return title;
        }

        private bool isTitleUnique(string title)
        {
            foreach (Excel.Worksheet worksheet in this.SageWorkbook.Workbook.Worksheets)
            {
                // Page must already be set, since Page.Sheet is read here; AttachWorksheet creates
                // the page before calling this.
                if (worksheet != Page.Sheet && worksheet.Name.IndexOf(title, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Save sort/filter when upload to cloud

        public void SaveSortFilterCriteria()
        {
            QuerySortFilterCriteria qsf = Page.BuildQueryCriteria();

            if (qsf.filter == null) qsf.filter = "";
            // The pager is reset only when the filter or sort actually changed, so unchanged
            // criteria keep the current paging.
            if (this.filter != qsf.filter || _sdataSort != qsf.sort)
            {
                this.filter = qsf.filter;
                _sdataSort = qsf.sort;

                this.InitializePager();
            }

            // Ordering
            this.orderBys = new List<OrderbyCriteria>();
            foreach (SortCriteria criteria in Page.sortCriterias)
            {
                // Ignore duplicate and error field
                if (Page.ValidateSortCriteria(criteria))
                {
                    OrderbyCriteria ordering = new OrderbyCriteria();
                    ordering.name = criteria.field.code;
                    ordering.title = criteria.field.GetTitle();
                    ordering.order = criteria.sort;
                    orderBys.Add(ordering);
                }
            }
        }

        #endregion
        public void Dispose()
        {
            Disposed = true;
            if (Page != null)
            {
                Page.Dispose();
            }
            Page = null;
            this.SageWorkbook = null;
        }
    }
}
