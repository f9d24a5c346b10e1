// Stand-in for Office's console part, shared by both hosts: commands read one a line from standard input, each run on the UI thread.
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace Hosts
{
    internal static class HostConsole
    {
        /// <summary>The ribbon's shown groups and buttons (disabled ones in brackets), a group a line.</summary>
        public static string RibbonState(RibbonBase ribbon)
        {
            return string.Join(Environment.NewLine, ribbon.Tabs.SelectMany(t => t.Groups).Where(g => g.Visible).Select(group =>
                group.Name + " (" + group.Label + "): " + string.Join(" ", group.Items.Where(b => b.Visible).Select(b => b.Enabled ? b.Name : "[" + b.Name + "]"))));
        }

        /// <summary>A button the user can click: enabled and shown, in a shown group.</summary>
        public static bool Clickable(RibbonBase ribbon, RibbonButton button)
        {
            return button.Enabled && button.Visible && ribbon.Tabs.SelectMany(t => t.Groups).Any(g => g.Visible && g.Items.Contains(button));
        }

        /// <summary>Starts the host on the file named by the only argument, then runs the message loop while a second thread reads the commands.</summary>
        public static int Run(string[] args, string usage, Action<string> start, Func<string, string> execute)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: " + usage);
                return 1;
            }
            var ui = new Control();
            ui.CreateControl();
            start(args[0]);
            Console.WriteLine(execute("show"));
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string command = line;
                    ui.BeginInvoke(new Action(() =>
                    {
                        try { Console.WriteLine(execute(command)); }
                        catch (Exception e) { Console.WriteLine("error: " + e.Message); }
                    }));
                    if (command.Trim() == "quit") return;
                }
                ui.BeginInvoke(new Action(() => execute("quit")));
            }) { IsBackground = true }.Start();
            System.Windows.Forms.Application.Run();
            return 0;
        }
    }
}
