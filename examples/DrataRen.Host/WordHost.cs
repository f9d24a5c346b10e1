// Stand-in for Word's part in running the add-in: it starts the add-in as Office does, opens the document, and reads ribbon clicks from the console.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Office;
using Word = Microsoft.Office.Interop.Word;

namespace DrataRen.Host
{
    public class WordHost
    {
        public Word.Application Application { get; private set; }
        public ThisAddIn AddIn { get; private set; }
        public RibbonBase Ribbon { get; private set; }

        /// <summary>
        /// Office's start, on the UI thread: create Word, the factory, the add-in and its ribbon,
        /// start the add-in, then open the document, which raises the open and change events.
        /// </summary>
        public void Start(string documentFile)
        {
            Application = new Word.Application();
            AddIn = new ThisAddIn(new AddinFactory(), Application);
            Ribbon = AddIn.CreateRibbonObjects()[0];
            AddIn.OnStartup();
            Application.Documents.Open(documentFile);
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
                case "show":
                    return Show();
                case "save":
                    Application.ActiveDocument.SaveAs2(arg);
                    return "saved " + Application.ActiveDocument.FullName;
                case "quit":
                    AddIn.OnShutdown();
                    System.Windows.Forms.Application.ExitThread();
                    return "bye";
                default:
                    return "commands: click <button>, show, save <file>, quit";
            }
        }

        /// <summary>The document's text (a table row a line, hidden rows left out), its content controls, and the ribbon's shown buttons (disabled ones in brackets).</summary>
        private string Show()
        {
            var text = new StringBuilder();
            Word.Document doc = Application.ActiveDocument;
            if (doc != null)
            {
                text.AppendLine("document " + doc.Name);
                int at = 0;
                foreach (Word.Table table in doc.Tables)
                {
                    text.Append(doc.Range(at, table.Range.Start).Text.Replace("\r", Environment.NewLine));
                    foreach (Word.Row row in table.Rows.Cast<Word.Row>().Where(r => r.Range.Font.Hidden != 1))
                        text.AppendLine(string.Join("\t", row.Cells.Cast<Word.Cell>().Select(c => c.Range.Text.Replace("\r\a", "").Replace("\r", " "))));
                    at = table.Range.End;
                }
                text.AppendLine(doc.Range(at).Text.Replace("\r", Environment.NewLine).TrimEnd());
                foreach (Word.ContentControl control in doc.Content.ContentControls)
                    text.AppendLine("[" + control.Tag + "] " + control.Range.Text);
            }
            text.AppendLine(Hosts.HostConsole.RibbonState(Ribbon));
            return text.ToString().TrimEnd();
        }

        [STAThread]
        public static int Main(string[] args)
        {
            var host = new WordHost();
            return Hosts.HostConsole.Run(args, "DrataRen.Host <document file>", host.Start, host.Execute);
        }
    }
}
