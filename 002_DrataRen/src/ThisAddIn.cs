using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using NordeVan;
using NordeVan.Sdata;
using NordeVan.Tools;
using NordeVan.User;

namespace DrataRen
{
    /// <summary>
    /// The add-in's entry: creates the add-in's objects in the order the code needs them, keeps one
    /// WordPage per open document and hands Word's events to them.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        private readonly Dictionary<Document, WordPage> pages = new Dictionary<Document, WordPage>();

        internal Ribbon Ribbon { get; private set; }

        /// <summary>The runtime asks for the ribbon before it starts the add-in.</summary>
        public Microsoft.Office.Tools.Ribbon.RibbonBase[] CreateRibbonObjects()
        {
            Ribbon = new Ribbon();
            return new Microsoft.Office.Tools.Ribbon.RibbonBase[] { Ribbon };
        }

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            WelroDorStrings.instance = new WelroDorStrings();
            SdataCulture.instance = new SdataCulture();
            Session.instance = new Session(AddinType.Word, WelroDorStrings.instance);
            AddinLog.instance = new AddinLog();

            Ribbon.Localize();

            Application.DocumentOpen += Application_DocumentOpen;
            Application.DocumentChange += Application_DocumentChange;
            Application.WindowSelectionChange += Application_WindowSelectionChange;
            Application.DocumentBeforeClose += Application_DocumentBeforeClose;
            Session.instance.OnSessionStateChanged += Session_OnSessionStateChanged;
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The WordPage of a document (the active one for null), created on first use, also for a
        /// document without the add-in's custom data; null when no document is open.
        /// </summary>
        public WordPage GetWordPage(Document doc = null)
        {
            if (doc == null)
            {
                doc = Application.ActiveDocument;
            }
            if (doc == null)
            {
                return null;
            }
            WordPage page;
            if (!pages.TryGetValue(doc, out page))
            {
                page = new WordPage(doc);
                pages[doc] = page;
            }
            return page;
        }

        /// <summary>After a logon or a change of locale, role or endpoint: the strings and the profile lists may have changed.</summary>
        public void OnUserProfileChanged()
        {
            WordPage page = GetWordPage();
            Ribbon.Localize();
            Ribbon.CheckButtonsState(page);
            if (page != null && page.CustomData != null)
            {
                page.SetDocumentLocaleCode();
                page.AddinPanel.Initialize(page);
            }
        }

        public void SetCursorToWaiting()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void SetCursorToDefault()
        {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Closes the document, without saving, once the current call has returned. A page that
        /// moved to another document meanwhile stays, under that document, and the ribbon shows it.
        /// </summary>
        public void DelayCloseDoc(Document doc)
        {
            WordPage page;
            if (pages.TryGetValue(doc, out page) && page.Doc != doc)
            {
                pages.Remove(doc);
                pages[page.Doc] = page;
                Ribbon.CheckButtonsState(page);
            }
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                timer.Dispose();
                doc.Close(WdSaveOptions.wdDoNotSaveChanges);
            };
            timer.Start();
        }

        private void Application_DocumentOpen(Document doc)
        {
            WordPage page = GetWordPage(doc);
            if (page.CustomData != null && page.CustomData.createMode == OfficeCustomData.MODE_V6_DOC_EMBEDDED)
            {
                V6Helper.ExtractV6Document(page);
            }
        }

        private void Application_DocumentChange()
        {
            WordPage page = GetWordPage();
            Ribbon.CheckButtonsState(page);
            if (page != null)
            {
                bool firstActivation = !page.HasBeenActivated;
                page.Application_onDocumentChange();
                // A mail-merge document has no Refresh button: its first activation fetches once logged on.
                if (firstActivation && page.HasBeenActivated && page.CustomData.IsMailMergeMode && Session.instance.IsConnected)
                {
                    page.RefreshPage();
                }
            }
        }

        private void Application_WindowSelectionChange(Selection sel)
        {
            WordPage page = GetWordPage();
            if (page != null)
            {
                page.Application_onWindowSelectionChange(sel);
            }
        }

        private void Application_DocumentBeforeClose(Document doc, ref bool cancel)
        {
            WordPage page;
            if (pages.TryGetValue(doc, out page))
            {
                pages.Remove(doc);
                foreach (Microsoft.Office.Tools.CustomTaskPane pane in CustomTaskPanes.Where(p => p.Control == page.AddinPanel).ToList())
                {
                    CustomTaskPanes.Remove(pane);
                }
                page.Dispose();
            }
        }

        private void Session_OnSessionStateChanged()
        {
            Ribbon.CheckButtonsState(GetWordPage());
            foreach (WordPage page in pages.Values)
            {
                page.AddinPanel.OnSessionStateChanged();
            }
        }

        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
    }
}
