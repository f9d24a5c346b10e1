/*
 * Drives the Excel add-in through its host against a server started for each test. The host takes
 * text commands ("click", "save", "activate") and answers with text. The data source form is
 * filled through its own controls, and each test then checks the resulting table, sheet name and
 * ribbon state. Every action that can open a window goes through run. Run answers message boxes,
 * records their texts and fills a data source form once. Each test sets host through start, and
 * the read helpers all look at the single table on the active sheet.
 */
using EldeDex;
using EldeDex.Host;
using NordeVan.Administration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using MenuItem = EldeDex.MenuItem;

namespace Enterprise.Tests
{
    /// <summary>
    /// The Excel add-in's data jobs, run from the host against the server stand-in: the data source form,
    /// refresh, paging, a saved workbook opened again, classic report content and an embedded document.
    /// </summary>
    public class ExcelDataTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own server
        /// and settings folder.
        /// </summary>
        private readonly X3Server.Server server = TestEnvironment.StartServer();
        private readonly string folder = TestEnvironment.NewSettingsFolder();
        /// <summary>
        /// Holds every message box text that run has seen. The list is never cleared, so after one
        /// message box every later run in the same test fails its empty check too.
        /// </summary>
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// Set by start in each test, and set again when a saved workbook is opened anew.
        /// </summary>
        private ExcelHost host;

        public void Dispose()
        {
            // Stops this test's server.
            server.Dispose();
        }

        /// <summary>A copy of an example workbook in the test's folder, its server being the stand-in.</summary>
        private string copyOf(string example) => TestEnvironment.CopyOfExample(example, folder, server.BaseUrl);

        /// <summary>Runs the action as the user would, filling the data source form it opens and answering no message box.</summary>
        private void run(Action action, Action<ExcelDatasourceForm> fill = null)
        {
            // Holds the forms already filled. Add returns false for a form already in the set, so
            // a data source form gets its fill and OK click only once.
            var filled = new HashSet<Form>();
            TestEnvironment.WithForms(action, form =>
            {
                // A non-null text marks a message box: it is recorded, closed with OK and reported
                // as dealt with (true).
                string text = TestEnvironment.MessageBoxText(form);
                if (text != null)
                {
                    messages.Add(text);
                    form.DialogResult = DialogResult.OK;
                    return true;
                }
                // Returns false for forms left alone: any form that is not the data source form,
                // any form when no fill was given, or a form already filled.
                if (!(form is ExcelDatasourceForm) || fill == null || !filled.Add(form))
                    return false;
                fill((ExcelDatasourceForm)form);
                // After the fill, OK is clicked as the user would, so the form takes the choices.
                TestEnvironment.Find<Button>(form, "okButton").PerformClick();
                return true;
            });
            // Checked after the action has finished, so any message box during it fails the test.
            Assert.Empty(messages);
        }

        private ExcelHost start(string file)
        {
            var started = new ExcelHost();
            // Start runs inside run so that any form it opens is handled.
            run(() => started.Start(file));
            return started;
        }

        private void click(string button, Action<ExcelDatasourceForm> fill = null)
        {
            string said = null;
            // Execute runs inside run, so a data source form opened by the click gets the fill. A
            // button press is expected to answer "clicked " plus the button name.
            run(() => said = host.Execute("click " + button), fill);
            Assert.Equal("clicked " + button, said);
        }

        private static void select<T>(Control form, string combo, Func<T, bool> match)
        {
            ComboBox box = TestEnvironment.Find<ComboBox>(form, combo);
            // FindIndex gives -1 when no item matches, and SelectedIndex -1 leaves the combo with
            // nothing picked.
            box.SelectedIndex = box.Items.Cast<T>().ToList().FindIndex(item => match(item));
        }

        private static IList<T> rows<T>(Control form, string grid)
        {
            // Returns the BindingSource's own list, so changes made to its items (such as Shown)
            // reach the form.
            return (IList<T>)((BindingSource)TestEnvironment.Find<DataGridView>(form, grid).DataSource).List;
        }

        /// <summary>
        /// As the user fills a row of a sort or filter grid (on its tab), cell by cell from the first: each cell is
        /// clicked into edit, then a combo cell gets the item of that title picked in its drop-down, a text cell the
        /// text typed, and a cell given null is left as it is. The last cell is left in edit, as when the user then clicks OK.
        /// </summary>
        private static void enter(Control form, string grid, int row, params string[] shown)
        {
            // The grid sits on a TabPage of a TabControl, and that tab is selected first, as the
            // user would open it.
            DataGridView view = TestEnvironment.Find<DataGridView>(form, grid);
            ((TabControl)view.Parent.Parent).SelectedTab = (TabPage)view.Parent;
            for (int column = 0; column < shown.Length; column++)
            {
                // Making the cell current and then calling BeginEdit(true) creates the cell's
                // EditingControl, which the next steps fill.
                view.CurrentCell = view[column, row];
                view.BeginEdit(true);
                // Used in the refresh test to keep a filter's field and operator and change only
                // its value.
                if (shown[column] == null)
                    continue;
                // FindStringExact gives -1 for a title that no item has, which picks nothing.
                if (view.EditingControl is ComboBox combo)
                    combo.SelectedIndex = combo.FindStringExact(shown[column]);
                else
                    view.EditingControl.Text = shown[column];
            }
        }

        /// <summary>The grid's rows as the user reads them, their cells' shown values separated by spaces, the empty last row left out.</summary>
        private static List<string> shownRows(Control form, string grid)
        {
            // Each row's cells are joined by their FormattedValue. For example, the row Status,
            // equal to, Open reads "Status equal to Open".
            return TestEnvironment.Find<DataGridView>(form, grid).Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow)
                .Select(row => string.Join(" ", row.Cells.Cast<DataGridViewCell>().Select(cell => cell.FormattedValue))).ToList();
        }

        /// <summary>The fields that the field drop-down of the grid's empty last row offers, opened and left with none picked.</summary>
        private static List<string> offered(Control form, string grid)
        {
            DataGridView view = TestEnvironment.Find<DataGridView>(form, grid);
            // A single null cell puts the field cell of the empty row in edit without picking
            // anything, so its drop-down exists to be read.
            enter(form, grid, view.NewRowIndex, (string)null);
            ComboBox combo = (ComboBox)view.EditingControl;
            // GetItemText gives each item's text as the combo shows it.
            return combo.Items.Cast<object>().Select(combo.GetItemText).ToList();
        }

        /// <summary>The source, with a filter and sorts (field and order each) added from the grids' empty last rows, and the fetch limit (0: fetch all).</summary>
        private static Action<ExcelDatasourceForm> choose(string endpoint, string entity, string[] filter = null, string[] sort = null, int fetchLimit = 1000)
        {
            // Only builds the fill; it runs when the form opens inside run.
            return form =>
            {
                select<EndpointEntity>(form, "endpointCombo", ep => ep._id == endpoint);
                select<MenuItem>(form, "sourceCombo", item => item.entity == entity);
                // The filter array is one row's cells in order: field, operator, value.
                if (filter != null)
                    enter(form, "filterGrid", TestEnvironment.Find<DataGridView>(form, "filterGrid").NewRowIndex, filter);
                // The sort array goes by pairs of field and order, one new row per pair. For
                // example, { "Amount", "Descending", "Order", "Ascending" } gives two rows.
                // NewRowIndex is read on each pass so that each pair goes to the grid's current
                // empty row.
                for (int i = 0; sort != null && i < sort.Length; i += 2)
                    enter(form, "sortGrid", TestEnvironment.Find<DataGridView>(form, "sortGrid").NewRowIndex, sort[i], sort[i + 1]);
                // A limit of 0 checks fetch all. A positive limit also sets the up-down. A
                // negative one leaves the box unchecked and the up-down as it was.
                TestEnvironment.Find<CheckBox>(form, "fetchAllCheckBox").Checked = fetchLimit == 0;
                if (fetchLimit > 0)
                    TestEnvironment.Find<NumericUpDown>(form, "fetchLimitUpDown").Value = fetchLimit;
            };
        }

        private Excel.Worksheet Sheet => host.Application.ActiveWorkbook.ActiveSheet;

        /// <summary>
        /// Single throws unless the active sheet has exactly one table.
        /// </summary>
        private Excel.ListObject Table => Sheet.ListObjects.Cast<Excel.ListObject>().Single();

        private List<string> Headers => Table.ListColumns.Cast<Excel.ListColumn>().Select(c => c.Name).ToList();

        /// <summary>The body cells of the table's column with that header, as text.</summary>
        private List<string> column(string header)
        {
            // Single throws unless exactly one column has that header.
            object value = Table.ListColumns.Cast<Excel.ListColumn>().Single(c => c.Name == header).DataBodyRange.Value;
            // A range of several cells gives an object[,], which Cast reads row by row. One cell
            // gives a single value. Convert.ToString turns an empty cell (null) into "".
            return value is object[,] cells ? cells.Cast<object>().Select(Convert.ToString).ToList() : new List<string> { Convert.ToString(value) };
        }

        /// <summary>
        /// The records group's label is where the add-in shows the record count or the page.
        /// </summary>
        private string RecordsLabel => ((Microsoft.Office.Tools.Ribbon.RibbonGroup)host.Control("recordsGroup")).Label;

        /// <summary>
        /// Lists the enabled pager buttons with the "fetchMoveTo" prefix cut. If only next and last
        /// are enabled the result is "Next Last", and if none are it is "".
        /// </summary>
        private string EnabledPager => string.Join(" ", new[] { "fetchMoveToFirst", "fetchMoveToPrevious", "fetchMoveToNext", "fetchMoveToLast" }
            .Where(name => ((Microsoft.Office.Tools.Ribbon.RibbonButton)host.Control(name)).Enabled).Select(name => name.Substring("fetchMoveTo".Length)));

        /// <summary>
        /// The Open orders by Amount descending, then Order ascending: 26 of them, matching the "26
        /// records" label.
        /// </summary>
        private static readonly string[] openByAmount = { "ORD0030", "ORD0024", "ORD0036", "ORD0042", "ORD0038", "ORD0001", "ORD0003", "ORD0012", "ORD0011",
            "ORD0004", "ORD0037", "ORD0033", "ORD0025", "ORD0043", "ORD0034", "ORD0017", "ORD0006", "ORD0016", "ORD0021", "ORD0040", "ORD0007", "ORD0009",
            "ORD0020", "ORD0041", "ORD0002", "ORD0014" };

        private void chooseOpenOrdersByAmount()
        {
            host = start(copyOf("Report.xlsx"));
            // The filter Status equal to Open, with two sorts, and the default limit of 1000.
            click("datasourceBtn", choose("ep-x3", "ORDERS", new[] { "Status", "equal to", "Open" }, new[] { "Amount", "Descending", "Order", "Ascending" }));
        }

        [Fact]
        public void DatasourceFormFillsTheSheetWithTheFilteredSortedRecords()
        {
            chooseOpenOrdersByAmount();

            // The datasource's name is given to both the table and its sheet.
            Assert.Equal("Sage.X3.DS.DEMO_ORDERS", Table.Name);
            Assert.Equal("Sage.X3.DS.DEMO_ORDERS", Sheet.Name);
            Assert.Equal(new[] { "Order", "Date", "Customer", "Status", "Amount", "Lines" }, Headers);
            Assert.Equal(openByAmount, column("Order"));
            Assert.All(column("Status"), status => Assert.Equal("Open", status));
            Assert.Equal("26 records", RecordsLabel);
        }

        [Fact]
        public void AWorkbookWithAChartSheetOpensAndTakesADatasource()
        {
            string file = copyOf("Report.xlsx");
            // The example workbook is read as text, and a chart sheet entry is put in before its
            // "activeSheet" key.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"activeSheet\"", "\"charts\": [ { \"name\": \"Chart1\" } ], \"activeSheet\""));
            host = start(file);

            click("datasourceBtn", choose("ep-x3", "ORDERS"));

            Assert.Equal("Sage.X3.DS.DEMO_ORDERS", Table.Name);
            // With no filter, all 45 orders fit under the default limit.
            Assert.Equal(45, column("Order").Count);
        }

        [Fact]
        public void RefreshFetchesAgainAndFollowsTheChangedFilter()
        {
            chooseOpenOrdersByAmount();
            // Excel's ListColumns count from 1, so this overwrites the Order column. Only a fetch
            // done again can bring the orders back.
            Table.ListColumns[1].DataBodyRange.Value = "edited";

            click("refreshButton");
            Assert.Equal(openByAmount, column("Order"));

            List<string> criteria = null;
            click("datasourceBtn", form =>
            {
                // Read before the edit below, so the list holds what the form opened with.
                criteria = shownRows(form, "filterGrid").Concat(shownRows(form, "sortGrid")).ToList();
                // Row 0 is the Status filter: the nulls keep its field and operator, and only the
                // value becomes Delivered.
                enter(form, "filterGrid", 0, null, null, "Delivered");
            });
            Assert.Equal(new[] { "Status equal to Open", "Amount Descending", "Order Ascending" }, criteria);
            // The Delivered orders, still sorted by Amount descending, then Order.
            Assert.Equal(new[] { "ORD0022", "ORD0035", "ORD0029", "ORD0018", "ORD0031", "ORD0026", "ORD0044", "ORD0032" }, column("Order"));
        }

        [Fact]
        public void ColumnsFollowTheFormsChoiceAndOrder()
        {
            host = start(copyOf("Report.xlsx"));
            click("datasourceBtn", form =>
            {
                choose("ep-x3", "ORDERS")(form);
                IList<ExcelDatasourceForm.FieldColumnItem> items = rows<ExcelDatasourceForm.FieldColumnItem>(form, "columnsGrid");
                // These two columns are unticked in the bound list, which leaves four shown
                // columns.
                items.Single(item => item.code == "LINES").Shown = false;
                items.Single(item => item.code == "DAT").Shown = false;
                // Amount up to the top: four moves up.
                ((BindingSource)TestEnvironment.Find<DataGridView>(form, "columnsGrid").DataSource).Position = items.IndexOf(items.Single(item => item.code == "AMOUNT"));
                // Amount is fifth in Order, Date, Customer, Status, Amount, Lines, so it is at
                // index 4 and four presses bring it to index 0.
                ToolStripItem up = TestEnvironment.Find<ToolStrip>(form, "columnsToolStrip").Items["upButton"];
                for (int i = 0; i < 4; i++)
                    up.PerformClick();
            });

            Assert.Equal(new[] { "Amount", "Order", "Customer", "Status" }, Headers);
            // No sort was chosen, so the first row stays ORD0001 and its Amount moves only in
            // column order.
            Assert.Equal("4288.9", column("Amount")[0]);
            Assert.Equal("ORD0001", column("Order")[0]);

            // Shown again, at the end.
            click("datasourceBtn", form => rows<ExcelDatasourceForm.FieldColumnItem>(form, "columnsGrid").Single(item => item.code == "DAT").Shown = true);
            Assert.Equal(new[] { "Amount", "Order", "Customer", "Status", "Date" }, Headers);
            // Counts the non-empty cells; an empty cell reads as "".
            Assert.Equal(45, column("Date").Count(date => date != ""));
        }

        /// <summary>
        /// A null button checks the current state without clicking.
        /// </summary>
        private void page(string button, string label, string enabled, string firstRecord, string key)
        {
            if (button != null)
                click(button);
            Assert.Equal(label, RecordsLabel);
            Assert.Equal(enabled, EnabledPager);
            Assert.Equal(firstRecord, column(key)[0]);
        }

        [Fact]
        public void PagingOnTheCollaborationEndpointMovesByStartIndex()
        {
            // From the orders, with their filter and sorts, to the contacts: the grids keep none of them and offer the contacts' fields.
            chooseOpenOrdersByAmount();
            // A name of the user's own on the sheet is no datasource's: it stays.
            Sheet.Names.Add("Totals", Sheet.Range["J1"], true);
            // criteria collects both grids' rows; fields collects what their field drop-downs
            // offer.
            List<string> criteria = null, fields = null;
            // 13 contacts by 6: the 13th is on a page of its own.
            click("datasourceBtn", form =>
            {
                // Only the source and the limit are chosen; the orders' filter and sorts are not
                // entered again.
                choose("ep-collab", "contacts", fetchLimit: 6)(form);
                criteria = shownRows(form, "filterGrid").Concat(shownRows(form, "sortGrid")).ToList();
                fields = offered(form, "filterGrid").Concat(offered(form, "sortGrid")).ToList();
            });
            Assert.Empty(criteria);
            // A sheet-level name is listed as "sheet!Totals", so it is matched by its end.
            Assert.Contains(Sheet.Names.Cast<Excel.Name>(), name => name.Name.EndsWith("!Totals"));
            // Each grid offers the five contact fields, so the joined list holds them twice.
            Assert.Equal(new[] { "Name", "Email", "City", "Since", "Active", "Name", "Email", "City", "Since", "Active" }, fields);

            // 13 records by 6 give pages of 6, 6 and 1, and paging also checks which buttons are
            // enabled at each end.
            page(null, "Page 1/3: records 1 to 6 of 13", "Next Last", "Ada Moreau", "Name");
            page("fetchMoveToNext", "Page 2/3: records 7 to 12 of 13", "First Previous Next Last", "Grace Kim", "Name");
            page("fetchMoveToLast", "Page 3/3: records 13 to 13 of 13", "First Previous", "Mia Rossi", "Name");
            page("fetchMoveToPrevious", "Page 2/3: records 7 to 12 of 13", "First Previous Next Last", "Grace Kim", "Name");
            page("fetchMoveToFirst", "Page 1/3: records 1 to 6 of 13", "Next Last", "Ada Moreau", "Name");

            // Fetching all: one page, no paging.
            click("datasourceBtn", form => TestEnvironment.Find<CheckBox>(form, "fetchAllCheckBox").Checked = true);
            // With fetch all, the label gives the count and no pager button is enabled.
            page(null, "13 records", "", "Ada Moreau", "Name");
            Assert.Equal(13, column("Name").Count);

            // One record a page.
            click("datasourceBtn", form =>
            {
                TestEnvironment.Find<CheckBox>(form, "fetchAllCheckBox").Checked = false;
                // Fetch all was on, so it is unchecked before the limit of 1 is set. That gives 13
                // pages.
                TestEnvironment.Find<NumericUpDown>(form, "fetchLimitUpDown").Value = 1;
            });
            page(null, "Page 1/13: records 1 to 1 of 13", "Next Last", "Ada Moreau", "Name");
        }

        [Fact]
        public void PagingOnTheX3EndpointFollowsTheServersLinks()
        {
            host = start(copyOf("Report.xlsx"));
            click("datasourceBtn", choose("ep-x3", "ORDERS", fetchLimit: 20));

            // On this endpoint the label shows the page's record count only. 45 orders by 20 give
            // pages of 20, 20 and 5, and the last page starts at ORD0041.
            page(null, "20 records", "Next Last", "ORD0001", "Order");
            page("fetchMoveToNext", "20 records", "First Previous Next Last", "ORD0021", "Order");
            page("fetchMoveToLast", "5 records", "First Previous", "ORD0041", "Order");
            page("fetchMoveToPrevious", "20 records", "First Previous Next Last", "ORD0021", "Order");
            page("fetchMoveToFirst", "20 records", "Next Last", "ORD0001", "Order");
        }

        [Fact]
        public void ASavedWorkbookOpensWithItsDatasourceAndItsFilledTable()
        {
            chooseOpenOrdersByAmount();
            string saved = Path.Combine(folder, "Saved.xlsx");
            // A save answers "saved " plus the path.
            Assert.Equal("saved " + saved, host.Execute("save " + saved));

            host = start(saved);
            SageWorkbook workbook = host.AddIn.GetSageWorkbook(null);
            // The datasource that the reopened workbook keeps for the active sheet.
            ExcelPageDatasource datasource = workbook.GetDatasourceSheet(Sheet);
            Assert.Equal("ORDERS", datasource.entity);
            Assert.Equal("Sage.X3.DS.DEMO_ORDERS", Sheet.Name);
            // The table opens with its saved rows, before any fetch.
            Assert.Equal(openByAmount, column("Order"));

            click("loginButton");
            // Overwritten again so that the form's state and the fetch after OK can be told apart.
            Table.ListColumns[1].DataBodyRange.Value = "edited";
            // The form opens on the kept table: its columns and the saved filter, not yet fetched again.
            bool preloaded = false;
            List<string> kept = null, shown = null, filters = null;
            click("datasourceBtn", form =>
            {
                // Read inside the fill, while the form is still open and before OK.
                preloaded = datasource.isPreloaded;
                kept = column("Order");
                shown = rows<ExcelDatasourceForm.FieldColumnItem>(form, "columnsGrid").Where(item => item.Shown).Select(item => item.title).ToList();
                filters = shownRows(form, "filterGrid");
            });
            Assert.True(preloaded);
            // The rows are still the overwritten ones: opening the form has not fetched.
            Assert.All(kept, order => Assert.Equal("edited", order));
            Assert.Equal(new[] { "Order", "Date", "Customer", "Status", "Amount", "Lines" }, shown);
            Assert.Equal(new[] { "Status equal to Open" }, filters);
            // After OK the records are fetched again.
            Assert.Equal(openByAmount, column("Order"));

            Table.ListColumns[1].DataBodyRange.Value = "edited";
            click("refreshButton");
            Assert.Equal(openByAmount, column("Order"));
            Assert.Equal(new[] { "Order", "Date", "Customer", "Status", "Amount", "Lines" }, Headers);
        }

        [Fact]
        public void AReopenedWorkbookKeepsEachDatasourceOnItsSheetThoughOneSheetWasRenamed()
        {
            host = start(copyOf("Report.xlsx"));
            click("datasourceBtn", choose("ep-x3", "ORDERS"));
            // A sheet inserted as the user does takes the contacts, then the user renames it.
            run(() => host.Application.ActiveWorkbook.Worksheets.Add(Type.Missing, Type.Missing, 1, Excel.XlSheetType.xlWorksheet));
            click("datasourceBtn", choose("ep-collab", "contacts", fetchLimit: 6));
            // Renamed after the datasource is on it, so the datasource has to follow the sheet and
            // not its name.
            Sheet.Name = "My contacts";
            string saved = Path.Combine(folder, "Saved.xlsx");
            host.Execute("save " + saved);

            host = start(saved);
            SageWorkbook workbook = host.AddIn.GetSageWorkbook(null);
            Assert.Equal("My contacts", Sheet.Name);
            Assert.Equal("contacts", workbook.GetDatasourceSheet(Sheet).entity);
            Assert.Equal("Ada Moreau", column("Name")[0]);
            // Activates a sheet by its name, so the sheet helpers read the orders sheet.
            host.Execute("activate Sage.X3.DS.DEMO_ORDERS");
            Assert.Equal("ORDERS", workbook.GetDatasourceSheet(Sheet).entity);
            Assert.Equal(45, column("Order").Count);
        }

        [Fact]
        public void AReopenedWorkbookPagesAfterLoginAndRefresh()
        {
            host = start(copyOf("Report.xlsx"));
            click("datasourceBtn", choose("ep-x3", "ORDERS", fetchLimit: 10));
            string saved = Path.Combine(folder, "Saved.xlsx");
            host.Execute("save " + saved);

            host = start(saved);
            // After reopening, login and refresh come before paging is checked.
            click("loginButton");
            click("refreshButton");
            // 45 orders by 10: the first page enables Next and Last only.
            page(null, "10 records", "Next Last", "ORD0001", "Order");
        }

        [Fact]
        public void ClassicReportContentOpensAsATable()
        {
            // The classic report content is shown as a table when the file opens, with no form.
            host = start(copyOf("ClassicReport.xlsx"));

            Assert.Equal("Sales", Sheet.Name);
            Assert.Equal("Sage.X3.DS.Sales", Table.Name);
            Assert.Equal(new[] { "Customer", "City", "Amount" }, Headers);
            Assert.Equal(new[] { "C001", "C003", "C006" }, column("Customer"));
            // These values are compared as their text as read from the cells.
            Assert.Equal(new[] { "4288.90", "2045.30", "47.50" }, column("Amount"));
        }

        [Fact]
        public void AnEmbeddedDocumentOpensInPlaceOfItsPlaceholder()
        {
            string placeholder = copyOf("V6Document.xlsx");
            host = start(placeholder);

            Excel.Workbook workbook = host.Application.ActiveWorkbook;
            // Opening the placeholder leaves a single workbook under the placeholder's own path.
            Assert.Equal(1, host.Application.Workbooks.Count);
            Assert.Equal(placeholder, workbook.FullName);
            Assert.Equal("Embedded report", Convert.ToString(Sheet.Range["A1"].Value));
            SageWorkbook sage = host.AddIn.GetSageWorkbook(workbook);
            Assert.Equal(server.BaseUrl, sage.CustomData.serverUrl);
            Assert.Equal("/sdata/syracuse/collaboration/syracuse/documents('d-v6')/content", sage.CustomData.documentUrl);
            Assert.Equal("v6_doc", sage.CustomData.createMode);
            // No legacy file is left beside the placeholder.
            Assert.False(File.Exists(Path.ChangeExtension(placeholder, ".xls")));

            // A legacy file of the name it would take is kept: the content goes to "V6Document (1).xls", saved again as "V6Document (1).xlsx".
            string other = Directory.CreateDirectory(Path.Combine(folder, "other")).FullName;
            // A legacy file already holds the name the content would take.
            File.WriteAllText(Path.Combine(other, "V6Document.xls"), "kept");
            run(() => host.Application.Workbooks.Open(TestEnvironment.CopyOfExample("V6Document.xlsx", other, server.BaseUrl)));

            Assert.Equal("kept", File.ReadAllText(Path.Combine(other, "V6Document.xls")));
            Assert.Equal(Path.Combine(other, "V6Document (1).xlsx"), host.Application.ActiveWorkbook.FullName);
            Assert.Equal("Embedded report", Convert.ToString(Sheet.Range["A1"].Value));

            // Neither its folder nor the temp folder takes the file (a folder holds its name there): the user is told, nothing is opened.
            string name = Guid.NewGuid().ToString("N");
            // Folders named like the legacy file block both its own folder and the temp folder.
            Directory.CreateDirectory(Path.Combine(folder, name + ".xls"));
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name + ".xls"));
            try
            {
                string file = Path.Combine(folder, name + ".xlsx");
                File.Move(TestEnvironment.CopyOfExample("V6Document.xlsx", other, server.BaseUrl), file);
                // Gathers the texts of the message boxes that the open shows; exactly one is
                // expected, and it names the file.
                var texts = TestEnvironment.AnswerMessageBoxes(() => host.Application.Workbooks.Open(file));
                Assert.Contains(name, texts.Single());
                // The count stays at the two workbooks opened before: nothing new was opened.
                Assert.Equal(2, host.Application.Workbooks.Count);
            }
            finally
            {
                // Only the temp folder's directory is removed here; the other lies in the test's
                // own folder.
                Directory.Delete(Path.Combine(Path.GetTempPath(), name + ".xls"));
            }
        }
    }
}
