// Stand-in for the laptop's command service. It watches PowerBiosServerLog: an entry
// "w_arg255^<file>[^<args>]" (WMIEvent.FileExec) starts that file from this program's folder,
// with the args and that folder as working folder; any other entry, a command for the firmware,
// is printed. It runs until closed.
namespace PowerBiosServer
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    public static class Program
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static void Main()
        {
            if (!EventLog.SourceExists("PowerBiosServerSource"))
            {
                EventLog.CreateEventSource("PowerBiosServerSource", "PowerBiosServerLog");
            }
            if (!EventLog.SourceExists("PowerBIOSServer_Out"))
            {
                EventLog.CreateEventSource("PowerBIOSServer_Out", "OutLog");
            }
            EventLog inlog = new EventLog("PowerBiosServerLog");
            inlog.EntryWritten += Inlog_EntryWritten;
            inlog.EnableRaisingEvents = true;
            Console.WriteLine("Watching PowerBiosServerLog; close this window to stop.");
            Thread.Sleep(Timeout.Infinite);
        }

        private static void Inlog_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
            string[] command = e.Entry.Message.Split(new[] { '^' }, 3);
            if (command[0] != "w_arg255")
            {
                Console.WriteLine(e.Entry.Message);
                return;
            }
            Process process = new Process();
            process.StartInfo.FileName = System.IO.Path.Combine(Folder, command[1]);
            process.StartInfo.Arguments = command.Length > 2 ? command[2] : "";
            process.StartInfo.WorkingDirectory = Folder;
            process.StartInfo.UseShellExecute = false;
            process.Start();
            process.Close();
        }
    }
}
