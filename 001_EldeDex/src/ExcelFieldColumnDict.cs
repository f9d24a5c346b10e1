/*
 * Keeps the column objects of one page keyed by field code, in step with the sheet's table columns
 * and workbook names. Most lookups first call CheckValidColumns, which drops entries whose table
 * column has no positive index or can't be read, so columns deleted in the sheet are forgotten
 * before use. AddColumn inserts a table column, records it and registers a workbook name for its
 * range. Removal deletes the name, the sheet column and the entry in that order. Page fields
 * without an entry are reported as hidden.
 */
using Microsoft.Office.Interop.Excel;
using NordeVan.Sdata;
using NordeVan.Tools;
using System;
using System.Collections.Generic;

namespace EldeDex {

    public class ExcelFieldColumnDict : Dictionary<string, ExcelFieldColumn> {

        public ExcelPage Page {
            get; set;
        }

        public List<ExcelFieldColumn> GetOrderedList() {
            CheckValidColumns();

            List<ExcelFieldColumn> items = new List<ExcelFieldColumn>();
            foreach (var item in this) {
                items.Add(item.Value);
            }
            // sort by column index
            items.Sort(delegate (ExcelFieldColumn field1, ExcelFieldColumn field2) {
                // Sorting by table column index makes the list follow left-to-right position in
                // the table rather than dictionary order.
                return field1.Column.Index.CompareTo(field2.Column.Index);
            }
            );
            return items;
        }

        public void CheckValidColumns() {
            // Workaround for "collection was modified" issue 
            string[] keysCopy = new string[this.Keys.Count];
            this.Keys.CopyTo(keysCopy, 0);
            foreach (var key in keysCopy) {
                try {
                    if (this[key].Column.Index <= 0) {
                        // column deleted or moved
                        this.Remove(key);
                    }
                }
                catch (Exception e) {
                    // A column whose index can't be read is treated as gone and removed as well.
                    AddinLog.instance.LogError("CheckValidColumns failed " + e.Message);
                    this.Remove(key);
                }
            }
        }

        public ExcelFieldColumn GetValidColumn(string fieldCode) {
            CheckValidColumns();
            if (this.ContainsKey(fieldCode)) {
                return this[fieldCode];
            }
            return null;
        }
        // return fields not included in the excel page
        public Dictionary<string, SdataField> GetHiddenFields() {
            var hiddenFields = new Dictionary<string, SdataField>();
            this.CheckValidColumns();
            foreach (var f in this.Page.fields) {
                // Membership is checked by field code against this dictionary's keys, while the
                // result keeps the page's own field keys.
                if (!this.ContainsKey(f.Value.code)) {
                    hiddenFields.Add(f.Key, f.Value);
                }
            }
            return hiddenFields;
        }
        // add field to the end or at specific column index
        public void AddColumn(string fieldCode, int position = 0) {
            ListColumn lColumn;
            // Position 0 means append at the right end; any other value inserts at that 1-based
            // index and shifts later columns right.
            if (position == 0) {
                // Type.Missing: The listcolumn is added to the right of the list's range.
                lColumn = this.Page.ExcelTable.ListColumns.Add(Type.Missing);
            }
            else {
                lColumn = this.Page.ExcelTable.ListColumns.Add(position);
            }
            var field = this.Page.fields[fieldCode];
            lColumn.Name = field.GetTitle();// Header

            var columnValue = new ExcelFieldColumn(this.Page, field, lColumn);
            // Add throws ArgumentException if the code already has an entry, and by then the table
            // column has already been created.
            this.Add(field.code, columnValue);
            string officeName = this.FormatOfficeColName(field);
            // The name "<datasource OfficeName>.<field OfficeCode>" refers to the new column's
            // range, and the true argument makes it visible.
            this.Page.Sheet.Names.Add(officeName, lColumn.Range, true); // Column value range
        }

        public void CreateColumnAt(List<SdataPageLayoutItem> newItems, string startFieldCode) {
            var startColumn = this.GetValidColumn(startFieldCode);
            if (startColumn == null) {
                return;
            }
            foreach (var item in newItems) {
                // Each item is inserted at the start column's current index, which grows as
                // columns shift. With the start column at 3 and items A, B, A goes to 3, the start
                // column moves to 4, and B goes to 4, giving A, B, start.
                AddColumn(item.Code, startColumn.Column.Index);
            }
        }

        public void RemoveFieldColumn(string fieldCode) {
            var fieldColumn = GetValidColumn(fieldCode);
            if (fieldColumn == null) {
                return;
            }
            removeFieldColumn(fieldColumn);
        }

        private void removeFieldColumn(ExcelFieldColumn fieldColumn) {
            Range r = fieldColumn.Column.Range.EntireColumn;
            // The workbook name is removed first, then the whole sheet column shifts left, and
            // only then is the entry dropped.
            this.Page.DeleteRangeFromNames(FormatOfficeColName(fieldColumn.Field));
            r.Delete(XlDeleteShiftDirection.xlShiftToLeft);     // remove column from sheet
            this.Remove(fieldColumn.Field.code); // remove column from collection.
        }

        public void RemoveAllFieldColumns() {
            // Workaround for "collection was modified" issue 
            string[] keysCopy = new string[this.Keys.Count];
            this.Keys.CopyTo(keysCopy, 0);
            foreach (var key in keysCopy) {
                try {
                    // Errors are swallowed so one failing column doesn't stop the rest; an entry
                    // whose removal threw before Remove stays in the dictionary.
                    this.removeFieldColumn(this[key]);
                }
                catch (Exception) {
                }
            }
        }
        public string FormatOfficeColName(SdataField field) {
            return this.Page.Datasource.OfficeName + "." + field.OfficeCode;
        }
    }
}
