/*
 * Handles the ribbon's button clicks and keeps its labels, visibility and enabled state in step
 * with the session and the active sheet's datasource. Most handlers first get the workbook object
 * through Globals.ThisAddIn.GetSageWorkbook(null) and do nothing when it is null.
 * CheckButtonsState chooses what is shown from the session state and then calls enableFetchPager,
 * which reads the active datasource's pager to enable the paging buttons and write a record count
 * into the records group label. fetchMoveTo_Click computes a target position from pager, writes it
 * into requestPager and then calls RefreshSheet(false).
 */
using Microsoft.Office.Tools.Ribbon;
using NordeVan.Publisher;
using NordeVan.Sdata.SortFilter;
using NordeVan.User;
using System;

namespace EldeDex
{
    public partial class Ribbon
    {
        /// <summary>
        /// Looks up each label by key in SageExcelStrings; the records group label set here is
        /// replaced whenever enableFetchPager runs with a workbook present.
        /// </summary>
        public void Localize()
        {
            mainGroup.Label = SageExcelStrings.Get("ribbonMainGroup");
            dataGroup.Label = SageExcelStrings.Get("ribbonDataGroup");
            publishGroup.Label = SageExcelStrings.Get("ribbonPublishGroup");
            loginButton.Label = SageExcelStrings.Get("ribbonLoginButton");
            logoutButton.Label = SageExcelStrings.Get("ribbonLogoutButton");
            settingButton.Label = SageExcelStrings.Get("ribbonSettingButton");
            refreshButton.Label = SageExcelStrings.Get("ribbonRefreshButton");
            publishButton.Label = SageExcelStrings.Get("ribbonPublishButton");
            publishAsDocButton.Label = SageExcelStrings.Get("ribbonPublishAsDocButton");
            publishAsTemplateButton.Label = SageExcelStrings.Get("ribbonPublishAsTemplateButton");

            datasourceBtn.Label = SageExcelStrings.Get("ribbonDatasourceButton");

            recordsGroup.Label = SageExcelStrings.Get("ribbonRecordsButton");
            fetchMoveToFirst.Label = SageExcelStrings.Get("fetchMoveToFirst");
            fetchMoveToPrevious.Label = SageExcelStrings.Get("fetchMoveToPrevious");
            fetchMoveToNext.Label = SageExcelStrings.Get("fetchMoveToNext");
            fetchMoveToLast.Label = SageExcelStrings.Get("fetchMoveToLast");
        }

        /// <summary>
        /// With isSagePage false, the three main buttons are disabled and the other groups hidden,
        /// but Login and Logout keep whatever visibility they last had.
        /// </summary>
        public void CheckButtonsState(bool isSagePage = true)
        {
            if (isSagePage)
            {
                // Only CONNECTED counts as logged on, so CONNECTING and any other state show Login
                // and hide the data, records and publish groups.
                bool enabled = Session.instance.State == SessionState.CONNECTED;
                logoutButton.Enabled = enabled;
                logoutButton.Visible = enabled;
                loginButton.Enabled = !enabled;
                loginButton.Visible = !enabled;
                // While a logon is under way, Login stays visible but disabled.
                if (!enabled && Session.instance.State == SessionState.CONNECTING)
                    loginButton.Enabled = false;
                settingButton.Visible = true;
                settingButton.Enabled = true;

                dataGroup.Visible = enabled;
                recordsGroup.Visible = enabled;
                publishGroup.Visible = enabled;
                // Runs whatever the session state, so the paging buttons are recomputed even while
                // their group is hidden.
                enableFetchPager();
            }
            else
            {
                // Visibility is not changed here, so a button can stay visible but disabled.
                logoutButton.Enabled = false;
                loginButton.Enabled = false;
                settingButton.Enabled = false;

                dataGroup.Visible = false;
                recordsGroup.Visible = false;
                publishGroup.Visible = false;
            }
        }

        public void ActivateSageTab()
        {
            // The id must match the tab's Name, "sageTab", given in InitializeComponent.
            RibbonUI.ActivateTab("sageTab");
        }

        private void refreshButton_Click(object sender, RibbonControlEventArgs e)
        {
            var Sage = Globals.ThisAddIn.GetSageWorkbook(null);
            if (Sage == null)
                return;
            // Passes true, whereas the paging handler passes false after setting the requested
            // page.
            Sage.RefreshSheet(true);
        }

        private void buttonPublish_Click_1(object sender, RibbonControlEventArgs e)
        {
            var wbook = Globals.ThisAddIn.GetSageWorkbook(null);
            if (wbook == null)
                return;
            // Publishes straight from the workbook's CustomData through Publisher, unlike the
            // publish-as buttons, which go through the workbook object.
            Publisher.publishDocument(wbook.CustomData);
        }

        private void publishAs_Click(object sender, RibbonControlEventArgs e)
        {
            var Sage = Globals.ThisAddIn.GetSageWorkbook(null);
            if (Sage == null)
                return;
            // Both publish-as buttons share this handler; the flag is true only for the template
            // button.
            Sage.PublishAs(sender == publishAsTemplateButton);
        }

        private void logoutButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Needs no workbook, so logging out works even where GetSageWorkbook returns null.
            Session.instance.Logout();
        }

        private void logonButton_Click(object sender, RibbonControlEventArgs e)
        {
            var Sage = Globals.ThisAddIn.GetSageWorkbook(null);
            if (Sage == null)
                return;
            Sage.Logon();
            // As at an activation: the active sheet's datasource is set up once logged on, and the pager follows it.
            Sage.OnSheetActivate(Sage.Workbook.ActiveSheet);
        }

        private void settingButton_Click(object sender, RibbonControlEventArgs e)
        {
            if (Globals.ThisAddIn.GetSageWorkbook(null) == null)
                return; // only enabled if Sage page
            // A new form is built on each click and must be initialized before ShowDialog, which
            // blocks until it is closed.
            SettingsForm form = new SettingsForm();
            form.Initialize();
            form.ShowDialog();
        }

        void datasourceBtn_Click(object sender, RibbonControlEventArgs e)
        {
            var Sage = Globals.ThisAddIn.GetSageWorkbook(null);
            if (Sage == null || Sage.Workbook == null)
                return; // sage service buttons disabled
            Sage.OnSheetActivate(Sage.Workbook.ActiveSheet); // ! sometimes when opening file the current workbook datasource is not initialized
            ExcelDatasourceForm form = new ExcelDatasourceForm();
            // The form is given this workbook, whose active sheet datasource was just set up
            // above.
            form.Initialize(Sage);
            form.ShowDialog();
        }

        void fetchMoveTo_Click(object sender, RibbonControlEventArgs e)
        {
            var Sage = Globals.ThisAddIn.GetSageWorkbook(null);
            if (Sage == null)
                return;
            var datasource = Sage.ActiveSheetDatasource;
            // requestPager is created on first use so the target position can be written into it.
            if (datasource.requestPager == null)
                datasource.requestPager = new SdataPager();
            if (datasource.isX3Datasource)
            {
                // X3 datasources page by links: the links are cleared, then only the one matching
                // the clicked button is copied from the current pager, so the request carries a
                // single direction.
                datasource.requestPager.ResetX3PageLinks();
                if (sender == fetchMoveToFirst)
                    datasource.requestPager.first = datasource.pager.first;
                else if (sender == fetchMoveToPrevious)
                    datasource.requestPager.previous = datasource.pager.previous;
                else if (sender == fetchMoveToNext)
                    datasource.requestPager.next = datasource.pager.next;
                else if (sender == fetchMoveToLast)
                    datasource.requestPager.last = datasource.pager.last;
            }
            else
            {
                // Other datasources page by a 1-based startIndex in steps of fetchLimit. Previous
                // is clamped at 1: startIndex 11 with limit 20 gives 1. Next adds to
                // requestPager's own startIndex, not to pager's.
                if (sender == fetchMoveToFirst)
                    datasource.requestPager.startIndex = 1;
                else if (sender == fetchMoveToPrevious)
                    datasource.requestPager.startIndex = Math.Max(1, datasource.pager.startIndex - datasource.fetchLimit);
                else if (sender == fetchMoveToNext)
                    datasource.requestPager.startIndex += datasource.fetchLimit;
                else if (sender == fetchMoveToLast)
                {
                    // Ceiling division gives the page count: 95 records at 20 per page give (95 +
                    // 19) / 20 = 5 pages, so the last page is index 4 and starts at 4 * 20 + 1 =
                    // 81.
                    int pageIndex = (datasource.pager.totalResult + datasource.fetchLimit - 1) / datasource.fetchLimit;
                    pageIndex--; // count from 0
                    datasource.requestPager.startIndex = (pageIndex * datasource.fetchLimit) + 1;
                }
            }
            // Reloads the sheet with the request pager set to the chosen position.
            Sage.RefreshSheet(false);
        }

        /// <summary>
        /// All four paging buttons are disabled and the label cleared first, so a missing
        /// datasource leaves them off with an empty label; with no workbook at all, the previous
        /// state is left as it was.
        /// </summary>
        public void enableFetchPager()
        {
            var Sage = Globals.ThisAddIn.GetSageWorkbook(null);
            if (Sage == null)
                return;
            fetchMoveToFirst.Enabled = false;
            fetchMoveToPrevious.Enabled = false;
            fetchMoveToNext.Enabled = false;
            fetchMoveToLast.Enabled = false;
            recordsGroup.Label = "";
            var datasource = Sage.ActiveSheetDatasource;
            if (datasource == null)
                return;
            var pager = datasource.pager;

            // For X3, each button is enabled only when the pager holds that link, and the label
            // counts the records of the current page, not a server total.
            if (datasource.isX3Datasource)
            {
                if (pager != null)
                {
                    if (pager.first != null)
                        fetchMoveToFirst.Enabled = true;
                    if (pager.previous != null)
                        fetchMoveToPrevious.Enabled = true;
                    if (pager.next != null)
                        fetchMoveToNext.Enabled = true;
                    if (pager.last != null)
                        fetchMoveToLast.Enabled = true;
                }
                int totalResult = 0;
                if (datasource.Page.DataRecords != null)
                    totalResult = datasource.Page.DataRecords.Count;
                recordsGroup.Label = String.Format(SageExcelStrings.Get("fetchResultTotal"), totalResult);
            }
            else
            {
                // A total of zero or less shows the no-lines text; with fetchAll, only the total
                // is shown and every paging button stays disabled.
                if (datasource.pager.totalResult > 0)
                {
                    if (!datasource.fetchAll)
                    {
                        // Same ceiling division as for Last: 95 records at 20 per page give 5
                        // pages.
                        int totalPages = (datasource.pager.totalResult + datasource.fetchLimit - 1) / datasource.fetchLimit;
                        // Integer division of the zero-based start index; e.g. startIndex 41 and
                        // limit 20 give 1 + 2 = 3, and Max keeps the page at 1 or more.
                        int currentPage = Math.Max(1, 1 + (pager.startIndex - 1) / datasource.fetchLimit);
                        // First and Previous are offered only once past the first record.
                        if (pager.startIndex > 1)
                        {
                            fetchMoveToFirst.Enabled = true;
                            fetchMoveToPrevious.Enabled = true;
                        }
                        // Next and Last are offered only while records remain after this page;
                        // e.g. 81 + 20 = 101 is above 95, so both stay off.
                        if (pager.startIndex + datasource.fetchLimit <= datasource.pager.totalResult)
                        {
                            fetchMoveToNext.Enabled = true;
                            fetchMoveToLast.Enabled = true;
                        }
                        // The shown end index is clipped to the total so the last page reads "81
                        // to 95" rather than "81 to 100".
                        var index = Math.Min(pager.startIndex + datasource.fetchLimit - 1, datasource.pager.totalResult);
                        // Format arguments in order: current page, page count, first shown index,
                        // last shown index, total.
                        recordsGroup.Label = String.Format(SageExcelStrings.Get("fetchResultPagingCount"), currentPage, totalPages, pager.startIndex, index, datasource.pager.totalResult);
                    }
                    else
                        recordsGroup.Label = String.Format(SageExcelStrings.Get("fetchResultTotal"), datasource.pager.totalResult);
                }
                else
                    recordsGroup.Label = SageExcelStrings.Get("fetchResultNoLines");
            }
        }
    }
}
