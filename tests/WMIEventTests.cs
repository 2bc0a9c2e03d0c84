namespace GPUOC_APP.Tests
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// WMIEvent's jobs through the class itself. Under Mono the registry is emulated and the event
    /// logs need MONO_EVENTLOG_TYPE=local:DIR. The tests share the logs, so they run in one class,
    /// one after another.
    /// </summary>
    public class WMIEventTests
    {
        private const string Hotkey = @"HKEY_CURRENT_USER\Software\hotkey\";

        private static string[] LastCommands(int count)
        {
            using (EventLog log = new EventLog("PowerBiosServerLog"))
            {
                return log.Entries.Cast<EventLogEntry>().Select(entry => entry.Message).Reverse().Take(count).Reverse().ToArray();
            }
        }

        [Fact]
        public void CommandsReachPowerBiosServerLog()
        {
            WMIEvent wmi = new WMIEvent();

            Assert.Equal("w_arg121^5", wmi.SetWmi(0x79, 5));
            Assert.Equal(new[] { "w_arg121^5" }, LastCommands(1));

            wmi.FileExec("gpuoccontrol.exe", "0_c_100");
            wmi.FileExec("gpuoccontrol.exe", "");
            Assert.Equal(new[] { "w_arg255^gpuoccontrol.exe^0_c_100", "w_arg255^gpuoccontrol.exe" }, LastCommands(2));
        }

        [Fact]
        public void AcknowledgementsInOutLogRaiseUpdateEvent()
        {
            if (!EventLog.SourceExists("PowerBIOSServer_Out"))
            {
                EventLog.CreateEventSource("PowerBIOSServer_Out", "OutLog");
            }
            WMIEvent wmi = new WMIEvent();
            List<string> raised = new List<string>();
            using (SemaphoreSlim arrived = new SemaphoreSlim(0))
            using (EventLog service = new EventLog("OutLog", ".", "PowerBIOSServer_Out"))
            {
                wmi.UpdateEvent += (sender, log) => { lock (raised) { raised.Add(log); } arrived.Release(); };

                wmi.SetCommand2OutLog("FA:Update");
                service.WriteEntry("setoc_ok");
                service.WriteEntry("setocmode_ok");

                Assert.True(arrived.Wait(10000) && arrived.Wait(10000), "UpdateEvent was not raised twice");
            }
            lock (raised)
            {
                Assert.Equal(new[] { "oc", "mode" }, raised);
            }
        }

        [Fact]
        public void FanCommandsAreFlaggedAndTheSpeedIsStoredPerMode()
        {
            // On Windows this is the laptop's real setting, so it is put back afterwards.
            object mode = Registry.GetValue(Hotkey, "CurrentMode", null);
            Registry.SetValue(Hotkey, "CurrentMode", "tests");
            try
            {
                WMIEvent wmi = new WMIEvent();

                wmi.SetFullFanSpeed(2);
                Assert.Equal(new[] { "w_arg121^16777218" }, LastCommands(1));
                Assert.Equal("2", Registry.GetValue(Hotkey + @"tests\", "FanSpeed", null));

                wmi.SetCustomFan(0x10);
                Assert.Equal(new[] { "w_arg121^16777216", "w_arg121^117440528" }, LastCommands(2));
                Assert.Equal(3, wmi.FanSpeed);

                wmi.SetCustomFan(0);
                Assert.Equal(new[] { "w_arg121^117440528", "w_arg121^117440512" }, LastCommands(2));
                Assert.Equal(3, wmi.FanSpeed);
            }
            finally
            {
                if (mode != null)
                {
                    Registry.SetValue(Hotkey, "CurrentMode", mode);
                }
            }
        }
    }
}
