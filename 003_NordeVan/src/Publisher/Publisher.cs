/*
 * Publishes the current Office document to the administration server, either as a plain document
 * or as a template. A Publisher wraps the document's custom data. One of its Open methods picks
 * the form type, repository and representation, then openForm loads owner, tag, team and other
 * choices from the server, binds them to the dialog and shows it modally. Field validation asks
 * the server whether a description or code is accepted. The OK handler saves the metadata, points
 * the document's custom data at the new record and uploads the content. Two static helpers work on
 * an existing document URL: one reads its read-only flag, one re-uploads its content.
 */
using Newtonsoft.Json;
using NordeVan.Administration;
using NordeVan.Connection;
using NordeVan.Tools;
using NordeVan.User;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Web;
using System.Text.RegularExpressions;
namespace NordeVan.Publisher
{
    public class Publisher
    {
        /// <summary>
        /// Document metadata given to the constructor; openForm reads its representation, the OK
        /// handler rewrites its URL, title and create mode and uploads its content.
        /// </summary>
        OfficeCustomData _customData;
        /// <summary>
        /// Dialog created by one of the Open methods and shared with every event handler below, so
        /// an Open method must run before openForm or any handler.
        /// </summary>
        IPublishFormCommon _form;
        /// <summary>
        /// Chooses the template path over the plain-document path in openForm, the OK handler and
        /// field validation; no method here resets it to false.
        /// </summary>
        bool _isTemplateForm = false;
        /// <summary>
        /// Administration collection name, used both as the docEntity query value (trailing 's'
        /// trimmed) and in the stored document URL.
        /// </summary>
        string _repository;
        /// <summary>
        /// Representation name appended to the stored document address; only the plain-document
        /// branch of the OK handler reads it.
        /// </summary>
        string _representation;
        /// <summary>
        /// Sent to the server as the templateType of a new template record.
        /// </summary>
        string _templateType;

        /// <summary>
        /// Returns true only when the server reports the document as read-only. An empty URL, a
        /// null reply or a WebException all give false; any other exception reaches the caller.
        /// </summary>
        public static bool CheckIsReadOnlyDocument(string documentUrl)
        {
            if (string.IsNullOrEmpty(documentUrl)) return false;

            // The document metadata is read from the record itself, so a "/content" suffix that
            // points at the file body is removed first.
            documentUrl = documentUrl.Replace("/content", string.Empty);

            try
            {
                PublishDocument doc = null;

                using (var client = new X3WebClient())
                {
                    // A relative path is completed into a full URL through the session; an
                    // absolute "http" URL is used as it is.
                    if (!documentUrl.StartsWith("http")) documentUrl = Session.instance.MakeUrl(documentUrl);
                    doc = client.GetJson<PublishDocument>(documentUrl);
                }

                return((doc != null) && doc.isReadOnly);
            }
            catch (WebException)
            {
            }

            return false;
        }

        public static void publishDocument(OfficeCustomData customData)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                using (var web_client = new X3WebClient())
                {
                    string documentContentUrl = customData.documentUrl; // modify the url 
                    if (documentContentUrl.StartsWith("http"))
                        documentContentUrl = new Uri(documentContentUrl).AbsolutePath;
                    if (!documentContentUrl.EndsWith("/content"))
                    {
                        int trimPos = documentContentUrl.IndexOf("?");
                        if (trimPos >= 0)
                        {
                            documentContentUrl = documentContentUrl.Substring(0, trimPos);
                        }

                        documentContentUrl = documentContentUrl + "/content";
                    }

                    // The normalized URL and server are stored before writeDictionaryToDocument,
                    // so the uploaded content carries the address it was saved to.
                    customData.documentUrl = documentContentUrl;
                    customData.serverUrl = Session.instance.WebServerUrl;
                    customData.writeDictionaryToDocument();

                    // The success message is shown only when UploadFile returns true; a false
                    // result ends silently.
                    if (web_client.UploadFile(Session.instance.MakeUrl(documentContentUrl), customData.GetDocumentContent(), customData.documentTitle, "PUT"))
                        MessageHelper.ShowInfo(NordeVanStrings.Get("publishDocDone"), NordeVanStrings.Get("publishDocDoneTitle"));
                }
            }
            catch (Exception exception)
            {
                MessageHelper.ShowException(exception, NordeVanStrings.Get("publishAction"));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Holds the custom data only; nothing is fetched until an Open method runs.
        /// </summary>
        public Publisher(OfficeCustomData customData)
        {
            _customData = customData;
        }
       

        public void OpenNewDocumentForm()
        {
            _form = new DocumentForm();
            _form.Text = NordeVanStrings.Get("publishDocTitle");

            // Other add-in types match no case, so _representation stays as it was.
            _repository = "documents";

            switch (Session.instance.AddinType)
            {
                case AddinType.Excel:
                    _representation = "msoExcelDocument";
                    break;
                case AddinType.Word:
                    _representation = "msoWordDocument";
                    break;
                default:
                    break;
            }

            openForm();
        }

        /// <summary>
        /// Mail-merge templates always go to the Word template repository, whatever add-in type is
        /// active.
        /// </summary>
        public void OpenWordMailMergeTemplateForm()
        {
            _form = new TemplateForm();
            _form.Text = NordeVanStrings.Get("publishTemplateMailMergeTitle");

            _isTemplateForm = true;
            _repository = "msoWordTemplateDocuments";
            _representation = "msoMailMergeTemplate";
            _templateType = "mailmerge";

            openForm();
        }

        public void OpenNewTemplateForm()
        {
            _form = new TemplateForm();
            _form.Text = NordeVanStrings.Get("publishTemplateTitle");

            _isTemplateForm = true;

            // Add-in types other than Excel and Word leave repository, representation and template
            // type as they were.
            switch (Session.instance.AddinType)
            {
                case AddinType.Excel:
                    _repository = "msoExcelTemplateDocuments";
                    _representation = "msoExcelReportTemplate";
                    _templateType = "excelReport";
                    break;
                case AddinType.Word:
                    _repository = "msoWordTemplateDocuments";
                    _representation = "msoReportTemplate";
                    _templateType = "report";
                    break;
                default:
                    break;
            }

            openForm();
        }

        /// <summary>
        /// Fetches form choices from the administration service, binds them to the dialog, wires
        /// validation and shows the dialog modally. Any exception, including a failed cast or an
        /// empty setting list, is shown with the form title. The wait cursor is reset in the
        /// finally block.
        /// </summary>
        void openForm()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                PublishDocumentSetting docSetting;

                using (var client = new X3WebClient())
                {
                    if (_isTemplateForm)
                    {
                        string query = "officeAddins/$service/initializeTemplateForm";
                        string templateClass = _customData.documentRepresentation;
                        if (!string.IsNullOrEmpty(templateClass))
                        {
                            // The document's representation narrows the template settings
                            // returned; without one the server gets no templateClass.
                            query += "?templateClass=" + templateClass;
                        }
                        // The template reply is a PublishDocumentTemplateSetting, which the
                        // template branch below casts back to read purposes and endpoints.
                        docSetting = client.GetAdministrationJson<PublishDocumentTemplateSetting>(query);
                    }
                    else
                    {
                        docSetting = client.GetAdministrationJson<PublishDocumentSetting>("officeAddins/$service/initializeDocumentForm");
                    }
                }

                //Form setting
                _form.OkButton.Click += new EventHandler(btnOk_Click);

                //Owner 
                _form.OwnerField.DataSource = docSetting.owners;
                _form.OwnerField.DisplayMember = "login";
                _form.OwnerField.ValueMember = "_id";

                // Preselects the current user as owner by matching ids; if the user is not in the
                // list, the combo keeps its default selection.
                foreach (var owner in docSetting.owners)
                {
                    if (owner._id == Session.instance.UserProfile.User._id)
                    {
                        _form.OwnerField.Text = owner.login;
                        break;
                    }
                }

                //Tags
                _form.TagsField.DataSource = docSetting.tags;
                _form.TagsField.DisplayMember = "description";
                _form.TagsField.ValueMember = "_id";

                //Teams
                _form.TeamsField.DataSource = docSetting.teams;
                _form.TeamsField.DisplayMember = "description";
                _form.TeamsField.ValueMember = "_id";


                if (_isTemplateForm)
                {
                    var templateForm = (TemplateForm)_form;
                    // Description and code both use the same server uniqueness check, which tells
                    // the two apart by comparing the sender with the code box.
                    templateForm.DescriptionField.Validating += new CancelEventHandler(onUniqueFieldValidating);
                    templateForm.code.Validating += new CancelEventHandler(onUniqueFieldValidating);

                    
                    var templateSetting = (PublishDocumentTemplateSetting)docSetting;

                    //Purpose
                    var purposes = new List<string>(templateSetting.purposes);
                    // A leading blank entry is added only when there are purposes, so the user can
                    // leave the purpose unset.
                    if (purposes.Count > 0) purposes.Insert(0, "");
                    templateForm.purpose.DataSource = purposes;

                    //Endpoint
                    var endpoints = new List<EndpointEntity>(templateSetting.endpoints);
                    EndpointEntity emptyEndpoint = new EndpointEntity();
                    emptyEndpoint._id = string.Empty;
                    emptyEndpoint.description = string.Empty;
                    // The blank endpoint with an empty id stands for no endpoint. The lookup
                    // handler treats index 0 as that choice, and the OK handler turns an empty id
                    // into null.
                    if (endpoints.Count > 0) endpoints.Insert(0, emptyEndpoint);

                    // The handler is attached before DataSource is set, so the selection change
                    // caused by binding can run it and set the lookup fields to match the first
                    // entry.
                    templateForm.endpoint.SelectedIndexChanged += new EventHandler(onTemplateEndpointChanged);
                    templateForm.endpoint.DataSource = endpoints;
                    templateForm.endpoint.DisplayMember = "description";
                    templateForm.endpoint.ValueMember = "_id";
                    
                    templateForm.Localize();
                }
                else
                {
                    var documentForm = (DocumentForm)_form;
                    documentForm.DescriptionField.Validating += new CancelEventHandler(onUniqueFieldValidating);

                    documentForm.storageVolume.DataSource = docSetting.storages;
                    documentForm.storageVolume.DisplayMember = "description";
                    documentForm.storageVolume.ValueMember = "_id";
                    // Preselects the storage volume by its displayed description.
                    documentForm.storageVolume.Text = "STD";
                    
                    documentForm.Localize();
                }

                //Open
                // A refused field keeps its error but lets Cancel and the close box end the form.
                ((Form)_form).AutoValidate = AutoValidate.EnableAllowFocusChange;
                ((Form)_form).ShowDialog();
            }
            catch (Exception exception)
            {
                MessageHelper.ShowException(exception, _form.Text);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        
        /// <summary>
        /// Collects the checked entries of a list bound to admin entities; every checked item must
        /// be an AdminEntity or the cast throws.
        /// </summary>
        List<AdminEntity> getCheckedItems(CheckedListBox checkedListBox)
        {
            List<AdminEntity> items = new List<AdminEntity>();

            foreach (Object obj in checkedListBox.CheckedItems)
            {
                items.Add((AdminEntity)obj);
            }
            return items;
        }

        /// <summary>
        /// Resets the activity, legislation and company lookups whenever the endpoint changes. They
        /// are re-enabled and pointed at the endpoint only when a real entry is selected (not the
        /// blank one at index 0) whose protocol is x3 and whose id is not empty.
        /// </summary>
        void onTemplateEndpointChanged(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                var templateForm = (TemplateForm)_form;

                templateForm.activityCode.Enabled = false;
                templateForm.activityCode.SelectedItem = null;

                templateForm.legislation.Enabled = false;
                templateForm.legislation.SelectedItem = null;

                templateForm.company.Enabled = false;
                templateForm.company.SelectedItem = null;

                if (templateForm.endpoint.SelectedIndex != 0)
                {
                    EndpointEntity endpoint = (EndpointEntity)templateForm.endpoint.SelectedItem;

                    // Non-x3 endpoints return here, leaving all three lookups disabled and empty.
                    if (endpoint.protocol != ApplicationProtocol.x3)
                        return;
                    if (string.IsNullOrEmpty(endpoint._id))
                        return;

                    templateForm.activityCode.Enabled = true;
                    templateForm.legislation.Enabled = true;
                    templateForm.company.Enabled = true;

                    // Each lookup is set with the endpoint, entity name, code and description
                    // fields it searches, plus the title of its selection dialog.
                    templateForm.activityCode.Endpoint = endpoint;
                    templateForm.activityCode.X3Entity = "ACTIV";
                    templateForm.activityCode.X3EntityCode = "CODACT";
                    templateForm.activityCode.X3EntityDescription = "LIBACT";
                    templateForm.activityCode.LookupFormTitle = NordeVanStrings.Get("publishSelectActivityCode");

                    templateForm.legislation.Endpoint = endpoint;
                    templateForm.legislation.X3Entity = "ATABDIV";
                    templateForm.legislation.X3EntityCode = "CODE";
                    templateForm.legislation.X3EntityDescription = "LNGDES";
                    templateForm.legislation.LookupFormTitle = NordeVanStrings.Get("publishSelectLegislation");

                    templateForm.company.Endpoint = endpoint;
                    templateForm.company.X3Entity = "COMPANY";
                    templateForm.company.X3EntityCode = "CPY";
                    templateForm.company.X3EntityDescription = "CPYNAM";
                    templateForm.company.LookupFormTitle = NordeVanStrings.Get("publishSelectCompany");

                }
            }
            catch (Exception exception)
            {
                MessageHelper.ShowException(exception, _form.Text);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Builds a query fragment from the document's resource URL. For
        /// "/s/x/app/ep/ITEM('K1')?representation=R" the trimmed segments are "", "s", "x", "app",
        /// "ep", "ITEM('K1')". That gives className "ITEM", keys "K1" and officeEndpoint
        /// segments[4] "ep". The result is
        /// "&amp;representationName=R&amp;className=ITEM&amp;x3Keys=K1&amp;officeEndpoint=ep". It
        /// returns null when the session has no web server URL.
        /// </summary>
        private string addUrlQueryParameters()
        {
            if (Session.instance.WebServerUrl is null)
                return null;

            var resourceUri = Session.instance.MakeUri(_customData.resourceUrl);
            string representation = HttpUtility.ParseQueryString(resourceUri.Query).Get("representation");

            // Uri.Segments keep their trailing slashes and the root "/" becomes an empty string,
            // so endpoint positions count from that empty first entry.
            var segments = resourceUri.Segments.Select(segment => segment.TrimEnd('/')).ToArray();
            
            string className = segments.Last();
            string keys = string.Empty;

            if (segments.Count() > 1)
            {
                string actionSegment = segments[segments.Count() -1].Split('?')[0];
                className = actionSegment.Split('(')[0];
                // The greedy pattern takes everything between the first "('" and the last "')", so
                // a segment with several quoted keys yields them all as one string.
                MatchCollection keyMatches = Regex.Matches(actionSegment, @"\('(.*)'\)");
                if (keyMatches.Count > 0)
                {
                    keys = keyMatches[0].Value.Replace("('", string.Empty).Replace("')", string.Empty);
                }
            }

            // With four or fewer segments there is no endpoint segment and officeEndpoint is left
            // empty.
            return $"&representationName={representation}&className={className}&x3Keys={keys}&officeEndpoint={(segments.Count() > 4 ? segments[4] : null)}";
        }

        /// <summary>
        /// Saves the publish form in two server calls: saveDocument creates the record from the
        /// form fields, then saveDocumentContent uploads the document body for the returned id. The
        /// success message appears only when both calls succeed.
        /// </summary>
        void btnOk_Click(object sender, EventArgs e)
        {
            
            addUrlQueryParameters();
            // Every enabled field is validated again, so a field the user never left is checked
            // before saving.
            if (!((Form)_form).ValidateChildren(ValidationConstraints.Enabled))
            {
                // OK's DialogResult would close the dialog; it stays open to show the error.
                ((Form)_form).DialogResult = DialogResult.None;
                return;
            }

            try
            {
                bool done = false;
                PublishDataset docPublished;
                PublishDataset docCreated;

                if (_isTemplateForm)
                {
                    var templateForm = (TemplateForm)_form;
                    EndpointEntity endpoint = (EndpointEntity)templateForm.endpoint.SelectedItem;

                    // The blank endpoint entry is sent as no endpoint at all.
                    if ((endpoint != null) && string.IsNullOrEmpty(endpoint._id))
                        endpoint = null;

                    docCreated = new PublishTemplate
                    {
                        code = templateForm.code.Text,
                        leg = (templateForm.legislation.SelectedItem != null) ? templateForm.legislation.SelectedItem.code : "",
                        cpy = (templateForm.company.SelectedItem != null) ? templateForm.company.SelectedItem.code : "",
                        activ = (templateForm.activityCode.SelectedItem != null) ? templateForm.activityCode.SelectedItem.code : "",
                        templatePurpose = templateForm.purpose.Text,
                        templateClass = _customData.documentRepresentation,
                        templateType = this._templateType,
                        endpoint = endpoint,
                        localeCode = string.Empty
                    };
                }
                else  
                {
                    var documentForm = (DocumentForm)_form;
                    docCreated = new PublishDocument
                    {
                        storageVolume = new AdminEntity()
                        {
                            _id = ((AdminEntity)documentForm.storageVolume.SelectedItem)._id
                        }
                    };
                }

                docCreated.description = _form.DescriptionField.Text;
                // Only ids are sent for owner, storage, teams and tags; the server resolves the
                // full entities.
                docCreated.owner = new AdminEntity() { _id = _form.OwnerField.SelectedValue.ToString() };
                docCreated.isReadOnly = _form.IsReadOnlyField.Checked;
                docCreated.teams = getCheckedItems(_form.TeamsField);
                docCreated.tags = getCheckedItems(_form.TagsField);

                // TrimEnd removes every trailing 's', so "documents" gives "document" and
                // "msoWordTemplateDocuments" gives "msoWordTemplateDocument".
                var documentQuery = "?docEntity=" + _repository.TrimEnd('s');

                docPublished = null;

                using (var client = new X3WebClient())
                {
                    docPublished = client.PostAdministrationJson<PublishDataset>("officeAddins/$service/saveDocument" + documentQuery, docCreated);

                }
                // An empty id means the record was not created, so nothing is uploaded and no
                // message is shown.
                if (!string.IsNullOrEmpty(docPublished._id))
                {
                    string docSelector;

                    if (_isTemplateForm)
                    {
                        // Templates are addressed by their code, documents by the new id. For
                        // example an id "42" in "documents" gives
                        // "/sdata/syracuse/collaboration/syracuse/documents('42')/content".
                        docSelector = "code eq '" + ((PublishTemplate)docCreated).code + "'";
                    }
                    else
                    {
                        docSelector = "'" + docPublished._id + "'";
                    }

                    _customData.documentUrl = "/sdata/syracuse/collaboration/syracuse/" + _repository + "(" + docSelector + ")/content";
                    _customData.documentTitle = docCreated.description;
                    _customData.serverUrl = Session.instance.WebServerUrl;

                    if (this._isTemplateForm)
                    {
                        string createMode = _customData.createMode;
                        // Any mail-merge mode becomes use-template once published; every other
                        // template is reopened in edit-template mode.
                        if (createMode == OfficeCustomData.MODE_MAIL_MERGE_NEW_EMPTY_DOC || createMode == OfficeCustomData.MODE_MAIL_MERGE_NEW_DOC_BY_WORD_TEMPLATE || createMode == OfficeCustomData.MODE_MAIL_MERGE_USE_TEMPLATE)
                        {
                            _customData.createMode = OfficeCustomData.MODE_MAIL_MERGE_USE_TEMPLATE;
                        }
                        else
                        {
                            _customData.createMode = OfficeCustomData.MODE_EDIT_TEMPLATE;
                        }
                        // The custom data is written into the document before GetDocumentContent
                        // reads it, so the uploaded file carries its new URL and mode.
                        _customData.writeDictionaryToDocument();
                    }
                    else
                    {
                        _customData.createMode = OfficeCustomData.MODE_PLAIN_DOC;
                        _customData.setDocumentUrlAddress(Session.instance.MakeAdministrationUrl(_repository + "('" + docPublished._id + "')?representation=" + _representation));
                        _customData.setDocumentTitleAddress(docCreated.description);
                        _customData.writeDictionaryToDocument();
                    }

                    // The content upload reuses the docEntity query and adds the new id, for
                    // example "?docEntity=document&docId=42".
                    documentQuery = documentQuery + "&docId=" + docPublished._id;

                    using (var client = new X3WebClient())
                    {
                        string documentPutContentUrl = Session.instance.MakeAdministrationUrl("officeAddins/$service/saveDocumentContent" + documentQuery);
                        if (client.UploadFile(documentPutContentUrl, _customData.GetDocumentContent(), _customData.documentTitle, "POST"))
                            done = true;
                    }

                }

                if (done)
                    MessageHelper.ShowInfo(NordeVanStrings.Get("publishDocDone"), NordeVanStrings.Get("publishDocDoneTitle"));
            }
            catch (Exception exception)
            {

                MessageHelper.ShowException(exception, _form.Text);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

        }

        /// <summary>
        /// Checks a description or code box against the server. A blank value fails locally;
        /// otherwise the trimmed value is sent quoted and URL-escaped, for example
        /// "?addin=Word&amp;description='Q1%20sales'", with "&amp;template=true" on template forms.
        /// On a network or server exception the error stays empty, so the field is accepted after
        /// the message.
        /// </summary>
        void onUniqueFieldValidating(object sender, CancelEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            string error = string.Empty;
            string value = textBox.Text;

            if (string.IsNullOrWhiteSpace(value))
            {
                error = NordeVanStrings.Get("mandatoryFieldError");
            }
            else
            {
                try
                {
                    using (var client = new X3WebClient())
                    {
                        value = value.Trim();
                        string query = "?addin=" + Session.instance.AddinType.ToString();
                        if (_isTemplateForm)
                        {
                            if (((TemplateForm)_form).code == textBox)
                            {
                                query = query + "&code='" + Uri.EscapeDataString(value) + "'";
                            }
                            else
                            {
                                query = query + "&description='" + Uri.EscapeDataString(value) + "'";
                            }
                            query += "&template=true";
                        }
                        else
                        {
                            query = query + "&description='" + Uri.EscapeDataString(value) + "'";
                        }

                        PublishDocumentValidity valid = client.GetAdministrationJson<PublishDocumentValidity>("officeAddins/$service/checkPublishInput" + query);

                        if (!valid.success)
                        {
                            error = valid.message;
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageHelper.ShowException(exception, _form.Text);
                }
            }

            // OK is enabled or disabled by this field alone. The last field validated decides, and
            // the revalidation in the OK handler still blocks saving.
            _form.OkButton.Enabled = string.IsNullOrEmpty(error);
            _form.ErrorProvider.SetError(textBox, error);
            // Cancelling keeps the field's error and stops ValidateChildren from succeeding.
            e.Cancel = !string.IsNullOrEmpty(error);
        }
    }
}
