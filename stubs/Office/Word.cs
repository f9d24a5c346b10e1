// Stand-in for Word (Microsoft.Office.Interop.Word): in-memory documents of text, content controls, tables, pictures and fields, saved as JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveOptions { wdDoNotSaveChanges = 0 }
    public enum WdSaveFormat { wdFormatDocumentDefault = 16 }
    public enum WdContentControlType { wdContentControlRichText = 0, wdContentControlText = 1, wdContentControlPicture = 2 }
    public enum WdCollapseDirection { wdCollapseEnd = 0 }
    public enum WdInformation { wdWithInTable = 12 }
    public enum WdDefaultTableBehavior { wdWord9TableBehavior = 1 }
    public enum WdAutoFitBehavior { wdAutoFitWindow = 2 }
    public enum WdMailMergeMainDocType { wdNotAMergeDocument = -1, wdFormLetters = 0 }
    public enum WdMailMergeDestination { wdSendToNewDocument = 0 }
    public enum WdWordDialog { wdDialogFileNew = 79 }
    public enum WdBuiltInProperty { wdPropertyTitle = 1 }
    public enum WdInternationalIndex { wdListSeparator = 17 }
    public enum WdWindowState { wdWindowStateMaximize = 1, wdWindowStateMinimize = 2 }
    public enum WdLanguageID { }

    public delegate void ApplicationEvents4_DocumentChangeEventHandler();
    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_WindowSelectionChangeEventHandler(Selection Sel);

    /// <summary>Word itself: its documents, the active one, and the events it raises when they open, change, close or get a new selection.</summary>
    public class Application
    {
        internal DocFile Clipboard;
        public Application() { Documents = new Documents(this); Dialogs = new Dialogs(this); }

        public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event ApplicationEvents4_WindowSelectionChangeEventHandler WindowSelectionChange;

        public Documents Documents { get; }
        public Dialogs Dialogs { get; }
        public International International { get; } = new International();
        public Document ActiveDocument { get; private set; }
        public Selection Selection => ActiveDocument?.Selection;
        /// <summary>
        /// Only stored here: turning it off holds back no redrawing, as it would in Word.
        /// </summary>
        public bool ScreenUpdating { get; set; } = true;
        /// <summary>
        /// Always "16.0" here; Word reports the version of the Word that is running.
        /// </summary>
        public string Version => "16.0";
        public WdWindowState WindowState { get; set; } = WdWindowState.wdWindowStateMaximize;

        internal void Opened(Document doc)
        {
            Documents.list.Add(doc);
            DocumentOpen?.Invoke(doc);
            if (Documents.list.Contains(doc)) doc.Activate();
        }
        internal void Activated(Document doc) { ActiveDocument = doc; DocumentChange?.Invoke(); }
        internal void SelectionChanged(Document doc) { if (doc == ActiveDocument) WindowSelectionChange?.Invoke(doc.Selection); }

        internal void Closing(Document doc)
        {
            bool cancel = false;
            DocumentBeforeClose?.Invoke(doc, ref cancel);
            if (cancel) return;
            Documents.list.Remove(doc);
            if (ActiveDocument == doc) Activated(Documents.list.LastOrDefault());
        }
    }

    public class Documents : IEnumerable<Document>
    {
        private readonly Application app;
        internal readonly List<Document> list = new List<Document>();
        internal Documents(Application app) { this.app = app; }

        public int Count => list.Count;

        /// <summary>Reads a document in this stand-in's JSON format; it becomes the active document.</summary>
        public Document Open(object FileName)
        {
            string path = Path.GetFullPath(FileName.ToString());
            var doc = new Document(app, path);
            doc.Load(JsonConvert.DeserializeObject<DocFile>(File.ReadAllText(path)));
            app.Opened(doc);
            return doc;
        }

        /// <summary>A new document, holding the template's content when one is given (a file of this stand-in's format).</summary>
        internal Document Add(string template = null)
        {
            // The number counts the documents open now, so closing Document1 of two and then
            // adding one gives a second "Document2"; Word keeps counting up within a session.
            var doc = new Document(app, "Document" + (list.Count + 1));
            if (template != null) doc.Load(JsonConvert.DeserializeObject<DocFile>(File.ReadAllText(template)));
            app.Opened(doc);
            return doc;
        }

        public IEnumerator<Document> GetEnumerator() => list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Dialogs
    {
        private readonly Application app;
        internal Dialogs(Application app) { this.app = app; }
        public Dialog this[WdWordDialog Index] => new Dialog(app, Index);
        /// <summary>The template the user picks in File New; null picks the blank document.</summary>
        public string FileNewTemplate { get; set; }
        /// <summary>Whether the user cancels File New.</summary>
        public bool FileNewCancelled { get; set; }
    }

    /// <summary>Word's built-in dialogs; File New stands in for choosing the template (Dialogs.FileNewTemplate) and confirming (-1) or cancelling (0).</summary>
    public class Dialog
    {
        private readonly Application app;
        private readonly WdWordDialog type;
        internal Dialog(Application app, WdWordDialog type) { this.app = app; this.type = type; }

        public int Show(ref object TimeOut)
        {
            // TimeOut is ignored, and any dialog other than File New returns 0 without showing
            // anything; Word displays the dialog and returns the button the user chose.
            if (type != WdWordDialog.wdDialogFileNew || app.Dialogs.FileNewCancelled) return 0;
            app.Documents.Add(app.Dialogs.FileNewTemplate);
            return -1;
        }
    }

    public class International
    {
        /// <summary>
        /// The index is ignored: every index gives the current culture's list separator, where Word
        /// gives the setting that the index names.
        /// </summary>
        public object this[WdInternationalIndex Index] => CultureInfo.CurrentCulture.TextInfo.ListSeparator;
    }

    public interface _Document
    {
        void Close(object SaveChanges = null);
    }

    public class Window { public View View { get; } = new View(); }
    public class View { public bool ShowFieldCodes { get; set; } }

    /// <summary>
    /// A document: one text of characters in which content controls sit between two marker
    /// characters, table cells end with "\r\a", a picture is one character and a field is
    /// "\u0013code\u0014result\u0015". Every Range, content control, cell, picture and field follows
    /// the edits, as Word keeps them.
    /// </summary>
    public class Document : _Document
    {
        internal const char OPEN = '\uE000', CLOSE = '\uE001', PIC = '\uE002', FIELD = '\u0013', SEP = '\u0014', FIELDEND = '\u0015';
        internal readonly StringBuilder text = new StringBuilder(), hidden = new StringBuilder();
        private readonly List<WeakReference<Range>> ranges = new List<WeakReference<Range>>();
        internal readonly List<ContentControl> controls = new List<ContentControl>();
        internal readonly List<Table> tables = new List<Table>();
        internal readonly List<InlineShape> pictures = new List<InlineShape>();
        internal readonly List<Field> fields = new List<Field>();
        internal int languageId;

        internal Document(Application app, string fullName)
        {
            Application = app;
            FullName = fullName;
            Selection = new Selection(this);
            MailMerge = new MailMerge(this);
        }

        public Application Application { get; }
        public string FullName { get; private set; }
        public string Name => Path.GetFileName(FullName);
        public Window ActiveWindow { get; } = new Window();
        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();
        private readonly DocumentProperties custom = new DocumentProperties(), builtIn = new DocumentProperties();
        public dynamic CustomDocumentProperties => custom;
        public dynamic BuiltInDocumentProperties => builtIn;
        public bool FormsDesign { get; private set; }
        public MailMerge MailMerge { get; }
        internal Selection Selection { get; }
        public Range Content => Range();
        /// <summary>
        /// Only the main text is given here; Word also gives a range for each header, footer,
        /// footnote or other story the document has.
        /// </summary>
        public IEnumerable<Range> StoryRanges => new[] { Content };
        public Tables Tables => Content.Tables;
        public InlineShapes InlineShapes => Content.InlineShapes;

        public Range Range(object Start = null, object End = null)
            => new Range(this, Start is int s ? s : 0, End is int e ? e : text.Length);

        public void ToggleFormsDesign() { FormsDesign = !FormsDesign; }

        internal void Activate() { Application.Activated(this); }

        public void Save() { File.WriteAllText(FullName, JsonConvert.SerializeObject(ToFile(), Formatting.Indented)); }

        /// <summary>A name without a folder goes to the current folder, and one without an extension gets ".docx", as Word does.</summary>
        public void SaveAs2(object FileName, object FileFormat = null)
        {
            string path = Path.GetFullPath(FileName.ToString());
            // FileFormat is ignored and the file is always this JSON, even under a .docx name.
            FullName = Path.HasExtension(path) ? path : path + ".docx";
            Save();
        }

        public void Close(object SaveChanges = null)
        {
            // SaveChanges is ignored and nothing is saved; Word saves, discards or asks according
            // to it.
            Application.Closing(this);
        }

        internal Range Track(Range r) { ranges.Add(new WeakReference<Range>(r)); return r; }

        /// <summary>
        /// Replaces [a, b) with s and moves every range after it. Text inserted where a range starts
        /// goes inside it, unless before is set (rows, tables) or the range is the caret; where a
        /// range ends it goes inside it too, unless the range ends on a control's or a cell's end.
        /// </summary>
        internal void Edit(int a, int b, string s, bool before = false)
        {
            int n = s.Length, d = n - (b - a);
            bool closing = a > 0 && (text[a - 1] == CLOSE || text[a - 1] == '\a');
            text.Remove(a, b - a).Insert(a, s);
            hidden.Remove(a, b - a).Insert(a, new string('0', n));
            ranges.RemoveAll(w => !w.TryGetTarget(out _));
            foreach (var w in ranges.ToList())
            {
                if (!w.TryGetTarget(out Range r)) continue;
                if (a == b)
                {
                    bool push = r.caret && r.start == r.end;
                    if (r.start > a || r.start == a && (before || push)) r.start += n;
                    if (r.end > a || r.end == a && (push || !before && !closing)) r.end += n;
                }
                else
                {
                    r.start = r.start <= a ? r.start : r.start >= b ? r.start + d : a;
                    r.end = r.end <= a ? r.end : r.end >= b ? r.end + d : a + n;
                }
                if (r.end < r.start) r.end = r.start;
            }
            if (b == a) return;
            int len = text.Length;
            controls.RemoveAll(c => c.inner.start < 1 || c.inner.end >= len || text[c.inner.start - 1] != OPEN || text[c.inner.end] != CLOSE);
            pictures.RemoveAll(p => p.at.start >= len || text[p.at.start] != PIC);
            fields.RemoveAll(f => f.code.start < 1 || text[f.code.start - 1] != FIELD);
            foreach (Table t in tables)
                t.rows.RemoveAll(row => row.cells.Any(c => c.range.end - c.range.start < 2 || text[c.range.end - 1] != '\a'));
            tables.RemoveAll(t => t.rows.Count == 0);
        }

        /// <summary>The end of a range's content: a cell's "\r\a" end stays when the content is replaced.</summary>
        internal int ContentEnd(int s, int e)
            => e - s >= 2 && text[e - 1] == '\a' && text[e - 2] == '\r' && tables.Any(t => t.rows.Any(r => r.cells.Any(c => c.range.end == e))) ? e - 2 : e;

        internal string TextOf(int s, int e)
            => new string(text.ToString(s, e - s).Where(ch => ch != OPEN && ch != CLOSE && ch != PIC).ToArray());

        internal IEnumerable<Cell> Cells => tables.SelectMany(t => t.rows).SelectMany(r => r.cells);

        /// <summary>The part [s, e) with its controls, tables, pictures and fields, positions counted from s.</summary>
        internal DocFile Extract(int s, int e)
        {
            var f = new DocFile { text = text.ToString(s, e - s) };
            for (int i = s; i < e; i++)
                if (hidden[i] == '1') { int j = i; while (j < e && hidden[j] == '1') j++; f.hidden.Add(new[] { i - s, j - s }); i = j; }
            foreach (var c in controls.Where(c => c.inner.start - 1 >= s && c.inner.end < e).OrderBy(c => c.inner.start))
                f.contentControls.Add(new CcFile { start = c.inner.start - s, end = c.inner.end - s, tag = c.Tag, title = c.Title, placeholder = c.PlaceholderText, type = c.Type });
            foreach (var t in tables.Where(t => t.Start >= s && t.End <= e).OrderBy(t => t.Start))
                f.tables.Add(t.rows.Select(r => r.cells.Select(c => new[] { c.range.start - s, c.range.end - s }).ToArray()).ToArray());
            foreach (var p in pictures.Where(p => p.at.start >= s && p.at.start < e))
                f.pictures.Add(new PicFile { pos = p.at.start - s, width = p.Width, height = p.Height, originalWidth = p.originalWidth, originalHeight = p.originalHeight, data = p.data });
            foreach (var fl in fields.Where(fl => fl.code.start - 1 >= s && fl.code.start <= e))
                f.fields.Add(new[] { fl.code.start - s, fl.code.end - s });
            return f;
        }

        /// <summary>Inserts a part made by Extract at a.</summary>
        internal void Insert(int a, DocFile f)
        {
            Edit(a, a, f.text);
            foreach (var h in f.hidden) for (int i = h[0]; i < h[1]; i++) hidden[a + i] = '1';
            foreach (var c in f.contentControls)
                controls.Add(new ContentControl(new Range(this, a + c.start, a + c.end)) { Tag = c.tag, Title = c.title, PlaceholderText = c.placeholder, Type = c.type });
            foreach (var t in f.tables)
            {
                var table = new Table(this);
                foreach (var r in t) table.AddRow(r.Select(c => new Range(this, a + c[0], a + c[1])));
                tables.Add(table);
            }
            foreach (var p in f.pictures)
                pictures.Add(new InlineShape(new Range(this, a + p.pos, a + p.pos + 1), p.data, p.originalWidth, p.originalHeight) { Width = p.width, Height = p.height });
            foreach (var fl in f.fields) fields.Add(new Field(new Range(this, a + fl[0], a + fl[1])));
        }

        internal void Load(DocFile f)
        {
            Insert(0, f);
            foreach (string xml in f.customXml) CustomXMLParts.Add(xml);
            foreach (var p in f.properties) custom.Add(p.Key, false, MsoDocProperties.msoPropertyTypeString, p.Value);
            foreach (var p in f.builtInProperties) builtIn[p.Key] = p.Value;
            FormsDesign = f.formsDesign;
            languageId = f.languageId;
            MailMerge.MainDocumentType = f.mailMerge.mainDocumentType;
            MailMerge.Destination = f.mailMerge.destination;
            MailMerge.DataSource = f.mailMerge.dataSource;
            MailMerge.HeaderRecord = f.mailMerge.header;
        }

        internal DocFile ToFile()
        {
            DocFile f = Extract(0, text.Length);
            f.customXml = CustomXMLParts.Select(p => p.XML).ToList();
            f.properties = custom.ToDictionary(p => p.Name, p => p.Value);
            f.builtInProperties = builtIn.ToDictionary(p => p.Name, p => p.Value);
            f.formsDesign = FormsDesign;
            f.languageId = languageId;
            f.mailMerge = new MailMergeFile { mainDocumentType = MailMerge.MainDocumentType, destination = MailMerge.Destination, dataSource = MailMerge.DataSource, header = MailMerge.HeaderRecord };
            return f;
        }
    }

    /// <summary>A stretch [Start, End) of a document's text that follows the document's edits.</summary>
    public class Range
    {
        internal readonly Document doc;
        internal int start, end;
        internal bool caret;

        internal Range(Document doc, int start, int end)
        {
            this.doc = doc;
            this.start = Math.Max(0, Math.Min(start, doc.text.Length));
            this.end = Math.Max(this.start, Math.Min(end, doc.text.Length));
            doc.Track(this);
        }

        public int Start { get { return start; } set { start = Math.Max(0, Math.Min(value, doc.text.Length)); if (end < start) end = start; } }
        public int End { get { return end; } set { end = Math.Max(0, Math.Min(value, doc.text.Length)); if (start > end) start = end; } }

        /// <summary>The text, markers left out; setting it replaces the content (a cell keeps its end) and the range covers the new text.</summary>
        public string Text
        {
            get { return doc.TextOf(start, end); }
            set
            {
                int ce = doc.ContentEnd(start, end), keep = end - ce, a = start;
                value = value ?? "";
                doc.Edit(a, ce, value);
                start = a;
                end = a + value.Length + keep;
            }
        }

        public ContentControls ContentControls => new ContentControls(this);
        public Tables Tables => new Tables(this);
        public InlineShapes InlineShapes => new InlineShapes(this);
        public Fields Fields => new Fields(doc.fields.Where(f => f.code.start - 1 >= start && f.code.start - 1 < Math.Max(end, start + 1)).OrderBy(f => f.code.start).ToList());
        public Cells Cells => new Cells(doc.Cells.Where(Touches).OrderBy(c => c.range.start).ToList());
        /// <summary>
        /// Always empty here; Word gives the shapes anchored in the range.
        /// </summary>
        public List<Shape> ShapeRange => new List<Shape>();
        public Font Font => new Font(this);
        /// <summary>
        /// One language for the whole document: setting it through any range changes it for every
        /// range, where Word sets it on that range's text only.
        /// </summary>
        public WdLanguageID LanguageID { get { return (WdLanguageID)doc.languageId; } set { doc.languageId = (int)value; } }
        public RangeInformation Information => new RangeInformation(this);
        public dynamic get_Information(WdInformation Type) => Information[Type];

        internal bool Touches(Cell c) => c.range.start < Math.Max(end, start + 1) && c.range.end > start;

        /// <summary>
        /// Direction is ignored and the range always collapses to its end; Word collapses to the
        /// start by default and to the end only for wdCollapseEnd.
        /// </summary>
        public void Collapse(object Direction)
        {
            start = end;
        }

        public void InsertAfter(string Text)
        {
            int s = start, e = end;
            doc.Edit(e, e, Text);
            start = s;
            end = e + Text.Length;
        }

        public void InsertParagraph() { Text = "\r"; }

        /// <summary>Inserts an HTML file's text in place of the range, its markup left out.</summary>
        public void InsertFile(string FileName)
        {
            Text = System.Net.WebUtility.HtmlDecode(Regex.Replace(File.ReadAllText(FileName), "<[^>]*>", ""));
        }

        public void Copy() { doc.Application.Clipboard = doc.Extract(start, doc.ContentEnd(start, end)); }

        /// <summary>Replaces the content with what Copy took, controls, pictures and fields included.</summary>
        public void Paste()
        {
            DocFile part = doc.Application.Clipboard;
            int a = start, e = doc.ContentEnd(start, end), keep = end - e;
            doc.Edit(a, e, "");
            doc.Insert(a, part);
            start = a;
            end = a + part.text.Length + keep;
        }

        public void Select() { doc.Selection.Set(start, end); }
    }

    public class RangeInformation
    {
        private readonly Range range;
        internal RangeInformation(Range range) { this.range = range; }
        /// <summary>
        /// Type is ignored: every kind of information answers whether the range starts inside a
        /// table.
        /// </summary>
        public object this[WdInformation Type] => range.doc.tables.Any(t => t.Start <= range.start && range.start < t.End);
    }

    public class Font
    {
        private readonly Range range;
        internal Font(Range range) { this.range = range; }

        /// <summary>1 when all the range is hidden, 0 when none is, 9999999 (undefined) when mixed.</summary>
        public int Hidden
        {
            get
            {
                string h = range.doc.hidden.ToString(range.start, range.end - range.start);
                return h.All(c => c == '1') ? 1 : h.All(c => c == '0') ? 0 : 9999999;
            }
            set { for (int i = range.start; i < range.end; i++) range.doc.hidden[i] = value != 0 ? '1' : '0'; }
        }
    }

    /// <summary>The caret or the selected stretch of the active window.</summary>
    public class Selection
    {
        private readonly Document doc;
        private readonly Range at;
        internal Selection(Document doc) { this.doc = doc; at = new Range(doc, 0, 0) { caret = true }; }

        public Range Range => new Range(doc, at.start, at.end);
        public void Select() { }

        internal void Set(int s, int e)
        {
            at.start = s;
            at.end = e;
            doc.Application.SelectionChanged(doc);
        }

        public void TypeParagraph()
        {
            int a = at.start;
            doc.Edit(a, at.end, "\r");
            Set(a + 1, a + 1);
        }

        /// <summary>Adds rows below the last selected table row, with as many cells as it.</summary>
        public void InsertRowsBelow(object NumRows)
        {
            Row row = doc.tables.SelectMany(t => t.rows).Where(r => r.cells.Any(at.Touches)).LastOrDefault();
            row?.Table.InsertRows(row.Index, Convert.ToInt32(NumRows), row.cells.Count);
        }
    }

    public class ContentControl
    {
        internal readonly Range inner;
        internal ContentControl(Range inner) { this.inner = inner; }

        public string Tag { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Internal here, so callers cannot read a control's type, as Word's public Type allows.
        /// </summary>
        internal WdContentControlType Type { get; set; }
        internal string PlaceholderText { get; set; }
        public Range Range => new Range(inner.doc, inner.start, inner.end);

        /// <summary>
        /// BuildingBlock and Range are ignored; only Text is kept, as a string.
        /// </summary>
        public void SetPlaceholderText(object BuildingBlock, object Range, object Text) { PlaceholderText = Text?.ToString(); }
    }

    public class ContentControls : IEnumerable<ContentControl>
    {
        private readonly Range range;
        internal ContentControls(Range range) { this.range = range; }

        private List<ContentControl> Items
            => range.doc.controls.Where(c => c.inner.start - 1 >= range.start && c.inner.end < range.end).OrderBy(c => c.inner.start).ToList();

        public int Count => Items.Count;

        /// <summary>Wraps the range (a cell's content only) in a new control.</summary>
        public ContentControl Add(WdContentControlType Type, ref object Range)
        {
            Range r = range;
            Document doc = r.doc;
            int s = r.start, e = doc.ContentEnd(r.start, r.end);
            doc.Edit(e, e, Document.CLOSE.ToString());
            doc.Edit(s, s, Document.OPEN.ToString());
            var control = new ContentControl(new Range(doc, s + 1, e + 1)) { Type = Type };
            doc.controls.Add(control);
            return control;
        }

        public IEnumerator<ContentControl> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Tables : IEnumerable<Table>
    {
        private readonly Range range;
        internal Tables(Range range) { this.range = range; }

        private List<Table> Items
            => range.doc.tables.Where(t => t.Start < Math.Max(range.end, range.start + 1) && t.End > range.start).OrderBy(t => t.Start).ToList();

        public Table this[int Index] => Items[Index - 1];

        /// <summary>A table of empty cells in place of the range.</summary>
        public Table Add(Range Range, int NumRows, int NumColumns, object DefaultTableBehavior = null, object AutoFitBehavior = null)
        {
            // DefaultTableBehavior and AutoFitBehavior are ignored; Word applies them to the new
            // table.
            Document doc = Range.doc;
            int a = Range.start;
            if (Range.end > a) doc.Edit(a, Range.end, "");
            var table = new Table(doc);
            doc.tables.Add(table);
            table.InsertRows(0, NumRows, NumColumns, a);
            return table;
        }

        public IEnumerator<Table> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Table
    {
        internal readonly Document doc;
        internal readonly List<Row> rows = new List<Row>();
        internal Table(Document doc) { this.doc = doc; }

        internal int Start => rows[0].cells[0].range.start;
        internal int End => rows.Last().cells.Last().range.end;

        public Range Range => new Range(doc, Start, End);
        public Rows Rows => new Rows(this);
        public Cell Cell(int Row, int Column) => rows[Row - 1].cells[Column - 1];

        internal void AddRow(IEnumerable<Range> cells, int index = -1)
        {
            var row = new Row(this);
            row.cells.AddRange(cells.Select(r => new Cell(row, r)));
            rows.Insert(index < 0 ? rows.Count : index, row);
        }

        /// <summary>Inserts count rows of empty cells after the first index rows (at position a for a new table).</summary>
        internal void InsertRows(int index, int count, int columns, int a = -1)
        {
            if (a < 0) a = index == 0 ? Start : rows[index - 1].cells.Last().range.end;
            doc.Edit(a, a, string.Concat(Enumerable.Repeat("\r\a", count * columns)), true);
            for (int i = 0; i < count; i++)
                AddRow(Enumerable.Range(0, columns).Select(j => new Range(doc, a + 2 * (i * columns + j), a + 2 * (i * columns + j) + 2)), index + i);
        }
    }

    public class Rows : IEnumerable<Row>
    {
        private readonly Table table;
        internal Rows(Table table) { this.table = table; }

        public int Count => table.rows.Count;
        public Row this[int Index] => table.rows[Index - 1];
        public Row Add() { table.InsertRows(table.rows.Count, 1, table.rows.Last().cells.Count); return table.rows.Last(); }

        public IEnumerator<Row> GetEnumerator() => table.rows.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Row
    {
        internal readonly List<Cell> cells = new List<Cell>();
        internal Row(Table table) { Table = table; }

        internal Table Table { get; }
        public int Index => Table.rows.IndexOf(this) + 1;
        public Range Range => new Range(Table.doc, cells[0].range.start, cells.Last().range.end);
        public Cells Cells => new Cells(cells);
        public void Select() { Range.Select(); }
        public void Delete() { Table.doc.Edit(cells[0].range.start, cells.Last().range.end, ""); }
    }

    public class Cell
    {
        internal readonly Range range;
        private readonly Row row;
        internal Cell(Row row, Range range) { this.row = row; this.range = range; }

        public Range Range => new Range(range.doc, range.start, range.end);
        public int ColumnIndex => row.cells.IndexOf(this) + 1;
    }

    public class Cells : IEnumerable<Cell>
    {
        private readonly List<Cell> items;
        internal Cells(List<Cell> items) { this.items = items; }
        public Cell this[int Index] => items[Index - 1];
        public IEnumerator<Cell> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A picture in the text; it keeps the file's bytes, its own size and its size as shown, in points.</summary>
    public class InlineShape
    {
        internal readonly Range at;
        internal readonly string data;
        internal readonly float originalWidth, originalHeight;

        internal InlineShape(Range at, string data, float originalWidth, float originalHeight)
        {
            this.at = at; this.data = data; this.originalWidth = originalWidth; this.originalHeight = originalHeight;
            Width = originalWidth; Height = originalHeight;
        }

        public float Width { get; set; }
        public float Height { get; set; }
        public float ScaleWidth { get { return originalWidth == 0 ? 100 : 100 * Width / originalWidth; } set { Width = originalWidth * value / 100; } }
        public float ScaleHeight { get { return originalHeight == 0 ? 100 : 100 * Height / originalHeight; } set { Height = originalHeight * value / 100; } }
        public void Delete() { at.doc.Edit(at.start, at.end, ""); }
    }

    public class InlineShapes
    {
        private readonly Range range;
        internal InlineShapes(Range range) { this.range = range; }

        private List<InlineShape> Items => range.doc.pictures.Where(p => p.at.start >= range.start && p.at.start < range.end).OrderBy(p => p.at.start).ToList();
        public int Count => Items.Count;
        public InlineShape this[int Index] => Items[Index - 1];

        /// <summary>Puts the picture file in place of the range (its content, in a cell).</summary>
        public InlineShape AddPicture(string FileName, object LinkToFile, object SaveWithDocument, object Range)
        {
            // LinkToFile and SaveWithDocument are ignored: the picture's bytes are always kept in
            // the document.
            Range r = Range as Range ?? range;
            Document doc = r.doc;
            byte[] bytes = File.ReadAllBytes(FileName);
            float w, h;
            using (var image = System.Drawing.Image.FromStream(new MemoryStream(bytes)))
            {
                w = image.Width * 72f / image.HorizontalResolution;
                h = image.Height * 72f / image.VerticalResolution;
            }
            int a = r.start;
            doc.Edit(a, doc.ContentEnd(r.start, r.end), Document.PIC.ToString());
            var shape = new InlineShape(new Range(doc, a, a + 1), Convert.ToBase64String(bytes), w, h);
            doc.pictures.Add(shape);
            return shape;
        }
    }

    public class Field
    {
        internal readonly Range code;
        internal Field(Range code) { this.code = code; }
        /// <summary>The field's code, between its begin and separator characters.</summary>
        public Range Code => new Range(code.doc, code.start, code.end);
    }

    public class Fields : IEnumerable<Field>
    {
        private readonly List<Field> items;
        internal Fields(List<Field> items) { this.items = items; }
        public Field this[int Index] => items[Index - 1];
        /// <summary>Field results are not computed by this stand-in; merge fields show their name.</summary>
        public int Update() => 0;
        public IEnumerator<Field> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Shape { public TextFrame TextFrame { get; } = new TextFrame(); }
    public class TextFrame { public Range TextRange { get; set; } }

    /// <summary>The document's mail merge: its type, destination, data source file and header, and merge fields.</summary>
    public class MailMerge
    {
        private readonly Document doc;
        internal MailMerge(Document doc) { this.doc = doc; Fields = new MailMergeFields(doc); }

        public WdMailMergeMainDocType MainDocumentType { get; set; } = WdMailMergeMainDocType.wdNotAMergeDocument;
        public WdMailMergeDestination Destination { get; set; }
        public MailMergeFields Fields { get; }
        /// <summary>
        /// A file name here, where Word's DataSource is an object describing the attached source.
        /// </summary>
        public string DataSource { get; internal set; }
        internal string HeaderRecord { get; set; }

        /// <summary>Writes a data source document holding a table of the header row and one empty row, and attaches it.</summary>
        public void CreateDataSource(object Name, object HeaderRecord)
        {
            string[] header = HeaderRecord.ToString().Split(new[] { doc.Application.International[WdInternationalIndex.wdListSeparator].ToString() }, StringSplitOptions.None);
            var source = new Document(doc.Application, Path.GetFullPath(Name.ToString()));
            Table table = source.Tables.Add(source.Content, 2, header.Length);
            for (int i = 0; i < header.Length; i++) table.Cell(1, i + 1).Range.Text = header[i];
            source.Save();
            DataSource = source.FullName;
            this.HeaderRecord = HeaderRecord.ToString();
            if (MainDocumentType == WdMailMergeMainDocType.wdNotAMergeDocument) MainDocumentType = WdMailMergeMainDocType.wdFormLetters;
        }
    }

    public class MailMergeFields
    {
        private readonly Document doc;
        internal MailMergeFields(Document doc) { this.doc = doc; }

        /// <summary>A MERGEFIELD in place of the range, showing «Name».</summary>
        public Field Add(Range Range, string Name)
        {
            int a = Range.start;
            string code = " MERGEFIELD " + Name + " ";
            doc.Edit(a, Range.end, Document.FIELD + code + Document.SEP + "«" + Name + "»" + Document.FIELDEND);
            var field = new Field(new Range(doc, a + 1, a + 1 + code.Length));
            doc.fields.Add(field);
            return field;
        }
    }

    /// <summary>The JSON file format of this stand-in, also the clipboard's: the text with its markers, and the positions of what sits in it.</summary>
    internal class DocFile
    {
        public string text = "";
        public List<int[]> hidden = new List<int[]>();
        public List<CcFile> contentControls = new List<CcFile>();
        public List<int[][][]> tables = new List<int[][][]>();
        public List<PicFile> pictures = new List<PicFile>();
        public List<int[]> fields = new List<int[]>();
        public List<string> customXml = new List<string>();
        public Dictionary<string, object> properties = new Dictionary<string, object>();
        public Dictionary<string, object> builtInProperties = new Dictionary<string, object>();
        public bool formsDesign;
        public int languageId;
        public MailMergeFile mailMerge = new MailMergeFile();
    }

    internal class CcFile
    {
        public int start, end;
        public string tag, title, placeholder;
        [JsonConverter(typeof(StringEnumConverter))] public WdContentControlType type = WdContentControlType.wdContentControlText;
    }

    internal class PicFile { public int pos; public float width, height, originalWidth, originalHeight; public string data; }

    internal class MailMergeFile
    {
        [JsonConverter(typeof(StringEnumConverter))] public WdMailMergeMainDocType mainDocumentType = WdMailMergeMainDocType.wdNotAMergeDocument;
        [JsonConverter(typeof(StringEnumConverter))] public WdMailMergeDestination destination;
        public string dataSource, header;
    }
}
