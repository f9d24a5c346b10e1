/*
 * Turns a page layout into a Word template. ValidateLayout binds each layout item to its field in
 * page.fields and expands array fields into per-column cell items. It drops items whose field is
 * gone, arrays with no columns and boxes left empty. CreateTemplate stores the layout as JSON in
 * the page custom data before validating it, then appends every item at the end of the document:
 * plain fields become content controls on their own paragraph, boxes become a title line followed
 * by their fields, and arrays or array cells become two-row tables with headers above content
 * controls. Screen updating and form design are off while drawing and restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using NordeVan.Sdata;
using Newtonsoft.Json;

namespace DrataRen
{
    public class WordLayoutBuilder
    {
        /// <summary>
        /// An item with an unknown code goes to deprecatedItems instead of being removed at once,
        /// because the caller is still enumerating the list. A known item gets its Field and Title.
        /// For an array, Items is rebuilt from scratch, taking the single listItemField if present
        /// and otherwise one cell per sub-field; an array with neither is also deprecated.
        /// </summary>
        void validateField(SdataPageLayoutItem item, WordPage page, List<SdataPageLayoutItem> deprecatedItems)
        {
            if (page.fields.ContainsKey(item.Code) == false)
            {
                deprecatedItems.Add(item);
            }
            else
            {
                item.Field = page.fields[item.Code];
                item.Title = item.Field.GetTitle();
                if (item.Field.type == "application/x-array")
                {
                    item.Items = new List<SdataPageLayoutItem>();
                    if (item.Field.listItemField != null)
                    {
                        addCellField(item, item.Field.listItemField);
                    }
                    else if (item.Field.fields != null && item.Field.fields.Count > 0)
                    {
                        foreach (var pair in item.Field.fields)
                        {
                            addCellField(item, item.Field.fields[pair.Key]);
                        }
                    }
                    else
                    {
                        deprecatedItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// A cell item keeps ArrayFieldItem pointing back to its array, which CreateTemplateField
        /// uses to draw a lone cell as a one-column table of that array.
        /// </summary>
        void addCellField(SdataPageLayoutItem arrayFieldItem, SdataField field)
        {
            var cellField = new SdataPageLayoutItem();
            cellField.Field = field;
            cellField.Title = cellField.Field.GetTitle();
            cellField.ArrayFieldItem = arrayFieldItem;
            arrayFieldItem.Items.Add(cellField);
        }

        /// <summary>
        /// Only the direct children of a box are validated. Removals are applied after the loop
        /// because a List cannot change while foreach enumerates it.
        /// </summary>
        public void validateBox(SdataPageLayoutItem boxItem, WordPage page)
        {
            var deprecatedFields = new List<SdataPageLayoutItem>();
            if (boxItem.Items != null && boxItem.Items.Count > 0)
            {
                foreach (var item in boxItem.Items)
                {
                    validateField(item, page, deprecatedFields);
                }
            }

            if (deprecatedFields.Count > 0)
            {
                foreach (var item in deprecatedFields)
                {
                    boxItem.Items.Remove(item);
                }
            }
        }

        public void ValidateLayout(WordPage page)
        {
            var deprecatedFields = new List<SdataPageLayoutItem>();
            foreach (var layoutItem in page.layout.items)
            {
                if (!string.IsNullOrEmpty(layoutItem.Code)) // regular field item
                {
                    // the field may no longer exist aymore so it needs to be validated here
                    validateField(layoutItem, page, deprecatedFields);
                }
                else // must be a "box"
                {
                    validateBox(layoutItem, page);
                    // A box is dropped when it had no items or all of them were removed, so boxes
                    // without fields never reach CreateTemplateBox.
                    if (layoutItem.Items == null || layoutItem.Items.Count == 0)
                    {
                        deprecatedFields.Add(layoutItem);
                    }
                }
            }

            if (deprecatedFields.Count > 0)
            {
                foreach (var item in deprecatedFields)
                {
                    page.layout.items.Remove(item);
                }
            }
        }

        Range positionRange(WordPage page)
        {
            // A collapsed range at the very end of the document; every template part is appended
            // there, so items appear in layout order.
            var startingRng = page.Doc.Range();
            startingRng.Collapse(WdCollapseDirection.wdCollapseEnd); // goes to end
            return startingRng;
        }

        void insertParagraph(WordPage page)
        {
            var collapsedRng = positionRange(page);
            collapsedRng.InsertParagraph();
        }

        public void CreateTemplateBox(SdataPageLayoutItem boxItem, WordPage page)
        {
            positionRange(page).InsertAfter(boxItem.Title); // even if the title is empty, we need to create the empty box
            insertParagraph(page);
            foreach (var item in boxItem.Items)
            {
                CreateTemplateField(item, page);
            }
        }

        /// <summary>
        /// Draws one item at range, or at the document end when range is null. Array fields and
        /// array cells become tables, either by adding a column to the table that range already
        /// sits in or by creating a new table. Any other item becomes a content control followed by
        /// a new paragraph.
        /// </summary>
        public void CreateTemplateField(SdataPageLayoutItem item, WordPage page, Range range = null)
        {
            if (item.Field.type == "application/x-array" || item.ArrayFieldItem != null)
            {

                int colCount;
                int newColLeftMost = 0;
                if (range == null)
                {
                    range = positionRange(page);
                }
                // Inside an existing table, the item becomes a content control at the end of the
                // range, in the column of the range's first cell.
                if ((bool)range.Information[WdInformation.wdWithInTable] == true)
                {
                    //if already in a table
                    try
                    {
                        var activeTable = range.Tables[1];
                        newColLeftMost = range.Cells[1].ColumnIndex;
                        int testRow = 1;
                        // If a new column is being added to an existing multi-field table, then then the header row will exist
                        if (activeTable.Rows.Count == 2)
                        {
                            testRow = 2;
                        }
                        // In a two-row table the control row is checked; if that column has no
                        // content control yet, the header cell above receives the field title.
                        var rng = activeTable.Cell(testRow, newColLeftMost).Range;
                        if (testRow == 2 && rng.ContentControls.Count == 0)
                        {
                            // in this case, then the existing table only had one field/header cell, so it needs to be initialized
                            var txt = activeTable.Cell(1, newColLeftMost).Range.Text;
                            if (string.IsNullOrEmpty(txt) || txt == "\r" + ((char)7)) // cells in a table contain CR + 0x07       
                            {
                                activeTable.Cell(1, newColLeftMost).Range.Text = item.Field.title;
                            }
                        }

                        range.Collapse(WdCollapseDirection.wdCollapseEnd);
                        page.CreateContentControl(item, range);
                        insertParagraph(page);
                    }
                    catch (Exception e)
                    {
                        // just catch it for now and carry on
                    }
                }
                else
                {
                    SdataPageLayoutItem arrayFieldItem;
                    SdataPageLayoutItem subItem;
                    if (item.Field.type == "application/x-array")
                    {
                        arrayFieldItem = item;
                        subItem = null;
                        // An array spans up to 10 columns, one per cell item in order. With 12
                        // cell items, only the first 10 get a header and a control, because the
                        // loop stops once newColLeftMost reaches 10.
                        colCount = System.Math.Min(10, arrayFieldItem.Items.Count); // no more than 10 columns in a table
                    }
                    else
                    {
                        arrayFieldItem = item.ArrayFieldItem;
                        subItem = item;
                        // A lone cell item gets a one-column table; the loop below skips every
                        // sibling cell whose code differs, so only this cell is drawn.
                        colCount = 1;
                    }
                    // Row 1 receives the field titles and row 2 the content controls.
                    Table newTable = range.Tables.Add(range, 2, colCount, WdDefaultTableBehavior.wdWord9TableBehavior, WdAutoFitBehavior.wdAutoFitWindow);
                    foreach (var subsubitem in arrayFieldItem.Items)
                    {
                        if (!(subItem != null && subsubitem.Field.code != subItem.Field.code)) // verify these fields
                        {
                            newColLeftMost++;
                            newTable.Cell(1, newColLeftMost).Range.Text = subsubitem.Field.title;
                            page.CreateContentControl(subsubitem, newTable.Cell(2, newColLeftMost).Range);
                            if (newColLeftMost >= colCount)
                            {
                                break;
                            }
                        }
                    }

                    insertParagraph(page);
                    return;
                }
            }
            else
            {
                if (range == null)
                {
                    range = positionRange(page);
                    range.Start += 1;
                    range.End += 1;
                }
                page.CreateContentControl(item, range);
                insertParagraph(page);
            }
        }

        public void CreateTemplate(WordPage page, SdataPageLayout newLayout)
        {
            try
            {
                Globals.ThisAddIn.Application.ScreenUpdating = false; // slows down drawing considerably                
                page.FormDesignEnabled = false;
                // ValidateLayout removes items and fills in Field and Items, so serializing
                // afterwards would store the pruned and expanded layout instead.
                page.CustomData.layoutData = JsonConvert.SerializeObject(page.layout, Formatting.Indented); // has to happen before ValidateLayout()
                ValidateLayout(page);
                foreach (var item in page.layout.items)
                {
                    // Validation sets Field on every coded item it keeps, so the items left
                    // without a Field are boxes.
                    if (item.Field != null)
                    {
                        CreateTemplateField(item, page);
                    }
                    else
                    {
                        CreateTemplateBox(item, page);
                    }
                }
            }
            finally
            {
                // Restored in finally, so a failure while drawing does not leave Word with screen
                // updating and form design switched off.
                page.FormDesignEnabled = true;
                Globals.ThisAddIn.Application.ScreenUpdating = true;
            }
        }
    }
}
