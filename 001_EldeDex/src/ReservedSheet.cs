/*
 * Keeps settings on a hidden worksheet inside an Excel workbook. Cell A1 holds a JSON-serialized
 * ReservedSheetMap that gives the cell address of each setting, and the string properties read or
 * write those cells through it. Load or CreateSheet must run first, because they set the worksheet
 * and the map that Get, Set, Save and the properties depend on. Save writes the map back to A1,
 * and RemoveSheet deletes the sheet.
 */
using System;
using Newtonsoft.Json;
using Excel = Microsoft.Office.Interop.Excel;

namespace EldeDex
{
    public class ReservedSheet
    {
        public const string SAGE_X3_SHEET_NAME = "Sage.X3.ReservedSheet";

        private Excel.Worksheet sheet;
        private ReservedSheetMap map = null;



        /// <summary>
        /// Returns false when no worksheet has the reserved name, but still installs a default map,
        /// so the property getters then return "" instead of failing.
        /// </summary>
        public bool Load(Excel.Workbook workbook)
        {
            //  find the reserved worksheet by its name
            try {
                foreach (Excel.Worksheet sheet in workbook.Worksheets) {
                    if (sheet.Name == SAGE_X3_SHEET_NAME) {
                        this.sheet = sheet;
                        break;
                    }
                }
            } catch (Exception) {}

            map = new ReservedSheetMap();
            if (sheet == null) return false;

            // Load the map
            Excel.Range range = sheet.Range["A1"];
            if (range.Value2 != null)
            {
                // The text in A1 is parsed as JSON; content that parses to null, such as the
                // literal "null", falls back to the default map below.
                this.map = JsonConvert.DeserializeObject<ReservedSheetMap>(range.Value2);
            }
            if (map == null)
            {
                map = new ReservedSheetMap();
            }
            // Fills any address missing from the stored JSON, so a map saved with fewer fields
            // still resolves every setting.
            map.Validate();

            return true;
        }

        public void Save()
        {
            Excel.Range range = sheet.Range["A1"];
            range.Value2 = JsonConvert.SerializeObject(map);
        }

        public bool IsLoaded { get { return sheet != null;} }



        public void CreateSheet(Excel.Workbook workbook)
        {
            Excel.Worksheet activeSheet = workbook.ActiveSheet;

            // create the sheet
            Excel.Worksheet sheet = workbook.Worksheets.Add(Type.Missing, Type.Missing, 1, Excel.XlSheetType.xlWorksheet);
            sheet.Name = ReservedSheet.SAGE_X3_SHEET_NAME;
            sheet.Visible = Excel.XlSheetVisibility.xlSheetHidden;

            // back to old sheet
            activeSheet.Activate();

            this.sheet = sheet;
            map = new ReservedSheetMap();
            map.Validate();
            // Writes the default map to A1, the same cell that Load and Save use.
            Set("A1", JsonConvert.SerializeObject(map));

        }


        /// <summary>
        /// Returns "" both when no sheet is loaded and when the cell is empty; numeric cell values
        /// come back through ToString.
        /// </summary>
        private string Get(string address)
        {
            if (sheet == null ) return "";
            Excel.Range range = sheet.Range[address];
            return range.Value2 != null ? range.Value2.ToString() : "";
        }

        private void Set(string address, string value)
        {
            Excel.Range range = sheet.Range[address];
            range.Value2 = value;
        }

        public string syracuseLocale { get{ return Get(map.syracuseLocale);} }
        public string syracuseRole { get{ return Get(map.syracuseRole);} }
        public string syracuseEndpoint { get{ return Get(map.syracuseEndpoint);} }
        public string datasources
        {
            get{ return Get(map.datasourcesAddress);}
            set{ Set(map.datasourcesAddress,value);}
        }

        public string documentUrl
        {
            get{ return Get(map.documentUrlAddress);}
            set{ Set(map.documentUrlAddress,value);}
        }

        public string documentTitle
        {
            set{ Set(map.documentTitleAddress,value);}
        }

        public string serverUrl
        {
            get{ return Get(map.serverUrlAddress);}
            set{ Set(map.serverUrlAddress,value);}
        }

        public void RemoveSheet()
        {
            Excel.Application app = sheet.Application;
            // Suppresses Excel's delete confirmation; alerts are afterwards set to true regardless
            // of their earlier setting.
            app.DisplayAlerts = false;
            sheet.Delete();
            app.DisplayAlerts = true;
        }
    }
}
