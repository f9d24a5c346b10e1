// Stand-in for Microsoft.Office.Interop.Excel: an in-memory workbook model, saved to and opened from a JSON file of its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;
using Newtonsoft.Json;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// An in-memory imitation of Excel's workbook model. Workbooks.Open reads a JSON file with
    /// Json.NET, and Attach relinks the workbook, its sheets, names and tables; SaveCopyAs writes
    /// them back. Cells live in a dictionary keyed by row and column. Names and tables are Areas,
    /// which Worksheet.Shift moves when rows or columns are inserted or deleted.
    /// </summary>
    public enum XlListObjectSourceType { xlSrcRange = 1 }
    public enum XlYesNoGuess { xlYes = 1 }
    public enum XlDeleteShiftDirection { xlShiftToLeft = -4159, xlShiftUp = -4162 }
    public enum XlInsertShiftDirection { xlShiftDown = -4121 }
    public enum XlSheetType { xlWorksheet = -4167 }
    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0 }
    public enum XlSaveAction { xlDoNotSaveChanges = 2 }
    public enum XlFileFormat { xlOpenXMLWorkbook = 51 }

    public delegate void WorkbookEventHandler(Workbook Wb);
    public delegate void WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void SheetEventHandler(object Sh);
    public delegate void SheetChangeEventHandler(object Sh, Range Target);

    public partial class Application
    {
        public Application() { Workbooks = new Workbooks(this); }

        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public bool ScreenUpdating { get; set; } = true;
        public bool EnableAnimations { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;

        public event WorkbookEventHandler WorkbookOpen, WorkbookActivate, WorkbookDeactivate;
        public event WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event SheetEventHandler SheetActivate;
        public event SheetChangeEventHandler SheetChange;

        // Office raises these; the host calls them too for a workbook opened before the add-in started.
        public void RaiseWorkbookOpen(Workbook wb) { if (EnableEvents) WorkbookOpen?.Invoke(wb); }
        public void RaiseWorkbookActivate(Workbook wb) { if (EnableEvents) WorkbookActivate?.Invoke(wb); }
        internal void RaiseWorkbookDeactivate(Workbook wb) { if (EnableEvents) WorkbookDeactivate?.Invoke(wb); }
        internal void RaiseSheetActivate(Worksheet sh) { if (EnableEvents) SheetActivate?.Invoke(sh); }
        internal void RaiseSheetChange(Worksheet sh, Range target) { if (EnableEvents) SheetChange?.Invoke(sh, target); }
        internal bool RaiseWorkbookBeforeClose(Workbook wb)
        {
            bool cancel = false;
            if (EnableEvents) WorkbookBeforeClose?.Invoke(wb, ref cancel);
            return cancel;
        }
    }

    public partial class Workbooks : IEnumerable<Workbook>
    {
        private readonly Application app;
        internal readonly List<Workbook> items = new List<Workbook>();
        internal Workbooks(Application app) { this.app = app; }

        public int Count => items.Count;

        /// <summary>Reads a workbook file in the stand-in's JSON format, then opens and activates it.</summary>
        public Workbook Open(string Filename)
        {
            string full = System.IO.Path.GetFullPath(Filename);
            var wb = JsonConvert.DeserializeObject<Workbook>(System.IO.File.ReadAllText(full)) ?? new Workbook();
            wb.Attach(app, full);
            items.Add(wb);
            app.RaiseWorkbookOpen(wb);
            // A workbook that its open event closed is not activated.
            if (items.Contains(wb)) wb.Activate();
            return wb;
        }

        public IEnumerator<Workbook> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [JsonObject(MemberSerialization.OptIn)]
    public partial class Workbook
    {
        [JsonProperty("sheets")] internal List<Worksheet> sheets = new List<Worksheet>();
        [JsonProperty("activeSheet")] internal int activeIndex;
        [JsonProperty("customXMLParts")] internal List<string> xmlParts = new List<string>();
        [JsonProperty("charts")] internal List<Chart> charts = new List<Chart>();

        internal void Attach(Application app, string fullName)
        {
            Application = app;
            FullName = fullName;
            Sheets = new Sheets(this, true);
            CustomXMLParts = new CustomXMLParts();
            foreach (string xml in xmlParts) CustomXMLParts.Add(xml);
            foreach (Worksheet sheet in sheets) sheet.Attach(this);
            ActiveSheet = sheets.Count == 0 ? null : sheets[Math.Min(activeIndex, sheets.Count - 1)];
        }

        internal Application Application { get; private set; }
        public string FullName { get; private set; }
        public Sheets Sheets { get; private set; }
        public Sheets Worksheets => new Sheets(this, false);
        public Worksheet ActiveSheet { get; internal set; }
        public CustomXMLParts CustomXMLParts { get; private set; }

        internal void Activate()
        {
            Workbook old = Application.ActiveWorkbook;
            if (old == this) return;
            Application.ActiveWorkbook = this;
            if (old != null) Application.RaiseWorkbookDeactivate(old);
            Application.RaiseWorkbookActivate(this);
        }

        public void Save() { SaveCopyAs(FullName); }

        public void SaveAs(object Filename, object FileFormat = null)
        {
            // FileFormat is ignored and the JSON form is always written, while Excel saves in the
            // format given.
            FullName = System.IO.Path.GetFullPath((string)Filename);
            Save();
        }

        public void SaveCopyAs(object Filename)
        {
            activeIndex = Math.Max(0, sheets.IndexOf(ActiveSheet));
            xmlParts = CustomXMLParts.Select(p => p.XML).ToList();
            System.IO.File.WriteAllText(System.IO.Path.GetFullPath((string)Filename), JsonConvert.SerializeObject(this, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        }

        public void Close(object SaveChanges = null)
        {
            // SaveChanges is ignored and nothing is written here, unlike Excel, which saves the
            // workbook when it is true.
            if (Application.RaiseWorkbookBeforeClose(this)) return;
            Application.Workbooks.items.Remove(this);
            if (Application.ActiveWorkbook != this) return;
            Application.ActiveWorkbook = null;
            Application.RaiseWorkbookDeactivate(this);
            Application.Workbooks.items.LastOrDefault()?.Activate();
        }
    }

    /// <summary>A chart sheet: it holds no cells, only its name.</summary>
    public partial class Chart
    {
        [JsonProperty("name")] public string Name { get; set; }
    }

    /// <summary>As Excel's: Workbook.Sheets holds the worksheets and the chart sheets, Workbook.Worksheets the worksheets; an index or name finds a worksheet.</summary>
    public partial class Sheets : IEnumerable
    {
        private readonly Workbook wb;
        private readonly bool withCharts;
        internal Sheets(Workbook wb, bool withCharts) { this.wb = wb; this.withCharts = withCharts; }

        /// <summary>
        /// Names are matched case-sensitively here, unlike Excel, which also finds "sheet1" for a
        /// sheet named Sheet1.
        /// </summary>
        public Worksheet this[object Index] => Index is string n ? wb.sheets.First(s => s.Name == n) : wb.sheets[Convert.ToInt32(Index) - 1];

        /// <summary>As Excel does: a new sheet goes before the active one and becomes active.</summary>
        public Worksheet Add(object Before, object After, object Count, object Type)
        {
            // Before, After, Count and Type are ignored: one worksheet always goes before the
            // active one, while Excel adds Count sheets before or after the sheet given.
            int number = 1;
            while (wb.sheets.Any(s => s.Name == "Sheet" + number)) number++;
            var sheet = new Worksheet { name = "Sheet" + number };
            sheet.Attach(wb);
            wb.sheets.Insert(Math.Max(0, wb.sheets.IndexOf(wb.ActiveSheet)), sheet);
            sheet.Activate();
            return sheet;
        }

        public IEnumerator GetEnumerator() => wb.sheets.Concat<object>(withCharts ? wb.charts : new List<Chart>()).ToList().GetEnumerator();
    }

    /// <summary>One cell: its value, number format and hyperlink move with it when cells shift.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal class Cell
    {
        [JsonProperty] public int Row, Col;
        [JsonProperty] public object Value;
        [JsonProperty] public string NumberFormat;
        [JsonProperty] public string Hyperlink;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public partial class Worksheet
    {
        internal const int MaxRow = 1048576, MaxCol = 16384;
        [JsonProperty("name")] internal string name;
        [JsonProperty("visible")] internal XlSheetVisibility visible = XlSheetVisibility.xlSheetVisible;
        [JsonProperty("names")] internal List<SheetName> names = new List<SheetName>();
        [JsonProperty("tables")] internal List<ListObject> tables = new List<ListObject>();
        internal Dictionary<(int, int), Cell> cells = new Dictionary<(int, int), Cell>();
        internal readonly List<Area> areas = new List<Area>();

        [JsonProperty("cells", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        internal List<Cell> CellList
        {
            get { return cells.Values.Where(c => c.Value != null || c.NumberFormat != null || c.Hyperlink != null).OrderBy(c => c.Row).ThenBy(c => c.Col).ToList(); }
            set { cells = value.ToDictionary(c => (c.Row, c.Col)); }
        }

        internal void Attach(Workbook wb)
        {
            Parent = wb;
            foreach (Area area in names.Cast<Area>().Concat(tables)) { area.Sheet = this; areas.Add(area); }
            tables.ForEach(t => t.Restore());
        }

        public Workbook Parent { get; private set; }
        public Application Application => Parent.Application;
        public XlSheetVisibility Visible { get { return visible; } set { visible = value; } }
        public ListObjects ListObjects => new ListObjects(this);
        public Names Names => new Names(this);
        public Hyperlinks Hyperlinks => new Hyperlinks(this);
        public Range Cells => new CellRange(this, 1, 1, MaxRow, MaxCol);
        public Range Columns => Cells;
        /// <summary>
        /// The used range always starts at A1 here, unlike Excel, whose used range begins at the
        /// top-left cell in use.
        /// </summary>
        public Range UsedRange => cells.Count == 0 ? new CellRange(this, 1, 1, 1, 1)
            : new CellRange(this, 1, 1, cells.Keys.Max(k => k.Item1), cells.Keys.Max(k => k.Item2));
        public RangeProperty Range => new RangeProperty((a, b) => CellRange.Span(this, a, b, 1, 1));

        public string Name
        {
            get { return name; }
            set
            {
                // Only a taken name or one over 31 characters is refused here; Excel also refuses
                // an empty name and one containing : \ / ? * [ or ].
                if (Parent != null && Parent.sheets.Any(s => s != this && string.Equals(s.name, value, StringComparison.OrdinalIgnoreCase)) || value.Length > 31)
                    throw new ArgumentException("That sheet name is taken or too long: " + value);
                name = value;
            }
        }

        public void Activate()
        {
            if (Parent.ActiveSheet == this) return;
            Parent.ActiveSheet = this;
            if (Application.ActiveWorkbook == Parent) Application.RaiseSheetActivate(this);
        }

        public void Delete()
        {
            // The last visible sheet can be removed here; Excel refuses to delete the only visible
            // sheet of a workbook.
            Parent.sheets.Remove(this);
            if (Parent.ActiveSheet == this) Parent.sheets.FirstOrDefault(s => s.visible == XlSheetVisibility.xlSheetVisible)?.Activate();
        }

        internal Cell CellAt(int row, int col, bool create)
        {
            if (!cells.TryGetValue((row, col), out Cell cell) && create) cells[(row, col)] = cell = new Cell { Row = row, Col = col };
            return cell;
        }

        /// <summary>
        /// Inserts (n &gt; 0) or deletes (n &lt; 0) rows (down) or columns at 'at', within the band lo..hi
        /// of the other axis: the cells beyond move, and the names and tables follow.
        /// </summary>
        internal void Shift(bool down, int at, int lo, int hi, int n, Area except = null)
        {
            var moved = new Dictionary<(int, int), Cell>();
            foreach (Cell cell in cells.Values)
            {
                int along = down ? cell.Row : cell.Col, across = down ? cell.Col : cell.Row;
                if (across >= lo && across <= hi && along >= at)
                {
                    if (n < 0 && along < at - n) continue;
                    if (down) cell.Row += n; else cell.Col += n;
                }
                moved[(cell.Row, cell.Col)] = cell;
            }
            cells = moved;
            foreach (Area area in areas.ToList()) if (area != except) area.Shift(down, at, lo, hi, n);
        }
    }

    /// <summary>A block of cells that follows inserts and deletes: names, tables and table rows.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract partial class Area
    {
        [JsonProperty] internal int R1, C1, R2, C2;
        internal Worksheet Sheet;
        internal bool Deleted;

        internal void Track(Worksheet sheet, int r1, int c1, int r2, int c2)
        {
            Sheet = sheet; R1 = r1; C1 = c1; R2 = r2; C2 = c2;
            sheet.areas.Add(this);
        }

        internal virtual void Shift(bool down, int at, int lo, int hi, int n)
        {
            int a1 = down ? R1 : C1, a2 = down ? R2 : C2, b1 = down ? C1 : R1, b2 = down ? C2 : R2;
            if (b2 < lo || b1 > hi || a2 < at) return;
            if (n > 0)
            {
                if (a1 >= at) a1 += n;
                a2 += n;
            }
            else
            {
                int end = at - n - 1;
                a1 = a1 < at ? a1 : a1 > end ? a1 + n : at;
                a2 = a2 > end ? a2 + n : at - 1;
                if (a2 < a1) { Remove(); return; }
            }
            if (down) { R1 = a1; R2 = a2; } else { C1 = a1; C2 = a2; }
        }

        internal virtual void Remove() { Deleted = true; Sheet.areas.Remove(this); }
    }

    public partial interface Range : IEnumerable
    {
        Range this[object RowIndex, object ColumnIndex] { get; }
        Range Cells { get; }
        RangeProperty Range { get; }
        RangeProperty Resize { get; }
        Range EntireColumn { get; }
        int Column { get; }
        object NumberFormat { get; set; }
        object Value { get; set; }
        string Value2 { get; set; }
        object Delete(object Shift = null);
        object Insert(object Shift);
        object AutoFit();
    }

    /// <summary>Range, Range.Range and Range.Resize are indexed properties in Excel; this is their C# form.</summary>
    public sealed partial class RangeProperty
    {
        private readonly Func<object, object, Range> get;
        internal RangeProperty(Func<object, object, Range> get) { this.get = get; }
        public Range this[object Cell1, object Cell2 = null] => get(Cell1, Cell2);
    }

    internal class CellRange : Range
    {
        internal readonly Worksheet sheet;
        internal readonly int R1, C1, R2, C2;

        internal CellRange(Worksheet sheet, int r1, int c1, int r2, int c2) { this.sheet = sheet; R1 = r1; C1 = c1; R2 = r2; C2 = c2; }

        internal static bool Given(object o) => o != null && !(o is System.Reflection.Missing);

        /// <summary>The range from Cell1 to Cell2: ranges, or A1-style addresses relative to (row, col).</summary>
        internal static Range Span(Worksheet sheet, object a, object b, int row, int col)
        {
            CellRange first = Parse(sheet, a, row, col), last = Given(b) ? Parse(sheet, b, row, col) : first;
            return new CellRange(sheet, Math.Min(first.R1, last.R1), Math.Min(first.C1, last.C1), Math.Max(first.R2, last.R2), Math.Max(first.C2, last.C2));
        }

        private static CellRange Parse(Worksheet sheet, object o, int row, int col)
        {
            if (o is CellRange r) return r;
            var parts = ((string)o).Replace("$", "").Split(':').Select(p => Regex.Match(p, @"^([A-Za-z]+)(\d+)$")).ToList();
            if (parts.Any(m => !m.Success)) throw new ArgumentException("Bad cell address: " + o);
            int[] rc = parts.SelectMany(m => new[] { int.Parse(m.Groups[2].Value), m.Groups[1].Value.ToUpper().Aggregate(0, (s, ch) => s * 26 + ch - 'A' + 1) }).ToArray();
            return new CellRange(sheet, row - 1 + rc[0], col - 1 + rc[1], row - 1 + rc[rc.Length - 2], col - 1 + rc[rc.Length - 1]);
        }

        public Range this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int r = Convert.ToInt32(RowIndex), c = Convert.ToInt32(ColumnIndex);
                return new CellRange(sheet, R1 + r - 1, C1 + c - 1, R1 + r - 1, C1 + c - 1);
            }
        }

        public Range Cells => this;
        RangeProperty Range.Range => new RangeProperty((a, b) => Span(sheet, a, b, R1, C1));
        /// <summary>
        /// The column count is ignored and the width kept, unlike Excel, which resizes to the given
        /// number of columns.
        /// </summary>
        public RangeProperty Resize => new RangeProperty((rows, cols) =>
            new CellRange(sheet, R1, C1, R1 + Convert.ToInt32(rows) - 1, C2));
        public Range EntireColumn => new CellRange(sheet, 1, C1, Worksheet.MaxRow, C2);
        public int Column => C1;
        private IEnumerable<(int, int)> Addresses => Enumerable.Range(R1, R2 - R1 + 1).SelectMany(r => Enumerable.Range(C1, C2 - C1 + 1).Select(c => (r, c)));

        public object NumberFormat
        {
            // Only the top-left cell is read here; Excel gives null for a range whose cells hold
            // different formats.
            get { return sheet.CellAt(R1, C1, false)?.NumberFormat ?? "General"; }
            set { foreach (var (r, c) in Addresses) sheet.CellAt(r, c, true).NumberFormat = (string)value; }
        }

        /// <summary>A single value, or object[rows, columns] for a larger range; setting a single value fills the range.</summary>
        public object Value
        {
            get
            {
                if (R1 == R2 && C1 == C2) return sheet.CellAt(R1, C1, false)?.Value;
                // A multi-cell range gives a zero-based object[,] here, while Excel's interop
                // returns arrays whose bounds start at 1.
                var values = new object[R2 - R1 + 1, C2 - C1 + 1];
                foreach (var (r, c) in Addresses) values[r - R1, c - C1] = sheet.CellAt(r, c, false)?.Value;
                return values;
            }
            set
            {
                if (value is object[,] values)
                    for (int i = 0; i < values.GetLength(0) && R1 + i <= R2; i++)
                        for (int j = 0; j < values.GetLength(1) && C1 + j <= C2; j++)
                            sheet.CellAt(R1 + i, C1 + j, true).Value = values[i + values.GetLowerBound(0), j + values.GetLowerBound(1)];
                else
                    foreach (var (r, c) in Addresses) sheet.CellAt(r, c, true).Value = value;
                sheet.Application.RaiseSheetChange(sheet, this);
            }
        }

        public string Value2
        {
            // Value2 is a string here, made with Convert.ToString; Excel's Value2 is an object
            // that holds the raw number, text or boolean.
            get { return Value == null ? null : Convert.ToString(Value); }
            set { Value = value; }
        }

        public object Delete(object Shift = null)
        {
            bool up = Shift is XlDeleteShiftDirection d ? d == XlDeleteShiftDirection.xlShiftUp : C2 - C1 >= R2 - R1;
            if (up) sheet.Shift(true, R1, C1, C2, R1 - R2 - 1); else sheet.Shift(false, C1, R1, R2, C1 - C2 - 1);
            return true;
        }

        public object Insert(object Shift)
        {
            // Shift is ignored and cells always move down, unlike Excel, where xlShiftToRight
            // moves them to the right.
            sheet.Shift(true, R1, C1, C2, R2 - R1 + 1);
            return true;
        }

        /// <summary>
        /// Sets no widths or heights; Excel resizes the columns or rows to fit their content.
        /// </summary>
        public object AutoFit() => true;

        public IEnumerator GetEnumerator() => Addresses.Select(a => new CellRange(sheet, a.Item1, a.Item2, a.Item1, a.Item2)).GetEnumerator();
    }

    public partial interface Name
    {
        string Name { get; }
        Range RefersToRange { get; }
        void Delete();
    }

    /// <summary>A worksheet-level name; Excel shows it as "Sheet!Name".</summary>
    internal class SheetName : Area, Name
    {
        [JsonProperty] internal string Local;
        string Name.Name => (Regex.IsMatch(Sheet.Name, @"^[\w.]+$") ? Sheet.Name : "'" + Sheet.Name + "'") + "!" + Local;
        public Range RefersToRange => new CellRange(Sheet, R1, C1, R2, C2);
        public void Delete() => Remove();
        internal override void Remove() { base.Remove(); Sheet.names.Remove(this); }
    }

    public partial class Names : IEnumerable<Name>
    {
        private readonly Worksheet sheet;
        internal Names(Worksheet sheet) { this.sheet = sheet; }

        public int Count => sheet.names.Count;

        public Name Add(object Name, object RefersTo, object Visible)
        {
            sheet.names.FirstOrDefault(n => n.Local == (string)Name)?.Delete();
            var range = (CellRange)RefersTo;
            var name = new SheetName { Local = (string)Name };
            name.Track(sheet, range.R1, range.C1, range.R2, range.C2);
            sheet.names.Add(name);
            return name;
        }

        public IEnumerator<Name> GetEnumerator() => sheet.names.Cast<Name>().ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class Hyperlink
    {
        public string Address { get; internal set; }
    }

    public partial class Hyperlinks
    {
        private readonly Worksheet sheet;
        internal Hyperlinks(Worksheet sheet) { this.sheet = sheet; }
        private List<Cell> Linked => sheet.cells.Values.Where(c => c.Hyperlink != null).OrderBy(c => c.Row).ThenBy(c => c.Col).ToList();

        public int Count => Linked.Count;

        public Hyperlink this[object Index]
        {
            get
            {
                Cell cell = Linked[Convert.ToInt32(Index) - 1];
                return new Hyperlink { Address = cell.Hyperlink };
            }
        }

        public object Add(object Anchor, string Address, object SubAddress, object ScreenTip, object TextToDisplay)
        {
            var anchor = (CellRange)Anchor;
            // Only the anchor's top-left cell takes the link, and SubAddress and ScreenTip are
            // dropped; Excel stores both with the hyperlink.
            Cell cell = sheet.CellAt(anchor.R1, anchor.C1, true);
            cell.Hyperlink = Address;
            if (CellRange.Given(TextToDisplay)) cell.Value = TextToDisplay;
            return new Hyperlink { Address = Address };
        }
    }

    public partial class ListObjects : IEnumerable<ListObject>
    {
        private readonly Worksheet sheet;
        internal ListObjects(Worksheet sheet) { this.sheet = sheet; }

        /// <summary>A table over Source whose first row is the header; a header-only source gets one empty body row.</summary>
        public ListObject Add(XlListObjectSourceType SourceType, object Source, object LinkSource, XlYesNoGuess XlListObjectHasHeaders, object Destination)
        {
            // LinkSource, Destination and XlListObjectHasHeaders are ignored, so the first row is
            // always taken as the header; Excel honors xlNo by adding a header row above the data.
            var range = (CellRange)Source;
            int number = 1;
            while (sheet.Parent.sheets.SelectMany(s => s.tables).Any(t => t.Name == "Table" + number)) number++;
            var table = new ListObject { Name = "Table" + number };
            table.Track(sheet, range.R1, range.C1, Math.Max(range.R2, range.R1 + 1), range.C2);
            sheet.tables.Add(table);
            table.Restore();
            for (int c = table.C1; c <= table.C2; c++)
            {
                Cell header = sheet.CellAt(table.R1, c, true);
                if (header.Value == null) header.Value = "Column" + (c - table.C1 + 1);
            }
            return table;
        }

        public IEnumerator<ListObject> GetEnumerator() => sheet.tables.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A table: header row R1, body rows R1+1..R2, one ListColumn per sheet column C1..C2.</summary>
    public partial class ListObject : Area
    {
        [JsonProperty] public string Name { get; set; }
        internal List<ListColumn> columns;

        internal void Restore() { columns = Enumerable.Range(C1, C2 - C1 + 1).Select(c => new ListColumn(this)).ToList(); }

        public ListColumns ListColumns => new ListColumns(this);
        public ListRows ListRows => new ListRows(this);
        public Range Range => new CellRange(Sheet, R1, C1, R2, C2);
        public Range DataBodyRange => R2 > R1 ? new CellRange(Sheet, R1 + 1, C1, R2, C2) : null;
        public AutoFilter AutoFilter { get; } = new AutoFilter();
        public Sort Sort { get; } = new Sort();

        /// <summary>Deletes the table and clears its cells.</summary>
        public void Delete()
        {
            foreach (var key in Sheet.cells.Keys.Where(k => k.Item1 >= R1 && k.Item1 <= R2 && k.Item2 >= C1 && k.Item2 <= C2).ToList()) Sheet.cells.Remove(key);
            Remove();
        }

        internal override void Remove() { base.Remove(); Sheet.tables.Remove(this); }

        internal override void Shift(bool down, int at, int lo, int hi, int n)
        {
            // Deleting whole columns of the table drops their ListColumns.
            if (!down && n < 0 && lo <= R1 && hi >= R2)
                for (int c = Math.Min(C2, at - n - 1); c >= Math.Max(C1, at); c--) columns.RemoveAt(c - C1);
            base.Shift(down, at, lo, hi, n);
        }
    }

    public partial class ListColumns : IEnumerable<ListColumn>
    {
        private readonly ListObject table;
        internal ListColumns(ListObject table) { this.table = table; }

        public ListColumn this[object Index] => table.columns[Convert.ToInt32(Index) - 1];

        /// <summary>Inserts a column at the 1-based Position, or at the right end when Position is missing.</summary>
        public ListColumn Add(object Position)
        {
            int index = CellRange.Given(Position) ? Convert.ToInt32(Position) : table.columns.Count + 1;
            int col = table.C1 + index - 1;
            table.Sheet.Shift(false, col, table.R1, table.R2, 1, table);
            table.C2++;
            var column = new ListColumn(table);
            table.columns.Insert(index - 1, column);
            int number = table.columns.Count;
            var headers = table.columns.Select(c => c.Name).ToList();
            while (headers.Contains("Column" + number)) number++;
            column.Name = "Column" + number;
            return column;
        }

        public IEnumerator<ListColumn> GetEnumerator() => table.columns.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ListColumn
    {
        private readonly ListObject table;
        internal ListColumn(ListObject table) { this.table = table; }

        /// <summary>The live 1-based position in the table; 0 once the column or its table is deleted.</summary>
        public int Index => table.Deleted ? 0 : table.columns.IndexOf(this) + 1;
        private int SheetColumn => table.C1 + Index - 1;

        public string Name
        {
            get { return Index == 0 ? null : Convert.ToString(table.Sheet.CellAt(table.R1, SheetColumn, false)?.Value); }
            set { table.Sheet.CellAt(table.R1, SheetColumn, true).Value = value; }
        }

        public Range Range => new CellRange(table.Sheet, table.R1, SheetColumn, table.R2, SheetColumn);
        public Range DataBodyRange => table.R2 > table.R1 ? new CellRange(table.Sheet, table.R1 + 1, SheetColumn, table.R2, SheetColumn) : null;

        public void Delete() { table.Sheet.Shift(false, SheetColumn, table.R1, table.R2, -1); }
    }

    public partial class ListRows
    {
        private readonly ListObject table;
        internal ListRows(ListObject table) { this.table = table; }

        public int Count => table.R2 - table.R1;

        /// <summary>Inserts an empty row at the bottom.</summary>
        public void Add(object Position)
        {
            // Position is ignored here, unlike Excel, which inserts the row at that 1-based
            // position in the table.
            int row = table.R1 + Count + 1;
            table.Sheet.Shift(true, row, table.C1, table.C2, 1, table);
            table.R2++;
        }
    }

    /// <summary>The stand-in keeps no filter or sort of its own: there is nothing to hide or reorder.</summary>
    public partial class AutoFilter
    {
        public void ShowAllData() { }
        public void ApplyFilter() { }
    }

    public partial class Sort
    {
        /// <summary>
        /// Apply leaves every row where it is, while Excel reorders the range by its sort fields.
        /// </summary>
        public void Apply() { }
    }
}
