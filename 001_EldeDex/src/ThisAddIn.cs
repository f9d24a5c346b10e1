using System.Collections.Generic;
using NordeVan;
using NordeVan.Sdata;
using NordeVan.Tools;
using NordeVan.User;
using Excel = Microsoft.Office.Interop.Excel;

namespace EldeDex
{
    /// <summary>
    /// The add-in's entry: creates the add-in's objects in the order the code needs them, keeps one
    /// SageWorkbook per open workbook and hands Excel's events to them.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        private readonly Dictionary<Excel.Workbook, SageWorkbook> sageWorkbooks = new Dictionary<Excel.Workbook, SageWorkbook>();

        internal Ribbon Ribbon
        {
            get { return Globals.Ribbons.Ribbon; }
        }

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            SageExcelStrings.instance = new SageExcelStrings();
            SdataCulture.instance = new SdataCulture();
            Session.instance = new Session(AddinType.Excel, SageExcelStrings.instance);
            AddinLog.instance = new AddinLog();

            Ribbon.Localize();

            Application.WorkbookOpen += Application_WorkbookOpen;
            Application.WorkbookActivate += Application_WorkbookActivate;
            Application.WorkbookDeactivate += Application_WorkbookDeactivate;
            Application.WorkbookBeforeClose += Application_WorkbookBeforeClose;
            Application.SheetActivate += Application_SheetActivate;
            Application.SheetChange += Application_SheetChange;
            Session.instance.OnSessionStateChanged += () => Ribbon.CheckButtonsState(GetSageWorkbook(null) != null);
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The SageWorkbook of a workbook (the active one for null), created on first use; null
        /// when no workbook is open.
        /// </summary>
        public SageWorkbook GetSageWorkbook(Excel.Workbook workbook)
        {
            if (workbook == null)
            {
                workbook = Application.ActiveWorkbook;
            }
            if (workbook == null)
            {
                return null;
            }
            SageWorkbook sageWorkbook;
            if (!sageWorkbooks.TryGetValue(workbook, out sageWorkbook))
            {
                sageWorkbook = new SageWorkbook(workbook);
                sageWorkbooks[workbook] = sageWorkbook;
            }
            return sageWorkbook;
        }

        /// <summary>After a logon or a change of locale or role: the strings may have changed.</summary>
        public void OnUserProfileChanged()
        {
            Ribbon.Localize();
            Ribbon.CheckButtonsState(GetSageWorkbook(null) != null);
        }

        private void Application_WorkbookOpen(Excel.Workbook workbook)
        {
            SageWorkbook sageWorkbook = GetSageWorkbook(workbook);
            if (sageWorkbook.CustomData != null && sageWorkbook.CustomData.createMode == OfficeCustomData.MODE_V6_DOC_EMBEDDED)
            {
                V6Helper.ExtractV6Document(sageWorkbook);
            }
        }

        private void Application_WorkbookActivate(Excel.Workbook workbook)
        {
            SageWorkbook sageWorkbook = GetSageWorkbook(workbook);
            // A workbook becomes the add-in's own once its first logon has created the reserved sheet.
            if (sageWorkbook.ReservedSheet.IsLoaded)
            {
                sageWorkbook.OnActivation();
            }
            Ribbon.CheckButtonsState(true);
            if (sageWorkbook.ReservedSheet.IsLoaded && !sageWorkbook.IsRendering)
            {
                sageWorkbook.OnSheetActivate(workbook.ActiveSheet);
            }
        }

        private void Application_WorkbookDeactivate(Excel.Workbook workbook)
        {
            SageWorkbook sageWorkbook;
            if (sageWorkbooks.TryGetValue(workbook, out sageWorkbook))
            {
                sageWorkbook.DeactivatedState = true;
            }
        }

        // No Dispose here: disposing the datasources would delete their tables from the workbook.
        private void Application_WorkbookBeforeClose(Excel.Workbook workbook, ref bool cancel)
        {
            SageWorkbook sageWorkbook;
            if (sageWorkbooks.TryGetValue(workbook, out sageWorkbook))
            {
                sageWorkbook.Closed = true;
                sageWorkbooks.Remove(workbook);
            }
        }

        private void Application_SheetActivate(object sheet)
        {
            // A chart sheet is no worksheet and holds no datasource.
            Excel.Worksheet worksheet = sheet as Excel.Worksheet;
            if (worksheet == null)
            {
                return;
            }
            SageWorkbook sageWorkbook = GetSageWorkbook(worksheet.Parent);
            if (sageWorkbook.ReservedSheet.IsLoaded && !sageWorkbook.IsRendering && worksheet.Name != ReservedSheet.SAGE_X3_SHEET_NAME)
            {
                sageWorkbook.OnSheetActivate(worksheet);
            }
        }

        private void Application_SheetChange(object sheet, Excel.Range target)
        {
            Excel.Worksheet worksheet = (Excel.Worksheet)sheet;
            SageWorkbook sageWorkbook = GetSageWorkbook(worksheet.Parent);
            if (!sageWorkbook.IsRendering)
            {
                sageWorkbook.OnSheetChange(worksheet);
            }
        }

        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
    }
}
