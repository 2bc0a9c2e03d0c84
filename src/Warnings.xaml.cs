/*
 * A dialog whose text is loaded from oclanguage.ini, which sits beside the executable, using a
 * section picked from the current culture; OK and Cancel both just close it. While it is open it
 * listens for system power mode changes, and it closes itself when the power line comes online
 * while the OK button is hidden.
 */
namespace GPUOC_APP
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Markup;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Diagnostics;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for Warnings.xaml
    /// </summary>
    public partial class Warnings : Window
    {
        /// <summary>
        /// Copies an INI value into retStr, up to bufferSize characters, or copies def when the
        /// file, section or key is not found.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(
          string section,
          string key,
          string def,
          StringBuilder retStr,
          int bufferSize,
          string filePath);

        public Warnings()
        {
            this.InitializeComponent();
            LoadMultiLang();
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            // SystemEvents is static and keeps a reference to this handler. Without removing it on
            // Closed, the handler would keep running for a closed window and hold the window in
            // memory.
            this.Closed += (sender, e) => Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
        }

        private void LoadMultiLang()
        {
            StringBuilder sbTemp = new StringBuilder(255);
            string strInitValue = "null";
            int iSize = 255;

            string strDirPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // The culture name is lowercased and matched in order, so the first substring that
            // fits wins. For example, "de-DE" becomes "de-de" and picks section "de", and a name
            // that matches no test falls back to "en-US".
            string strLanguage = System.Globalization.CultureInfo.CurrentCulture.Name.ToLower();

            try
            {
                if (strLanguage.Contains("en-") == true) { strLanguage = "en-US"; }
                else if (strLanguage.Contains("es") == true) { strLanguage = "es"; }
                else if (strLanguage.Contains("de") == true) { strLanguage = "de"; }
                else if (strLanguage.Contains("it") == true) { strLanguage = "it"; }
                else if (strLanguage.Contains("ja") == true) { strLanguage = "ja"; }
                else if (strLanguage.Contains("ko") == true) { strLanguage = "ko"; }
                else if (strLanguage.Contains("zh-cn") == true) { strLanguage = "zh-cn"; }
                else if (strLanguage.Contains("zh-tw") == true) { strLanguage = "zh-tw"; }
                else if (strLanguage.Contains("fr-fr") == true) { strLanguage = "fr-fr"; }
                else if (strLanguage.Contains("fr-ca") == true) { strLanguage = "fr-ca"; }
                else if (strLanguage.Contains("pt-br") == true) { strLanguage = "pt-br"; }
                else if (strLanguage.Contains("pt-pt") == true) { strLanguage = "pt-pt"; }
                else if (strLanguage.Contains("tr-tr") == true) { strLanguage = "tr-tr"; }
                else if (strLanguage.Contains("th-th") == true) { strLanguage = "th-th"; }
                else if (strLanguage.Contains("vi-vn") == true) { strLanguage = "vi-vn"; }
                else if (strLanguage.Contains("pl-pl") == true) { strLanguage = "pl-pl"; }
                else if (strLanguage.Contains("ru") == true) { strLanguage = "ru"; }
                else { strLanguage = "en-US"; }

                // A missing file or key does not throw; the default text "null" is shown instead.
                // sbTemp is reused, and each call overwrites the previous text. The empty catch
                // leaves the XAML text in place if any step fails.
                GetPrivateProfileString(strLanguage, "Text_tag", strInitValue, sbTemp, iSize, strDirPath + "\\oclanguage.ini");
                Text_tag.Text = sbTemp.ToString();

                GetPrivateProfileString(strLanguage, "BTN_OK", strInitValue, sbTemp, iSize, strDirPath + "\\oclanguage.ini");
                BTN_OK.Content = sbTemp.ToString();

                GetPrivateProfileString(strLanguage, "BTN_Cancel", strInitValue, sbTemp, iSize, strDirPath + "\\oclanguage.ini");
                BTN_Cancel.Content = sbTemp.ToString();
            }
            catch { }
        }

        /// <summary>
        /// Cancel and OK both only close the window; neither sets DialogResult or saves anything.
        /// </summary>
        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // The checks run in the delegate on the window's dispatcher, because PowerModeChanged
            // may be raised off the UI thread and the buttons can only be read there. StatusChange
            // together with PowerLineStatus.Online means the power line is now connected.
            Action action = delegate () {
                if (e.Mode == PowerModes.StatusChange && SystemParameters.PowerLineStatus == PowerLineStatus.Online)
                {
                    if (BTN_OK.Visibility == Visibility.Hidden)
                    {
                        this.Close();
                    }
                }
            };

           this.Dispatcher.BeginInvoke(action);
        }
    }
}
