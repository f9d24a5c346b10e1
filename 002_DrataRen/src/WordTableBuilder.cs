using System.Collections.Generic;
using Microsoft.Office.Interop.Word;

namespace DrataRen
{
    public class WordTableBuilder
    {

        public const string QUERY_ROOT_FIELD_CODE = "$resources";
        public const string QUERY_ROOT_FIELD_DATA_CODE = "resources";

        public WordTableBuilder(WordPage page)
        {
            Page = page;
            this.Codes = new List<string>();
        }

        public WordPage Page { get; set; }

        public List<string> Codes { get; set; }

        /// <summary>
        /// Codes is rebuilt on every call and holds the list code of each table that contained a
        /// list control.
        /// </summary>
        public void Fill(List<Table> tables)
        {
            this.Codes.Clear();
            foreach (Table uiTable in tables)
            {
                var code = fillTableControls(uiTable);
                if (!string.IsNullOrEmpty(code))
                {
                    Codes.Add(code);
                }
            } 
        }

        /// <summary>
        /// Repeats the table's template rows once per record, fills them, and records where the
        /// rows start and how many there are so the next fill can delete them first.
        /// </summary>
        string fillTableControls(Table table)
        {
            string listCode = null;
            var rowsWithControls = new List<Row>();
            var filteredHeaders = new List<string>();
            var deletedRows = new List<Row>();
            // Stays null until the first list control is seen; true means that row lies below the
            // top row and the list was already rendered, so scanning stops after the last template
            // row, where the rows drawn last time were mapped to start.
            bool? firstRowHandled = null;
            foreach (Row tableRow in table.Rows)
            {
                if (tableRow.Range.ContentControls.Count > 0)
                {
                    List<string> controlTags = new List<string>();
                    foreach (ContentControl contentControl in tableRow.Range.ContentControls)
                    {
                        if (!string.IsNullOrEmpty(contentControl.Tag))
                        {
                            var drawer = new WordItemDrawer(contentControl, Page);
                            if (!drawer.IsSimple)
                            {
                                listCode = drawer.ListCode;
                                if (!firstRowHandled.HasValue)
                                {
                                    firstRowHandled = false;
                                    if (tableRow.Index > 1)
                                    {
                                        int? rowsStart = Page.CustomData.GetMappedRowsStart(drawer.ListCode);
                                        // if the above is null then it's the first time this list has been rendered so the single row template can be rendered
                                        firstRowHandled = rowsStart.HasValue;
                                    }
                                }
                                controlTags.Add(contentControl.Tag);
                            }
                        }
                    }
                    if (controlTags.Count > 0)
                    {
                        // Sorting makes the key independent of control order, so rows with the
                        // same set of tags count as duplicates and are deleted.
                        controlTags.Sort();
                        string key = "";
                        foreach (var con in controlTags)
                        {
                            key += con + ";";
                        }
                        if (filteredHeaders.Contains(key))
                        {
                            deletedRows.Add(tableRow);

                        }
                        else
                        {
                            rowsWithControls.Add(tableRow);
                            filteredHeaders.Add(key);
                        }

                    }
                }
                if (firstRowHandled == true && tableRow.Index >= Page.CustomData.GetMappedRowsStart(listCode))
                {
                    break;
                }
            }
            // Deleting here rather than in the loop avoids changing the Rows collection while it
            // is enumerated.
            foreach (var deletedRow in deletedRows) // deleted these rows outside of the loop enumerating the rows
            {
                deletedRow.Delete();
            }
            if (!string.IsNullOrEmpty(listCode))
            {
                string recordsCode = listCode == QUERY_ROOT_FIELD_CODE ? QUERY_ROOT_FIELD_DATA_CODE : listCode;
                var records = WordRecordData.DeserializeList(Page.Data.GetDataValue(recordsCode));
                int newRowCount = 0;
                if (records != null)
                {
                    // Each record gets one copy of every template row, e.g. 5 records and 2
                    // template rows give 10 rows.
                    newRowCount = records.Count * rowsWithControls.Count;
                }
                table.Range.Font.Hidden = 1; // speeds up drawing considerably
                int? existingRowsStart = Page.CustomData.GetMappedRowsStart(listCode);
                int? existingRowsCount = Page.CustomData.GetMappedRowsCount(listCode);
                // Selecting the last template row makes the new rows go directly below all
                // template rows.
                var singleTemplateRow = rowsWithControls[rowsWithControls.Count - 1];
                singleTemplateRow.Select(); // required to select the row for Selection.InsertRowsBelow to work
                int rowStart = singleTemplateRow.Index;
                int testRowIndex = rowStart;
                if (existingRowsStart != null && existingRowsCount != null)
                {
                    // if the drawer was not given the chance to fill this list because it didn't exist yet, the drawer will not have called DrawRows
                    for (int i = 0; i < existingRowsCount && rowStart < table.Rows.Count; ++i)
                    { // the redrawing of the table requires removing the old rows, starting at rowStart + 1
                        table.Rows[rowStart + 1].Delete();
                    }
                }
                if (newRowCount > 0)
                {
                    Page.Doc.Application.Selection.InsertRowsBelow(newRowCount); // the selected row is the template row
                    var firstRow = table.Rows[rowStart + 1]; // the new rows start after the single template row
                    Row lastRow = table.Rows[rowStart + newRowCount];
                    Range rng = firstRow.Range;
                    firstRow.Select();
                    int cellCount = 0;
                    // we need to copy down the rows that need to be replicated 
                    foreach (WordRecordData record in records)
                    {
                        foreach (Row rowTemplate in rowsWithControls)
                        {
                            // testRowIndex starts at the template row, so the first new row used
                            // is rowStart + 1.
                            Row newRow = table.Rows[++testRowIndex];
                            foreach (Cell cellTemplate in rowTemplate.Cells)
                            {
                                Cell newCell = newRow.Cells[cellTemplate.ColumnIndex];
                                cellTemplate.Range.Copy();
                                newCell.Range.Paste(); // this will invalidate the copied content and Copy() will have to be called again
                                 // loop through new row's cells that were pasted over and fill them
                                foreach (ContentControl contentControl in newCell.Range.ContentControls)
                                {
                                    if (!string.IsNullOrEmpty(contentControl.Tag)) // ignore legacy controls that may have been left over
                                    {
                                        var drawer = new WordItemDrawer(contentControl, Page);
                                        if (!drawer.IsSimple)
                                        {
                                            // A list with a single item field is looked up by the
                                            // list code, otherwise by the control's own code.
                                            string code = drawer.ListField.listItemField != null ? drawer.ListCode : drawer.Code;
                                            drawer.Render(record.GetDataValue(code), Page.Doc, record, table);
                                        }
                                    }
                                }
                                cellCount++;
                            }
                        }
                        // Counts filled cells; every 200 or so the COM wrappers created while
                        // filling are collected to keep memory down on large tables.
                        if (cellCount > 200)
                        {
                            System.GC.Collect(); // forcing a garbage collect is not recommended!
                            System.GC.WaitForPendingFinalizers();
                            cellCount = 0;
                        }
                    }
                }

                Page.CustomData.SetMappedRowsStart(listCode, rowStart);
                Page.CustomData.SetMappedRowsCount(listCode, newRowCount);
                Page.CustomData.writeDictionaryToDocument();
                // The template rows are hidden again after the whole table is unhidden, so they
                // stay in place for the next fill without being shown.
                table.Range.Font.Hidden = 0;
                foreach (Row row in rowsWithControls) // hide the orignal template rows
                {
                    row.Range.Font.Hidden = 1;
                }
            }
            return listCode;
        }
    }
}
