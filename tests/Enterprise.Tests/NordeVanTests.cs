/*
 * Tests NordeVan components in isolation: the servers form and how it saves, the empty data source
 * form, the entity lookup field against a test server, and the SdataPage logic that turns sort and
 * filter criteria into query text and parses filter text back into criteria. newPage builds one
 * shared page with five fields whose types differ. The filter tests build a filter string from
 * criteria and then parse it back, checking both directions. The remaining tests cover splitting
 * Sdata URLs, naming data sources, escaping Office names and looking up strings.
 */
using NordeVan;
using NordeVan.Administration;
using NordeVan.Connection.Server;
using NordeVan.Publisher;
using NordeVan.Sdata;
using NordeVan.Sdata.SortFilter;
using NordeVan.Tools;
using NordeVan.User;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Enterprise.Tests
{
    public class NordeVanTests
    {
        [Fact]
        public void ServersAddedAndMovedInTheServersFormAreSaved()
        {
            // The form is driven inside the callback, and the saved list is checked afterwards
            // through a separate Word session.
            Session session = TestEnvironment.NewSession(AddinType.Excel);
            List<string> movedUp = null;
            TestEnvironment.WithForms(() => Assert.Equal(DialogResult.OK, new WebServersForm().ShowDialog()), form =>
            {
                // The first control of the form is the tool strip that holds the Up and Down
                // buttons.
                ToolStripItemCollection buttons = ((ToolStrip)form.Controls[0]).Items;
                DataGridView grid = TestEnvironment.Find<DataGridView>(form, "gridServers");
                // With no server yet, Up and Down have nothing to move.
                buttons["btnUp"].PerformClick();
                buttons["btnDown"].PerformClick();
                foreach (string url in new[] { "http://localhost:8124/", "http://127.0.0.1:9000/any/path" })
                {
                    TestEnvironment.Find<TextBox>(form, "txtUrl").Text = url;
                    TestEnvironment.Find<Button>(form, "btnAdd").PerformClick();
                }
                buttons["btnUp"].PerformClick();
                movedUp = grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].FormattedValue).ToList();
                // The first row dragged and dropped on the row below it: the drop the grid gets at the end of the drag.
                Rectangle below = grid.GetRowDisplayRectangle(1, false);
                Point drop = grid.PointToScreen(new Point(below.X + below.Width / 2, below.Y + below.Height / 2));
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid,
                    new object[] { new DragEventArgs(new DataObject(grid.Rows[0]), 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move) });
                TestEnvironment.Find<Button>(form, "btnOk").PerformClick();
                return true;
            });

            Assert.Equal(new[] { "http://127.0.0.1:9000/", "http://localhost:8124/" }, movedUp);
            // A Word session reads back the list that the Excel session's form saved, so the
            // server list is shared between add-in types.
            Session reread = new Session(AddinType.Word, NordeVanStrings.instance);
            Assert.Equal(new[] { "http://localhost:8124/", "http://127.0.0.1:9000/" }, reread.WebServerUrls.ConvertAll(w => w.url));
        }

        [Fact]
        public void TheSortAndFilterMenusStayShutWhileTheFormHasNoFields()
        {
            // This class has no Dispose, so the test saves and restores the culture itself.
            Action restoreCulture = TestEnvironment.KeepCulture();
            var host = new EldeDex.Host.ExcelHost();
            // The server is stopped as soon as the host has logged on, so the data source form
            // cannot reach it later.
            using (X3Server.Server server = TestEnvironment.StartServer())
                host.Start(TestEnvironment.CopyOfExample("Report.xlsx", TestEnvironment.NewSettingsFolder(), server.BaseUrl));
            // The server is gone: the data source form shows the error and opens without fields; the user right-clicks each grid.
            var messages = new List<string>();
            var shown = new List<bool>();
            TestEnvironment.WithForms(() => host.Execute("click datasourceBtn"), form =>
            {
                if (TestEnvironment.MessageBoxText(form) != null)
                {
                    messages.Add(TestEnvironment.MessageBoxText(form));
                    form.DialogResult = DialogResult.OK;
                    return true;
                }
                foreach (DataGridView grid in new[] { "filterGrid", "sortGrid" }.Select(name => TestEnvironment.Find<DataGridView>(form, name)))
                {
                    Point middle = grid.PointToScreen(new Point(grid.Width / 2, grid.Height / 2));
                    // WndProc is protected and is called through reflection. lParam packs the
                    // screen point with Y in the high 16 bits and X in the low 16 bits.
                    typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid,
                        new object[] { Message.Create(grid.Handle, 0x7B, grid.Handle, (IntPtr)(middle.Y << 16 | middle.X)) }); // WM_CONTEXTMENU
                    // With no fields loaded, the menu must not open for either grid.
                    shown.Add(grid.ContextMenuStrip.Visible);
                    grid.ContextMenuStrip.Close();
                }
                form.Close();
                return true;
            });

            restoreCulture();
            // The unreachable server produces exactly one error message.
            Assert.Single(messages);
            Assert.Equal(new[] { false, false }, shown);
        }

        [Fact]
        public void LookupFieldSearchesTheEntityAndTakesTheChosenRecord()
        {
            using (X3Server.Server server = TestEnvironment.StartServer())
            {
                Session session = TestEnvironment.NewSession(AddinType.Word, server.BaseUrl);
                // The sign-in cookies let Logon succeed without a login window.
                session.CookieContainer = TestEnvironment.SignIn(server.BaseUrl);
                Assert.True(session.Logon());
                X3EntityLookupField field = new X3EntityLookupField
                {
                    Endpoint = new EndpointEntity { application = "x3", contract = "erp", dataset = "DEMO", protocol = "x3" },
                    X3Entity = "COMPANY", X3EntityCode = "CPY", X3EntityDescription = "CPYNAM", LookupFormTitle = "Company",
                };
                int listed = 0;
                string[][] shown = null;
                TestEnvironment.WithForms(() => ((Button)field.Controls["searchBtn"]).PerformClick(), form =>
                {
                    DataGridView grid = TestEnvironment.Find<DataGridView>(form, "gridItems");
                    // Three rows before any search text is entered.
                    listed = grid.Rows.Count;
                    TestEnvironment.Find<TextBox>(form, "txtSearch").Text = "hold";
                    // "hold" narrows the list to the one company whose description contains
                    // "Holding", a match that ignores case.
                    TestEnvironment.Find<Button>(form, "btnSearch").PerformClick();
                    // The rows as the grid shows them: each row's code and description cells.
                    shown = grid.Rows.Cast<DataGridViewRow>().Select(row => new[] { (string)row.Cells["code"].FormattedValue, (string)row.Cells["description"].FormattedValue }).ToArray();
                    TestEnvironment.Find<Button>(form, "btnOk").PerformClick();
                    return true;
                });

                Assert.Equal(3, listed);
                Assert.Equal(new[] { new[] { "C30", "Demo Holding" } }, shown);
                Assert.Equal("C30 Demo Holding", field.SelectedItem.code + " " + field.SelectedItem.description);
                // The search box shows the chosen record as "code: description".
                Assert.Equal("C30: Demo Holding", field.Controls["searchField"].Text);
            }
        }

        private static SdataPage newPage()
        {
            // A fresh SdataCulture and an en-US thread culture, so that dates like 9/23/2017 read
            // the same way in every test.
            SdataCulture.instance = new SdataCulture();
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
            SdataPage page = new SdataPage();
            page.AddField(new SdataField("NAM", "Name"));
            page.AddField(new SdataField("UNAM", "Upper name") { filterableUpper = true });
            page.AddField(new SdataField("DAT", "Date") { type = SdataFieldType.DATE });
            page.AddField(new SdataField("QTY", "Quantity") { type = "application/x-integer" });
            page.AddField(new SdataField("STA", "Status") { type = SdataFieldType.CHOICE, choiceEnum = new Dictionary<string, string> { { "1", "Open" }, { "2", "Closed" } } });
            return page;
        }

        [Theory]
        [InlineData("NAM", "like", "AB", "(NAM like '%AB%')", "like", "AB")]
        [InlineData("NAM", "like_s", "AB", "(NAM like 'AB%')", "like_s", "AB")]
        [InlineData("NAM", "like_e", "AB", "(NAM like '%AB')", "like_e", "AB")]
        [InlineData("NAM", "empty", "", "(NAM eq '')", "empty", "")]
        [InlineData("NAM", "notempty", "", "(NAM ne '')", "notempty", "")]
        [InlineData("NAM", "eq", "O'BRIEN", "(NAM eq 'O''BRIEN')", "eq", "O'BRIEN")]
        [InlineData("NAM", "like", "O'B", "(NAM like '%O''B%')", "like", "O'B")]
        [InlineData("NAM", "like", "A and B", "(NAM like '%A and B%')", "like", "A and B")]
        [InlineData("UNAM", "like_s", "ab", "(upper(UNAM) like 'AB%')", "like_s", "AB")]
        [InlineData("DAT", "ge", "9/23/2017", "(DAT ge @2017-09-23@)", "ge", "9/23/2017")]
        [InlineData("DAT", "like", "9/23/2017", "(DAT ge @2017-09-23@)", "ge", "9/23/2017")]
        [InlineData("QTY", "gt", "5", "(QTY gt 5)", "gt", "5")]
        [InlineData("STA", "like", "clo", "(STA eq 2)", "eq", "Closed")]
        [InlineData("STA", "ne", "Open", "(STA ne 1)", "ne", "Open")]
        public void FilterIsBuiltAndReadBack(string code, string op, string value, string filter, string readOp, string readValue)
        {
            SdataPage page = newPage();
            page.filterCriterias.Add(new FilterCriteria { field = page.fields[code], filterOperator = op, filterValue = value });
            Assert.Equal(filter, page.BuildQueryCriteria().filter);

            // After parsing, Single finds exactly one criterion, so parsing replaces the list
            // rather than appending to it.
            page.ParseFilter(filter);
            FilterCriteria read = Assert.Single(page.filterCriterias);
            Assert.Equal(code, read.name);
            Assert.Equal(readOp, read.filterOperator);
            Assert.Equal(readValue, read.filterValue);
        }

        [Fact]
        public void FilterDatesAreReadAndShownInTheLocalFormatWhateverTheThreadCulture()
        {
            SdataPage page = newPage();
            Action restoreCulture = TestEnvironment.KeepCulture();
            // Switched to German after newPage, yet the filter text and the value read back stay
            // in the same form.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("de-DE");
            try
            {
                page.filterCriterias.Add(new FilterCriteria { field = page.fields["DAT"], filterOperator = "ge", filterValue = "9/23/2017" });
                Assert.Equal("(DAT ge @2017-09-23@)", page.BuildQueryCriteria().filter);

                page.ParseFilter("(DAT ge @2017-09-23@)");
                Assert.Equal("9/23/2017", Assert.Single(page.filterCriterias).filterValue);
            }
            finally
            {
                restoreCulture();
            }
        }

        [Fact]
        public void CriteriaOnUnknownFieldsOrWithoutValueAreLeftOut()
        {
            // GONE is not a field of the page, so its sort and filter are dropped. A filter with
            // an empty value or the operator "none" is dropped too. NAM with no operator defaults
            // to like. The kept filters are joined with " and ".
            SdataPage page = newPage();
            page.sortCriterias.Add(new SortCriteria { name = "NAM", sort = "asc" });
            page.sortCriterias.Add(new SortCriteria { name = "GONE", sort = "asc" });
            page.sortCriterias.Add(new SortCriteria { name = "DAT", sort = "desc" });
            page.filterCriterias.Add(new FilterCriteria { name = "GONE", filterValue = "X" });
            page.filterCriterias.Add(new FilterCriteria { name = "NAM", filterValue = "" });
            page.filterCriterias.Add(new FilterCriteria { name = "QTY", filterOperator = "none", filterValue = "1" });
            page.filterCriterias.Add(new FilterCriteria { name = "NAM", filterValue = "A" });
            page.filterCriterias.Add(new FilterCriteria { name = "QTY", filterOperator = "le", filterValue = "3" });

            QuerySortFilterCriteria query = page.BuildQueryCriteria();
            Assert.Equal("NAM asc,DAT desc", query.sort);
            Assert.Equal("(NAM like '%A%') and (QTY le 3)", query.filter);
            // Spaces, commas, parentheses, quotes and percent signs are percent-encoded in both
            // parameters.
            Assert.Equal("&sdataOrderBy=NAM%20asc%2CDAT%20desc&sdataWhere=%28NAM%20like%20%27%25A%25%27%29%20and%20%28QTY%20le%203%29", query.getUrlParameters());

            // Parsing drops GONE and the unsupported "in". It reads upper(UNAM) back as field
            // UNAM, and '%B%' back as like B.
            page.ParseFilter("(GONE eq 'X') and (QTY in 3) and (QTY le 3) and (upper(UNAM) like '%B%')");
            Assert.Equal(new[] { "QTY le 3", "UNAM like B" }, page.filterCriterias.ConvertAll(c => c.name + " " + c.filterOperator + " " + c.filterValue));
        }

        /// <summary>
        /// A relative URL is completed with the server given. Without a server, all seven parts are
        /// empty, which joins into six spaces, and AbsoluteUrl is null.
        /// </summary>
        [Theory]
        [InlineData("http://host:8124/sdata/x3/erp/SEED/BPCUSTOMER?representation=BPCUSTOMER.$query&count=20", null, "sdata x3 erp SEED BPCUSTOMER BPCUSTOMER $query", "http://host:8124/sdata/x3/erp/SEED/BPCUSTOMER?representation=BPCUSTOMER.$query&count=20")]
        [InlineData("/sdata/syracuse/collaboration/syracuse/documents?representation=document.$details", "http://host:8124/", "sdata syracuse collaboration syracuse documents document $details", "http://host:8124/sdata/syracuse/collaboration/syracuse/documents?representation=document.$details")]
        [InlineData("/sdata/x3/erp/SEED/ITEM?representation=ITEM.$query", null, "      ", null)]
        public void SdataUrlIsSplitIntoItsParts(string url, string server, string parts, string absolute)
        {
            SdataUrl sdataUrl = new SdataUrl(url, server);
            Assert.Equal(parts, string.Join(" ", sdataUrl.Prefix, sdataUrl.Application, sdataUrl.Contract, sdataUrl.Dataset, sdataUrl.Entity, sdataUrl.RepresentationName, sdataUrl.Facet));
            Assert.Equal(absolute, sdataUrl.AbsoluteUrl);
        }

        [Fact]
        public void AParsedUrlNamesTheSourceAfterItsEntity()
        {
            SdataDataSource source = new SdataDataSource { endpoint = "SEED", server = "http://host:8124/" };
            // The office name is the escaped form of "Sage.X3.DS." + endpoint + "_" + entity.
            // Parsing another URL renames the source.
            source.ParseUrl("/sdata/x3/erp/SEED/ORDERS?representation=ORDERS.$query");
            Assert.Equal(OfficeCodeChecker.EncodeRangePrefix("Sage.X3.DS.SEED_ORDERS"), source.OfficeName);

            source.ParseUrl("/sdata/x3/erp/SEED/ITEM?representation=ITEM.$query");
            Assert.Equal(OfficeCodeChecker.EncodeRangePrefix("Sage.X3.DS.SEED_ITEM"), source.OfficeName);
            // A source kept without its representation parses its own URL again and keeps its name.
            source.representation = null;
            Assert.Equal("ITEM", source.ParseUrl().Entity);
            Assert.Equal("Sage.X3.DS.SEED_ITEM", source.dsName);
        }

        /// <summary>
        /// EncodeRangePrefix replaces a leading digit, a leading or inner '-', and the one-letter
        /// code "C" with _____NN_____, where NN is the character's code (49, 45, 67).
        /// GetCompatibleValue escapes only the inner '-'.
        /// </summary>
        [Theory]
        [InlineData("ITMREF", "ITMREF", "ITMREF")]
        [InlineData("1ITM", "_____49_____ITM", "1ITM")]
        [InlineData("C", "_____67_____", "C")]
        [InlineData("A-B", "A_____45_____B", "A_____45_____B")]
        [InlineData("-B", "_____45_____B", "-B")]
        public void OfficeNamesEscapeWhatASheetNameCannotHold(string code, string rangeName, string officeCode)
        {
            Assert.Equal(rangeName, OfficeCodeChecker.EncodeRangePrefix(code));
            Assert.Equal(officeCode, OfficeCodeChecker.GetCompatibleValue(code));
        }

        /// <summary>
        /// Even with fr-FR loaded, the English text is returned, and an unknown key gives an empty
        /// string.
        /// </summary>
        [Theory]
        [InlineData("en", "formOk", "OK")]
        [InlineData("fr-FR", "sortOperatorDesc", "Descending")]
        [InlineData("en-US", "noSuchKey", "")]
        public void StringsComeFromTheEnglishTable(string locale, string key, string text)
        {
            // A fresh instance, so the table loaded by one row cannot affect the next.
            NordeVanStrings.instance = new NordeVanStrings();
            NordeVanStrings.instance.Load(locale);
            Assert.Equal(text, NordeVanStrings.Get(key));
        }
    }
}
