/*
 * Interactive scanning window that keeps its scan options in the executable's configuration file.
 * Construction loads those options into four dropdowns and a path box, opens a log file only when
 * the Debug setting is true, creates a ScanManager and adds the assembly version to the title.
 * Buttons select and connect a device, show its properties, scan and then ask where to save,
 * choose a default folder, and copy the status text. Most operations catch their own exceptions,
 * log them and show them in red in AppNotifications instead of passing them on. Closing asks for
 * confirmation, offers to save changed options and closes the log.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Configuration;
using System.IO;
using System.Reflection;

using Microsoft.Win32;

using vs2012lib.Scan;
using vs2012lib.General;
using vs2012lib.Fenrevia.Dms.Triedy;

namespace SAMOScan.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Predefinicie formatov

        /// <summary>
        /// Display texts double as the stored config values and as the cases matched in
        /// GetScanDeviceHandling, GetScanFormat, GetScanColorMode and SaveFile. Changing one text
        /// means changing it in all of these places and in the config file.
        /// </summary>
        string[] scannerHandlingStyles = new string[] { "Jednostranne", "Podávač", "Obojstranne" };
        string[] scanFormats = new string[] { "PDF", "BMP", "JPEG", "PNG" };
        /// <summary>
        /// Unlike the other lists these are ints. Scan unboxes the selection with an int cast, and
        /// the config stores the number as text.
        /// </summary>
        int[] dpis = new int[] { 150, 200, 300, 600 };
        string[] colorModes = new string[] { "Farebne", "Odtiene sivej", "Čiernobielo" }; 

        #endregion

        #region Atribúty

        /// <summary>
        /// Null until LoadConfiguration reaches OpenExeConfiguration; saving and the closing check
        /// are skipped while it is null.
        /// </summary>
        Configuration configuration;

        /// <summary>
        /// Left null if CreateScanManager failed. Later calls on it then throw inside their own try
        /// blocks and are shown as errors.
        /// </summary>
        ScanManager scanner;

        /// <summary>
        /// Opened only when the Debug setting is true; Log and LogException write nothing while it
        /// is null.
        /// </summary>
        StreamWriter logFile;
        bool debug = false;

        #endregion

        #region Konštruktor a deštruktor

        public MainWindow()
        {
            InitializeComponent();

            // Must run before OpenLogFile, which reads the debug flag set here. Because of this
            // order, the Log calls made during loading find no open file and write nothing.
            LoadConfiguration();

            OpenLogFile();

            CreateScanManager();

            TitleVersion();
        } 

        #endregion

        #region Verejné metódy
        #endregion

        #region Súkromné metódy

        #region Nastavenia

        private void LoadConfiguration()
        {
            try
            {
                // Makes repeat calls do nothing once a configuration has been opened, even if a
                // later setting in this block failed to load.
                if(configuration == null)
                {
                    Log("Načítavam nastavenia ...");
                    Notify("Načítavam nastavenia ...");

                    configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    // A missing key gives null from the settings collection, and .Value then
                    // throws. The controls after that point stay unset, and the catch shows the
                    // error.
                    this.debug = Convert.ToBoolean(configuration.AppSettings.Settings["Debug"].Value);
                    this.ScanStyles.ItemsSource = scannerHandlingStyles;
                    this.ScanStyles.SelectedValue = configuration.AppSettings.Settings["ScanDeviceHandling"].Value;
                    this.OutputFormat.ItemsSource = scanFormats;
                    this.OutputFormat.SelectedValue = configuration.AppSettings.Settings["ScanFormat"].Value;
                    this.DPI.ItemsSource = dpis;
                    // The stored DPI is converted to int so it can match an item of the int list;
                    // Convert.ToInt32 throws on non-numeric text.
                    this.DPI.SelectedValue = Convert.ToInt32(configuration.AppSettings.Settings["DPI"].Value);
                    this.InColor.ItemsSource = colorModes;
                    this.InColor.SelectedValue = configuration.AppSettings.Settings["InColor"].Value;
                    this.SavePath.Text = configuration.AppSettings.Settings["SavePath"].Value;

                    Log("Nastavenia boli načítané.");
                    NotifySuccess("Nastavenia boli načítané.");
                }
            }
            catch(Exception ex)
            {
                LogException(ex);
                NotifyException(ex);
            }
        }

        private void SaveConfiguration()
        {
            try
            {
                if(configuration != null)
                {
                    Log("Ukladám nastavenia ...");
                    Notify("Ukladám nastavenia ...");

                    // With no selection, the string cast gives null, which is written as the
                    // value.
                    configuration.AppSettings.Settings["ScanDeviceHandling"].Value = (string)this.ScanStyles.SelectedValue;
                    configuration.AppSettings.Settings["ScanFormat"].Value = (string)this.OutputFormat.SelectedValue;
                    // A DPI missing from the list leaves nothing selected; the stored value is kept.
                    configuration.AppSettings.Settings["DPI"].Value = this.DPI.SelectedValue?.ToString() ?? configuration.AppSettings.Settings["DPI"].Value;
                    configuration.AppSettings.Settings["InColor"].Value = (string)this.InColor.SelectedValue;
                    configuration.AppSettings.Settings["SavePath"].Value = this.SavePath.Text;

                    // Save(Modified) writes the changed settings back to the executable's config.
                    // RefreshSection makes later reads through ConfigurationManager see the new
                    // values rather than cached ones.
                    configuration.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");

                    Log("Nastavenia boli uložené.");
                    NotifySuccess("Nastavenia boli uložené.");
                }
            }
            catch(Exception ex)
            {
                LogException(ex);
                NotifyException(ex);
            }
        } 

        #endregion

        #region Log

        private void OpenLogFile()
        {
            if(this.debug)
            {
                // CreateText overwrites any existing log.txt in the executable's folder, so each
                // run starts a fresh log.
                logFile = File.CreateText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "log.txt"));
            }
        }

        #endregion

        #region Názov okna

        private void TitleVersion()
        {
            this.Title = $"{Title} [verzia: {Assembly.GetExecutingAssembly().GetName().Version}]";
        }

        #endregion

        #region Scan manager

        private void CreateScanManager()
        {
            try
            {
                Log("Pripravujem manažér scannera ...");
                Notify("Pripravujem manažér scannera ...");

                scanner = new ScanManager();

                Log("Manažér scannera pripravený.");
                NotifySuccess("Manažér scannera pripravený.");
            }
            catch (Exception ex)
            {
                LogException(ex);
                NotifyException(ex);
            }
        }

        private void SelectScanner()
        {
            try
            {
                // The chosen ID is connected at once, and the text box then shows the manager's
                // DeviceID as it stands after connecting.
                string deviceID = scanner.SelectDevice();
                scanner.ConnectDevice(deviceID);

                this.SelectedDevice.Text = scanner.DeviceID;
            }
            catch (Exception ex)
            {
                LogException(ex);
                NotifyException(ex);
            }
        }

        private void GetScannerProperties()
        {
            try
            {
                // The properties text goes both to the log and to the status area, in black.
                string properties = scanner.GetScannerProperties();

                Log(properties);
                Notify(properties);
            }
            catch (Exception ex)
            {
                LogException(ex);
                NotifyException(ex);
            }
        }

        private void Scan()
        {
            try
            {
                // A blank DeviceID stops the scan before the device is used; the message thrown
                // here is shown in red by the catch below.
                if(string.IsNullOrWhiteSpace(scanner.DeviceID))
                {
                    throw new Exception("Nie je vybratý scanner.");
                }

                // The scan runs before the save dialog opens. The int cast throws when no DPI is
                // selected, and the Get methods fall back to defaults for unknown selections.
                DMSFile scanResult = scanner.Scan(GetScanDeviceHandling(), GetScanFormat(), (int)this.DPI.SelectedValue, GetScanColorMode());

                string filePath = SaveFile();

                // A cancelled dialog keeps its notice, and nothing is written.
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // Writes the scanned DMSFile to the chosen path through the library's TFile
                // helper.
                TFile.Instance.Create_File_From_DMSFile1(filePath, scanResult);

                Log("Scanovanie bolo dokončené.");
                NotifySuccess("Scanovanie bolo dokončené.");
            }
            catch (Exception ex)
            {
                LogException(ex);
                NotifyException(ex);
            }
        }

        /// <summary>
        /// Maps the displayed handling text to the library value. No selection, an unknown text or
        /// the catch all give Flatbed.
        /// </summary>
        private vs2012lib.Scan.ScanDeviceHandlingCommon GetScanDeviceHandling()
        {
            try
            {
                switch ((string)this.ScanStyles.SelectedValue)
                {
                    case "Jednostranne":
                        return vs2012lib.Scan.ScanDeviceHandlingCommon.Flatbed;
                    case "Podávač":
                        return vs2012lib.Scan.ScanDeviceHandlingCommon.Feeder;
                    case "Obojstranne":
                        return vs2012lib.Scan.ScanDeviceHandlingCommon.Duplex;
                    default:
                        return vs2012lib.Scan.ScanDeviceHandlingCommon.Flatbed;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                NotifyException(ex);

                return vs2012lib.Scan.ScanDeviceHandlingCommon.Flatbed;
            }
        }

        /// <summary>
        /// No selection, an unknown format or the catch all give Pdf.
        /// </summary>
        private vs2012lib.Scan.ScanFormatCommon GetScanFormat()
        {
            try
            {
                switch ((string)this.OutputFormat.SelectedValue)
                {
                    case "PDF":
                        return vs2012lib.Scan.ScanFormatCommon.Pdf;
                    case "BMP":
                        return vs2012lib.Scan.ScanFormatCommon.Bmp;
                    case "JPEG":
                        return vs2012lib.Scan.ScanFormatCommon.Jpeg;
                    case "PNG":
                        return vs2012lib.Scan.ScanFormatCommon.Png;
                    default:
                        return vs2012lib.Scan.ScanFormatCommon.Pdf;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                NotifyException(ex);

                return vs2012lib.Scan.ScanFormatCommon.Pdf;
            }
        }

        /// <summary>
        /// No selection, an unknown mode or the catch all give BlackAndWhite, not Color, which is
        /// the first list entry.
        /// </summary>
        private vs2012lib.Scan.ScanColorModeCommon GetScanColorMode()
        {
            try
            {
                switch((string)InColor.SelectedValue)
                {
                    case "Farebne":
                        return vs2012lib.Scan.ScanColorModeCommon.Color;
                    case "Odtiene sivej":
                        return vs2012lib.Scan.ScanColorModeCommon.Grayscale;
                    case "Čiernobielo":
                        return vs2012lib.Scan.ScanColorModeCommon.BlackAndWhite;
                    default:
                        return vs2012lib.Scan.ScanColorModeCommon.BlackAndWhite;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                NotifyException(ex);

                return vs2012lib.Scan.ScanColorModeCommon.BlackAndWhite;
            }
        }

        /// <summary>
        /// Uses a save dialog to choose a folder. The prefilled name vyber with the
        /// .tento.priečinok filter lets the user accept a file name inside the wanted folder, and
        /// that name is stripped off afterwards.
        /// </summary>
        private void SetSavePath()
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();

                dlg.InitialDirectory = this.SavePath.Text;
                dlg.Title = "Vyberte priečinok";
                dlg.Filter = "Priečinok|*.tento.priečinok";
                dlg.FileName = "vyber";

                if (dlg.ShowDialog() == true)
                {
                    string result = dlg.FileName;
                    // Example: C:\Scans\vyber.tento.priečinok becomes C:\Scans. A typed name such
                    // as C:\Scans\new.tento.priečinok only loses the suffix, giving C:\Scans\new,
                    // which is created if it does not exist.
                    result = result.Replace("\\vyber.tento.priečinok", "");
                    result = result.Replace(".tento.priečinok", "");

                    if(!Directory.Exists(result))
                    {
                        Directory.CreateDirectory(result);
                    }

                    // Only the text box changes here; the folder reaches the config file only
                    // through SaveConfiguration when the window closes.
                    this.SavePath.Text = result;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                NotifyException(ex);
            }
        }

        /// <summary>
        /// Returns the chosen path, or an empty string on cancel or error, which Scan treats as
        /// nothing to write.
        /// </summary>
        private string SaveFile()
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();

                // With AddExtension off the name is used exactly as typed, so a name typed without
                // an extension is saved without one.
                dlg.AddExtension = false;
                dlg.InitialDirectory = this.SavePath.Text;

                string selectedFormat = (string)this.OutputFormat.SelectedValue;

                // Only the four known format texts set a filter; any other value leaves the dialog
                // without one.
                switch (selectedFormat)
                {
                    case "PDF":
                        {
                            dlg.DefaultExt = "pdf";
                            dlg.Filter = "súbory PDF (*.pdf)|*.pdf";

                            break;
                        }
                    case "BMP":
                        {
                            dlg.DefaultExt = "bmp";
                            dlg.Filter = "súbory BMP (*.bmp)|*.bmp";

                            break;
                        }
                    case "JPEG":
                        {
                            dlg.DefaultExt = "jpeg";
                            dlg.Filter = "súbory JPEG (*.jpeg)|*.jpeg";

                            break;
                        }
                    case "PNG":
                        {
                            dlg.DefaultExt = "png";
                            dlg.Filter = "súbory PNG (*.png)|*.png";

                            break;
                        }
                }

                dlg.FilterIndex = 0;

                if (dlg.ShowDialog() == true)
                {
                    return dlg.FileName;
                }

                Log("Uloženie súboru bolo zrušené.");
                // A cancel is shown in red like an error, and Scan then returns without writing.
                NotifyException("Uloženie súboru bolo zrušené.");

                return string.Empty;
            }
            catch (Exception ex)
            {
                LogException(ex);
                NotifyException(ex);

                return string.Empty;
            }
        }

        #endregion

        #region Oznamy

        /// <summary>
        /// Each entry is a bracketed dd.MM.yyyy HH:mm:ss time, a blank line, then the message.
        /// Entries reach the file as the writer flushes, and at the latest when OnWindowClosing
        /// closes it.
        /// </summary>
        private void Log(string message)
        {
            if (logFile != null)
            {
                logFile.WriteLine($"[{DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")}]\r\n\r\n{message}\r\n");
            }
        }

        private void LogException(Exception ex)
        {
            if (logFile != null)
            {
                // A null InnerException interpolates as empty text, leaving only blank lines in
                // its place.
                logFile.WriteLine($"[{DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")}]\r\n\r\n{ex.Message}\r\n\r\n{ex.InnerException}\r\n\r\n{ex.StackTrace}\r\n");
            }
        }

        /// <summary>
        /// The three Notify variants differ only in color: black for progress, green for success
        /// and red for errors. Each one replaces the previous text.
        /// </summary>
        private void Notify(string message)
        {
            this.AppNotifications.Foreground = Brushes.Black;
            this.AppNotifications.Text = $"{message}";
        }

        private void NotifySuccess(string message)
        {
            this.AppNotifications.Foreground = Brushes.Green;
            this.AppNotifications.Text = $"{message}";
        }

        private void NotifyException(string message)
        {
            this.AppNotifications.Foreground = Brushes.Red;
            this.AppNotifications.Text = $"{message}";
        }

        private void NotifyException(Exception ex)
        {
            this.AppNotifications.Foreground = Brushes.Red;
            // Shows the message, the inner exception and the stack trace, which the copy button
            // can put on the clipboard.
            this.AppNotifications.Text = $"{ex.Message}\r\n\r\n{ex.InnerException}\r\n\r\n{ex.StackTrace}";
        }

        #endregion

        #endregion

        #region Udalosti

        #region Tlačidlá

        private void Btn_Event_SelectScannerButton(object sender, RoutedEventArgs e)
        {
            SelectScanner();
        }

        private void Btn_Event_GetPropertiesButton(object sender, RoutedEventArgs e)
        {
            GetScannerProperties();
        }

        private void Btn_Event_ScanButton(object sender, RoutedEventArgs e)
        {
            Scan();
        }

        private void Btn_Event_SavePathButton(object sender, RoutedEventArgs e)
        {
            SetSavePath();
        }

        private void Btn_Event_CopyToClipboardButton(object sender, RoutedEventArgs e)
        {
            // Copies whatever the status area holds, including full exception details after an
            // error.
            System.Windows.Clipboard.SetText(this.AppNotifications.Text);
        }

        #endregion

        #region Okno

        private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Answering No cancels the close; only Yes goes on to the settings check and the
            // closing of the log.
            if (MessageBox.Show("Ukončiť program?", "Ukončenie", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if(configuration != null)
                {
                    // Asks to save only when a selection differs from the loaded config values. An
                    // empty selection or a missing key reads as null.
                    if (
                         ((string)this.ScanStyles.SelectedValue) != configuration.AppSettings.Settings["ScanDeviceHandling"]?.Value ||
                         ((string)this.OutputFormat.SelectedValue) != configuration.AppSettings.Settings["ScanFormat"]?.Value ||
                         this.DPI.SelectedValue?.ToString() != configuration.AppSettings.Settings["DPI"]?.Value ||
                         ((string)this.InColor.SelectedValue) != configuration.AppSettings.Settings["InColor"]?.Value ||
                         this.SavePath.Text != configuration.AppSettings.Settings["SavePath"]?.Value
                       )
                    {
                        if (MessageBox.Show("Nastavenia boli zmenené. Chcete uložiť nastavenia?", "Nastavenia", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            SaveConfiguration();
                        }
                    }
                }

                // Closed after SaveConfiguration so that its log entries are still written;
                // closing also flushes any buffered entries.
                if(logFile != null)
                {
                    logFile.Close();
                }
            }
            else
            {
                e.Cancel = true;
            }
        }       

        #endregion        

        #endregion
    }
}
