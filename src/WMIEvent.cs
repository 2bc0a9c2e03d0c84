/*
 * Sends commands by writing entries to one Windows event log, and listens for replies as entries
 * in another. Replies that contain "setoc_ok" or "setocmode_ok" are raised through UpdateEvent as
 * "oc" or "mode". The fan methods pack flag bits into an int and send it with argument 0x79
 * through SetWmi. The chosen fan speed is stored under HKCU\Software\hotkey, in a subkey named by
 * the CurrentMode registry value, so each mode keeps its own fan values.
 */
using System;
using System.Linq;
using System.Management;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace GPUOC_APP
{
    class WMIEvent
    {
        public delegate void UpdateEventHandler(object sender, string log);
        public event UpdateEventHandler UpdateEvent;
        /// <summary>
        /// outlog is watched for replies and is also written by UpdateGPUOCIcon and
        /// SetCommand2OutLog; inlog carries every command sent by SetWmi and SetCommand.
        /// </summary>
        EventLog outlog = new EventLog();
        EventLog inlog = new EventLog();

        public WMIEvent()
        {
            outlog.Source = "PowerBIOSServer_Out";
            outlog.Log = "OutLog";

            inlog.Source = "PowerBiosServerSource";
            inlog.Log = "PowerBiosServerLog";

            // The handler is attached only if OutLog exists when the object is built; otherwise
            // UpdateEvent never fires for this instance. EntryWritten is raised only while
            // EnableRaisingEvents is true.
            if (EventLog.Exists(outlog.Log))
            {
                outlog.EnableRaisingEvents = true;
                outlog.EntryWritten += new EntryWrittenEventHandler(outlog_EntryWritten);
            }
        }

        void outlog_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
            // "setocmode_ok" does not contain "setoc_ok", so each reply matches at most one
            // branch. Any other message is ignored.
            if (e.Entry.Message.Contains("setoc_ok"))
            {
                if (UpdateEvent != null)
                {
                    this.UpdateEvent(this, "oc");
                }
            }
            else if (e.Entry.Message.Contains("setocmode_ok"))
            {
                if (UpdateEvent != null)
                {
                    this.UpdateEvent(this, "mode");
                }
            }
        }

        public string SetWmi(int arg, int data)
        {
            // For arg 0x79 (121) and data 5, this builds "w_arg121^5". The 100 ms sleep after the
            // write spaces out commands sent one after another.
            string result = @"w_arg" + arg.ToString() + @"^" + data.ToString();
            result = result.ToLower();

            inlog.WriteEntry(result);
            Thread.Sleep(100);

            return result;
        }

        public void UpdateGPUOCIcon(int status)
        {
            outlog.WriteEntry("Arg666^" + status.ToString());
        }

        public bool FileExec(string file, string args)
        {
            // For file "a.exe", args "" gives "w_arg255^a.exe", and args "-x" gives
            // "w_arg255^a.exe^-x". It returns true in every case; a failed write shows up only as
            // the ArgumentException from SetCommand.
            string fileexec = "w_arg255^" + file;
            if (args != "")
            {
                fileexec = fileexec + "^" + args;
            }
            SetCommand(fileexec);

            return true;
        }

        public void SetCommand2OutLog(string data)
        {
            outlog.WriteEntry(data);
        }
        
        public string SetCommand(string data)
        {
            // The result is always an empty string. A failed log write is rethrown as an
            // ArgumentException with the message "SetCommand", so the inner exception is not kept.
            string result = "";
            try
            {
                inlog.WriteEntry(data);
            }
            catch
            {
                throw new ArgumentException("SetCommand");
            }
            Thread.Sleep(50);
            return result;
        }

        public void SetFullFanSpeed(int data)
        {
            // The speed is stored without the flag. For data 1, the value sent is 1 | 0x1000000 =
            // 16777217.
            FanSpeed = data;
            data |= (1 << 24);
            SetWmi(0x79, data);
        }

        public void SetCustomFan(int data)
        {
            // If the stored speed is 1 or 2, bit 24 is sent alone (16777216) before the custom
            // value. A data of 0 leaves the stored speed unchanged.
            if ((FanSpeed == 1) || (FanSpeed == 2))
            {
                SetWmi(0x79, 1 << 24);
            }

            if (data != 0)
            {
                FanSpeed = 3;
            }

            // Bits 24 to 26 add 0x7000000. For data 10, the value sent is 117440522.
            data |= (1 << 26 | 1 << 25 | 1 << 24);
            SetWmi(0x79, data);
        }

        public string CurrentMode()
        {
            // A missing value gives "", and so does a missing key, because GetValue returns null
            // and the ?? catches it.
            var CurrentMode = Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "CurrentMode", "") ?? "";

            return CurrentMode.ToString();
        }

        public int FanSpeed_Backup
        {
            set
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "FanSpeed_Backup", value.ToString());
            }
            get
            {
                // The value is stored as text and read back with ToInt16. Text that is not a
                // number throws FormatException, and numbers outside the short range throw
                // OverflowException.
                return Convert.ToInt16((Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "FanSpeed_Backup", "0") ?? "0").ToString());
            }
        }

        public int FanSpeed
        {
            set
            {
                // The subkey comes from CurrentMode, so changing the mode in the registry changes
                // which FanSpeed value is read and written.
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\" + CurrentMode() + @"\", "FanSpeed", value.ToString());
            }
            get
            {
                return Convert.ToInt16((Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\" + CurrentMode() + @"\", "FanSpeed", "0") ?? "0").ToString());
            }
        }

        public int FanStart()
        {
            // FanStart, FanStop and FanFullSpeed each read text from the current mode's subkey and
            // parse it as base 10. They return 0 when the value is missing.
            return Convert.ToInt32((Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\" + CurrentMode() + @"\", "FanStart", "0") ?? "0").ToString() , 10);
        }

        public int FanStop()
        {
            return Convert.ToInt32((Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\" + CurrentMode() + @"\", "FanStop", "0") ?? "0").ToString(), 10);
        }
        public int FanFullSpeed()
        {
            return Convert.ToInt32((Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\" + CurrentMode() + @"\", "FanFullSpeed", "0") ?? "0").ToString(), 10);
        }
    }
}
