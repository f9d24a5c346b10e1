using System.Windows.Forms;

namespace EldeDex
{
    /// <summary>
    /// The data source form the ribbon opens for the active sheet. Only what the ribbon calls is
    /// here so far; its content (endpoint, source, fields, sort and filter) is still to be written.
    /// </summary>
    public partial class ExcelDatasourceForm : Form
    {
        public ExcelDatasourceForm()
        {
            Text = SageExcelStrings.Get("ribbonDatasourceButton");
        }

        public SageWorkbook SageWorkbook { get; private set; }

        public void Initalize(SageWorkbook sageWorkbook)
        {
            SageWorkbook = sageWorkbook;
        }
    }
}
