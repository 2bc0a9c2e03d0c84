// Stand-in for the laptop's gpuoccontrol.exe, which applies the overclocking settings: it records
// its one argument, "<card>_<c|m|s>_<value>", as a line of gpuoc.txt in the working folder (where
// the NVGPU_DLL stand-in reads the offsets back) and acknowledges it in OutLog as the real one does.
namespace gpuoccontrol
{
    using System;
    using System.Diagnostics;
    using System.IO;

    public static class Program
    {
        public static void Main(string[] args)
        {
            File.AppendAllText("gpuoc.txt", args[0] + Environment.NewLine);
            string reply = args[0].Split('_')[1] == "s" ? "setocmode_ok" : "setoc_ok";
            using (EventLog outlog = new EventLog("OutLog", ".", "PowerBIOSServer_Out"))
            {
                outlog.WriteEntry(reply);
            }
        }
    }
}
