/*
 * Writes one data-source field's values into a column of an Excel table, converting date and
 * decimal values and optionally attaching a hyperlink to each cell. fillCell sets the column's
 * number format from the field type and builds a one-column array with a row per data record. It
 * converts each value, then assigns the whole array to the range in one step. For linked fields, a
 * per-record URL or a template filled with the record's key is expanded by parseX3Expression and
 * turned into a page URL by the page's datasource. The result is added as a hyperlink, and any
 * failure switches hyperlinks off for the whole page.
 */
using Microsoft.Office.Interop.Excel;
using NordeVan.Sdata;
using System;
using System.Text.RegularExpressions;
namespace EldeDex {

    public class ExcelFieldColumn {

        public ExcelFieldColumn(ExcelPage page, SdataField field, ListColumn column) {
            this.Page = page;
            this.Field = field;
            this.Column = column;
        }

        public ExcelPage Page {
            get; set;
        }

        public SdataField Field {
            get; set;
        }

        public ListColumn Column {
            get; set;
        }

        // Method to fill excel cells of a certain column
        public void fillCell(Range selectedCells) {
            // Rows that lack the field or hold null stay null in this array, so those cells end up
            // empty after the bulk assignment.
            object[,] cells = new object[this.Page.DataRecords.Count, 1];
            switch (this.Field.type) {
                case "application/x-string":
                    // Cast to strings to avoid integer misinterpretation.
                    selectedCells.NumberFormat = "@";
                    break;
                case "application/x-integer":
                    selectedCells.NumberFormat = "0";
                    break;
                default:
                    break;
            }
            for (int rowIndex = 0; rowIndex < this.Page.DataRecords.Count; rowIndex++) {
                var dataRecord = this.Page.DataRecords[rowIndex];
                if (dataRecord.ContainsKey(this.Field.code)) {
                    object cellValue = dataRecord[this.Field.code];
                    if (cellValue != null) {
                        switch (this.Field.type) {
                            case "application/x-date":
                            case "application/x-datetime":
                            case "application/x-time":
                                // Empty and all-zero date strings become empty cells; other
                                // strings go through DateTime.Parse, and non-string values pass
                                // through unchanged.
                                if (cellValue.Equals("0000-00-00") || cellValue.Equals("")) {
                                    cellValue = "";
                                    break;
                                }
                                if (cellValue is string) {
                                    cellValue = DateTime.Parse((string)cellValue);
                                }
                                break;
                            case "application/x-quantity":
                            case "application/x-decimal":
                                if (cellValue.Equals("")) {
                                    cellValue = "";
                                    break;
                                }
                                if (cellValue is string) {
                                    // Decimal strings are parsed with the server's culture, so
                                    // under a comma-decimal culture "1,5" becomes 1.5 rather than
                                    // failing or being misread.
                                    cellValue = decimal.Parse((string)cellValue, SdataCulture.instance.ServerCulture);
                                }
                                break;
                        }
                        cells[rowIndex, 0] = cellValue;
                        if (!this.Page.HyperlinkDisabled && !string.IsNullOrEmpty(this.Field.detailUrl)) {
                            string detailUrl = this.Field.detailUrl;
                            string detailedURLKey = this.Field.code + "_detailUrl";
                            // A record-specific URL stored under "<code>_detailUrl" wins over the
                            // field's template; otherwise "{$key}" in the template is replaced by
                            // the record's value under detailKey, or under "uuid" when detailKey
                            // is empty.
                            if (dataRecord.ContainsKey(detailedURLKey)) {
                                detailUrl = (string)dataRecord[detailedURLKey];
                            }
                            else {
                                string pkCodeKey = string.IsNullOrEmpty(this.Field.detailKey) ? "uuid" : this.Field.detailKey;
                                string pkCodeValue = (string)dataRecord[pkCodeKey];
                                if (!string.IsNullOrEmpty(pkCodeValue)) {
                                    detailUrl = detailUrl.Replace("{$key}", pkCodeValue);
                                }
                            }
                            try {
                                detailUrl = parseX3Expression(dataRecord, detailUrl);
                                detailUrl = this.Page.Datasource.MakePageRepresentationUrl(detailUrl);
                                // selectedCells is 1-based, so record rowIndex maps to row
                                // rowIndex + 1, and the cell's own value becomes the link text.
                                this.Page.Sheet.Hyperlinks.Add(selectedCells[rowIndex + 1, 1], detailUrl, Type.Missing, Type.Missing, cellValue);
                            }
                            catch (Exception e) {
                                // Hyperlink will only work if X3 internal generated url is valid.
                                this.Page.HyperlinkDisabled = true;
                                var errmsg = e.Message;
                            }
                        }
                    }
                }
            }

            // Use arrary to avoid COM Talk
            selectedCells.Value = cells;
        }
        /// <summary>
        /// Resolves an expression against one record. If the whole expression is a record key, that
        /// key's value is returned; otherwise each {name} token is replaced by the record's value
        /// for name, or by an empty string when absent. For example, "a/{id}" with id = "7" gives
        /// "a/7".
        /// </summary>
        private string parseX3Expression(System.Collections.Generic.Dictionary<string, object> dataRecord, string expression) {
            if (string.IsNullOrEmpty(expression)) {
                return expression;
            }
            // expression could be a direct reference to dataRecord.
            if (dataRecord.ContainsKey(expression)) {
                return (string)dataRecord[expression];
            }
            // The lazy quantifier makes "{a}/{b}" yield two tokens instead of one match spanning
            // both.
            var matches = Regex.Matches(expression, @"(\{.*?\})");
            if (matches.Count > 0) {
                foreach (Match match in matches) {
                    string tokenKey = match.Value.TrimStart('{').TrimEnd('}');
                    string tokenValue = "";
                    if (dataRecord.ContainsKey(tokenKey)) {
                        tokenValue = (string)dataRecord[tokenKey];
                    }
                    expression = expression.Replace(match.Value, tokenValue);
                }
            }
            return expression;
        }
    }
}
