/*
 * Binds a Word document to a server data source. It reads the custom data embedded in the
 * document's custom XML parts, logs on through the shared session, fetches field definitions,
 * layout and records from the fetch service, and writes the records into the document's tables and
 * content controls. The constructor loads the custom data. The first Application_onDocumentChange
 * call runs Logon. RefreshPage calls Fetch, which builds Datasource on its first call, posts it,
 * rebuilds fields and layout, and then renders the records through renderDataRecords or a mail
 * merge drawer. Form design mode moves Data into designModeSavedData and back, re-rendering each
 * time, and ShowAddinPanel manages the task pane for this document.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using NordeVan;
using NordeVan.Administration;
using NordeVan.Connection;
using NordeVan.Publisher;
using NordeVan.Sdata;
using NordeVan.Tools;
using NordeVan.User;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace DrataRen
{
    /// <summary>
    /// Wraps the Word document passed to its constructor. The fields, layout, filter and progress
    /// dialog used by Fetch and RefreshPage are members it inherits.
    /// </summary>
    public class WordPage : SdataPage
    {
        // the document locale property name
        private const string DOC_LOCALE_PROPERTY = "X3-Locale";

        /// <summary>
        /// Set to true by the first Application_onDocumentChange call, before Logon runs. Later
        /// calls therefore only re-show the pane, even if that logon failed.
        /// </summary>
        public bool HasBeenActivated { get; set; }

        /// <summary>
        /// Stays null until the first Fetch builds it. Later fetches reuse it and ask only for data
        /// once fields exist.
        /// </summary>
        public SdataDataSource Datasource { get; set; }

        /// <summary>
        /// Holds the node found by LoadCustomData, or null when no custom XML part has one.
        /// </summary>
        public CustomXMLNode CustomDataXMLNode { get; set; }
        private Microsoft.Office.Interop.Word.Document doc;
        public Microsoft.Office.Interop.Word.Document Doc
        {
            get { return doc; }
            set { doc = value; }
        }
        /// <summary>
        /// Stays null for a document without the custom data node. Application_onDocumentChange
        /// then returns early, while Logon, Fetch, PublishAs and RefreshPage read it directly.
        /// </summary>
        public WordCustomData CustomData { get; set; }
        /// <summary>
        /// Holds the records of the last fetch. While design mode is entered with records, they sit
        /// in designModeSavedData and this holds an empty set.
        /// </summary>
        public WordRecordData Data { get; set; }
        /// <summary>
        /// Passes through Enabling then Entered, or Disabling then Exited, within one set of
        /// FormDesignEnabled; it starts as Disabled.
        /// </summary>
        public FormsDesignStatus FormDesignStatus { get; set; }
        /// <summary>
        /// Entering design mode stashes non-empty records and renders empty data. Leaving design
        /// mode restores the stash and renders it. Both renders happen before Word's design mode is
        /// toggled, and the ribbon button follows the new value.
        /// </summary>
        public bool FormDesignEnabled
        {
            get
            {
                return doc.FormsDesign;
            }
            set
            {
                // Setting the value Word already has does nothing: there is no render, no status
                // change and no ribbon update.
                if (doc.FormsDesign != value)
                {
                    if (value)
                    {
                        FormDesignStatus = FormsDesignStatus.Enabling;
                        // save currentData
                        if (Data != null && Data.Count > 0)
                        {
                            designModeSavedData = Data;
                            Data = null;
                            // With Data null, renderDataRecords substitutes an empty
                            // WordRecordData, so every tagged control is drawn with a null value.
                            renderDataRecords();
                        }
                    }
                    else
                    {
                        FormDesignStatus = FormsDesignStatus.Disabling;
                        if (designModeSavedData != null)
                        {
                            Data = designModeSavedData;
                            designModeSavedData = null;
                            renderDataRecords();
                        }
                    }
                    doc.ToggleFormsDesign();
                    Globals.ThisAddIn.Ribbon.CheckDesignFormButton(value);
                    FormDesignStatus = value ? FormsDesignStatus.Entered : FormsDesignStatus.Exited;
                }
            }
        }

        private string officeVersion;
        /// <summary>
        /// PanelVisible starts true, so the first re-show after activation opens the pane.
        /// CustomData is loaded here, before any document event reaches this page.
        /// </summary>
        public WordPage(Microsoft.Office.Interop.Word.Document doc)
        {
            this.Doc = doc;
            PanelVisible = true;
            this.AddinPanel = new WordAddinPanel();
            FormDesignStatus = FormsDesignStatus.Disabled;
            LoadCustomData();
            this.officeVersion = Globals.ThisAddIn.Application.Version;
        }

        /// <summary>
        /// Every custom XML part is searched with the XPath query, and the first part holding the
        /// node wins. The node's text is parsed into WordCustomData, which gets back references to
        /// this page and the document. When no part matches, the loop leaves CustomDataXMLNode null
        /// and CustomData keeps its previous value.
        /// </summary>
        public void LoadCustomData()
        {
            foreach (Microsoft.Office.Core.CustomXMLPart xmlPart in Doc.CustomXMLParts)
            {
                CustomDataXMLNode = xmlPart.SelectSingleNode("//SyracuseOfficeCustomData");
                if (CustomDataXMLNode != null)
                    break;
            }
            if (CustomDataXMLNode == null)
                return;
            CustomData = new WordCustomData(CustomDataXMLNode.Text);
            CustomData.Page = this;
            CustomData.WordDoc = Doc;
        }


        private CustomTaskPane taskPane = null;
        public WordAddinPanel AddinPanel { get; set; }
        public Boolean PanelVisible { get; set; }

        /// <summary>
        /// Logs on to the session singleton with the locale, role and endpoint from the custom
        /// data. On success it checks the add-in version, shares the custom data with the session,
        /// shows the ribbon tab and switches the profile to the document's stored locale.
        /// Exceptions are logged and shown together with the server URL. The finally block always
        /// resets the cursor and activates the tab; when the session is not connected, it also
        /// opens the pane on its settings tab.
        /// </summary>
        public void Logon()
        {
            try
            {
                if (NordeVan.User.Session.instance.Logon(CustomData.syracuseLocale,
                                                CustomData.syracuseRole, CustomData.syracuseEndpoint))
                {
                    NordeVan.User.Session.instance.CheckAddinVersion();
                    NordeVan.User.Session.instance.CustomData = CustomData;
                    if (CustomData.serverUrl != NordeVan.User.Session.instance.WebServerUrl)
                        CustomData.serverUrl = NordeVan.User.Session.instance.WebServerUrl;
                    Globals.ThisAddIn.Ribbon.sageTab.Visible = true;
                    // set selected locale with Word document locale
                    string loc = GetDocumentLocaleCode();
                    // For example, a document property "fr-FR" with a session locale of "en-US"
                    // scans the user's locales and fetches the profile of the first entry whose
                    // code is "fr-FR". If no entry matches, the session locale is left unchanged.
                    if (!String.IsNullOrEmpty(loc) && loc != NordeVan.User.Session.instance.SelectedLocaleCode)
                    {
                        foreach (NordeVan.LocalePreferenceEntity locale in NordeVan.User.Session.instance.UserProfile.Locales)
                        {
                            if (locale.code == loc)
                            {
                                NordeVan.User.Session.instance.FetchProfile(locale._id);
                                break;
                            }
                        }
                    }
                    // Runs after every successful logon, whether or not the profile was switched.
                    Globals.ThisAddIn.OnUserProfileChanged();
                }
            }
            catch (Exception ex)
            {
                AddinLog.instance.LogError("Logon failed " + ex.Message);
                MessageHelper.ShowError(NordeVan.User.Session.instance.WebServerUrl + "\n" + ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                Globals.ThisAddIn.Ribbon.ActivateSageTab();
                if (!NordeVan.User.Session.instance.IsConnected)
                {
                    // The state moves to DISCONNECTED only from CONNECTING. Any other state set
                    // during the logon is kept.
                    if (NordeVan.User.Session.instance.State == NordeVan.User.SessionState.CONNECTING)
                        NordeVan.User.Session.instance.State = NordeVan.User.SessionState.DISCONNECTED;
                    // The ribbon buttons are re-evaluated for this page only on the not-connected
                    // path.
                    Globals.ThisAddIn.Ribbon.CheckButtonsState(this);
                    ShowAddinPanel(true);
                    AddinPanel.ActivateSettingTab();
                }
            }
        }

        /// <summary>
        /// Reads the locale custom property. A null property, or any exception raised while reading
        /// it, yields null, which Logon treats as "no locale stored".
        /// </summary>
        public string GetDocumentLocaleCode()
        {
            try
            {
                DocumentProperty localeProp = Doc.CustomDocumentProperties[DOC_LOCALE_PROPERTY];
                if(localeProp!=null)
                    return localeProp.Value;
            }
            catch (Exception ex) { }
            return null;
        }

        /// <summary>
        /// Writes the session's selected locale code into the document's locale property, adding it
        /// as a string property when it cannot be read. It then applies the code as the format
        /// culture and as the language of the document content. For example, "de-DE" gives a
        /// CultureInfo whose LCID is 1031, which is cast directly to WdLanguageID.
        /// </summary>
        public void SetDocumentLocaleCode()
        {
            DocumentProperty localeProp = null;
            try
            {
                // A missing property surfaces here as an exception, which leaves localeProp null
                // so the add step below runs.
                localeProp = Doc.CustomDocumentProperties[DOC_LOCALE_PROPERTY];
            }
            catch (Exception ex) { }
            try
            {
                if (localeProp == null)
                {
                    Doc.CustomDocumentProperties.Add(DOC_LOCALE_PROPERTY, false, MsoDocProperties.msoPropertyTypeString, NordeVan.User.Session.instance.SelectedLocaleCode);
                    localeProp = Doc.CustomDocumentProperties[DOC_LOCALE_PROPERTY];
                }
                localeProp.Value = NordeVan.User.Session.instance.SelectedLocaleCode;
            }
            catch (Exception ex) { }
            // A document that refuses the property (a protected one) keeps its locale as it is.
            if (localeProp == null)
                return;
            // An unknown culture name makes the CultureInfo constructor below throw, and that
            // exception is not caught in this method.
            NordeVan.Sdata.SdataCulture.instance.SetFormatLocalCulture(localeProp.Value);
            CultureInfo info = new CultureInfo(localeProp.Value, false);
            if (info != null)
            {
                Doc.Content.LanguageID = (Microsoft.Office.Interop.Word.WdLanguageID)info.LCID;
            }
        }

        /// <summary>
        /// Documents without custom data are ignored. The session's web server URL is updated from
        /// the custom data, and the panel's server list is refreshed only when the URL changed. The
        /// first call activates the ribbon tab and logs on; every later call just re-applies the
        /// last requested pane visibility.
        /// </summary>
        public void Application_onDocumentChange()
        {
            if (CustomData == null)
                return;
            if (NordeVan.User.Session.instance.UpdateWebServerUrl(CustomData.GetWebServerUrl()))
                AddinPanel.RefreshWebServerList();
            if (HasBeenActivated)
            {
                ShowAddinPanel(PanelVisible);
                return;
            }
            HasBeenActivated = true;
            Globals.ThisAddIn.Ribbon.ActivateSageTab();
            Logon();
        }

        public void Application_onWindowSelectionChange(Microsoft.Office.Interop.Word.Selection selection)
        {

        }

        /// <summary>
        /// The new document and Word template paths leave form design mode first, which restores
        /// and re-renders any stashed records before the publisher form opens. The mail merge path
        /// leaves design mode as it is. Every type, including one not listed, then refreshes the
        /// ribbon buttons and the panel's document info. Failures are logged and shown.
        /// </summary>
        public void PublishAs(PublishAsType type)
        {
            try
            {
                switch (type)
                {
                    case PublishAsType.NewDocument:
                        FormDesignEnabled = false;
                        new NordeVan.Publisher.Publisher(CustomData).OpenNewDocumentForm();
                        break;
                    case PublishAsType.WordTemplate:
                        FormDesignEnabled = false;
                        new NordeVan.Publisher.Publisher(CustomData).OpenNewTemplateForm();
                        break;
                    case PublishAsType.MailMergeTemplate:
                        new NordeVan.Publisher.Publisher(CustomData).OpenWordMailMergeTemplateForm();
                        break;
                }
                Globals.ThisAddIn.Ribbon.CheckButtonsState(this);
                AddinPanel.SetDocumentInfo();
            }
            catch (Exception ex)
            {
                AddinLog.instance.LogError("PublishAs failed " + ex.Message);
                MessageHelper.ShowException(ex);
            }
        }

        /// <summary>
        /// Picks the control type from the field type: blob fields get rich text,
        /// "application/x-image" and "image" get a picture, and everything else gets plain text.
        /// The tag is the array item code plus "." plus the field code, so field "qty" inside array
        /// item "lines" becomes "lines.qty", while a top-level "name" stays "name". The title
        /// repeats the tag, and renderDataRecords skips controls whose tag is empty.
        /// </summary>
        public ContentControl CreateContentControl(SdataPageLayoutItem fieldItem, Microsoft.Office.Interop.Word.Range range)
        {
            WdContentControlType type = WdContentControlType.wdContentControlText;
            if (SdataFieldType.IsBlob(fieldItem.Field.type))
                type = WdContentControlType.wdContentControlRichText;
            else if (fieldItem.Field.type == "application/x-image" || fieldItem.Field.type == "image")
                type = WdContentControlType.wdContentControlPicture;
            object missing = System.Type.Missing;
            Microsoft.Office.Interop.Word.ContentControl contentControl = range.ContentControls.Add(type, ref missing);
            contentControl.SetPlaceholderText(null, null, fieldItem.Field.title);
            contentControl.Tag = (fieldItem.ArrayFieldItem == null ? "" : fieldItem.ArrayFieldItem.Code + ".") + fieldItem.Field.code;
            contentControl.Title = contentControl.Tag;
            return contentControl;
        }

        /// <summary>
        /// Holds the records set aside while form design mode is entered. Fetch clears it so that
        /// leaving design mode cannot bring back records older than the latest fetch.
        /// </summary>
        private WordRecordData designModeSavedData;

        /// <summary>
        /// The first call builds Datasource from the session (new GUID, server, selected endpoint),
        /// parses the custom data's resource URL, and chooses the fetch mode from the create mode.
        /// Later calls keep Datasource and ask only for data when fields exist. The request and
        /// response are logged when logging is enabled. Fields, layout and filter are rebuilt
        /// unless the mode is data, and the records are then rendered.
        /// </summary>
        public void Fetch()
        {
            designModeSavedData = null;
            FetchMode mode = FetchMode.all;
            if (Datasource == null)
            {
                Datasource = new SdataDataSource();
                Datasource.uuid = System.Guid.NewGuid().ToString();
                Datasource.server = NordeVan.User.Session.instance.WebServerUrl;
                Datasource.SetEndpoint(NordeVan.User.Session.instance.UserProfile.selectedEndpoint, true);
                SdataUrl resourceUrl = Datasource.ParseUrl(CustomData.resourceUrl);
                // If only one of the resource URL and the selected endpoint is an administration
                // endpoint, the endpoint is rebuilt from the URL's application, contract and
                // dataset. The URL is then re-parsed against that endpoint.
                if( SdataUrl.IsAdministrationEndpoint(resourceUrl.Application, resourceUrl.Contract)
                    != SdataUrl.IsAdministrationEndpoint(Datasource.application, Datasource.contract))
                {
                    EndpointEntity endpoint = new EndpointEntity();
                    endpoint.application = resourceUrl.Application;
                    endpoint.contract = resourceUrl.Contract;
                    endpoint.dataset = resourceUrl.Dataset;
                    Datasource.SetEndpoint(endpoint, true);
                    resourceUrl = Datasource.ParseUrl(CustomData.resourceUrl);
                }
                // ParseUrl already gave dsName its "Sage.X3.DS." prefix; it keeps the Office-safe form.
                Datasource.dsName = Datasource.OfficeName;
                Datasource.title = String.IsNullOrEmpty(CustomData.originalFileName) ?
                                        Datasource.dsName : CustomData.originalFileName;
                Datasource.fetchAll = false;
                Datasource.fetchLimit = SdataDataSource.DEFAULT_FETCH_LIMIT;
                if (resourceUrl.parameters != null)
                {
                    String countStr = resourceUrl.parameters.Get("count");
                    if (countStr != null)
                        Datasource.fetchLimit = int.Parse(countStr);
                }
                string createMode = CustomData.createMode;
                if (createMode == OfficeCustomData.MODE_CREATE_TEMPLATE || createMode == OfficeCustomData.MODE_EDIT_TEMPLATE)
                {
                    // Template create and edit modes request in proto mode and switch the document
                    // into form design mode before the request is sent.
                    mode = FetchMode.proto;
                    FormDesignEnabled = true;
                }
                else
                    mode = FetchMode.all;
            }
            else
            {
                // In data mode the existing fields and filter are kept, and only the
                // layout, pager and records are replaced.
                mode = fields.Count > 0 ? FetchMode.data : FetchMode.all;
            }
           
            AddinPanel.SetDocumentInfo();
            WordPagePayload answer = new WordPagePayload();

            using (X3WebClient client = new X3WebClient())
            {
                answer.datasource = Datasource;
                string fetchAPI = "officeAddins/$service/fetch?addin=" + NordeVan.User.Session.instance.AddinType.ToString();
                // Only the proto and data modes add a mode parameter; a full fetch sends the addin
                // parameter alone.
                if (mode != FetchMode.all)
                    fetchAPI += "&mode=" + mode.ToString();

                if (AddinLog.instance.Enabled)
                    AddinLog.instance.LogInfo("WordPage fetch " + fetchAPI + " request=" + Newtonsoft.Json.JsonConvert.SerializeObject(answer, Newtonsoft.Json.Formatting.Indented));
                // The response replaces the request object, so answer.datasource from here on is
                // the server's copy, used only for its pager.
                answer = client.PostAdministrationJson<WordPagePayload>(fetchAPI, answer);
                if (AddinLog.instance.Enabled)
                    AddinLog.instance.LogInfo("WordPage fetch " + fetchAPI + " result=" + Newtonsoft.Json.JsonConvert.SerializeObject(answer, Newtonsoft.Json.Formatting.Indented));
            }
            // Unless the mode is data, the field list is cleared and rebuilt. Non-detail facets
            // nest the returned fields under a synthetic "$resources" array field, and the
            // returned layout items are wrapped under a matching "$resources" layout item so both
            // trees start from the same root. Detail facets add the fields at the top level. The
            // datasource filter is parsed after either path.
            if (mode != FetchMode.data)
            {
                this.ClearFields();
                if (!CustomData.IsDetailFacetType)
                {
                    SdataField root = new SdataField("$resources", "$resources");
                    root.type = "application/x-array";
                    this.AddField(root);
                    root.fields = new SdataFieldDict();
                    foreach (KeyValuePair<string, SdataField> fld in answer.fields)
                    {
                        root.fields.Add(fld.Value.code, fld.Value);
                    }

                    // create layout based on the root array provided by embeded component
                    if (answer.layout != null)
                    {
                        SdataPageLayout newLayout = new SdataPageLayout();
                        SdataPageLayoutItem rootLayout = newLayout.AddItem("$resources");
                        rootLayout.Items = new List<SdataPageLayoutItem>();
                        foreach (SdataPageLayoutItem fieldItem in answer.layout.items)
                        {
                            rootLayout.Items.Add(fieldItem);
                        }
                        answer.layout = newLayout;
                    }
                }
                else
                {
                    foreach (KeyValuePair<string, SdataField> fld in answer.fields)
                    {
                        this.AddField(fld.Value);
                    }
                }

                ParseFilter(Datasource.filter);
            }
            // The pager is taken from the response in every mode, including data mode.
            Datasource.pager = answer.datasource.pager;
            WordLayoutBuilder layoutBuilder = new WordLayoutBuilder();

            // A returned layout replaces the current one. If none arrives and the page has no
            // layout items, a default layout is built from the fields. The pane's field tree then
            // shows the checked layout.
            if (answer.layout != null)
            {
                layout.LoadNewLayout(answer.layout);
            }
            if (layout.items.Count == 0)
            {
                layout.LoadDefaultLayout(fields);
            }
            layoutBuilder.ValidateLayout(this);
            AddinPanel.ShowFields();

            // fill data
            Data = answer.result;
            if (CustomData.IsMailMergeMode)
            {
                MailMergeDrawer mailDrawer = new MailMergeDrawer(this);
                mailDrawer.Render();
            }
            else
                renderDataRecords();
        }

        public void CreateDefaultTemplate()
        {
            WordLayoutBuilder builder = new WordLayoutBuilder();
            builder.CreateTemplate(this, layout);
        }

        /// <summary>
        /// Collects every table holding a content control and every content control, both from each
        /// story range and from the text frames of the shapes in those ranges. Tables are filled
        /// first, then each tagged control is drawn with its value. Field codes are shown while
        /// drawing and hidden afterwards. All document fields are updated and the previous
        /// selection is re-selected. Screen updating is turned back on in the finally block even
        /// when a step throws.
        /// </summary>
        private void renderDataRecords()
        {
            // A null Data becomes an empty record set, which is what lets design mode draw
            // controls without values.
            if (Data == null)
                Data = new WordRecordData();

            try
            {
                Globals.ThisAddIn.Application.ScreenUpdating = false;
                Microsoft.Office.Interop.Word.Selection selection = Globals.ThisAddIn.Application.Selection;
                if (ProgressDialog != null)
                    ProgressDialog.SetFillingDocumentMessage();
                // first of all update repeating regions
                List<Microsoft.Office.Interop.Word.Table> tables = new List<Microsoft.Office.Interop.Word.Table>();
                List<Microsoft.Office.Interop.Word.ContentControl> contentControls = new List<Microsoft.Office.Interop.Word.ContentControl>();
                foreach (Microsoft.Office.Interop.Word.Range range in doc.StoryRanges)
                {
                    // get all tables
                    foreach (Microsoft.Office.Interop.Word.Table tbl in range.Tables)
                    {
                        // add the root table if it's not already in the list
                        if (!tables.Contains(tbl) && tbl.Range.ContentControls.Count > 0)
                        {
                            tables.Add(tbl);
                        }
                    }

                    // get all contents controls
                    foreach (Microsoft.Office.Interop.Word.ContentControl cctrl in range.ContentControls)
                    {
                        if (!contentControls.Contains(cctrl))
                            contentControls.Add(cctrl);
                       
                    }

                    // get all shapes contents controls
                    foreach (Microsoft.Office.Interop.Word.Shape shp in range.ShapeRange)
                    {
                        // get all tables
                        foreach (Microsoft.Office.Interop.Word.Table tbl in shp.TextFrame.TextRange.Tables)
                        {
                            // add the root table if it's not already in the list
                            if (!tables.Contains(tbl) && tbl.Range.ContentControls.Count > 0)
                            {
                                tables.Add(tbl);
                            }
                        }

                        // get all contents controls
                        foreach (Microsoft.Office.Interop.Word.ContentControl cctrl in shp.TextFrame.TextRange.ContentControls)
                        {
                            if (!contentControls.Contains(cctrl))
                                contentControls.Add(cctrl);

                        }
                    }
                }

                WordTableBuilder tableBuilder = new WordTableBuilder(this);
                // Tables are filled first. List controls whose list code the table builder has
                // already handled are skipped below, so they are not drawn twice; sums are drawn.
                tableBuilder.Fill(tables);

                doc.ActiveWindow.View.ShowFieldCodes = true;
                foreach (Microsoft.Office.Interop.Word.ContentControl cctrl in contentControls)
                {
                    // Each control has its own try block, so a control that fails is logged and
                    // the remaining controls are still drawn.
                    try
                    {
                        // Controls without a tag are not bound to a field and are left untouched.
                        if (String.IsNullOrEmpty(cctrl.Tag))
                            continue;


                        WordItemDrawer drawer = new WordItemDrawer(cctrl, this);
                        if (!drawer.IsSimple && tableBuilder.Codes.Contains(drawer.ListCode))
                            continue;

                        // For example, a control with code "qty" in list "lines" that has no
                        // top-level "qty" value takes "qty" from the first record deserialized
                        // from Data's "lines" value. When that list is empty or absent, the value
                        // stays null.
                        object val = Data.GetDataValue(drawer.Code);
                        // A value not found at the top level is looked up in the first record of
                        // its list (a sum's too), the root list's records being under "resources".
                        if (val == null && drawer.ListCode != "")
                        {
                            List<WordRecordData> list = WordRecordData.DeserializeList(Data.GetDataValue(drawer.ListCode == WordTableBuilder.QUERY_ROOT_FIELD_CODE ? WordTableBuilder.QUERY_ROOT_FIELD_DATA_CODE : drawer.ListCode));
                            if (list!=null && list.Count > 0)
                                val = list[0].GetDataValue(drawer.Code);
                        }

                        drawer.Render(val, doc, Data);

                    }
                    catch (Exception ex)
                    {
                        AddinLog.instance.LogError("renderDataRecords failed " + ex.Message);
                    }
                }
                doc.ActiveWindow.View.ShowFieldCodes = false;
                File.Delete(NordeVan.Connection.ServerImageProvider.getTransparentImage());
                // Updates every field in the whole document range after the controls are drawn.
                doc.Range(System.Type.Missing, System.Type.Missing).Fields.Update();
                // Re-selects the selection captured before rendering, so the cursor goes back to
                // where it was.
                if (selection!=null && selection.Range != null)
                    selection.Select();
            }
            finally
            {
                doc.Application.ScreenUpdating = true;
            }
        }

        public void OnRefreshClick()
        {
            RefreshPage();
        }

        /// <summary>
        /// Leaves form design mode first, which restores and re-renders any stashed records. It
        /// then shows the progress form and runs a fetch. Failures are logged and shown. The
        /// finally block hides the progress form, activates the ribbon tab unless the document is
        /// in mail merge mode, and restores the cursor.
        /// </summary>
        public void RefreshPage()
        {
            try
            {
                Globals.ThisAddIn.SetCursorToWaiting();
                FormDesignEnabled = false;
                ShowProgressForm(true);
                ProgressDialog.SetFetchingMessage(FetchMode.all);
                Fetch();
            }
            catch (Exception ex)
            {
                AddinLog.instance.LogError("RefreshPage failed " + ex.Message);
                MessageHelper.ShowException(ex);
            }
            finally
            {
                ShowProgressForm(false);
                if (!CustomData.IsMailMergeMode)
                    Globals.ThisAddIn.Ribbon.ActivateSageTab();
                Globals.ThisAddIn.SetCursorToDefault();
            }
        }

        public void OnDesignFormClick()
        {
            try
            {
                Globals.ThisAddIn.SetCursorToWaiting();
                // Toggling reads Word's current design state, so each click flips it. Failures are
                // shown but not logged.
                FormDesignEnabled = !FormDesignEnabled;
            }
            catch (Exception ex)
            {
                MessageHelper.ShowException(ex);
            }
            finally
            {
                Globals.ThisAddIn.SetCursorToDefault();
            }
        }

        /// <summary>
        /// A request to hide when no pane exists yet is turned into a request to show. The pane is
        /// created or shown only while this page's document is the active document; otherwise an
        /// existing pane is hidden, while PanelVisible keeps the requested value.
        /// </summary>
        public void ShowAddinPanel(bool show)
        {
            if (show == false && taskPane == null)
                show = true;
            // The flag keeps what was asked for, so the settings button's next click hides a pane
            // this call showed.
            PanelVisible = show;

            bool visible = Globals.ThisAddIn.Application.ActiveDocument == Doc;
            if (show & visible)
            {
                // A pane whose control has been disposed is removed from the collection and
                // created again below.
                if (taskPane != null && taskPane.Control.IsDisposed)
                {
                    Globals.ThisAddIn.CustomTaskPanes.Remove(taskPane);
                    taskPane = null;
                }
                if (taskPane == null)
                {
                    taskPane = Globals.ThisAddIn.CustomTaskPanes.Add(AddinPanel, "Sage");
                    taskPane.Control.AutoScaleMode = AutoScaleMode.Font;
                    // The pane is created once per page and keeps this handler for its lifetime.
                    taskPane.VisibleChanged += new System.EventHandler(AddinPanel_VisibleChanged);
                }
                taskPane.Visible = true;
                return;
            }
            if (taskPane != null)
                taskPane.Visible = false;
        }

        /// <summary>
        /// Reacts only when the pane becomes visible, letting the panel refresh itself for this
        /// page. Hiding the pane does nothing here, and failures are logged and shown.
        /// </summary>
        private void AddinPanel_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (taskPane.Visible)
                {
                    AddinPanel.OnVisibilityChanged(this);
                }
            }
            catch (Exception ex)
            {
                AddinLog.instance.LogError("AddinPanel_VisibleChanged failed " + ex.Message);
                MessageHelper.ShowException(ex);
            }
        }
    }
}
