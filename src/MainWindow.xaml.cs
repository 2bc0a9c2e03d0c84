/*
 * Runs a WPF window that shows live core clock, memory clock and temperature gauges for one of up
 * to two GPUs and lets the user set core and memory clock offsets and a shared fan offset.
 * Readings and limits come from native calls into NVGPU_DLL.dll. Settings are stored under
 * HKCU\Software\hotkey and applied by launching gpuoccontrol.exe. The constructor loads the limits
 * from custom.ini or the native range queries, then UpdatePageUI selects the card, fills the
 * controls from the registry and starts Read_timer, which polls about once a second and animates
 * the arcs in between. For the device IDs listed in Check_N17E_ID, a 27-point voltage/frequency
 * curve panel replaces the single core slider and can be edited in linear or manual mode. Which
 * card is active is decided throughout by whether GPU_Item_Curr's label contains "2" (card index
 * 1) or not (card index 0).
 */
namespace GPUOC_APP
{
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Design-time width and height from the XAML, captured before FitWindowSize resizes the
        /// window so the scaling always starts from the original size.
        /// </summary>
        private double _dbRawWidth;
        private double _dbRawHeight;
        /// <summary>
        /// Read_timer drives both polling and gauge animation. UpdatePageUI sets its 100 ms
        /// interval and starts it, and card switches, refresh events and the back button stop it.
        /// </summary>
        private DispatcherTimer Read_timer = new DispatcherTimer();
        /// <summary>
        /// On its first tick, Set_timer stops itself and then reapplies card 0's curve and
        /// refreshes the page, so each Start produces a single run.
        /// </summary>
        private DispatcherTimer Set_timer = new DispatcherTimer();
        /// <summary>
        /// Shared by every instance of the window. The constructor sets its source and log names,
        /// and GPUOCmax_fail and GPUOCmax_pass write their entries through it.
        /// </summary>
        private static EventLog outlog = new EventLog();
        /// <summary>
        /// Last fill colour (red, green, blue) applied to the core clock arc by
        /// Update_freq_ui_color. The Mr/Mg/Mb and Tr/Tg/Tb triples below hold the same for the
        /// memory and temperature arcs.
        /// </summary>
        private byte r_old = 0x24;
        private byte g_old = 0xff;
        private byte b_old = 0;
        private byte Mr_old = 0x24;
        private byte Mg_old = 0xff;
        private byte Mb_old = 0;
        private byte Tr_old = 120;
        private byte Tg_old = 0xe1;
        private byte Tb_old = 0xd3;
        /// <summary>
        /// 1920 and 1080 divided by the primary screen's width and height. Set by FitWindowSize and
        /// reused to scale each Warnings dialog the same way.
        /// </summary>
        private float rateW;
        private float rateH;
        /// <summary>
        /// Most recent core clock, memory clock and temperature readings, compared against the
        /// displayed labels to decide whether a gauge must move.
        /// </summary>
        private int freq_new;
        private int freq_M_new;
        private int Temp_new;
        /// <summary>
        /// Slider ranges for the core and memory increments, filled by ReadOEM. A GPUOCmax of 0
        /// while on AC power makes UpdatePageUI disable overclocking through GPUOCmax_fail.
        /// </summary>
        private int GPUOCmax;
        private int GPUOCmin;
        private int MemoryOCmax;
        private int MemoryOCmin;
        /// <summary>
        /// Full-scale values of the three gauges. They are the overclock maximum, the memory OC
        /// maximum plus the current memory offset, and the default maximum temperature.
        /// </summary>
        private int GPUfreqfull;
        private int MemoryFreqFull;
        private int GPUTempFull;
        /// <summary>
        /// Created only when InitGPU_API succeeds. Its UpdateEvent triggers a page refresh, and its
        /// methods launch gpuoccontrol.exe, set the overclock icon state and send "FA:Update" after
        /// each change.
        /// </summary>
        private WMIEvent SetWMI;
        /// <summary>
        /// Phase counter for Read_timer_Tick: a value of 0 or 11 means poll, and values 2 through
        /// 10 mean animate.
        /// </summary>
        private int timer_count;
        /// <summary>
        /// Set when a new reading gives a gauge a new target angle, and cleared on the tick where
        /// timer_count is 10, when the arc snaps to that target.
        /// </summary>
        private bool updateFreqUI;
        private bool updateMemoryFreqUI;
        private bool updateTempUI;
        /// <summary>
        /// Set after settings are applied so the next polling tick re-reads the core and memory
        /// maxima. It is cleared only when Set_GPU_Number succeeds for the selected card.
        /// </summary>
        private bool updateOCMaxUI;
        /// <summary>
        /// Start and target end angles of each arc's current animation, in degrees within -127 to
        /// 127.
        /// </summary>
        private double angle_old;
        private double angle_new;
        private double angle_old_M;
        private double angle_new_M;
        private double angle_old_T;
        private double angle_new_T;
        /// <summary>
        /// English defaults for the user-visible strings. LoadMultiLang replaces all of them except
        /// warning_tag_mode with entries from oclanguage.ini.
        /// </summary>
        private string warning_tag = "Please plug in the power.";
        private string warning_tag_mode = "GPU Overclocking cannot enable on Power Saving mode or Quiet mode in Control Center.";
        private string grid_tip_lang = "";
        private string GPUNamelang = "";
        private string str_CoreInc = "Core Increment";
        private string str_CoreSpeed = "Core Speed";
        private string str_voltage = "Voltage";
        /// <summary>
        /// Copied from the SupportCustomOc registry flag after the first UpdatePageUI. When false,
        /// Update_ACStatus skips the power-mode check while on AC power.
        /// </summary>
        private bool SupportCustomOc;
        /// <summary>
        /// Becomes true in Window_Loaded. Until then, offset slider changes are only clamped and
        /// given tooltips, so values assigned during startup do not redraw the linear curve.
        /// </summary>
        private bool UI_ready;
        
        /// <summary>
        /// Native GPU API. The code calls InitGPU_API once and treats 0 as success. Most queries
        /// return plain ints, and the code calls Set_GPU_Number before reading a card's values.
        /// </summary>
        [DllImport("NVGPU_DLL.dll")]
        public static extern int InitGPU_API();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Pstate();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_LF();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_setF();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Volt();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Temp();
        [DllImport("NVGPU_DLL.dll")]
        public static extern bool CheckGPU_Thermal();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_defaultMaxTemp();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Graphics_Clock();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Memory_Clock();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Processor_Clock();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Set_GPU_OVERCLOCK(bool E_Over, int OC_GPU, int OC_M, int OC_V);
        [DllImport("NVGPU_DLL.dll")]
        public static extern void Get_GPU_Max_Clock();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Boost_Clock();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Base_Clock();
        [DllImport("NVGPU_DLL.dll")]
        public static extern bool Get_GPU_ALLInfo();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Pstate_Freq(int LevelIndex, int modeIndex);
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Overclock_range();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Overclock_Max();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Overclock_rangeMax();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Overclock_rangeMin();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_Memory_range();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_Memory_range_max();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_Memory_range_min();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_Memory_OC_max();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Memory_boost();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_Memory_base();
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_Volt_range();
        /// <summary>
        /// Both functions return pointers to UTF-16 strings, which the constructor reads with
        /// Marshal.PtrToStringUni. The second name is shown only when two or more GPUs are
        /// reported.
        /// </summary>
        [DllImport("NVGPU_DLL.dll")]
        public static extern IntPtr Get_GPU_name();
        [DllImport("NVGPU_DLL.dll")]
        public static extern IntPtr Get_GPU_name2();
        [DllImport("NVGPU_DLL.dll")]
        public static extern void CloseGPU_API();
        [DllImport("NVGPU_DLL.dll")]
        public static extern bool run_ReadOCinfo();
        /// <summary>
        /// Called with 0 or 1 to pick the card. A return of 0 is treated as success, and any other
        /// value makes UpdatePageUI return early.
        /// </summary>
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Set_GPU_Number(int number);
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_GPU_TotalNumber();
        [DllImport("NVGPU_DLL.dll")]
        public static extern IntPtr Get_VFPointFile(string file_path);
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Get_NVDeviceID(int number);
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Set_VFOffset(int number, int vfPointIdx, int freqOffsetkHz);
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Set_ManualMode(int number);
        [DllImport("NVGPU_DLL.dll")]
        public static extern int Set_LinearMode(int number);
        /// <summary>
        /// Copies the value of key in section of an INI file into retStr, or def when the key is
        /// absent, up to bufferSize characters. Callers reuse one StringBuilder, so each result is
        /// read before the next call overwrites it.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retStr, int bufferSize, string filePath);
        /// <summary>
        /// Declared without a CharSet, so its strings marshal as ANSI, unlike the Unicode read
        /// function above.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        public MainWindow()
        {
            // InitializeComponent must run first because every following step touches named XAML
            // controls.
            this.InitializeComponent();
            outlog.Source = "PowerBIOSServer_Out";
            outlog.Log = "OutLog";
            // Localized text is loaded before the GPU name is shown, because the name label is
            // built from GPUNamelang.
            this.LoadMultiLang();
            // The raw size is taken before FitWindowSize, which divides it to fit the current
            // screen.
            this._dbRawWidth = base.Width;
            this._dbRawHeight = base.Height;
            this.FitWindowSize();
            // Without SupportGPUOC set to "1" the window closes itself during construction, and no
            // native or WMI setup runs.
            if (Convert.ToString(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "SupportGPUOC", "0")) != "1")
            {
                base.Close();
                return;
            }
            // Everything that reads the GPU depends on a zero return here. Any other value leads
            // to the disabled-controls branch below.
            if (InitGPU_API() == 0)
            {
                this.SetWMI = new WMIEvent();
                this.SetWMI.UpdateEvent += new WMIEvent.UpdateEventHandler(this.SetWMI_UpdateEvent);
                string name = Marshal.PtrToStringUni(Get_GPU_name());
                this.GPU_Name.Content = this.GPUNamelang + " "+ name;
                
                // With fewer than two GPUs, the card switch button is disabled and shows "N/A"
                // instead of a second name.
                if (Get_GPU_TotalNumber() < 2)
                {
                    this.BTN_SelectCard.IsEnabled = false;
                    this.BTN_SelectCard.Content = this.GPUNamelang + " N/A";
                }
                else
                {
                    name = Marshal.PtrToStringUni(Get_GPU_name2());
                    this.BTN_SelectCard.Content = this.GPUNamelang + " " + name;
                }
                // ReadOEM must come before UpdatePageUI, which copies GPUOCmax/GPUOCmin and the
                // memory limits into the slider ranges.
                this.ReadOEM();
                this.UpdatePageUI();
                if (Convert.ToString(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "SupportCustomOc", "0")) == "1")
                {
                    this.SupportCustomOc = true;
                }
                else
                {
                    this.SupportCustomOc = false;
                }
            }
            else
            {
                // Native init failed, so saving and the ON/OFF toggles are disabled, the readouts
                // show 0 and the localized tip explains the state.
                this.BTN_save.Visibility = Visibility.Hidden;
                this.BTN_OFF.IsEnabled = false;
                this.BTN_OFF.IsChecked = true;
                this.BTN_ON.IsEnabled = false;
                this.grid_inc.IsEnabled = false;
                this.GPU_freq_v.Content = "0";
                this.memory_freq_v.Content = "0";
                this.grid_tip.Visibility = Visibility.Visible;
                this.grid_tip.ToolTip = this.grid_tip_lang;
            }
        }

        /// <summary>
        /// Per-user settings under HKCU\Software\hotkey. GPUOC_* belong to card 0 and GPUOC2_* to
        /// card 1. Getters parse the stored string with Convert.ToInt16, so stored values must be
        /// integers from -32768 to 32767, and an absent value reads as 0.
        /// </summary>
        public int GPUOC_Freq
        {
            get
            {
                return Convert.ToInt16(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUOC_Freq", "0").ToString());
            }
            set
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUOC_Freq", value.ToString());
            }
        }

        public int GPUOC2_Freq
        {
            get
            {
                return Convert.ToInt16(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUOC2_Freq", "0").ToString());
            }
            set
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUOC2_Freq", value.ToString());
            }
        }

        /// <summary>
        /// Memory clock increment for card 0, written by BTN_OK_Click and cleared to 0 when
        /// overclocking is turned off and saved.
        /// </summary>
        public int GPUMOC_Freq
        {
            get
            {
                return Convert.ToInt16(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUMOC_Freq", "0").ToString());
            }
            set
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUMOC_Freq", value.ToString());
            }
        }

        public int GPUMOC2_Freq
        {
            get
            {
                return Convert.ToInt16(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUMOC2_Freq", "0").ToString());
            }
            set
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUMOC2_Freq", value.ToString());
            }
        }

        /// <summary>
        /// Overclock mode of card 0: 0 is off, 1 is core increment, 2 is linear curve and 3 is
        /// manual curve. BTN_OK_Click writes it, and read_VF_File uses 3 to open manual mode.
        /// </summary>
        public int GPUOC_Status
        {
            get
            {
                return Convert.ToInt16(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUOC_Status", "0").ToString());
            }
            set
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUOC_Status", value.ToString());
            }
        }

        public int GPUOC2_Status
        {
            get
            {
                return Convert.ToInt16(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUOC2_Status", "0").ToString());
            }
            set
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUOC2_Status", value.ToString());
            }
        }
        /// <summary>
        /// A single fan offset shared by both cards, stored as half the fan slider's value. For
        /// example, slider 10 stores 5, which restores as 10. It is kept while either card's status
        /// is non-zero.
        /// </summary>
        public int GPUFanOffset
        {
            get
            {
                return Convert.ToInt16(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUFanOffset", "0").ToString());
            }
            set
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "GPUFanOffset", value.ToString());
            }
        }


        /// <summary>
        /// Decides whether the curve panel (SP_CoreMode) or the single core increment grid is
        /// shown, and returns true only in the curve case. Curve mode needs both the SupportVF
        /// registry flag and a device ID in the listed set.
        /// </summary>
        private bool Check_N17E_ID()
        {
            string status;
            try
            {
                // Any failure to read the flag, including a missing key, is treated as "0"
                // (unsupported).
                status = Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\VFPoint", "SupportVF", "0").ToString();
            }
            catch
            {
                status = "0";
            }
            if (status != "1")
            {
                this.grid_core_inc.Visibility = Visibility.Visible;
                this.SP_CoreMode.Visibility = Visibility.Hidden;
                this.grid_voltage.Visibility = Visibility.Hidden;
                return false;
            }
            int number = 0;
            // The selected card index for the device ID query follows the same "2" label rule used
            // elsewhere.
            if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
            {
                number = 1;
            }
            else
            {
                number = 0;
            }
            // Only these six IDs enable the curve panel. grid_voltage is left as it was in this
            // case and hidden in both other cases.
            switch (Get_NVDeviceID(number))
            {
                case 7072:
                case 7073:
                case 7136:
                case 7137:
                case 7200:
                case 7264:
                    this.grid_core_inc.Visibility = Visibility.Hidden;
                    this.SP_CoreMode.Visibility = Visibility.Visible;
                    return true;
                
                default:
                    this.grid_core_inc.Visibility = Visibility.Visible;
                    this.SP_CoreMode.Visibility = Visibility.Hidden;
                    this.grid_voltage.Visibility = Visibility.Hidden;
                    return false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Marks the window as loaded so offset_0_ValueChanged starts reacting to slider moves
            // in linear mode.
            this.UI_ready = true;
        }

        /// <summary>
        /// Raised by WMIEvent, so the work is queued onto the UI thread before controls are
        /// touched. With the curve panel visible, only a "mode" message triggers a refresh;
        /// otherwise any message does. UpdatePageUI restarts the timer that is stopped here.
        /// </summary>
        private void SetWMI_UpdateEvent(object sender, string log)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (((this.SP_CoreMode.Visibility == Visibility.Visible) && (log == "mode")) || (this.SP_CoreMode.Visibility == Visibility.Hidden))
                {
                    this.Read_timer.Stop();
                    this.ClearPageUI();
                    this.UpdatePageUI();
                    // Hides the loading overlay that BTN_OK_Click shows while settings are
                    // applied.
                    this.grid_loading.Visibility = Visibility.Hidden;
                }
            }));
        }

        private void Set_timer_Tick(object sender, EventArgs e)
        {
            this.Set_timer.Stop();
            // Any mode other than "l" takes SetGPUMode's manual branch, so all 27 curve points of
            // card 0 are written before the refresh.
            this.SetGPUMode(0, "menual");
            this.Read_timer.Stop();
            this.ClearPageUI();
            this.UpdatePageUI();
            this.grid_loading.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sets the core and memory slider limits. Each of the four values comes from custom.ini
        /// next to the executable when its key parses as an integer, and otherwise from the native
        /// range query.
        /// </summary>
        private void ReadOEM()
        {
            // Without custom.ini, all four limits come straight from the native API.
            string default_file = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\custom.ini";
            if (!(File.Exists(default_file)))
            {
                this.GPUOCmax = Get_GPU_Overclock_rangeMax();
                this.GPUOCmin = Get_GPU_Overclock_rangeMin();
                this.MemoryOCmax = Get_Memory_range_max();
                this.MemoryOCmin = Get_Memory_range_min();
            }
            else
            {
                StringBuilder vRet = new StringBuilder(255);
                string temp = "null";
                string max_value = "null";
                string min_value = "null";
                int size = 255;
                int result = 0;
                string section = "";
                // The INI section is the first card's device ID in lowercase hex. For example, an
                // ID of 255 gives section "ff", or "SLI_ff" when two or more GPUs are reported.
                string device_id = Convert.ToString(Get_NVDeviceID(0), 16);
                if (Get_GPU_TotalNumber() < 2)
                {
                    section = device_id;
                }
                else
                {
                    section = "SLI_" + device_id;
                }
                // The default "null" is copied into the buffer when a key is absent, which the
                // checks below detect along with non-numeric text.
                GetPrivateProfileString(section, "CoreMAX", temp, vRet, size, default_file);
                max_value = vRet.ToString();
                GetPrivateProfileString(section, "CoreMIN", temp, vRet, size, default_file);
                min_value = vRet.ToString();
                if ((max_value == "null") || !int.TryParse(max_value, out result))
                {
                    this.GPUOCmax = Get_GPU_Overclock_rangeMax();
                }
                else
                {
                    this.GPUOCmax = Convert.ToInt16(max_value);
                }
                if ((min_value == "null") || !int.TryParse(min_value, out result))
                {
                    this.GPUOCmin = Get_GPU_Overclock_rangeMin();
                }
                else
                {
                    this.GPUOCmin = Convert.ToInt16(min_value);
                }
                GetPrivateProfileString(section, "VRAMMAX", temp, vRet, size, default_file);
                max_value = vRet.ToString();
                GetPrivateProfileString(section, "VRAMMIN", temp, vRet, size, default_file);
                min_value = vRet.ToString();
                if ((max_value == "null") || !int.TryParse(max_value, out result))
                {
                    this.MemoryOCmax = Get_Memory_range_max();
                }
                else
                {
                    this.MemoryOCmax = Convert.ToInt16(max_value);
                }
                if ((min_value == "null") || !int.TryParse(min_value, out result))
                {
                    this.MemoryOCmin = Get_Memory_range_min();
                }
                else
                {
                    this.MemoryOCmin = Convert.ToInt16(min_value);
                }
            }

        }

        /// <summary>
        /// Picks an oclanguage.ini section from the current UI culture, then fills labels, buttons
        /// and the stored strings from it. Any exception stops the loading and leaves the remaining
        /// text as it was.
        /// </summary>
        private void LoadMultiLang()
        {
            StringBuilder vRet = new StringBuilder(255);
            string temp = "null";
            int size = 255;
            string default_path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // The culture name is lowercased and matched by substring in the order below, so the
            // first match wins. For example, "es-mx" maps to "es", and "fr-be" matches none of the
            // entries and falls back to "en-US".
            string userLang = System.Globalization.CultureInfo.CurrentCulture.Name.ToLower();
            try
            {
                if (userLang.Contains("en-"))
                {
                    userLang = "en-US";
                }
                else if (userLang.Contains("es"))
                {
                    userLang = "es";
                }
                else if (userLang.Contains("de"))
                {
                    userLang = "de";
                }
                else if (userLang.Contains("it"))
                {
                    userLang = "it";
                }
                else if (userLang.Contains("ja"))
                {
                    userLang = "ja";
                }
                else if (userLang.Contains("ko"))
                {
                    userLang = "ko";
                }
                else if (userLang.Contains("zh-cn"))
                {
                    userLang = "zh-cn";
                }
                else if (userLang.Contains("zh-tw"))
                {
                    userLang = "zh-tw";
                }
                else if (userLang.Contains("fr-fr"))
                {
                    userLang = "fr-fr";
                }
                else if (userLang.Contains("fr-ca"))
                {
                    userLang = "fr-ca";
                }
                else if (userLang.Contains("pt-br"))
                {
                    userLang = "pt-br";
                }
                else if (userLang.Contains("pt-pt"))
                {
                    userLang = "pt-pt";
                }
                else if (userLang.Contains("tr-tr"))
                {
                    userLang = "tr-tr";
                }
                else if (userLang.Contains("th-th"))
                {
                    userLang = "th-th";
                }
                else if (userLang.Contains("vi-vn"))
                {
                    userLang = "vi-vn";
                }
                else if (userLang.Contains("ru"))
                {
                    userLang = "ru";
                }
                else
                {
                    userLang = "en-US";
                }
                // Each entry is read from oclanguage.ini beside the executable. An absent key
                // yields the text "null" because that is the default passed in.
                GetPrivateProfileString(userLang, "GPU_Name", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.GPUNamelang = vRet.ToString();
                this.GPU_Name.Content = this.GPUNamelang;
                // These four languages get smaller fonts on the name and section headings.
                if ((userLang == "ru") || (userLang == "fr-ca") || (userLang == "es") || (userLang == "fr-fr"))
                {
                    this.GPU_Name.FontSize = 45;
                    this.memory_boost.FontSize = 30;
                    this.GPU_boost.FontSize = 30;
                    this.GPU_core.FontSize = 30;
                    this.GPU_memory.FontSize = 30;
                }
                GetPrivateProfileString(userLang, "GPU_core", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.GPU_core.Text = vRet.ToString();
                GetPrivateProfileString(userLang, "MHz", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.MHz.Text = vRet.ToString();
                this.MHz_Copy.Content = vRet.ToString();
                this.MHz_Copy1.Content = vRet.ToString();
                this.MHz_Copy2.Content = vRet.ToString();
                GetPrivateProfileString(userLang, "GPU_boost1", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.GPU_boost.Text = vRet.ToString();

                GetPrivateProfileString(userLang, "GPU_oc", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.GPU_oc.Content = vRet.ToString();
                GetPrivateProfileString(userLang, "BTN_ON", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.BTN_ON.Content = vRet.ToString();
                GetPrivateProfileString(userLang, "BTN_OFF", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.BTN_OFF.Content = vRet.ToString();
                GetPrivateProfileString(userLang, "GPU_Inc1", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.GPU_Inc.Text = vRet.ToString();
                // The text is also kept in str_CoreInc for the offset slider tooltips built later.
                this.str_CoreInc = vRet.ToString();
                GetPrivateProfileString(userLang, "BTN_quit", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.BTN_quit.Content = vRet.ToString();
                GetPrivateProfileString(userLang, "BTN_save", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.BTN_save.Content = vRet.ToString();
                GetPrivateProfileString(userLang, "warning_tag", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.warning_tag = vRet.ToString();
                GetPrivateProfileString(userLang, "GPU_memory", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.GPU_memory.Text = vRet.ToString();
                GetPrivateProfileString(userLang, "GPU_temp", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.GPU_temp.Text = vRet.ToString();
                GetPrivateProfileString(userLang, "memory_boost", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.memory_boost.Text = vRet.ToString();
                GetPrivateProfileString(userLang, "Memory_Inc", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.Memory_Inc.Text = vRet.ToString();
                GetPrivateProfileString(userLang, "grid_tip", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.grid_tip_lang = vRet.ToString();
                GetPrivateProfileString(userLang, "Fan_inc", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.Fan_Inc.Text = vRet.ToString();
                GetPrivateProfileString(userLang, "linear", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.btn_linear.Content = vRet.ToString();
                GetPrivateProfileString(userLang, "manual", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.btn_manual.Content = vRet.ToString();
                GetPrivateProfileString(userLang, "voltage", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.str_voltage = vRet.ToString();
                GetPrivateProfileString(userLang, "core_speed", temp, vRet, size, default_path + @"\oclanguage.ini");
                // The core speed heading gets a "(MHz)" suffix, while str_CoreSpeed keeps the bare
                // text for the curve point tooltips.
                this.t_core_speed.Text = vRet.ToString()+"(MHz)"; 
                this.str_CoreSpeed = vRet.ToString();
                GetPrivateProfileString(userLang, "back", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.btn_closeMode.ToolTip = vRet.ToString();
                GetPrivateProfileString(userLang, "default", temp, vRet, size, default_path + @"\oclanguage.ini");
                this.BTN_reset.Content = vRet.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Scales the window relative to a 1920x1080 layout and centres it. On a 1920-wide screen,
        /// rateW is 1 and the width becomes half the XAML width. On a 3840-wide screen, rateW is
        /// 0.5 and the width equals the XAML width.
        /// </summary>
        private void FitWindowSize()
        {
            double Screen_width = SystemParameters.PrimaryScreenWidth;
            double Screen_height = SystemParameters.PrimaryScreenHeight;
            this.rateW = 1920f / (float)Screen_width;
            this.rateH = 1080f / (float)Screen_height;
            base.Width = (this._dbRawWidth / this.rateW) / 2.0;
            base.Height = (this._dbRawHeight / this.rateH) / 2.0;
            base.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            base.InvalidateVisual();
        }

        /// <summary>
        /// Runs every 100 ms. When timer_count is 0 or 11 it polls the GPU and sets new gauge
        /// targets, then the final increment makes the count 2. Ticks with counts 2 to 10 each move
        /// every pending arc one tenth of the way, and the tick at count 10 snaps it to the target.
        /// Polling therefore happens on one tick in ten, about once per second.
        /// </summary>
        private void Read_timer_Tick(object sender, EventArgs e)
        {
            if ((this.timer_count == 11) || (this.timer_count == 0))
            {
                this.timer_count = 1;
                if (Get_GPU_ALLInfo())
                {
                    this.freq_new = Get_GPU_Graphics_Clock();
                    // The displayed label doubles as the previous reading. A gauge is re-targeted
                    // only when the new clock differs from it.
                    if (Convert.ToInt16(this.GPU_freq_v.Content) != this.freq_new)
                    {
                        this.updateFreqUI = true;
                        this.Update_freq_ui(this.freq_new);
                        this.GPU_freq_v.Content = this.freq_new;
                    }
                    this.freq_M_new = Get_GPU_Memory_Clock();
                    if (Convert.ToInt16(this.memory_freq_v.Content) != this.freq_M_new)
                    {
                        this.updateMemoryFreqUI = true;
                        this.memory_freq_v.Content = this.freq_M_new;
                        // The memory label shows the raw reading, but the gauge target is capped
                        // at MemoryFreqFull so the arc cannot pass full scale.
                        if (this.MemoryFreqFull < this.freq_M_new)
                        {
                            this.freq_M_new = this.MemoryFreqFull;
                        }
                        this.Update_Memoryfreq_ui(this.freq_M_new);
                    }
                }
                // Temperature is read only when CheckGPU_Thermal reports true, so the temperature
                // gauge can stay unchanged while the clocks update.
                if (CheckGPU_Thermal())
                {
                    this.Temp_new = Get_GPU_Temp();
                    if (Convert.ToInt16(this.Temp_v.Content) != this.Temp_new)
                    {
                        this.updateTempUI = true;
                        this.Temp_v.Content = this.Temp_new.ToString();
                        this.Update_Temp_ui(this.Temp_new);
                    }
                }
                if (this.grid_voltage.Visibility == Visibility.Visible)
                {
                    // The raw voltage value is divided by 1,000,000 and rounded to five decimals.
                    // For example, 875000 is shown as 0.875.
                    double voltage = Get_GPU_Volt() / 1000.0 / 1000.0;
                    this.GPU_voltae_v.Content = Math.Round(voltage, 5).ToString();
                }
                // After a save, the maxima are refreshed for the selected card. The flag is
                // cleared only if Set_GPU_Number succeeds, so a failure retries on the next
                // polling tick.
                if (this.updateOCMaxUI)
                { 
                    if(this.GPU_Item_Curr.Content.ToString().Contains("2")){
                        if (Set_GPU_Number(1) == 0)
                        {
                            this.GPUfreqfull = Get_GPU_Overclock_Max();
                            this.GPU_max.Content = Get_GPU_Overclock_Max();
                            this.MemoryFreqFull = (Get_Memory_OC_max() + Get_Memory_range());
                            this.M_max.Content = this.MemoryFreqFull.ToString();
                            this.updateOCMaxUI = false;
                        }
                    }
                    else
                        if (Set_GPU_Number(0) == 0)
                        {
                            this.GPUfreqfull = Get_GPU_Overclock_Max();
                            this.GPU_max.Content = Get_GPU_Overclock_Max();
                            this.MemoryFreqFull = (Get_Memory_OC_max() + Get_Memory_range());
                            this.M_max.Content = this.MemoryFreqFull.ToString();
                            this.updateOCMaxUI = false;
                        }
                }
            }
            else
            {
                // Each step uses a tenth of the fixed distance between angle_old and angle_new
                // captured when the target was set. For example, going from -127 to 0 adds 12.7
                // degrees per tick.
                if (this.updateFreqUI)
                {
                    double d;
                    if (this.angle_old > this.angle_new)
                    {
                        d = (this.angle_old - this.angle_new) / 10.0;
                        this.Arc_freq.EndAngle -= d;
                    }
                    else
                    {
                        d = (this.angle_new - this.angle_old) / 10.0;
                        this.Arc_freq.EndAngle += d;
                    }
                    // Snapping on the last animation tick absorbs any rounding left over from the
                    // fractional steps.
                    if (this.timer_count == 10)
                    {
                        this.Arc_freq.EndAngle = this.angle_new;
                        this.updateFreqUI = false;
                    }
                    // Keeps the arc within the gauge's -127 to 127 degree sweep before the colour
                    // is derived from it.
                    if (this.Arc_freq.EndAngle > 127.0)
                    {
                        this.Arc_freq.EndAngle = 127.0;
                    }
                    else if (this.Arc_freq.EndAngle < -127.0)
                    {
                        this.Arc_freq.EndAngle = -127.0;
                    }
                    this.Update_freq_ui_color((int)this.Arc_freq.EndAngle);
                }
                if (this.updateMemoryFreqUI)
                {
                    double d;
                    if (this.angle_old_M > this.angle_new_M)
                    {
                        d = (this.angle_old_M - this.angle_new_M) / 10.0;
                        this.Arc_freq_Memory.EndAngle -= d;
                    }
                    else
                    {
                        d = (this.angle_new_M - this.angle_old_M) / 10.0;
                        this.Arc_freq_Memory.EndAngle += d;
                    }
                    if (this.timer_count == 10)
                    {
                        this.Arc_freq_Memory.EndAngle = this.angle_new_M;
                        this.updateMemoryFreqUI = false;
                    }
                    if (this.Arc_freq_Memory.EndAngle > 127.0)
                    {
                        this.Arc_freq_Memory.EndAngle = 127.0;
                    }
                    else if (this.Arc_freq_Memory.EndAngle < -127.0)
                    {
                        this.Arc_freq_Memory.EndAngle = -127.0;
                    }
                    this.Update_Memoryfreq_ui_color((int)this.Arc_freq_Memory.EndAngle);
                }
                if (this.updateTempUI)
                {
                    double d;
                    if (this.angle_old_T > this.angle_new_T)
                    {
                        d = (this.angle_old_T - this.angle_new_T) / 10.0;
                        this.Arc_freq_Temp.EndAngle -= d;
                    }
                    else
                    {
                        d = (this.angle_new_T - this.angle_old_T) / 10.0;
                        this.Arc_freq_Temp.EndAngle += d;
                    }
                    if (this.timer_count == 10)
                    {
                        this.Arc_freq_Temp.EndAngle = this.angle_new_T;
                        this.updateTempUI = false;
                    }
                    if (this.Arc_freq_Temp.EndAngle > 127.0)
                    {
                        this.Arc_freq_Temp.EndAngle = 127.0;
                    }
                    else if (this.Arc_freq_Temp.EndAngle > 127.0)
                    {
                        this.Arc_freq_Temp.EndAngle = 127.0;
                    }
                    this.Update_Temp_ui_color((int)this.Arc_freq_Temp.EndAngle);
                }
            }
            // Incremented on every tick, so a poll tick (count set to 1) is followed by animation
            // ticks 2 to 10 and then another poll at 11.
            this.timer_count++;
        }
        

        /// <summary>
        /// Maps a clock to an end angle where 0 means the middle of the sweep and full scale
        /// reaches about +127. For example, with GPUfreqfull 2000, rate = round(2000/2/127, 1) =
        /// 7.9, so 1000 MHz gives round(1000/7.9) − 127 = 127 − 127 = 0. The current arc position
        /// becomes the animation start.
        /// </summary>
        private void Update_freq_ui(int freq)
        {
            this.angle_old = this.Arc_freq.EndAngle;
            double rate = Math.Round(GPUfreqfull / 2.0 / 127.0, 1);
            this.angle_new = Math.Round(freq / rate, 0) - 127.0;
        }

        /// <summary>
        /// Shifts the angle to 0–254 and blends the fill colour. Up to 127 the green channel is
        /// full; above that, red grows and green fades. For example, angle 0 (127) gives r 0, g
        /// 255, b 228, and angle 1 (128) gives r 1, g 254, b 232.
        /// </summary>
        private void Update_freq_ui_color(int EndAngle)
        {
            EndAngle += 0x7f;
            byte Color_r;
            byte Color_g;
            byte Color_b;
            if (EndAngle < 0x80)
            {
                Color_r = (byte)((0x7f - EndAngle) / 3);
                Color_g = 0xff;
                Color_b = (byte)((EndAngle * 2) - 0x1a);
            }
            else
            {
                Color_r = (byte)(EndAngle - 0x7f);
                Color_g = (byte)((0xff - EndAngle) * 2);
                Color_b = (byte)(0xe4 + (EndAngle / 27));
            }
            System.Windows.Media.Brush brush = new SolidColorBrush(Color.FromArgb(0xe0, Color_r, Color_g, Color_b));
            this.Arc_freq.Fill = brush;
            this.r_old = Color_r;
            this.g_old = Color_g;
            this.b_old = Color_b;
        }

        /// <summary>
        /// Same mapping as Update_freq_ui, scaled by MemoryFreqFull. Callers cap the reading at
        /// that value first.
        /// </summary>
        private void Update_Memoryfreq_ui(int freq)
        {
            this.angle_old_M = this.Arc_freq_Memory.EndAngle;
            double rate = Math.Round(MemoryFreqFull / 2.0 / 127.0, 1);
            this.angle_new_M = Math.Round(freq / rate, 0) - 127.0;
        }

        /// <summary>
        /// Same colour blend as Update_freq_ui_color, applied to the memory arc.
        /// </summary>
        private void Update_Memoryfreq_ui_color(int EndAngle)
        {
            EndAngle += 0x7f;
            byte Color_r;
            byte Color_g;
            byte Color_b;
            if (EndAngle < 0x80)
            {
                Color_r = (byte)((0x7f - EndAngle) / 3);
                Color_g = 0xff;
                Color_b = (byte)((EndAngle * 2) - 0x1a);
            }
            else
            {
                Color_r = (byte)(EndAngle - 0x7f);
                Color_g = (byte)((0xff - EndAngle) * 2);
                Color_b = (byte)(0xe4 + (EndAngle / 27));
            }
            System.Windows.Media.Brush brush = new SolidColorBrush(Color.FromArgb(0xe0, Color_r, Color_g, Color_b));
            this.Arc_freq_Memory.Fill = brush;
            this.Mr_old = Color_r;
            this.Mg_old = Color_g;
            this.Mb_old = Color_b;
        }

        /// <summary>
        /// Same angle mapping with GPUTempFull, the default maximum temperature, as full scale.
        /// </summary>
        private void Update_Temp_ui(int temp)
        {
            this.angle_old_T = this.Arc_freq_Temp.EndAngle;
            double rate = Math.Round(GPUTempFull / 2.0 / 127.0, 1);
            this.angle_new_T = Math.Round(temp / rate, 0) - 127.0;
        }

        /// <summary>
        /// Uses two fixed colours instead of a blend: a blue tone up to the middle of the sweep and
        /// solid red beyond it.
        /// </summary>
        private void Update_Temp_ui_color(int EndAngle)
        {
            EndAngle += 0x7f;
            byte Color_r;
            byte Color_g;
            byte Color_b;
            if (EndAngle < 0x80)
            {
                Color_r = 0x47;
                Color_g = 0xc2;
                Color_b = 240;
               
            }
            else
            {
                Color_r = 255;
                Color_g = 0;
                Color_b = 0;

            }
            System.Windows.Media.Brush brush = new SolidColorBrush(Color.FromArgb(0xe0, Color_r, Color_g, Color_b));
            this.Arc_freq_Temp.Fill = brush;
            this.Tr_old = Color_r;
            this.Tg_old = Color_g;
            this.Tb_old = Color_b;
        }

        private void BTN_Back_Click(object sender, RoutedEventArgs e)
        {
            // The timer is stopped before closing so no further polling ticks reach the native
            // API.
            this.Read_timer.Stop();
            base.Close();
        }

        /// <summary>
        /// Requires AC power. With OFF selected, it clears the selected card's stored increments
        /// and status and pushes zero offsets through gpuoccontrol.exe right away. With ON
        /// selected, it opens a confirmation dialog whose OK button runs BTN_OK_Click.
        /// </summary>
        private void BTN_save_Click(object sender, RoutedEventArgs e)
        {
            if (SystemParameters.PowerLineStatus == PowerLineStatus.Online)
            {
                if (this.BTN_OFF.IsChecked == true)
                {
                    // Card 1's settings are cleared when the label contains "2", otherwise card
                    // 0's, and SetGPUOC then sends the now-zero values for that card.
                    if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
                    {
                        this.GPUOC2_Freq = 0;
                        this.GPUMOC2_Freq = 0;
                        this.GPUOC2_Status = 0;
                        SetGPUOC("1");
                    }
                    else
                    {
                        this.GPUOC_Freq = 0;
                        this.GPUMOC_Freq = 0;
                        this.GPUOC_Status = 0;
                        SetGPUOC("0");
                    }
                    // The fan offset is shared, so it is reset only when both cards are off.
                    // Otherwise the current slider value is kept, halved.
                    if ((this.GPUOC_Status == 0) && (this.GPUOC2_Status == 0))
                    {
                        this.SL_Increment_Fan.Value = 0.0;
                        this.grid_fan.IsEnabled = false;
                        this.GPUFanOffset = 0;
                        this.SetWMI.UpdateGPUOCIcon(0);
                    }
                    else
                    {
                        // The stored offset is the fan slider halved and rounded to even. For
                        // example, 7 stores 4 and 5 stores 2.
                        this.GPUFanOffset = (int)Math.Round(this.SL_Increment_Fan.Value / 2.0, 0);
                        this.SetWMI.UpdateGPUOCIcon(1);
                    }
                    if (this.BTN_OFF.IsChecked == false)
                    {
                        this.BTN_OFF.IsChecked = true;
                        this.grid_inc.IsEnabled = false;
                        this.SL_Increment_M.Value = 0.0;
                    }
                    // Makes the next polling tick re-read the maxima, which can change once the
                    // new offsets are applied.
                    this.updateOCMaxUI = true;
                    this.SetWMI.SetCommand2OutLog("FA:Update");
                }
                else
                {
                    // The dialog is owned by this window and scaled by the same screen ratios as
                    // the main window.
                    Warnings warnings = new Warnings();
                    warnings.Owner = this;
                    warnings.Width = warnings.Width / this.rateW / 2.0;
                    warnings.Height = warnings.Height / this.rateH / 2.0;
                    warnings.BTN_Cancel.Click += new RoutedEventHandler(this.BTN_Cancel_Click);
                    warnings.BTN_OK.Click += new RoutedEventHandler(this.BTN_OK_Click);
                    warnings.ShowDialog();
                }
            }
            else
            {
                this.show_ACWarning();
            }
        }

        /// <summary>
        /// Modal notice that AC power is required. Only its Cancel button stays visible.
        /// </summary>
        private void show_ACWarning()
        {
            Warnings warnings = new Warnings();
            warnings.Width = warnings.Width / this.rateW / 2.0;
            warnings.Height = warnings.Height / this.rateH / 2.0;
            warnings.BTN_Cancel.Click += new RoutedEventHandler(this.BTN_Cancel_Click);
            warnings.Text_tag.Text = this.warning_tag;
            warnings.BTN_OK.Visibility = Visibility.Hidden;
            warnings.ShowDialog();
        }

        /// <summary>
        /// Modal notice shown when the power mode blocks overclocking, using the fixed English
        /// warning_tag_mode text.
        /// </summary>
        private void show_Warning_Mode()
        {
            Warnings warnings = new Warnings();
            warnings.Width = warnings.Width / this.rateW / 2.0;
            warnings.Height = warnings.Height / this.rateH / 2.0;
            warnings.BTN_Cancel.Click += new RoutedEventHandler(this.BTN_Cancel_Click);
            warnings.Text_tag.Text = this.warning_tag_mode;
            warnings.BTN_OK.Visibility = Visibility.Hidden;
            warnings.ShowDialog();
        }

        /// <summary>
        /// Applies the ON settings after confirmation. The loading overlay shown here is hidden by
        /// SetWMI_UpdateEvent or Set_timer_Tick once a refresh runs, or right away if AC power is
        /// gone.
        /// </summary>
        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            this.grid_loading.Visibility = Visibility.Visible;
            if (SystemParameters.PowerLineStatus == PowerLineStatus.Online)
            {
                int freq_increment = 0;
                int memory_freq_increment = 0;
                // Increments are taken from the sliders only while ON is checked; otherwise both
                // stay 0.
                if (this.BTN_ON.IsChecked == true)
                {
                    freq_increment = (int)this.SL_Increment.Value;
                    memory_freq_increment = (int)this.SL_Increment_M.Value;
                }
                if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
                {
                    this.GPUMOC2_Freq = memory_freq_increment;
                    // In curve mode, the memory offset is sent directly and the core clock is
                    // applied through SetGPUMode. Status 2 is recorded for linear mode and 3 for
                    // manual.
                    if (this.SP_CoreMode.Visibility == Visibility.Visible)
                    {
                        // The argument format is "<card>_m_<offset>". For example, card 1 with 300
                        // sends "1_m_300".
                        this.SetWMI.FileExec("gpuoccontrol.exe", "1_m_" + this.GPUMOC2_Freq);
                        if (this.btn_linear.IsChecked == true)
                        {
                            this.GPUOC2_Status = 2;
                            this.SetGPUMode(1, "l");
                        }
                        else
                        {
                            this.GPUOC2_Status = 3;
                            this.SetGPUMode(1, "m");
                        }
                    }
                    else
                    {
                        // Outside curve mode, the core increment is stored, status becomes 1, and
                        // SetGPUOC sends both offsets for card 1.
                        this.GPUOC2_Freq = freq_increment;
                        this.GPUOC2_Status = 1;
                        SetGPUOC("1");
                    }
                }
                else
                {
                    this.GPUMOC_Freq = memory_freq_increment;
                    if (this.SP_CoreMode.Visibility == Visibility.Visible)
                    {
                        this.SetWMI.FileExec("gpuoccontrol.exe", "0_m_" + this.GPUMOC_Freq);

                        if (this.btn_linear.IsChecked == true)
                        {
                            this.GPUOC_Status = 2;
                            this.SetGPUMode(0, "l");
                        }
                        else
                        {
                            this.GPUOC_Status = 3;
                            this.SetGPUMode(0, "m");
                        }
                    }
                    else
                    {
                        this.GPUOC_Status = 1;
                        this.GPUOC_Freq = freq_increment;
                        SetGPUOC("0");

                    }
                }

                // The fan offset and icon state depend on both cards together, because the fan
                // offset is shared between them.
                if ((this.GPUOC_Status == 0) && (this.GPUOC2_Status == 0))
                {
                    this.SetWMI.UpdateGPUOCIcon(0);
                    this.GPUFanOffset = 0;
                    this.SL_Increment_Fan.Value = 0.0;
                    this.grid_fan.IsEnabled = false;
                }
                else
                {
                    this.SetWMI.UpdateGPUOCIcon(1);
                    this.GPUFanOffset = (int)Math.Round(this.SL_Increment_Fan.Value / 2.0, 0);
                    this.grid_fan.IsEnabled = true;
                }
                this.updateOCMaxUI = true;
                this.SetWMI.SetCommand2OutLog("FA:Update");
            }
            else
            {
                this.grid_loading.Visibility = Visibility.Hidden;
                this.show_ACWarning();
            }
        }

        /// <summary>
        /// Sends the stored core and memory increments of one card to gpuoccontrol.exe. A number
        /// containing "1" selects card 1's registry values, otherwise card 0's.
        /// </summary>
        private void SetGPUOC(string number)
        {
            string Freq = "0";
            string mFreq = "0";
            if(number.Contains("1")){
                Freq = GPUOC2_Freq.ToString();
                mFreq = GPUMOC2_Freq.ToString();
            }else{
                Freq = GPUOC_Freq.ToString();
                mFreq = GPUMOC_Freq.ToString();
            }
            // Two separate runs are made: "<n>_c_<core>" and then "<n>_m_<memory>". For example,
            // card 0 with 100 and 200 sends "0_c_100" and "0_m_200".
            this.SetWMI.FileExec("gpuoccontrol.exe", number +"_c_" + Freq);
            this.SetWMI.FileExec("gpuoccontrol.exe", number +"_m_" + mFreq);
        }

        /// <summary>
        /// Stores the curve for one card under VFPoint\vf&lt;index&gt; and then starts
        /// gpuoccontrol.exe with "&lt;index&gt;_s_&lt;mode&gt;". It always returns 0.
        /// </summary>
        public int SetGPUMode(int GPUindex, string mode)
        {
            // Blocks the calling thread for 200 ms before anything is written.
            Thread.Sleep(200);
            // Linear mode stores only the two endpoints: offset_0 as "min" and offset_26 as "max".
            // Read_linear_offset later rebuilds the points between them from these two values.
            if (mode == "l")
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\VFPoint\vf" + GPUindex.ToString() + @"\", "min", this.offset_0.Value.ToString());
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\VFPoint\vf" + GPUindex.ToString() + @"\", "max", this.offset_26.Value.ToString());
            }
            else
            {
                // Any other mode stores all 27 slider values under names "39" to "65", the same
                // numbering as the sections of vf.ini/vf1.ini read in read_VF_File.
                Slider[] offset_array = { this.offset_0, this.offset_1, this.offset_2, this.offset_3, this.offset_4, this.offset_5, this.offset_6, this.offset_7, this.offset_8, this.offset_9, this.offset_10, this.offset_11, this.offset_12, this.offset_13, this.offset_14, this.offset_15, this.offset_16, this.offset_17, this.offset_18, this.offset_19, this.offset_20, this.offset_21, this.offset_22, this.offset_23, this.offset_24, this.offset_25, this.offset_26 };
                int index = 39;
                for (int count = 0; count < 27; count++)
                {
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\hotkey\VFPoint\vf" + GPUindex.ToString() + @"\", index.ToString(), offset_array[count].Value.ToString());
                    index++;
                }
            }

            // The tool is started from the executable's directory with no window. Close releases
            // the process handle without waiting for the tool to finish.
            string default_path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            Process process = new Process();
            process.StartInfo.FileName = default_path + "\\gpuoccontrol.exe";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.Arguments = GPUindex.ToString() + "_s_" + mode;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.WorkingDirectory = default_path;
            process.Start();
            process.Close();
            return 0;
        }

        /// <summary>
        /// Attached to every Warnings dialog's Cancel button and takes no action here.
        /// </summary>
        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reacts to power changes on the UI thread through the dispatcher, because the handler
        /// changes controls. On a status change it restores or clears the overclock controls
        /// depending on whether AC power is connected.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (e.Mode == PowerModes.StatusChange)
                {
                    if (SystemParameters.PowerLineStatus == PowerLineStatus.Online)
                    {
                        this.BTN_save.Visibility = Visibility.Visible;

                        // This check queries the native maximum directly, unlike UpdatePageUI,
                        // which checks GPUOCmax from ReadOEM. A 0 disables the controls with log
                        // code 2.
                        if (Get_GPU_Overclock_rangeMax() == 0)
                        {
                            this.GPUOCmax_fail(2);
                        }
                        else
                        {
                            // The toggles and sliders are restored from the selected card's stored
                            // status and increments.
                            if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
                            {
                                if (this.GPUOC2_Status == 0)
                                {
                                    this.BTN_OFF.IsChecked = true;
                                    this.grid_inc.IsEnabled = false;
                                }
                                else
                                {
                                    this.BTN_ON.IsChecked = true;
                                    this.grid_inc.IsEnabled = true;
                                    this.SL_Increment.Value = this.GPUOC2_Freq;
                                    this.SL_Increment_M.Value = this.GPUMOC2_Freq;
                                }
                            }
                            else if (this.GPUOC_Status == 0)
                            {
                                this.BTN_OFF.IsChecked = true;
                                this.grid_inc.IsEnabled = false;
                            }
                            else
                            {
                                this.BTN_ON.IsChecked = true;
                                this.grid_inc.IsEnabled = true;
                                this.SL_Increment.Value = this.GPUOC_Freq;
                                this.SL_Increment_M.Value = this.GPUMOC_Freq;
                            }

                            // The shared fan slider is enabled while either card is overclocked
                            // and shows twice the stored offset.
                            if ((this.GPUOC_Status == 0) && (this.GPUOC2_Status == 0))
                            {
                                this.grid_fan.IsEnabled = false;
                                this.SL_Increment_Fan.Value = 0.0;
                            }
                            else
                            {
                                this.grid_fan.IsEnabled = true;
                                this.SL_Increment_Fan.Value = this.GPUFanOffset * 2;
                            }
                        }
                    }
                    else if (SystemParameters.PowerLineStatus == PowerLineStatus.Offline)
                    {
                        // On battery, everything is forced to OFF and zero, and saving is hidden.
                        // The stored registry values are left unchanged.
                        this.BTN_save.Visibility = Visibility.Hidden;
                        this.BTN_OFF.IsChecked = true;
                        this.grid_inc.IsEnabled = false;
                        this.SL_Increment.Value = 0.0;
                        this.SL_Increment_M.Value = 0.0;
                        this.SL_Increment_Fan.Value = 0.0;
                        this.grid_fan.IsEnabled = false;
                    }
                }
                // Suspend and resume close the window entirely instead of updating it.
                if ((e.Mode == PowerModes.Suspend) || (e.Mode == PowerModes.Resume))
                {
                    base.Close();
                }
            }));
        }

        /// <summary>
        /// Locks the overclock controls when no overclock range is available, logging data as the
        /// reason code (0 from UpdatePageUI, 2 from the power handler). The ON/OFF choice only
        /// mirrors card 0's stored values: ON when both its core and memory increments are
        /// non-zero.
        /// </summary>
        private void GPUOCmax_fail(int data)
        {
            outlog.WriteEntry("GPUOCmaxfail=" + data.ToString());
            this.BTN_ON.IsEnabled = false;
            if ((this.GPUOC_Freq != 0) && (this.GPUMOC_Freq != 0))
            {
                this.BTN_ON.IsChecked = true;
            }
            else
            {
                this.BTN_OFF.IsChecked = true;
            }
            this.BTN_OFF.IsEnabled = false;
            this.GPU_Inc.IsEnabled = false;
            this.grid_inc.IsEnabled = false;
            this.grid_fan.IsEnabled = false;
            this.SL_Increment.Value = 0.0;
            this.SL_Increment_M.Value = 0.0;
            this.SL_Increment_Fan.Value = 0.0;
            this.BTN_save.Visibility = Visibility.Hidden;
            this.grid_tip.Visibility = Visibility.Visible;
            this.grid_tip.ToolTip = this.grid_tip_lang;
        }

        /// <summary>
        /// Unlocks the toggles and fills the sliders from the native current offsets. ON is
        /// selected only when the core offset is non-zero, and both offsets are written back as
        /// card 0's stored increments.
        /// </summary>
        private void GPUOCmax_pass()
        {
            outlog.WriteEntry("GPUOCmaxpass=" + this.GPUOCmax.ToString());
            this.BTN_ON.IsEnabled = true;
            this.BTN_OFF.IsEnabled = true;
            this.GPU_Inc.IsEnabled = true;
            int offset = Get_GPU_Overclock_range();
            int M_offset = Get_Memory_range();
            if (offset != 0)
            {
                this.BTN_ON.IsChecked = true;
                this.SL_Increment.Value = offset;
                this.SL_Increment_M.Value = M_offset;
                this.grid_inc.IsEnabled = true;
            }
            else
            {
                this.BTN_OFF.IsChecked = true;
                this.SL_Increment.Value = 0.0;
                this.SL_Increment_M.Value = 0.0;
                this.grid_inc.IsEnabled = false;
            }

            this.GPUOC_Freq = offset;
            this.GPUMOC_Freq = M_offset;
            this.BTN_save.Visibility = Visibility.Visible;
            this.grid_tip.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Called after ON/OFF clicks to enforce power conditions. On battery it turns an ON
        /// selection back to OFF and warns. On AC with custom OC support, a "pwrsaving" or "quiet"
        /// CurrentMode forces OFF and shows the mode warning.
        /// </summary>
        private void Update_ACStatus()
        {
            if (SystemParameters.PowerLineStatus == PowerLineStatus.Online)
            {
                try
                {
                    if (this.SupportCustomOc == false)
                    {
                        return;
                    }
                    String PowerMode = Convert.ToString(Registry.GetValue(@"HKEY_CURRENT_USER\Software\hotkey\", "CurrentMode", "entertainment"));
                    // The mode is read from the registry with "entertainment" as the default, so
                    // an absent value never blocks overclocking. Read errors are ignored.
                    if ((PowerMode == "pwrsaving")||(PowerMode=="quiet"))
                    {
                        this.BTN_OFF.IsChecked = true;
                        this.grid_inc.IsEnabled = false;
                        this.grid_fan.IsEnabled = false;
                        this.show_Warning_Mode();
                    }
                }
                catch
                {
                }
               
            }
            else
            {
                if (this.BTN_ON.IsChecked == true)
                {
                    this.BTN_OFF.IsChecked = true;
                    this.grid_inc.IsEnabled = false;
                    this.grid_fan.IsEnabled = false;
                    this.show_ACWarning();
                }
            }
        }

        /// <summary>
        /// Zeroes both increments for the selected card. The shared fan slider is disabled only
        /// when the other card's stored status is 0, so the fan offset survives while the other
        /// card is still overclocked.
        /// </summary>
        private void BTN_OFF_Click(object sender, RoutedEventArgs e)
        {
            if (this.BTN_OFF.IsChecked == true)
            {
                this.SL_Increment.Value = 0.0;
                this.SL_Increment_M.Value = 0.0;
                this.grid_inc.IsEnabled = false;
                if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
                {
                    if (this.GPUOC_Status == 0)
                    {
                        this.SL_Increment_Fan.Value = 0.0;
                        this.grid_fan.IsEnabled = false;
                    }
                }
                else if (this.GPUOC2_Status == 0)
                {
                    this.SL_Increment_Fan.Value = 0.0;
                    this.grid_fan.IsEnabled = false;
                }
                Update_ACStatus();            
            }
        }

        /// <summary>
        /// Loads the stored increments into the sliders. Card 0's values are used when the label
        /// contains "1", otherwise card 1's. The fan slider shows twice the shared stored offset.
        /// </summary>
        private void BTN_ON_Click(object sender, RoutedEventArgs e)
        {
            if (this.BTN_ON.IsChecked == true)
            {
                if (this.GPU_Item_Curr.Content.ToString().Contains("1"))
                {
                    this.SL_Increment.Value = this.GPUOC_Freq;
                    this.SL_Increment_M.Value = this.GPUMOC_Freq;
                }
                else
                {
                    this.SL_Increment.Value = this.GPUOC2_Freq;
                    this.SL_Increment_M.Value = this.GPUMOC2_Freq;
                }

                this.SL_Increment_Fan.Value = this.GPUFanOffset * 2;
                this.grid_fan.IsEnabled = true;
                this.grid_inc.IsEnabled = true;
                // Runs after the sliders are enabled so the power check can immediately switch
                // back to OFF if needed.
                Update_ACStatus();
            }
        }

        private void TaskBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the custom title area move the window.
            base.DragMove();
        }

        /// <summary>
        /// Switches between the two cards by swapping the name shown on the switch button with the
        /// heading, and the item label on the button with the current one. Because card selection
        /// everywhere depends on GPU_Item_Curr's text, this swap is what changes the active card.
        /// </summary>
        private void BTN_SelectCard_Click(object sender, RoutedEventArgs e)
        {
            string templang = "";
            this.Read_timer.Stop();
            templang = this.BTN_SelectCard.Content.ToString();
            this.BTN_SelectCard.Content = this.GPU_Name.Content;
            this.GPU_Name.Content = templang;


            templang = this.GPU_Item_btn.Content.ToString();
            this.GPU_Item_btn.Content = this.GPU_Item_Curr.Content;
            this.GPU_Item_Curr.Content = templang;
            this.GPU_Item_Curr2.Content = templang;
            // Clearing first zeroes the readouts, so UpdatePageUI sees a change and re-animates
            // the gauges for the new card.
            this.ClearPageUI();
            this.UpdatePageUI();
        }

        /// <summary>
        /// Zeroes the readout labels and disables the increment and fan controls. Because
        /// UpdatePageUI only moves a gauge when a reading differs from its label, this forces a
        /// fresh animation unless a reading is also 0. SL_Increment_M is not reset here.
        /// </summary>
        private void ClearPageUI()
        {
            this.freq_new = 0;
            this.GPU_freq_v.Content = 0;
            this.GPU_max.Content = 0;
            this.GPU_boost_v.Content = 0;
            this.freq_M_new = 0;
            this.memory_freq_v.Content = 0;
            this.M_max.Content = 0;
            this.memory_boost_v.Content = 0;
            this.Temp_v.Content = 0;
            this.BTN_OFF.IsChecked = true;
            this.grid_inc.IsEnabled = false;
            this.grid_fan.IsEnabled = false;
            this.SL_Increment.Value = 0.0;
            this.SL_Increment_Fan.Value = 0.0;
        }

        /// <summary>
        /// Full refresh for the selected card. It selects the card natively, loads overclock data,
        /// sets gauge targets and scales, chooses between the curve and increment layouts, restores
        /// ON/OFF from the registry, and finally subscribes to power events and restarts the
        /// polling timer. If card selection fails, it returns before the timer is restarted.
        /// </summary>
        private void UpdatePageUI()
        {
            if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
            {
                if (Set_GPU_Number(1) != 0)
                {
                    return;
                }
            }
            else
            {
                if (Set_GPU_Number(0) != 0)
                {
                    return;
                }
            }
            
            // Loads the card's overclock data; the range, boost and maximum queries are all called
            // after it.
            run_ReadOCinfo();
            int offset = Get_GPU_Overclock_range();
            int boost = Get_GPU_Boost_Clock();
            this.GPU_boost_v.Content = boost.ToString();
            // GPUfreqfull is set before Update_freq_ui so the new target angle uses this card's
            // scale.
            GPUfreqfull = Get_GPU_Overclock_Max();
            this.GPU_max.Content = Get_GPU_Overclock_Max();
            this.freq_new = Get_GPU_Graphics_Clock();
            if (Convert.ToInt16(this.GPU_freq_v.Content) != this.freq_new)
            {
                this.updateFreqUI = true;
                this.Update_freq_ui(this.freq_new);
                this.GPU_freq_v.Content = this.freq_new;
            }
            // The VF mode grid is hidden on every refresh. When the curve panel applies,
            // read_VF_File loads the curve points and selects linear or manual mode.
            this.grid_VFmode.Visibility = Visibility.Hidden;
            if (this.Check_N17E_ID())
            {
                this.read_VF_File();
            }
            // Memory full scale is the OC maximum plus the current memory offset. For example, a
            // maximum of 7000 and an offset of 500 give 7500.
            int M_offset = Get_Memory_range();
            this.MemoryFreqFull = (Get_Memory_OC_max() + M_offset);

            this.M_max.Content = this.MemoryFreqFull.ToString();
            this.memory_boost_v.Content = Get_GPU_Memory_boost();
            this.freq_M_new = Get_GPU_Memory_Clock();
            if (Convert.ToInt16(this.memory_freq_v.Content) != this.freq_M_new)
            {
                this.updateMemoryFreqUI = true;
                this.memory_freq_v.Content = this.freq_M_new;
                if (this.MemoryFreqFull < this.freq_M_new)
                {
                    this.freq_M_new = this.MemoryFreqFull;
                }
                this.Update_Memoryfreq_ui(this.freq_M_new);
            }

            this.GPUTempFull = Get_GPU_defaultMaxTemp();
            this.Temp_new = Get_GPU_Temp();
            if (Convert.ToInt16(this.Temp_v.Content) != this.Temp_new)
            {
                this.updateTempUI = true;
                this.Temp_v.Content = this.Temp_new.ToString();
                this.Update_Temp_ui(this.Temp_new);
            }
            
            // Slider limits come from ReadOEM, so values in custom.ini override the native range.
            this.SL_Increment.Maximum = this.GPUOCmax;
            this.SL_Increment.Minimum = this.GPUOCmin;

            this.SL_Increment_M.Maximum = this.MemoryOCmax;
            this.SL_Increment_M.Minimum = this.MemoryOCmin;
            if (SystemParameters.PowerLineStatus == PowerLineStatus.Online)
            {
                if (this.GPUOCmax == 0)
                {
                    this.GPUOCmax_fail(0);
                }
                else
                {

                    int GPUOC = 0;
                    if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
                    {
                        GPUOC = this.GPUOC2_Status;
                    }
                    else
                    {
                        GPUOC = this.GPUOC_Status;
                    }
                    // A status of 0 for the selected card means OFF with zeroed sliders. Any other
                    // status restores the native current offsets, not the stored registry
                    // increments.
                    if (GPUOC == 0)
                    {
                        this.BTN_OFF.IsChecked = true;
                        this.grid_inc.IsEnabled = false;
                        this.SL_Increment.Value = 0.0;
                        this.SL_Increment_M.Value = 0.0;
                    }
                    else
                    {
                        this.BTN_ON.IsChecked = true;
                        this.grid_inc.IsEnabled = true;
                        this.SL_Increment.Value = offset;
                        this.SL_Increment_M.Value = M_offset;
                    }
                    if ((this.GPUOC_Status == 0) && (this.GPUOC2_Status == 0))
                    {
                        this.SL_Increment_Fan.Value = 0.0;
                        this.grid_fan.IsEnabled = false;
                    }
                    else
                    {
                        this.SL_Increment_Fan.Value = this.GPUFanOffset * 2;
                        this.grid_fan.IsEnabled = true;
                    }
                    this.BTN_save.Visibility = Visibility.Visible;
                }
            }
            else
            {
                this.BTN_OFF.IsChecked = true;
                this.grid_inc.IsEnabled = false;
                this.SL_Increment.Value = 0.0;
                this.SL_Increment_M.Value = 0.0;
                this.BTN_save.Visibility = Visibility.Hidden;

                this.SL_Increment_Fan.Value = 0.0;
                this.grid_fan.IsEnabled = false;
            }

            // Removing before adding keeps exactly one subscription, even though this method runs
            // on every refresh and card switch. The same applies to the timer's Tick handler
            // below.
            SystemEvents.PowerModeChanged -= new PowerModeChangedEventHandler(this.SystemEvents_PowerModeChanged);
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(this.SystemEvents_PowerModeChanged);
            this.Read_timer.Interval = TimeSpan.FromMilliseconds(100.0);
            this.Read_timer.Tick -= new EventHandler(this.Read_timer_Tick);
            this.Read_timer.Tick += new EventHandler(this.Read_timer_Tick);
            this.Read_timer.Start();
        }

        private void SL_Increment_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void SL_Increment_M_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// In linear mode, all 27 points are reset through Update_linear_UI with both endpoints at
        /// 0. In manual mode, every offset is zeroed directly.
        /// </summary>
        private void BTN_reset_Click(object sender, RoutedEventArgs e)
        {
            if (this.btn_linear.IsChecked == true)
            {
                this.Update_linear_UI(0, 0);
            }
            else
            {
                this.Reset_manual_UI();
            }
        }

        private void btn_linear_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void btn_manual_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void btn_linear_Click(object sender, RoutedEventArgs e)
        {
            // When btn_closeMode is disabled, the Storyboard_openMode resource is played and the
            // reset button becomes visible. The stored offsets for the chosen mode are loaded in
            // either case.
            if (this.btn_closeMode.IsEnabled == false)
            {
                ((Storyboard)base.FindResource("Storyboard_openMode")).Begin();
                this.BTN_reset.Visibility = Visibility.Visible;
            }
            this.Read_linear_offset();
        }

        private void btn_manual_Click(object sender, RoutedEventArgs e)
        {
            if (this.btn_closeMode.IsEnabled == false)
            {
                ((Storyboard)base.FindResource("Storyboard_openMode")).Begin();
                this.BTN_reset.Visibility = Visibility.Visible;
            }
            this.Read_manual_offset();
        }

        private void btn_closeMode_click(object sender, RoutedEventArgs e)
        {
            // Only the reset button is hidden here.
            this.BTN_reset.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Clamps any offset slider to the native overclock range and updates its tooltip. After
        /// the window has loaded and while linear mode is checked, a change to either endpoint
        /// slider redraws the whole linear curve.
        /// </summary>
        private void offset_0_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider mySlider = (Slider)sender;
            // Assigning Value inside this handler raises ValueChanged again, and that nested call
            // sees an in-range value and only updates the tooltip.
            if (mySlider.Value < Get_GPU_Overclock_rangeMin())
            {
                mySlider.Value = Get_GPU_Overclock_rangeMin();
            }
            else if (mySlider.Value > Get_GPU_Overclock_rangeMax())
            {
                mySlider.Value = Get_GPU_Overclock_rangeMax();
            }
            mySlider.ToolTip = this.str_CoreInc + " = " + mySlider.Value.ToString() + "MHz";
            
            if (this.UI_ready == false)
            {
                return;
            }
            if (this.btn_linear.IsChecked == true)
            {
                // The redraw is queued on the dispatcher so it runs after the current value change
                // completes. offset_26 is passed as the maximum endpoint and offset_0 as the
                // minimum, matching Update_linear_UI's parameter order.
                base.Dispatcher.BeginInvoke(new Action(delegate
                {
                    if (mySlider.Name == "offset_0")
                    {
                        Update_linear_UI(this.offset_26.Value, Math.Round(mySlider.Value));
                    }
                    else if (mySlider.Name == "offset_26")
                    {
                        Update_linear_UI(Math.Round(mySlider.Value), this.offset_0.Value);
                    }
                }));
            }
        }

        /// <summary>
        /// Loads the 27 curve points of the selected card from vf.ini (card 0) or vf1.ini (card 1)
        /// beside the executable. It sets the frequency sliders S_0–S_26 and the offset slider
        /// ranges, then opens manual mode for status 3 and linear mode otherwise.
        /// </summary>
        private void read_VF_File()
        {
            Slider[] offset_slider_array = { this.S_0, this.S_1, this.S_2, this.S_3, this.S_4, this.S_5, this.S_6, this.S_7, this.S_8, this.S_9, this.S_10, this.S_11, this.S_12, this.S_13, this.S_14, this.S_15, this.S_16, this.S_17, this.S_18, this.S_19, this.S_20, this.S_21, this.S_22, this.S_23, this.S_24, this.S_25, this.S_26 };
            Slider[] offset_array = { this.offset_0, this.offset_1, this.offset_2, this.offset_3, this.offset_4, this.offset_5, this.offset_6, this.offset_7, this.offset_8, this.offset_9, this.offset_10, this.offset_11, this.offset_12, this.offset_13, this.offset_14, this.offset_15, this.offset_16, this.offset_17, this.offset_18, this.offset_19, this.offset_20, this.offset_21, this.offset_22, this.offset_23, this.offset_24, this.offset_25, this.offset_26 };
            
            string s_path="";
            StringBuilder vRet = new StringBuilder(255);
            string temp = "null";
            string temp_F = "null";
            string temp_V = "null";
            int size = 255;
            int count = 0;
            int GPUModeStatus = 0;
            string default_path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
            {
                s_path = "\\vf1.ini";
                GPUModeStatus = this.GPUOC2_Status;
            }
            else
            {
                s_path = "\\vf.ini";
                GPUModeStatus = this.GPUOC_Status;
            }    

            // Section "65", the last point, gives the highest frequency. Adding GPUOCmax gives
            // guardValue, the top of every frequency slider.
            GetPrivateProfileString("65", "f", temp, vRet, size, default_path + s_path);
            double guardValue = Convert.ToDouble(vRet.ToString())+ GPUOCmax;
            
            // Sections 39 to 65 map in order to slider indices 0 to 26.
            for (int start = 39; start < 66; start++)
            {
                GetPrivateProfileString(start.ToString(), "v", temp, vRet, size, default_path + s_path);
                temp_V = vRet.ToString();
                GetPrivateProfileString(start.ToString(), "f", temp, vRet, size, default_path + s_path);
                temp_F = vRet.ToString();
                // Frequencies are rounded to the nearest multiple of 5. For example, 1432 becomes
                // 1430.
                double f_value = Math.Round(Convert.ToDouble(temp_F) / 5)*5;
                offset_slider_array[count].Value = f_value;
                offset_slider_array[count].Maximum = guardValue+5;
                offset_slider_array[count].ToolTip = str_voltage+" = " + temp_V + "V\n" + str_CoreSpeed + " = "+ temp_F + "MHz";
                // Each offset slider's range lets its point move from 0 up to guardValue+5. For
                // example, with guardValue 2000 and a point at 1430, the range is −1430 to 575.
                offset_array[count].Maximum = offset_slider_array[count].Maximum - f_value;
                offset_array[count].Minimum = -f_value;
                // The middle points 1–25 start disabled, as in linear mode. Read_manual_offset
                // enables them.
                if ((count > 0) && (count < 26))
                {
                    offset_array[count].IsEnabled = false;
                }
                // Only points 0, 7, 13, 20 and 26 get a voltage label.
                if(count == 0)
                {
                    this.V_0.Text = temp_V;
                }
                else if(count == 7)
                {
                    this.V_7.Text = temp_V;
                }
                else if (count == 13)
                {
                    this.V_13.Text = temp_V;
                }
                else if (count == 20)
                {
                    this.V_20.Text = temp_V;
                }
                else if (count == 26)
                {
                    this.V_26.Text = temp_V;
                }
                count++;
            }

            this.S_Tick.Maximum = guardValue+5;
            this.F_max.Text = guardValue.ToString();

            if (GPUModeStatus == 3)
            {
                this.btn_manual.IsChecked = true;
                this.Read_manual_offset();
            }
            else
            {
                this.btn_linear.IsChecked = true;
                this.Read_linear_offset();
            }
        }

        /// <summary>
        /// Loads all 27 manual offsets of the selected card from registry values "39" to "65",
        /// defaulting each absent value to 0, and enables the middle sliders. If reading fails, it
        /// enables the remaining middle sliders from the failing index on and zeroes all offsets.
        /// </summary>
        private void Read_manual_offset()
        {
            Slider[] offset_array = { this.offset_0, this.offset_1, this.offset_2, this.offset_3, this.offset_4, this.offset_5, this.offset_6, this.offset_7, this.offset_8, this.offset_9, this.offset_10, this.offset_11, this.offset_12, this.offset_13, this.offset_14, this.offset_15, this.offset_16, this.offset_17, this.offset_18, this.offset_19, this.offset_20, this.offset_21, this.offset_22, this.offset_23, this.offset_24, this.offset_25, this.offset_26 };
            string path="";
            
            int count = 0;
            if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
            {
                path = @"HKEY_CURRENT_USER\Software\hotkey\VFPoint\vf1";
            }
            else
            {
                path = @"HKEY_CURRENT_USER\Software\hotkey\VFPoint\vf0";
            }
            
            try
            {
                for (int start = 39; start < 66; start++)
                {
                    offset_array[count].Value = Convert.ToDouble(Registry.GetValue(path + @"\", start.ToString(), "0").ToString());
                    offset_array[count].ToolTip = str_CoreInc + " = " + offset_array[count].Value.ToString()+"MHz";
                    if ((count > 0) && (count < 26))
                    {
                        offset_array[count].IsEnabled = true;
                    }
                    count++;
                }
            }
            catch
            {
                // count keeps the index where reading stopped, so only sliders from that point
                // through 25 are enabled here.
                for (int start = 39; start < 66; start++)
                {
                    if ((count > 0) && (count < 26))
                    {
                        offset_array[count].IsEnabled = true;
                    }
                    count++;
                }
                this.Reset_manual_UI();
            }
        }

        /// <summary>
        /// Loads the stored linear endpoints of the selected card. If reading fails, both stay 0.
        /// Only the two endpoint sliders are left enabled before the curve is redrawn.
        /// </summary>
        private void Read_linear_offset()
        {
            Slider[] offset_array = { this.offset_0, this.offset_1, this.offset_2, this.offset_3, this.offset_4, this.offset_5, this.offset_6, this.offset_7, this.offset_8, this.offset_9, this.offset_10, this.offset_11, this.offset_12, this.offset_13, this.offset_14, this.offset_15, this.offset_16, this.offset_17, this.offset_18, this.offset_19, this.offset_20, this.offset_21, this.offset_22, this.offset_23, this.offset_24, this.offset_25, this.offset_26 };
            string path = "";
            double min_Value=0;
            double max_Value=0;
            if (this.GPU_Item_Curr.Content.ToString().Contains("2"))
            {
                path = @"HKEY_CURRENT_USER\Software\hotkey\VFPoint\vf1\";
            }
            else
            {
                path = @"HKEY_CURRENT_USER\Software\hotkey\VFPoint\vf0" + @"\";
            }
            try
            {
                max_Value = Convert.ToDouble(Registry.GetValue(path, "max", "0").ToString());
                min_Value = Convert.ToDouble(Registry.GetValue(path, "min", "0").ToString());
            }
            catch
            {
            }

            for (int count = 0; count < 27; count++)
            {
                if ((count > 0) && (count < 26))
                {
                    offset_array[count].IsEnabled = false;
                }
                else
                {
                    offset_array[count].IsEnabled = true;
                }
            }
            // "max" is the offset_26 end and "min" the offset_0 end, as written by SetGPUMode.
            Update_linear_UI(max_Value, min_Value);
        }

        /// <summary>
        /// Fills the 27 offset sliders along a straight line from offset_min at index 0 to
        /// offset_max at index 26. Points 1–25 step by round(difference / 27) and are clamped so
        /// they never pass offset_max.
        /// </summary>
        private void Update_linear_UI(double offset_max, double offset_min)
        {
            Slider[] offset_array = { this.offset_0, this.offset_1, this.offset_2, this.offset_3, this.offset_4, this.offset_5, this.offset_6, this.offset_7, this.offset_8, this.offset_9, this.offset_10, this.offset_11, this.offset_12, this.offset_13, this.offset_14, this.offset_15, this.offset_16, this.offset_17, this.offset_18, this.offset_19, this.offset_20, this.offset_21, this.offset_22, this.offset_23, this.offset_24, this.offset_25, this.offset_26 };
            // Equal endpoints, including the reset case of 0 and 0, set every point to the same
            // value.
            if (offset_min == offset_max)
            {
                for (int count = 0; count < 27; count++)
                {
                    offset_array[count].Value = offset_max;
                }
            }
            else if (offset_min >  offset_max)
            {
                // Descending case. For example, with min 100 and max −35, the step is
                // round(135/27) = 5, points 1–25 run from 95 down to −25, and index 26 is −35.
                double rate = Math.Round((offset_min - offset_max) / 27);
                offset_array[0].Value = offset_min;
                for (int count = 1; count < 26; count++)
                {
                    offset_min -= rate;
                    if (offset_min <= offset_max)
                    {
                        offset_min = offset_max;
                    }
                    offset_array[count].Value = offset_min;
                }
                offset_array[26].Value = offset_max;
            }
            else
            {
                // Ascending case. For example, with min 0 and max 270, the step is 10, points 1–25
                // run from 10 to 250, and index 26 jumps to 270.
                double rate = Math.Round((offset_max - offset_min) / 27);
                offset_array[0].Value = offset_min;
                for (int count = 1; count < 26; count++)
                {
                    offset_min += rate;
                    if (offset_min >= offset_max)
                    {
                        offset_min = offset_max;
                    }
                    offset_array[count].Value = offset_min;
                }
                offset_array[26].Value = offset_max;
            }
            // Only the endpoint tooltips are refreshed, since the middle sliders are disabled in
            // linear mode.
            offset_array[0].ToolTip = str_CoreInc + " = " + offset_array[0].Value.ToString() + "MHz";
            offset_array[26].ToolTip = str_CoreInc + " = " + offset_array[26].Value.ToString() + "MHz";
        }

        /// <summary>
        /// Zeroes all 27 manual offsets and refreshes each tooltip to show 0 MHz.
        /// </summary>
        private void Reset_manual_UI()
        {
            Slider[] offset_array = { this.offset_0, this.offset_1, this.offset_2, this.offset_3, this.offset_4, this.offset_5, this.offset_6, this.offset_7, this.offset_8, this.offset_9, this.offset_10, this.offset_11, this.offset_12, this.offset_13, this.offset_14, this.offset_15, this.offset_16, this.offset_17, this.offset_18, this.offset_19, this.offset_20, this.offset_21, this.offset_22, this.offset_23, this.offset_24, this.offset_25, this.offset_26 };
            for (int count = 0; count < 27; count++)
            {
                offset_array[count].Value = 0.0;
                offset_array[count].ToolTip = str_CoreInc + " = " + offset_array[count].Value.ToString() + "MHz";
            }
        }
    }
}
