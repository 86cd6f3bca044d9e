/*
 * Handles the user actions and display refresh of a printer settings window. Gear and tile clicks
 * open dialogs for UI language and SNMP settings, printer details, manual IP and community entry,
 * and a printer picker built from a list the SNMP dll returns. Printer facts come from
 * string-keyed SnmpDllCaller.Call queries, and connection settings live on printerConnection. When
 * a change touches the IP, the community or SNMP enablement, the code calls GetPrinterData_Stop
 * and then GetPrinterData_Start, and clears the cached MAC and the dll's saved values when the
 * chosen printer may differ. UpdateDisplay redraws the title, buttons, toner, media and status row
 * from Context, TemplateMode and ConnectionStatus.
 */
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension;
using ObvoVio.PrinterExtension.Localize;
using ObvoVio.Pipe;
using ObvoVio.PrintSetting;
using ObvoVio.Print_Ticket;
using ObvoVio.Snmp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace ObvoVio.PrinterExtension
{
    public partial class MainWindow : Window, INotifyPropertyChanged, IDisposable
    {
        private bool OkToClose = false;
        /// <summary>
        /// Holds the one admin window opened from the settings dialog's gear, so a later open can
        /// close the earlier instance first.
        /// </summary>
        Windows.AdminWindow DorrelorAdminWindow;
        Windows.DevelopmentTestWindow LocalizedStringWindow;
        Windows.DevelopmentTestWindow PrinterInfoWindow;
        Windows.DevelopmentTestWindow PrintTicketWindow;
        Windows.DevelopmentTestWindow XmlHeaderWindow;
        Windows.DevelopmentTestWindow SnmpDllTestWindow;
        private PrinterConnectionStatus _printerConnectionStatus;
        private SettingsMap startupSettingsMap;
        public bool ShowOrientationTile;
        private Lib.Adapters.PrinterExtensionEventArgs printerExtensionEventArgs;
        private Lib.Types.IPrintSchemaTicket printTicketInterface;
        public AllSettingsGroup printSettings;
        public UserTemplateList userTemplateList;
        private Lib.Types.IPrinterQueue PrinterQueue;
        private Lib.Types.IPrinterPropertyBag UserPropertyBag;
        public event PropertyChangedEventHandler PropertyChanged;

        //=============================

        //
        // User Interface User Actions
        //

        public void OnAppSettingsGearClick(object sender, object eventArgs)
        {

            // While a template mode other than normal is active, the settings dialog is refused
            // with a system sound rather than opened.
            if (!TemplateMode.IsNormal)
            {
                SystemSounds.Asterisk.Play();
                return;
            }

            CultureManager.FilterCultures();

            Point pt1 = LayoutHelpers.CenterInScreenCoords(sender as FrameworkElement);
            TitleBar.TitleSettingsButtonCenter(ref pt1);
            // The language, community and enabled flag are captured before the dialog runs so they
            // can be compared with the values after it closes.
            string startNative = CultureManager.NativeName;
            var startPortNumberSelection_IntToStr = printerConnection.SnmpCommunity;
            var startPortEnabledSelection_BoolToInt = (int)printerConnection.SnmpIsEnabled;

            Windows.SettingsWindow dialog = new Windows.SettingsWindow(this)
            {
                WindowCenter = pt1,
                UILanguageNativeName = startNative,
                LanguageList = CultureManager.NativeNames
            };
            // The settings dialog's own gear button opens the admin window, giving a second level
            // of settings reachable only from this dialog.
            dialog.TitleBar.SetTitleBarSettingsButtonClick(OnGearClickToOpenAdminWindow);

            bool settingsChanged = false;
            // ShowDialog returns a nullable bool, and only a true result counts as OK; false or a
            // closed window is treated as cancel.
            bool OkClosed = dialog.ShowDialog().Value;
            if (OkClosed)
            {
                CultureManager.NativeName = dialog.UILanguageNativeName;
                UISettings.Culture = CultureManager.Culture;

                // The enabled flag is compared as an int snapshot, so a switch from enabled to
                // disabled or back marks the settings as changed.
                if (startPortEnabledSelection_BoolToInt != (int)printerConnection.SnmpIsEnabled)
                {
                    settingsChanged = true;
                }
                // A community change only matters while SNMP is enabled; with SNMP off, editing
                // the community alone does not restart data retrieval.
                if (printerConnection.SnmpIsEnabled.IsTrue && (startPortNumberSelection_IntToStr != printerConnection.SnmpCommunity))
                {
                    settingsChanged = true;
                }
                if (settingsChanged)
                {
                    // Polling is stopped and the status reset right away so the display shows no
                    // connection while the restart is pending.
                    GetPrinterData_Stop(true);
                    ConnectionStatus = PrinterConnectionStatus.NoConnection;
                    UpdateDisplay();
                    // The restart is queued at ApplicationIdle, so it runs after the dialog has
                    // closed and the pending UI work has been processed, not inside this click
                    // handler.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Outside the print-time context the window drops Topmost before polling
                        // restarts; in print-time context Topmost is left as it is.
                        if (Context != Contexts.PrintTime)
                        {
                            this.Topmost = false;
                        }
                        GetPrinterData_Start();
                    }), DispatcherPriority.ApplicationIdle, null);
                }
            }
            else
            {
                // On cancel the language is restored to the value captured before the dialog,
                // undoing any live preview the dialog may have applied.
                CultureManager.NativeName = startNative;
            }
            UpdateDisplay();
        }

        /// <summary>
        /// Builds the multi-line text of the printer details. When the dll returns a printer name
        /// it reports the dll's values; otherwise it falls back to the values stored on
        /// printerConnection.
        /// </summary>
        public string PrinterInfoDisplay()
        {
            StringBuilder sb = new StringBuilder();

            if (printerConnection.PortName.Length > 0)
                sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_Port_Name) + ": " + printerConnection.PortName);

            // Each dll value longer than 50 characters is cut to 50 and followed by " ..."; for
            // example a 60-character description shows its first 50 characters plus the marker.
            int maxCount = 50;
            string s;
            int result;
            // A zero result together with a non-empty name is taken as proof that the dll has data
            // for the printer; the remaining queries run only in that case.
            result = SnmpDllCaller.Call("Printer.Name", out s);
            if (result == 0 && s.Length > 0)
            {
                if (s.Length > maxCount)
                    s = s.Substring(0, maxCount) + " ...";
                sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_Name_Name) + ": " + s);

                result = SnmpDllCaller.Call("Printer.IpAddress", out s);
                if (result == 0 && s.Length > 0)
                {
                    if (s.Length > maxCount)
                        s = s.Substring(0, maxCount) + " ...";
                    sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_HostIpAddress_Name) + ": " + s);
                }

                result = SnmpDllCaller.Call("Printer.Description", out s);
                if (result == 0 && s.Length > 0)
                {
                    if (s.Length > maxCount)
                        s = s.Substring(0, maxCount) + " ...";
                    sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_Description_Name) + ": " + s);
                }

                result = SnmpDllCaller.Call("Printer.Location", out s);
                if (result == 0 && s.Length > 0)
                {
                    if (s.Length > maxCount)
                        s = s.Substring(0, maxCount) + " ...";
                    sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_Location_Name) + ": " + s);
                }

                result = SnmpDllCaller.Call("Printer.MacAddress", out s);
                if (result == 0 && s.Length > 0)
                {
                    if (s.Length > maxCount)
                        s = s.Substring(0, maxCount) + " ...";
                    sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_MACaddress_Name) + ": " + s);
                }

                // With SNMP disabled, a notice replaces the community line; otherwise the
                // community is queried and shown, with "..." appended without a leading space when
                // it is cut.
                if (ConnectionStatus == PrinterConnectionStatus.SnmpDisabled)
                {
                    sb.AppendLine(CultureManager.Get(StringIds.PrinterStatus_SnmpIsDisabled));
                }
                else
                {
                    result = SnmpDllCaller.Call("Printer.SnmpCommunity", out s);
                    if (result == 0 && (s.Length > 0))
                    {
                        if (s.Length > maxCount)
                            s = s.Substring(0, maxCount) + "...";
                        sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_SnmpCommunity_Name) + ": " + s);
                    }
                }
            }
            else
            {
                if (ConnectionStatus == PrinterConnectionStatus.SnmpDisabled)
                {
                    sb.AppendLine(CultureManager.Get(StringIds.PrinterStatus_SnmpIsDisabled));
                }
                else
                {
                    // In the fallback the IP line is always written, and an empty community is
                    // shown as "public", which is also the default the IP entry dialog applies.
                    sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_HostIpAddress_Name) + ": " + printerConnection.IpAddress);
                    sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_SnmpCommunity_Name) + ": " + (string.IsNullOrWhiteSpace(printerConnection.SnmpCommunity) ? "public" : printerConnection.SnmpCommunity));
                    if (printerConnection.MacAddress.Length > 0)
                        sb.AppendLine(CultureManager.Get(StringIds.PrinterInfo_MACaddress_Name) + ": " + printerConnection.MacAddress);
                }
            }
            string tempString = sb.ToString();
            // Trimming removes the newline left by the last AppendLine, along with any leading
            // newline, so the text has no blank line at either end.
            tempString = tempString.Trim(new char[] { '\n', '\r' });
            return tempString;
        }
            
        /// <summary>
        /// Builds the printer's web page address from the IP the dll reports, and gives an empty
        /// string when the call returns a non-zero result.
        /// </summary>
        private static string PrinterWebPageUrl
        {
            get
            {
                string pageurl = "";
                string ipa;
                if (SnmpDllCaller.Call("Printer.IpAddress", out ipa) == 0)
                {
                    pageurl = "http://" + ipa + "/Home/Index";
                }
                return pageurl;
            }
        }

        /// <summary>
        /// The address opened here is rebuilt from PrinterWebPageUrl; the NavigateUri on the
        /// Hyperlink is not used, and nothing opens when no IP is known.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            string printerPage = PrinterWebPageUrl;
            if (string.IsNullOrWhiteSpace(printerPage))
                return;

            try
            {
                Process.Start(printerPage);
            }
            catch (Exception)
            {
                // Just swallow it. This will prevent it to show up as unhandled exception,
                // causing Windows to show a dialog box for normal behavior
            }
        }

        /// <summary>
        /// Shows the printer details dialog. Clicks are ignored outside normal template mode and
        /// while the connection is retrieving data, connecting or waking.
        /// </summary>
        public void OnPrinterStatusTileClick(Object sender, EventArgs e)
        {

            if (!TemplateMode.IsNormal)
                return;

            if (ConnectionStatus == PrinterConnectionStatus.RetrievingData)
                return;

            if (ConnectionStatus == PrinterConnectionStatus.Connecting)
                return;

            if (ConnectionStatus == PrinterConnectionStatus.Waking)
                return;

            Point pt1 = LayoutHelpers.CenterInScreenCoords(sender as FrameworkElement);

            // In stand-alone context, blank details mean there is nothing to show, so the click
            // goes straight to manual IP entry.
            if (Context == Contexts.StandAlone)
            {
                if (PrinterInfoDisplay().IsNullOrWhiteSpace())
                {
                    OnGearClickToSetIpAddress(sender, e);
                    return;
                }
            }


            Windows.InfoWindow dialog = new Windows.InfoWindow(this) { Owner = this, WindowCenter = new Point(pt1.X, pt1.Y), Title = CultureManager.Get(StringIds.Tile_Printer_Header) };
            dialog.textBlock.Inlines.Clear();
            dialog.textBlock.Inlines.Add(new Run(PrinterInfoDisplay()));
            // The web page line and clickable address are added only while the connection status
            // is Connected and the dll supplies an IP.
            if (ConnectionStatus == PrinterConnectionStatus.Connected)
            {
                if (!string.IsNullOrWhiteSpace(PrinterWebPageUrl))
                {
                    var tempRun = new Run("\n" + CultureManager.Get(StringIds.PrinterInfo_WebPage_Name) + ":\n  ");
                    dialog.textBlock.Inlines.Add(tempRun);
                    var run1 = new Run(PrinterWebPageUrl);
                    var link1 = new Hyperlink(run1)
                    {
                        NavigateUri = new Uri("http://printer-vendor.example")
                    };
                    link1.RequestNavigate += Hyperlink_RequestNavigate;
                    dialog.textBlock.Inlines.Add(link1);
                }
            }
            // The details dialog gets a gear to enter an IP only in stand-alone context or in
            // normal context when printing to file.
            if (Context == Contexts.Normal && printerConnection.IsPrintToFile)
                dialog.TitleBar.SetTitleBarSettingsButtonClick(OnGearClickToSetIpAddress);
            if (Context == Contexts.StandAlone)
                dialog.TitleBar.SetTitleBarSettingsButtonClick(OnGearClickToSetIpAddress);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Any admin window still open from an earlier click is closed before a new one is created,
        /// so this handler keeps at most one open. It is shown modeless.
        /// </summary>
        private void OnGearClickToOpenAdminWindow(Object sender, object eventArgs)
        {
            DorrelorAdminWindow?.Close();
            DorrelorAdminWindow = new Windows.AdminWindow(this) { WindowCenter = LayoutHelpers.CenterInScreenCoords(sender as FrameworkElement) };
            DorrelorAdminWindow.Show();
        }

        /// <summary>
        /// Lets the user type an IP address and SNMP community in a two-field dialog of up to 100
        /// characters, then restarts data retrieval with them.
        /// </summary>
        private void OnGearClickToSetIpAddress(Object sender, object eventArgs)
        {
            var dialog = new Windows.EnterTwoStingsWindow(this);
            dialog.Title = CultureManager.Get(StringIds.PrinterInfo_HostIpAddress_Name);
            dialog.Title2 = CultureManager.Get(StringIds.PrinterInfo_SnmpCommunity_Name);
            dialog.WindowCenter = LayoutHelpers.CenterInScreenCoords(sender as FrameworkElement);
            dialog.MaxCharacters = 100;

            // When the sender is the details window, that window is closed first so the entry
            // dialog does not stack on top of it.
            Windows.InfoWindow window = sender as Windows.InfoWindow;
            if (window != null)
                window.OnCloseButtonClick(null, null);
            // The entry dialog's gear leads to printer discovery under the same contexts that
            // allow manual entry.
            if (Context == Contexts.StandAlone)
                dialog.TitleBar.SetTitleBarSettingsButtonClick(OnGearClickToSearchForPrinters);
            if (Context == Contexts.Normal && printerConnection.IsPrintToFile)
                dialog.TitleBar.SetTitleBarSettingsButtonClick(OnGearClickToSearchForPrinters);
            
            // An empty community is replaced with "public" before the dialog opens, so the stored
            // value is also updated even if the user cancels.
            if (printerConnection.SnmpCommunity.IsNullOrWhiteSpace())
                printerConnection.SnmpCommunity = "public";

            string ipAddress = printerConnection.IpAddress;
            string portNumber = printerConnection.SnmpCommunity;
            // The community is carried in a variable named portNumber; it is the second field of
            // the dialog.
            if (dialog.Enter(ref ipAddress, ref portNumber))
            {
                printerConnection.IpAddress = ipAddress;
                printerConnection.SnmpCommunity = portNumber;
                // Only when the dialog reports an edit are the cached MAC and the dll's saved
                // values cleared; on OK without an edit, retrieval still restarts.
                if (dialog.IsChanged)
                {
                    printerConnection.MacAddress = "";
                    // Tell the C++ dll code to also clear saved values.
                    SnmpDllCaller.Call("Printer.Set.Null");
                }
                GetPrinterData_Stop(false);
                GetPrinterData_Start();
            }
        }

        /// <summary>
        /// Fills printers from the dll's discovery results and returns the index of the entry whose
        /// IP matches IpAddress, ignoring case. With several matches the last one wins, and with
        /// none the result is 0.
        /// </summary>
        private static int CreatePrinterList(ref List<PrinterListItem> printers, string IpAddress)
        {
            printers.Clear();
            int number = 0;
            int result = SnmpDllCaller.Call("Printers.Count", ref number);
            for (int i = 0; i < number; i++)
            {
                StringBuilder sb = new StringBuilder();

                string s;
                SnmpDllCaller.Call("Printers." + i.ToString() + ".Name", out s);
                if (!HelperMethods.IsNullOrWhiteSpace(s))
                    sb.Append(s + "\n");

                string ipAddress;
                SnmpDllCaller.Call("Printers." + i.ToString() + ".IpAddress", out ipAddress);
                // Addresses starting with fe80 (IPv6 link-local) are left out of the list
                // entirely, including their name and description.
                if (!ipAddress.StartsWith("fe80", StringComparison.OrdinalIgnoreCase))
                {
                    if (!HelperMethods.IsNullOrWhiteSpace(ipAddress))
                        sb.Append(ipAddress + "\n");

                    SnmpDllCaller.Call("Printers." + i.ToString() + ".Description", out s);
                    if (!HelperMethods.IsNullOrWhiteSpace(s))
                    {
                        // Descriptions over 490 characters are cut to 490 plus "  ...", making at
                        // most 495 characters before wrapping.
                        if (s.Length > 490)
                            s = s.Substring(0, 490) + "  ...";

                        int len = s.Length;
                        int ii = 0;
                        StringBuilder sb2 = new StringBuilder();
                        // The wrap uses 80 characters for the first line and 70 for each later
                        // line, each later line starting with a newline and tab. A 200-character
                        // description becomes 80, 70 and 50.
                        int len2 = 80;
                        while (ii < len)
                        {
                            if (sb2.Length > 0)
                                sb2.Append("\n\t");
                            if (ii + len2 >= len)
                                len2 = len - ii;
                            sb2.Append(s.Substring(ii, len2));
                            ii = ii + len2;
                            len2 = 70;
                        }

                        sb.Append(sb2.ToString()).Append("\n");
                    }
                    // Each item keeps the raw IP for selection and the joined name, IP and
                    // description text that the picker column binds to through Description.
                    printers.Add(new PrinterListItem(ipAddress, sb.ToString()) { });
                }
            }

            int selected = 0;
            int index = 0;
            foreach (var item in printers)
            {
                if (item.IpAddress.Equals(IpAddress, StringComparison.InvariantCultureIgnoreCase))
                {
                    selected = index;
                }
                index++;
            }
            return selected;
        }

        /// <summary>
        /// The community typed so far is saved before the entry dialog closes without OK, so the
        /// asynchronous printer search uses it.
        /// </summary>
        private void OnGearClickToSearchForPrinters(Object sender, object eventArgs)
        {
            Windows.EnterTwoStingsWindow window = sender as Windows.EnterTwoStingsWindow;
            if (window != null)
            {
                printerConnection.SnmpCommunity = window.textBox2.Text;
                window.CloseDialog(false);
                AsyncGetPrinterList();
            }
        }

        /// <summary>
        /// Shows the discovered printers plus one extra entry for the default printer and applies
        /// the chosen one. Picking the last entry turns SNMP off.
        /// </summary>
        private void SelectPrinter()
        {
            List<PrinterListItem> printers = new List<PrinterListItem>();
            int selected = CreatePrinterList(ref printers, printerConnection.IpAddress);

            // The default-printer entry is always appended last, and it is preselected when the
            // current IP equals its value, overriding any match found during discovery.
            printers.Add(new PrinterListItem(DorrelorDefaultPrinterDummyIpAddress, DorrelorDefaultPrinterDummyIpAddress));
            if (DorrelorDefaultPrinterDummyIpAddress.Equals(printerConnection.IpAddress, StringComparison.InvariantCultureIgnoreCase))
                selected = printers.Count - 1;

            Windows.SelectWindow dialog = new Windows.SelectWindow(this)
            {
                Title = CultureManager.Get(StringIds.Tile_Printer_Header),
                WindowCenter = LayoutHelpers.CenterInScreenCoords(this),
                ImmediateReturn = false
            };

            // A single auto-width column bound to Description with a collapsed header makes the
            // list show only the multi-line text of each printer.
            GridView view = new GridView();
            GridViewColumn gc = new GridViewColumn
            {
                DisplayMemberBinding = new System.Windows.Data.Binding("Description"),
                Width = double.NaN
            };
            view.Columns.Add(gc);
            view.ColumnHeaderContainerStyle = FindResource("GridViewHeaderCollapsedStyle") as Style;


            dialog.listView.View = view;
            dialog.listView.ItemsSource = printers;
            // UnselectAll clears any selection left from earlier, so only the computed index ends
            // up selected.
            dialog.listView.UnselectAll();
            dialog.listView.SelectedIndex = selected;

            if (dialog.Select())
            {
                selected = dialog.listView.SelectedIndex;
                printerConnection.IpAddress = printers[selected].IpAddress;
                // The last row is the default-printer entry appended above, so selecting it
                // disables SNMP instead of polling that placeholder address.
                if (selected >= (printers.Count - 1))
                    printerConnection.SnmpIsEnabled.Set(false);

                // Retrieval is stopped before the MAC and the dll's values are cleared, then
                // restarted for the newly selected address.
                GetPrinterData_Stop(false);
                printerConnection.MacAddress = "";
                // Tell the C++ dll code to also clear saved values.
                SnmpDllCaller.Call("Printer.Set.Null");
                GetPrinterData_Start();
            }
        }

        /// <summary>
        /// Refreshes every visible part of the window from the current context, template mode and
        /// connection state. The settings dialogs call it after they change language or connection
        /// settings.
        /// </summary>
        public void UpdateDisplay()
        {
            switch (Context)
            {
                case Contexts.Normal:
                    {
                        this.Title = PrinterQueue.Name;
                        break;
                    }
                case Contexts.PrintTime:
                    {
                        string text = "";
                        // In print-time context the title is "printer: document" when both names
                        // exist, or whichever one is non-empty otherwise.
                        if (PrintTimePrinterName.Length > 0)
                        {
                            text += PrintTimePrinterName;
                        }
                        if (text.Length > 0)
                        {
                            if (PrintTimeDocumentName.Length > 0)
                                text += ": " + PrintTimeDocumentName;
                        }
                        else
                        {
                            text = PrintTimeDocumentName;
                        }
                        this.Title = text;
                        break;
                    }
                case Contexts.StandAlone:
                    {
                        // In stand-alone context a fixed title is set first and replaced by the
                        // printer name when the dll returns a non-empty one.
                        this.Title = "Fabrikam Printing Preferences: Local";
                        string s;
                        SnmpDllCaller.Call("Printer.Name", out s);
                        if (s.Length > 0)
                        {
                            this.Title = s;
                        }
                        break;
                    }
            }

            TitleBar.SettingsButtonIsEnabled = TemplateMode.IsNormal;

            PrinterStatusTileBorderOver.BorderThickness = TemplateMode.IsNormal ? new Thickness(3) : new Thickness(0);
            // Assigning the property to itself runs its setter again with the current value,
            // repeating whatever display work the setter does.
            ConnectionStatus = ConnectionStatus;
            OK_Button.IsEnabled = TemplateMode.IsNormal;
            if (Context == Contexts.PrintTime)
            {
                CancelButton.Content = CultureManager.Get(StringIds.Button_CancelPrint_Label);
            }
            else
            {
                CancelButton.Content = CultureManager.Get(StringIds.Button_Cancel_Label);
            }
            CancelButton.IsEnabled = TemplateMode.IsNormal;

            // Tiles, toner, media and the show-items tile are refreshed after the buttons so they
            // use the language and mode set above.
            UpdateSettingsTiles();

            UpdateTonerLevels();
            UpdateMediaLevels();

            // Printer Status Tile
            PrinterStatusTileLabel.Content = CultureManager.Get(StringIds.Tile_Printer_Header).ToUpper();
            UpdateShowItemsTile();

            DevelopmentViewBox.Visibility = (UISettings.ShowDevelopmentTestButtons == true) ? Visibility.Visible : Visibility.Hidden;

            // With SNMP off the status row collapses, except in stand-alone context, where it
            // keeps its previous height; with SNMP on it is shown 100 units tall.
            if (!printerConnection.SnmpIsEnabled.IsTrue && Context != Contexts.StandAlone)
            {
                StatusRowGrid.Visibility = Visibility.Collapsed;
                StatusRow.Height = new GridLength(0);
            }
            else if (printerConnection.SnmpIsEnabled.IsTrue)
            {
                StatusRowGrid.Visibility = Visibility.Visible;
                StatusRow.Height = new GridLength(100);
            }
        }

        /// <summary>
        /// Every toner text is cleared first, so no stale level remains when the printer is not
        /// connected. The grid visibility changes only while connected.
        /// </summary>
        public void UpdateTonerLevels()
        {
            TonerLevelsLabel.Content = CultureManager.Get(StringIds.Tile_Toner_Header).ToUpper();

            TonerLevelBlack.Text = "";
            TonerLevelBlackOnly.Text = "";
            TonerLevelCyan.Text = "";
            TonerLevelMagenta.Text = "";
            TonerLevelYellow.Text = "";

            if (ConnectionStatus == PrinterConnectionStatus.Connected)
            {
                // A colour printer shows the four CMYK levels, queried by the keys K, C, M and Y;
                // otherwise only the black level is shown, in the black-only grid.
                if (ColorModeSetting.IsColorPrinter)
                {
                    CMYKTonerGrid.Visibility = Visibility.Visible;
                    BlackOnlyTonerGrid.Visibility = Visibility.Collapsed;
                    TonerLevelBlack.Text = printerProperties.TonerData.TonerLevel("K");
                    TonerLevelCyan.Text = printerProperties.TonerData.TonerLevel("C");
                    TonerLevelMagenta.Text = printerProperties.TonerData.TonerLevel("M");
                    TonerLevelYellow.Text = printerProperties.TonerData.TonerLevel("Y");
                }
                else
                {
                    CMYKTonerGrid.Visibility = Visibility.Collapsed;
                    BlackOnlyTonerGrid.Visibility = Visibility.Visible;
                    TonerLevelBlackOnly.Text = printerProperties.TonerData.TonerLevel("K");
                }
            }
        }

        /// <summary>
        /// Four fixed slots show media status. Slot n is filled only when the reported count
        /// exceeds n, so a count of 2 fills Media1 and Media2 and blanks the rest.
        /// </summary>
        public void UpdateMediaLevels()
        {
            MediaLevelsLabel.Content = CultureManager.Get(StringIds.Tile_Media_Header).ToUpper();
            if (ConnectionStatus == PrinterConnectionStatus.Connected)
            {
                int count = printerProperties.MediaData.MediaCount;
                Media1.Text = ((count > 0) ? printerProperties.MediaData.MediaStatus(0) : "");
                Media2.Text = ((count > 1) ? printerProperties.MediaData.MediaStatus(1) : "");
                Media3.Text = ((count > 2) ? printerProperties.MediaData.MediaStatus(2) : "");
                Media4.Text = ((count > 3) ? printerProperties.MediaData.MediaStatus(3) : "");
            }
            else
            {
                Media1.Text = "";
                Media2.Text = "";
                Media3.Text = "";
                Media4.Text = "";
            }
        }

        public bool EnforceShowingInvalidTiles()
        {
            // Enforce the rule that if an Invalid Tiles is selected that makes the print ticket invalid,
            //   then its tile dialog will also be forced to be showing.
            // Instead of using a more elegant event handling approach, this is done here to
            //   make working with the interface simpler.

            // This only takes the following steps if all following conditions are met:
            //   Tiles With More Settings are hidden
            //   The More Settings page is not valid
            // Step 1. Make the More Settings tiles visible (along with all supporting controls).
            // Step 2. Return true

            bool changed = false;
            if (!UISettings.ShowMoreSettings)
            {
                if (!printSettings.MoreSettingsGroup.IsValid())
                {
                    UISettings.ShowMoreSettings = true;
                    changed = true;
                }
            }
            return changed;
        }

        public static void AutoCadCustomFix()
        {
            // The value read is the page media size, despite the variable name; any media size
            // containing "CustomMediaSize" forces the saved orientation to Portrait.
            string currentOrientation = PrintTicketSchemaItems.RetrievePrintTicketSchemaItem("PageMediaSize");

            if (currentOrientation.Contains("CustomMediaSize"))
                PrintTicketSchemaItems.SavePrintTicketSchemaItem("PageOrientation", "Portrait");
        }
    }
}
