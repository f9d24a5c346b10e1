// Stand-in for Excel's part in running the add-in: it opens the workbook, starts the add-in as Office does, and reads ribbon clicks from the console.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Office;
using Excel = Microsoft.Office.Interop.Excel;

namespace EldeDex.Host
{
    public class ExcelHost
    {
        public Excel.Application Application { get; private set; }
        public ThisAddIn AddIn { get; private set; }
        public RibbonBase Ribbon { get; private set; }

        /// <summary>
        /// Office's start, on the UI thread: open the workbook, create the factory, the add-in and
        /// its ribbon, start it, then raise the events of the open and the activation.
        /// </summary>
        public void Start(string workbookFile)
        {
            Application = new Excel.Application();
            Excel.Workbook workbook = Application.Workbooks.Open(workbookFile);
            AddIn = new ThisAddIn(new AddinFactory(), Application);
            Ribbon = AddIn.CreateRibbonObjects()[0];
            AddIn.OnStartup();
            Application.RaiseWorkbookOpen(workbook);
            // The add-in may have closed it while it opened (an embedded document replaced by its content).
            if (Application.Workbooks.Contains(workbook))
                Application.RaiseWorkbookActivate(workbook);
        }

        public RibbonComponent Control(string name) => Ribbon.FindControl(name);

        /// <summary>Runs one console command on the calling (UI) thread and returns what it prints.</summary>
        public string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "click":
                    var button = Control(arg) as RibbonButton;
                    if (button == null) return "no button " + arg;
                    if (!Hosts.HostConsole.Clickable(Ribbon, button)) return arg + " is not available";
                    button.PerformClick();
                    return "clicked " + arg;
                case "activate":
                    Application.ActiveWorkbook.Sheets[arg].Activate();
                    return "active sheet " + arg;
                case "show":
                    return Show();
                case "save":
                    Application.ActiveWorkbook.SaveAs(arg);
                    return "saved " + Application.ActiveWorkbook.FullName;
                case "quit":
                    AddIn.OnShutdown();
                    System.Windows.Forms.Application.ExitThread();
                    return "bye";
                default:
                    return "commands: click <button>, activate <sheet>, show, save <file>, quit";
            }
        }

        /// <summary>The active sheet's cells, one row a line, and the ribbon's shown buttons (disabled ones in brackets).</summary>
        private string Show()
        {
            var text = new StringBuilder();
            Excel.Worksheet sheet = Application.ActiveWorkbook.ActiveSheet;
            text.AppendLine("sheet " + sheet.Name);
            object value = sheet.UsedRange.Value;
            var cells = value as object[,] ?? new object[,] { { value } };
            for (int r = 0; r < cells.GetLength(0); r++)
                text.AppendLine(string.Join("\t", Enumerable.Range(0, cells.GetLength(1)).Select(c => Convert.ToString(cells[r, c]))));
            text.AppendLine(Hosts.HostConsole.RibbonState(Ribbon));
            return text.ToString().TrimEnd();
        }

        [STAThread]
        public static int Main(string[] args)
        {
            var host = new ExcelHost();
            return Hosts.HostConsole.Run(args, "EldeDex.Host <workbook file>", host.Start, host.Execute);
        }
    }
}
