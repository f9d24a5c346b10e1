/*
 * Ties one open Excel workbook to its stored datasources, custom XML data and the user's server
 * session. The constructor loads the reserved sheet and, when it exists, the custom data part,
 * then rebuilds the datasource dictionary from the reserved sheet's JSON and attaches each entry
 * to a worksheet. Activation, sheet-activation and ribbon calls then log on, fetch pages or
 * publish, all through DatasourcesDict, which maps a GUID string to an ExcelPageDatasource. Any
 * change to that dictionary reaches the document only when it is serialized back into
 * ReservedSheet.datasources.
 */
namespace EldeDex
{
    public class SageWorkbook
    {
        public SageWorkbook(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            // The workbook must be stored before the reserved sheet and custom data are read,
            // because both of those steps read Workbook.
            Workbook = workbook;
            DatasourcesDict = new System.Collections.Generic.Dictionary<string, ExcelPageDatasource>();
            ReservedSheet = new ReservedSheet();
            // Custom data is read only when the reserved sheet loads, so a workbook without one
            // keeps CustomData null until Logon creates the sheet. LoadDatasources runs last
            // because it reads CustomData.createMode for each datasource it attaches.
            if (ReservedSheet.Load(workbook))
            {
                loadCustomDataXMLNode();
            }
            LoadDatasources();
        }

        public bool Closed { get; set; }
        public bool IsRendering { get; set; }
        public bool ActivatedOnce { get; set; }
        public bool DeactivatedState { get; set; }
        public Microsoft.Office.Interop.Excel.Workbook Workbook { get; set; }
        public Microsoft.Office.Core.CustomXMLNode CustomDataXMLNode { get; set; }

        public ExcelCvgContent CvgContent { get; set; }

        public System.Collections.Generic.Dictionary<string, ExcelPageDatasource> DatasourcesDict { get; set; }

        public ReservedSheet ReservedSheet { get; set; }

        public ExcelPageDatasource ActiveSheetDatasource { get; set; }

        public ExcelCustomData CustomData { get; set; }

        /// <summary>
        /// Logs the user on with role, locale and endpoint taken from the document. On success it
        /// sets the document up for the add-in the first time, then syncs the stored server URL and
        /// the ribbon state.
        /// </summary>
        public void Logon()
        {
            var ribbon = Globals.ThisAddIn.Ribbon;
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // we use reserved sheet first as the CustomData.dictionary API entry is not accessible if the ds doesn't have enough permissions to edit the document
                string role = null;
                string locale = null;
                string endpointAlias = null;
                // Each of the three values comes from the reserved sheet first and falls back to
                // the custom data when empty. A workbook with no reserved sheet passes all three
                // as null, so the session picks its own defaults.
                if (ReservedSheet.IsLoaded)
                {
                    role = ReservedSheet.syracuseRole;
                    if (string.IsNullOrEmpty(role))
                    {
                        role = CustomData.syracuseRole;
                    }

                    locale = ReservedSheet.syracuseLocale;
                    if (string.IsNullOrEmpty(locale))
                    {
                        locale = CustomData.syracuseLocale;
                    }

                    endpointAlias = ReservedSheet.syracuseEndpoint;
                    if (string.IsNullOrEmpty(endpointAlias))
                    {
                        endpointAlias = CustomData.syracuseEndpoint;
                    }
                }
                if (NordeVan.User.Session.instance.Logon(locale, role, endpointAlias))
                {
                    NordeVan.User.Session.instance.CheckAddinVersion();
                    // A workbook logged on for the first time gets its reserved sheet here. The
                    // custom data is loaded, and a datasource is created for the active sheet and
                    // saved at once, so the dictionary is not left empty in the document.
                    if (!ReservedSheet.IsLoaded)
                    {
                        ReservedSheet.CreateSheet(Workbook);
                        loadCustomDataXMLNode();
                        // Setting ActivatedOnce here stops OnActivation from running its
                        // first-activation steps again, including a second automatic Logon.
                        ActivatedOnce = true;
                        CreateDatasource(Workbook.ActiveSheet);
                        SaveReservedSheetDatasources();
                    }
                    // The document keeps the URL of the server it was last logged on to, so a
                    // later OnActivation points the session back at it.
                    if (CustomData.serverUrl != NordeVan.User.Session.instance.WebServerUrl)
                    {
                        CustomData.serverUrl = NordeVan.User.Session.instance.WebServerUrl;
                    }
                    // Refresh is enabled only when the reserved sheet holds serialized datasources
                    // that differ from the empty string.
                    ribbon.refreshButton.Enabled = ReservedSheet.datasources != "";
                    NordeVan.User.Session.instance.CustomData = CustomData;
                    checkPublishButtonState(CustomData.documentUrl);
                    ribbon.sageTab.Visible = true;
                    Globals.ThisAddIn.OnUserProfileChanged();
                }
            }
            catch (System.Exception ex)
            {
                NordeVan.Tools.MessageHelper.ShowError(NordeVan.User.Session.instance.WebServerUrl + "\n" + ex.Message);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                ribbon.ActivateSageTab();
                // Runs even after an exception, so a failed logon still moves a CONNECTING session
                // to DISCONNECTED and the ribbon buttons show the disconnected state.
                if (!NordeVan.User.Session.instance.IsConnected)
                {
                    // Only a CONNECTING state is reset, so any other state the failed logon left
                    // behind is kept as it is.
                    if (NordeVan.User.Session.instance.State == NordeVan.User.SessionState.CONNECTING)
                    {
                        NordeVan.User.Session.instance.State = NordeVan.User.SessionState.DISCONNECTED;
                    }
                    Globals.ThisAddIn.Ribbon.CheckButtonsState(true);
                }
            }
        }

        /// <summary>
        /// Cleans up the A1 cell from the Addins that are created by office desktop
        /// </summary>
        private void cleanAddinDownloadLink()
        {
            // Only the first hyperlink on the active sheet is checked. A sheet with no hyperlinks
            // yields an empty address, which matches neither marker.
            var sheet = Workbook.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;
            var addressLink = sheet.Hyperlinks.Count > 0 ? sheet.Hyperlinks[1].Address : "";
            // if should clean up setup link generated by the office365 addin mechanism
            if (addressLink.Contains("SyracuseOfficeAddinsSetup") || addressLink.Contains("SageX3OfficeAddIn.msi"))
            {
                Microsoft.Office.Interop.Excel.Range cellToClean = sheet.Range["A1"];
                if (cellToClean != null)
                {
                    // Delete removes the cell itself rather than clearing its contents.
                    cellToClean.Delete();
                }
            }
        }

        private void checkPublishButtonState(string documentUrl)
        {
            // Publishing needs a document URL, so the button is disabled while documentUrl is null
            // or empty.
            Globals.ThisAddIn.Ribbon.publishButton.Enabled = !string.IsNullOrEmpty(documentUrl);
        }

        /// <summary>
        /// Called when the workbook becomes active. Every call re-points the session server, but
        /// the cleanup, classic-data load and automatic logon run only on the first activation.
        /// </summary>
        public void OnActivation()
        {
            //resets the session server with the Url provided by the active document if any
            string workbookUrl = CustomData.GetWebServerUrl();
            if (string.IsNullOrEmpty(workbookUrl))
            {
                // will be set if opened as saved as new
                workbookUrl = ReservedSheet.serverUrl;
            }
            // Example: custom data with no URL and a reserved sheet storing a server URL sends the
            // reserved sheet's URL to UpdateWebServerUrl.
            NordeVan.User.Session.instance.UpdateWebServerUrl(workbookUrl);

            DeactivatedState = false;
            if (ActivatedOnce)
            {
                return;
            }
            ActivatedOnce = true;
            cleanAddinDownloadLink();
            // When classic export content was loaded into a datasource, activation stops here and
            // no automatic logon happens.
            if (loadCvgDatasource())
            {
                return;
            }

            // Automatic logon needs a server URL saved in the reserved sheet. It is also skipped
            // when some sheet already holds fetched rows, so those rows are not fetched over on
            // open.
            if (!string.IsNullOrEmpty(ReservedSheet.serverUrl) && !IsWorkbookFilled())
            {
                Logon();
            }
        }

        /// <summary>
        /// Is worksheet a data refresh one
        /// </summary>
        public bool IsWorkbookFilled()
        {
            // The application's active workbook is scanned rather than the Workbook field, and a
            // missing active workbook counts as not filled.
            var WB = Globals.ThisAddIn.Application.ActiveWorkbook;
            if (WB == null)
            {
                return false;
            }
            foreach (Microsoft.Office.Interop.Excel.Worksheet sheet in WB.Worksheets)
            {
                if (IsSheetFilled(sheet))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Is worksheet a data refresh one
        /// </summary>
        public bool IsSheetFilled(Microsoft.Office.Interop.Excel.Worksheet sheet)
        {
            // Only the first ListObject whose name contains the datasource title prefix used in
            // CreateDatasource decides the result. The break skips any later match.
            foreach (Microsoft.Office.Interop.Excel.ListObject listObject in sheet.ListObjects)
            {
                if (listObject.Name.IndexOf("Sage.X3.DS") >= 0)
                {
                    // More than one row is needed. Example: a table with 1 ListRow returns false
                    // and one with 2 returns true.
                    if (listObject.ListRows.Count > 1)
                    {
                        return true;
                    }
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes the datasource of the newly active sheet current, creating one when the sheet has
        /// none and fetching its page when it holds no records yet.
        /// </summary>
        public void OnSheetActivate(Microsoft.Office.Interop.Excel.Worksheet activeSheet)
        {
            ExcelPageDatasource sheetDs = GetDatasourceSheet(activeSheet);
            // Re-activating the sheet of the current datasource does nothing, but a sheet without
            // a datasource falls through so one can be created.
            if (sheetDs == ActiveSheetDatasource && sheetDs != null)
            {
                return;
            }
            // While disconnected, ActiveSheetDatasource is left unchanged and nothing is created
            // or fetched.
            if (!NordeVan.User.Session.instance.IsConnected)
            {
                return;
            }
            ActiveSheetDatasource = sheetDs;
            // select page to render
            if (ActiveSheetDatasource == null)
            {
                ActiveSheetDatasource = CreateDatasource(activeSheet);
            }
            else if (ActiveSheetDatasource.Page.DataRecords == null)
            {
                // A page with no records in memory is fetched only when its sheet table has at
                // most one row. A sheet already filled is marked preloaded and kept as it is.
                ActiveSheetDatasource.isPreloaded = IsSheetFilled(activeSheet);
                if (!ActiveSheetDatasource.isPreloaded)
                {
                    ActiveSheetDatasource.Page.Fetch();
                }
            }
            Globals.ThisAddIn.Ribbon.enableFetchPager();
        }

        /// <summary>
        /// Returns true as soon as the first classic datasource in the dictionary is met, whether
        /// or not its page was filled from the classic content. False means no classic content, no
        /// classic datasource, or a failure that was shown to the user.
        /// </summary>
        private bool loadCvgDatasource()
        {
            try
            {
                if (CvgContent == null)
                {
                    return false;
                }
                NordeVan.Tools.AddinLog.instance.LogInfo("loadCvgDatasource");
                // check if the workbook was generated from Export Data
                if (DatasourcesDict.Count > 0)
                {
                    //reset fetchReportData so data wont be refreshed from the client
                    foreach (var datasourceRecord in DatasourcesDict)
                    {
                        ExcelPageDatasource ds = datasourceRecord.Value;
                        if (ds.IsClassicDatasource)
                        {
                            if (NordeVan.Tools.AddinLog.instance.Enabled)
                                NordeVan.Tools.AddinLog.instance.LogInfo("loadCvgDatasource " + Newtonsoft.Json.JsonConvert.SerializeObject(ds, Newtonsoft.Json.Formatting.Indented));
                            // The classic content is written into the page only when the
                            // datasource has neither an entity nor an endpoint.
                            if (string.IsNullOrEmpty(ds.entity) && string.IsNullOrEmpty(ds.endpoint))
                            {
                                ds.IsClassicDatasource = true;
                                if (NordeVan.Tools.AddinLog.instance.Enabled)
                                    NordeVan.Tools.AddinLog.instance.LogInfo("loadCvgDatasource IsClassicDatasource=true");
                                ds.Page.FillCvgData(CvgContent);
                            }
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (System.Exception ex)
            {
                NordeVan.Tools.AddinLog.instance.LogError("loadCvgDatasource failed " + ex.Message);
                NordeVan.Tools.MessageHelper.ShowException(ex, "Reading of Classic data failed");
            }
            return false;
        }

        /// <summary>
        /// Reads the custom data JSON from the first custom XML part that contains the node, or
        /// starts from empty custom data, then applies the rules of the document's create mode.
        /// </summary>
        private void loadCustomDataXMLNode()
        {
            foreach (Microsoft.Office.Core.CustomXMLPart customXMLPart in Workbook.CustomXMLParts)
            {
                CustomDataXMLNode = customXMLPart.SelectSingleNode("//SyracuseOfficeCustomData");
                if (CustomDataXMLNode != null)
                {
                    break;
                }
            }

            if (CustomDataXMLNode != null)
            {
                if (NordeVan.Tools.AddinLog.instance.Enabled)
                    NordeVan.Tools.AddinLog.instance.LogInfo("loadCustomDataXMLNode " + CustomDataXMLNode.Text);
                // The node's text is parsed as JSON into ExcelCustomData, so text that is not
                // valid JSON throws out of this method.
                CustomData = Newtonsoft.Json.JsonConvert.DeserializeObject<ExcelCustomData>(CustomDataXMLNode.Text);
            }
            else
            {
                if (NordeVan.Tools.AddinLog.instance.Enabled)
                    NordeVan.Tools.AddinLog.instance.LogInfo("loadCustomDataXMLNode empty");
                CustomData = new ExcelCustomData();
            }

            CustomData.ValidateDocumentUrl();
            CustomData.SageWorkbook = this;

            // A document with no create mode is treated as a plain document, and only then is the
            // same node text also read as classic export content.
            if (string.IsNullOrEmpty(CustomData.createMode))
            {
                CustomData.createMode = NordeVan.OfficeCustomData.MODE_PLAIN_DOC;
                if (CustomDataXMLNode != null)
                {
                    CvgContent = ExcelCvgContent.Load(CustomDataXMLNode.Text);
                }
            }

            switch (CustomData.createMode)
            {
                case NordeVan.OfficeCustomData.MODE_CREATE_TEMPLATE:
                    // A document created from a template takes its datasources and server URL from
                    // the custom data into the reserved sheet, which LoadDatasources and
                    // OnActivation later read.
                    ReservedSheet.datasources = CustomData.datasources;
                    ReservedSheet.serverUrl = CustomData.serverUrl;
                    CustomData.writeDictionaryToDocument();
                    break;

                case NordeVan.OfficeCustomData.MODE_EDIT_TEMPLATE:
                    if (string.IsNullOrEmpty(CustomData.documentTitle))
                    {
                        CustomData.documentTitle = CustomData.originalFileName;
                    }
                    break;
            }

            CustomData.InitChooseTemplate();
        }

        /// <summary>
        /// Builds a datasource for one worksheet and adds it to the dictionary under a new GUID
        /// key. It reaches the document only when the dictionary is later serialized.
        /// </summary>
        public ExcelPageDatasource CreateDatasource(Microsoft.Office.Interop.Excel.Worksheet sheet)
        {
            ExcelPageDatasource dtsrc = new ExcelPageDatasource();
            dtsrc.uuid = System.Guid.NewGuid().ToString();
            NordeVan.Administration.EndpointEntity dsEndpoint = ExcelPageDatasource.DefaultEndpoint;
            // otherwise is the active endpoint from the client
            if (dsEndpoint == null)
            {
                // The session's selected endpoint is used only when no default endpoint is set.
                dsEndpoint = NordeVan.User.Session.instance.UserProfile.selectedEndpoint;
            }
            dtsrc.SetEndpoint(dsEndpoint, true);
            dtsrc.dsName = sheet.Name;
            dtsrc.title = "Sage.X3.DS." + dtsrc.OfficeName;
            dtsrc.server = NordeVan.User.Session.instance.WebServerUrl;
            // New datasources fetch at most DEFAULT_FETCH_LIMIT records rather than all of them.
            dtsrc.fetchAll = false;
            dtsrc.fetchLimit = NordeVan.Sdata.SdataDataSource.DEFAULT_FETCH_LIMIT;
            dtsrc.AttachWorksheet(this, sheet);
            // the datasource record must exist in order to be saved.
            DatasourcesDict.Add(dtsrc.uuid, dtsrc);
            return dtsrc;
        }

        /**
         * @brief Loads the datasource dictionary from the json serialized document content. 
         * Attach to existing sheet and creates ListObjects for none existing sheets
         * @warn The new datasource are not store in the CustomXMLNode until one of the endpoints go though DeserializePageContent (which normally happens when refreshing the data)        
         */
        public void LoadDatasources()
        {
            // Every datasource already held is disposed before the dictionary is replaced, so
            // reloading does not leave the old ones attached to sheets.
            foreach (var datasourceRecord in DatasourcesDict)
            {
                datasourceRecord.Value.Dispose();
            }
            // restore from the json string at the document
            DatasourcesDict = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string,  ExcelPageDatasource >>(ReservedSheet.datasources);
            if (DatasourcesDict == null)
            {
                // initializes an empty list to add the blank worksheet later
                DatasourcesDict = new System.Collections.Generic.Dictionary<string, ExcelPageDatasource>();
            }
            bool isFirstSheet = true;
            System.Collections.Generic.List<string> sheetNames = new System.Collections.Generic.List<string>();
            // The first pass matches each datasource to a sheet by its title, then by dsName. Only
            // the first one matched takes the document's create mode.
            foreach (var datasourceRecord in DatasourcesDict)
            {
                ExcelPageDatasource ds = datasourceRecord.Value;
                Microsoft.Office.Interop.Excel.Worksheet sheet = findSheet(ds.title);
                if (sheet == null)
                {
                    sheet = findSheet(ds.dsName);

                }
                if (sheet != null)
                {
                    if (isFirstSheet)
                    {
                        ds.CreateMode = CustomData.createMode;

                    }
                    isFirstSheet = false;
                    ds.AttachWorksheet(this, sheet);
                    sheetNames.Add(sheet.Name);
                }
            }

            // When some datasources found no sheet by name, a second pass hands each of them the
            // first sheet not yet claimed. The reserved sheet is added to the claimed names so it
            // is never used. Example: two datasources where only one matched Sheet1 leaves the
            // other to take the next free sheet, such as Sheet2.
            if (sheetNames.Count != DatasourcesDict.Count)
            {
                sheetNames.Add(ReservedSheet.SAGE_X3_SHEET_NAME);
                // add ListObjects to sheets that wasn"t saved with a valid ListObject but contain data to display, like content generated from vba
                foreach (var datasourceRecord in DatasourcesDict)
                {
                    ExcelPageDatasource ds = datasourceRecord.Value;
                    // One matched to its sheet above keeps it.
                    if (ds.Page != null)
                    {
                        continue;
                    }
                    foreach (Microsoft.Office.Interop.Excel.Worksheet sheet in Workbook.Worksheets)
                    {

                        if (sheetNames.IndexOf(sheet.Name) < 0)
                        {
                            ds.CreateMode = CustomData.createMode;
                            ds.AttachWorksheet(this, sheet);
                            // Only a lone datasource in a workbook that carries classic content is
                            // marked classic.
                            if (CvgContent != null && DatasourcesDict.Count == 1)
                            {
                                ds.IsClassicDatasource = true;
                            }

                            sheetNames.Add(sheet.Name);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first worksheet whose name equals the given name exactly, or null when none
        /// matches or the name is null or empty.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Worksheet findSheet(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (Microsoft.Office.Interop.Excel.Worksheet sheet in Workbook.Worksheets)
            {
                if (sheet.Name == name)
                {
                    return sheet;
                }
            }
            return null;
        }
        /// <summary>
        /// Fetches the page of the active sheet's datasource, passing fullRefresh through the
        /// datasource. A sheet without a datasource is left alone, and any error is logged and
        /// shown rather than thrown.
        /// </summary>
        public void RefreshSheet(bool fullRefresh)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                ExcelPageDatasource ds = GetDatasourceSheet();
                if (ds != null)
                {
                    ds.fullRefresh = fullRefresh;
                    ds.Page.Fetch();
                }
            }
            catch (System.Exception ex)
            {
                NordeVan.Tools.AddinLog.instance.LogError("RefrehSheet failed " + ex.Message);
                NordeVan.Tools.MessageHelper.ShowException(ex);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

        }

        /// <summary>
        /// Save the Datasources dictionary into the custom xml data of the excel document
        /// </summary>
        public void SaveReservedSheetDatasources()
        {
            // The reserved sheet is written only when the serialized dictionary differs from what
            // it already holds.
            string val = Newtonsoft.Json.JsonConvert.SerializeObject(DatasourcesDict);
            if (ReservedSheet.datasources != val)
            {
                ReservedSheet.datasources = val;
            }
        }

        /// <summary>
        /// Removes the datasource by its uuid, disposes it and writes the smaller dictionary to the
        /// reserved sheet at once.
        /// </summary>
        public void DeleteDatasource(ExcelPageDatasource datasource)
        {
            DatasourcesDict.Remove(datasource.uuid);
            datasource.Dispose();
            ReservedSheet.datasources = Newtonsoft.Json.JsonConvert.SerializeObject(DatasourcesDict);
        }
        /// <summary>
        /// Retrieves the datasource for a given worksheet
        /// </summary>
        /// <returns></returns>
        public ExcelPageDatasource GetDatasourceSheet(Microsoft.Office.Interop.Excel.Worksheet sheet = null)
        {
            // With no sheet given, the active sheet is used. A non-worksheet active sheet becomes
            // null through the as-cast.
            if (sheet == null) {
                sheet = Workbook.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;
            }
            // Returns the first datasource whose page is attached to that sheet, or null.
            // Datasources with no page are skipped.
            foreach (var datasourceRecord in DatasourcesDict)
            {
                ExcelPageDatasource ds = datasourceRecord.Value;
                if (ds.Page != null && ds.Page.Sheet == sheet)
                {
                    return ds;
                }
            }

            return null;
        }

        /// <summary>
        /// Saves the datasources and opens the publish form. For a template, every page is rendered
        /// empty while the form is open and then rendered again with its records, which are kept by
        /// dictionary key. Every datasource needs a page for this.
        /// </summary>
        public void PublishAs(bool asTemplate)
        {
            try
            {
                SaveReservedSheetDatasources();
                NordeVan.Publisher.Publisher publisher = new NordeVan.Publisher.Publisher(CustomData);
                if (asTemplate)
                {
                    System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>> datasourcesData = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>>();
                    foreach (var datasourceRecord in DatasourcesDict)
                    {
                        ExcelPageDatasource ds = datasourceRecord.Value;
                        datasourcesData.Add(datasourceRecord.Key, ds.Page.DataRecords);
                        ds.Page.Render(null);
                    }
                    publisher.OpenNewTemplateForm();
                    foreach (var datasourceRecord in DatasourcesDict)
                    {
                        datasourceRecord.Value.Page.Render(datasourcesData[datasourceRecord.Key]);
                    }
                }
                else
                {
                    publisher.OpenNewDocumentForm();
                }
                // After the form closes, the publish button follows whatever document URL the
                // custom data now holds.
                checkPublishButtonState(CustomData.documentUrl);
            }
            catch (System.Exception ex)
            {
                NordeVan.Tools.MessageHelper.ShowException(ex);
            }
        }

        /// <summary>
        /// Looks up the datasource of the changed sheet.
        /// </summary>
        public void OnSheetChange(Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            GetDatasourceSheet(worksheet);
        }
    }
}
