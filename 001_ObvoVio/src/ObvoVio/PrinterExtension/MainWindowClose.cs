/*
 * Handles every way the main window can close. The OK button, the Close button and the window's
 * Closing event all lead to one of two paths: SaveSettingsAndClose keeps the current settings, and
 * ContinueWithCancelRequest discards them. Each path branches on Context (Normal, PrintTime,
 * StandAlone) and, where it matters, on the printer ConnectionStatus. In Normal context, settings
 * go to the print ticket, the user property bag and, when writable, the printer driver data; the
 * ticket is then validated and committed asynchronously before the request is completed and the
 * window closed. PrintTime sends serialized settings or a cancel marker over Pipe, and StandAlone
 * writes the ticket to a file. CloseWindow sets OkToClose first so that OnClosing does not ask
 * again, and the remaining methods fill development windows with diagnostic text.
 */
using ObvoVio.PrinterExtension.Lib.Types;
using ObvoVio.PrinterExtension.Windows;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ObvoVio.PrinterExtension
{
    public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {

        /// <summary>
        /// The OK button has three meanings, chosen by ConnectionStatus: save and close, abort a
        /// connection attempt in progress, or retry when there is no connection. OnCloseButtonClick
        /// and OnClosing also call it after a Yes answer; SaveChangesQuery only returns Yes when
        /// the status is Connected or SnmpDisabled, so those calls always take the save branch.
        /// </summary>
        private void OnOkButtonClick(object sender, System.EventArgs e)
        {
            // The button is disabled before any branch runs, and nothing in this method turns it
            // back on, so a second click cannot start another pass over the same action.
            OK_Button.IsEnabled = false;

            switch (ConnectionStatus)
            {
                case PrinterConnectionStatus.SnmpDisabled:
                case PrinterConnectionStatus.Connected:
                    // Printer data retrieval is stopped before the settings are gathered, so the
                    // values written out are the ones shown at this moment.
                    GetPrinterData_Stop(false);
                    SaveSettingsAndClose();
                    break;
                case PrinterConnectionStatus.Connecting:
                case PrinterConnectionStatus.Waking:
                case PrinterConnectionStatus.RetrievingData:
                case PrinterConnectionStatus.Searching:
                    // The status is set to NoConnection around the stop, so the window stays open
                    // with no connection and a later click on OK takes the retry branch below.
                    ConnectionStatus = PrinterConnectionStatus.NoConnection;
                    GetPrinterData_Stop(true);
                    ConnectionStatus = PrinterConnectionStatus.NoConnection;
                    break;
                case PrinterConnectionStatus.None:
                case PrinterConnectionStatus.NoConnection:
                    // Any leftover retrieval is stopped before a new one starts, so only one
                    // search or connect runs at a time.
                    GetPrinterData_Stop(true);
                    GetPrinterData_Start();
                    break;
            }
        }

        /// <summary>
        /// Collects the print, connection and UI settings and writes them to the place that belongs
        /// to the current Context, then closes or hands over to the asynchronous finish. A Context
        /// other than the three handled here stores only the window geometry and does nothing else.
        /// </summary>
        private void SaveSettingsAndClose()
        {
            // In the Normal state the live bounds are stored. For a maximized or minimized window,
            // RestoreBounds gives the normal-state rectangle instead, so a window closed while
            // maximized on a 1920x1080 screen reopens at its earlier normal size, for example
            // 800x600, rather than full screen. The int casts truncate, so a Top of 100.7 is
            // stored as 100.
            if (WindowState == System.Windows.WindowState.Normal)
            {
                UISettings.WindowTop = (int)this.Top;
                UISettings.WindowLeft = (int)this.Left;
                UISettings.WindowHeight = (int)this.Height;
                UISettings.WindowWidth = (int)this.Width;
            }
            else                // maximized or minimized
            {
                UISettings.WindowTop = (int)RestoreBounds.Top;
                UISettings.WindowLeft = (int)RestoreBounds.Left;
                UISettings.WindowHeight = (int)RestoreBounds.Height;
                UISettings.WindowWidth = (int)RestoreBounds.Width;
            }

            if (Context == Contexts.Normal)
            {
                // A fresh map is filled from the three settings sources, then translated into
                // print ticket schema items before any orientation adjustment is made.
                DataMaps.SettingsMap settingsMap = new DataMaps.SettingsMap();
                printSettings.SaveToSettingsMap(settingsMap);
                printerConnection.SaveToSettingsMap(settingsMap);
                UISettings.SaveToSettingsMap(settingsMap);

                Print_Ticket.PrintTicketSchemaItems.SettingsMapToPrintTicket(settingsMap);

                // Solve orientation as best as possible
                if (!ShowOrientationTile)
                {
                    // This only runs when the orientation tile is hidden, meaning the user had no
                    // way to choose orientation, so the media size rule decides it.
                    string mediaSizeRuleName = Print_Ticket.PrintTicketSchemaItems.RetrievePrintTicketSchemaItem("PageMediaSize");

                    if (mediaSizeRuleName.Contains("CustomMediaSize"))
                    {
                        // custom media size doesnot allow landscape
                        Print_Ticket.PrintTicketSchemaItems.SavePrintTicketSchemaItem("PageOrientation", "Portrait");

                        // The map is set to Portrait as well as the schema item, so the stored
                        // settings and the ticket agree.
                        settingsMap.SetString("Orientation", "Portrait");
                    }
                }

                // Existing values under the "Settings" ticket name are overwritten. The same map
                // also goes into the property bag under "Settings", and ContinueWithCancelRequest
                // reads that entry back later.
                DataMaps.SettingsMapStorer.SaveToPrintTicket(printTicketNamesMap.PrintTicketName("Settings"), settingsMap, overwriteValues: true);

                DataMaps.SettingsMapStorer.SaveToPropertyBag(UserPropertyBag, "Settings", settingsMap);

                // Templates are saved without forcing root items here; the StandAlone branch
                // forces them.
                userTemplateList.SaveToPropertyBag(UserPropertyBag, false);
                userTemplateList.SaveToPrintTicket(forceSaveRootItems: false);


                // Driver data is written only with write access. The SNMP community, the enabled
                // flag (stored as an int) and the MAC address use the same keys that
                // ShowPrinterInfo reads back.
                if (printerDriverData.HasWriteAccess)
                {
                    userTemplateList.SaveToPrinterPrinterDriverData(printerDriverData.PrinterHandle);
                    printerDriverData.Set(printerConnection.SnmpCommunity, "DorrelorV4DriverSnmpCommunity", null);
                    printerDriverData.Set((int)printerConnection.SnmpIsEnabled, "DorrelorV4DriverSnmpEnabled", null);
                    printerDriverData.Set(printerConnection.MacAddress, "DorrelorV4DriverMacAddress", null);
                }

                // Driver data is closed before validation starts, whether or not anything was
                // written.
                printerDriverData.Close();

                // The window is not closed here; it closes only after the asynchronous validate
                // and commit sequence reaches CompleteRequestAndCloseWindow.
                FinalizeRequestAndCloseWindow();
            }
            else if (Context == Contexts.PrintTime)
            {
                // If the settings are invalid, nothing is sent and OK stays disabled.
                if (printSettings.IsValid())
                {
                    NativeMethodsWrappers.SetForegroundWindow(PriorForegroundWindowHandle);

                    // Starting from startupSettingsMap keeps any startup entries that the three
                    // SaveToSettingsMap calls below do not write; without a startup map, a new one
                    // is used.
                    DataMaps.SettingsMap settingsMap = startupSettingsMap;
                    if (settingsMap == null)
                        settingsMap = new DataMaps.SettingsMap();
                    settingsMap.Name = "Settings";

                    printSettings.SaveToSettingsMap(settingsMap);
                    UISettings.SaveToSettingsMap(settingsMap);
                    printerConnection.SaveToSettingsMap(settingsMap);
                    

                    string str = "";
                    // The map is compressed into a string and written to the pipe without waiting
                    // for the write. This branch does not call CloseWindow itself.
                    DataMaps.SettingsMapCompressor.SaveToString(settingsMap, ref str);
                    Pipe.WriteStringAsync(str);
                }
                else
                    OK_Button.IsEnabled = false;
            }
            else if (Context == Contexts.StandAlone)
            {
                // StandAlone has no property bag or driver data to write; everything goes into the
                // print ticket, which is then saved to its file.
                DataMaps.SettingsMap settingsMap = startupSettingsMap;
                if (settingsMap == null)
                    settingsMap = new DataMaps.SettingsMap();
                settingsMap.Name = "Settings";

                printSettings.SaveToSettingsMap(settingsMap);
                printerConnection.SaveToSettingsMap(settingsMap);
                UISettings.SaveToSettingsMap(settingsMap);

                Print_Ticket.PrintTicketSchemaItems.SettingsMapToPrintTicket(settingsMap);


                DataMaps.SettingsMapStorer.SaveToPrintTicket(printTicketNamesMap.PrintTicketName("Settings"), settingsMap, overwriteValues: true);


                // Root template items are forced into the ticket here, unlike in the Normal path.
                userTemplateList.SaveToPrintTicket(forceSaveRootItems: true);

                // Init elements are sorted before the provider writes the ticket stream to its
                // file.
                PrintTicket.PrintTicketStreamHandler.SortInitElements();

                var provider = PrintTicket.PrintTicketStreamHandler.PrintTicketStreamProvider as PrintTicket.PrintTicketStreamProviderFromFile;
                provider.SaveToFile();

                CloseWindow();
            }
        }



        /// <summary>
        /// Retrieval is stopped before the query, so the settings compared in SaveChangesQuery
        /// cannot change while the dialog is open. Cancel leaves the window open, Yes runs the OK
        /// path, and No discards.
        /// </summary>
        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            GetPrinterData_Stop(false);

            // Stand Alone Quit Handling
            // If there is a valid mac address, use it to update the settings
            // regardless of any other change. Save setting into driver storage.

            YesNoWindow.Results result = SaveChangesQuery();
            if (result == YesNoWindow.Results.Cancel)
                return;
            if (result == YesNoWindow.Results.Yes)
                OnOkButtonClick(sender, e);
            else
                ContinueWithCancelRequest();
        }


        /// <summary>
        /// Returns No, and shows no dialog, in PrintTime context or when no connection was made.
        /// With a connection but no startup map, it returns Yes without asking. Otherwise it asks
        /// only when the current settings differ from the startup settings.
        /// </summary>
        private YesNoWindow.Results SaveChangesQuery()
        {
            YesNoWindow.Results result = YesNoWindow.Results.No;

            if (Context != Contexts.PrintTime)  // don't bother with a MessageBox right now
            {
                // Don't ask to save changes if no printer connection was established
                if (ConnectionStatus == PrinterConnectionStatus.Connected ||
                    ConnectionStatus == PrinterConnectionStatus.SnmpDisabled)
                {
                    if (startupSettingsMap == null)
                    {
                        result = YesNoWindow.Results.Yes;   // Assume changes were made
                    }
                    else
                    {
                        // Built from the same three sources, in the same order as the save paths,
                        // so its entries can be compared with the startup map.
                        DataMaps.SettingsMap settingsMap = new DataMaps.SettingsMap() { Name = "Shutdown settings" };
                        printSettings.SaveToSettingsMap(settingsMap);
                        UISettings.SaveToSettingsMap(settingsMap);
                        printerConnection.SaveToSettingsMap(settingsMap);

                        // These entries are ignored in the comparison. For example, the shutdown
                        // map is named "Shutdown settings"; if that name is the only difference
                        // from the startup map, no dialog appears and the result is No.
                        int[] excludedDataNames =
                        {
                            ObvoVio.DataMaps.DataNamesMap.DataIndex("SettingsMapName"),
                            ObvoVio.DataMaps.DataNamesMap.DataIndex("UserOID"),
                            ObvoVio.DataMaps.DataNamesMap.DataIndex("ProjectOID"),
                            ObvoVio.DataMaps.DataNamesMap.DataIndex("DepartmentOID")
                        };

                        if (!DataMaps.SettingsMap.HaveSameSettings(startupSettingsMap, settingsMap, excludedDataNames))
                        {
                            YesNoWindow yesNoWindow = new YesNoWindow(this, true)
                            {
                                WindowCenter = LayoutHelpers.CenterInScreenCoords(this),
                                Title = ""
                            };
                            // The main title bar is dimmed while the modal dialog is shown and
                            // restored once ShowDialog returns.
                            TitleBar.IsDim = true;
                            yesNoWindow.TitleBar.BorderGradientIsOn = false;
                            yesNoWindow.TitleBar.TitleLogoIsVisible = true;
                            yesNoWindow.textBlock.Text = Localize.CultureManager.Get(Localize.StringIds.Preferences_SaveChanges);
                            yesNoWindow.Yes_Button.Content = Localize.CultureManager.Get(Localize.StringIds.Button_Changes_Save_Label);
                            yesNoWindow.No_Button.Content = Localize.CultureManager.Get(Localize.StringIds.Button_Changes_Discard_Label);
                            yesNoWindow.ShowDialog();
                            TitleBar.IsDim = false;
                            result = yesNoWindow.Result;
                        }
                        else
                            result = YesNoWindow.Results.No;

                    }
                }
            }


            return result;
        }


        /// <summary>
        /// Discards the user's print settings, but still keeps some data when a connection exists:
        /// templates, and, when fully Connected, the MAC address. In Normal context without a
        /// connection, the request is cancelled without writing anything.
        /// </summary>
        private void ContinueWithCancelRequest()
        {
            if (Context == Contexts.Normal)
            {
                if (ConnectionStatus == PrinterConnectionStatus.Connected ||
                    ConnectionStatus == PrinterConnectionStatus.SnmpDisabled)
                {
                    userTemplateList.SaveToPropertyBag(UserPropertyBag, false);
                    userTemplateList.SaveToPrintTicket(forceSaveRootItems: false);


                    if (ConnectionStatus == PrinterConnectionStatus.Connected)
                    {
                        DataMaps.SettingsMap settingsMap = new DataMaps.SettingsMap();
                        // The MAC address is only updated in a "Settings" entry that already
                        // exists in the property bag; if none can be retrieved, no entry is
                        // created.
                        if (DataMaps.SettingsMapStorer.RetrieveFromPropertyBag(UserPropertyBag, "Settings", settingsMap))
                        {
                            settingsMap.SetString("MacAddress", printerConnection.MacAddress);
                            DataMaps.SettingsMapStorer.SaveToPropertyBag(UserPropertyBag, "Settings", settingsMap);
                        }
                    }


                    if (printerDriverData.HasWriteAccess)
                    {
                        userTemplateList.SaveToPrinterPrinterDriverData(printerDriverData.PrinterHandle);

                        // The MAC address reaches the driver data only when fully Connected; with
                        // SnmpDisabled, only the templates are written.
                        if (ConnectionStatus == PrinterConnectionStatus.Connected)
                        {
                            printerDriverData.Set(printerConnection.MacAddress, "DorrelorV4DriverMacAddress", null);
                        }
                    }

                    printerDriverData.Close();
                    // Even when settings are discarded, the ticket still goes through validation
                    // and commit, so the request completes rather than being cancelled.
                    FinalizeRequestAndCloseWindow();
                }
                else
                    CancelRequestAndCloseWindow();
            }
            else if (Context == Contexts.PrintTime)
            {
                NativeMethodsWrappers.SetForegroundWindow(PriorForegroundWindowHandle);
                // The literal "<Cancel>" tells the other end of the pipe that no settings follow.
                if (Pipe != null)
                    Pipe.WriteStringAsync("<Cancel>");
                CloseWindow();
            }
            else if (Context == Contexts.StandAlone)
            {
                // The current connection settings are merged into the startup map, so the file
                // keeps the startup print settings but records the connection as it is now.
                printerConnection.SaveToSettingsMap(startupSettingsMap);
                DataMaps.SettingsMapStorer.SaveToPrintTicket(printTicketNamesMap.PrintTicketName("Settings"), startupSettingsMap, overwriteValues: true);
                userTemplateList.SaveToPrintTicket(forceSaveRootItems: true);

                PrintTicket.PrintTicketStreamHandler.SortInitElements();

                var provider = PrintTicket.PrintTicketStreamHandler.PrintTicketStreamProvider as PrintTicket.PrintTicketStreamProviderFromFile;
                provider.SaveToFile();

                CloseWindow();
            }
        }

        /// <summary>
        /// BeginInvoke postpones the close until the current handler has returned. The queued
        /// action closes the pipe, gives focus back to the window that had it before, and then
        /// closes this window.
        /// </summary>
        private void CloseWindow()
        {
            OkToClose = true;   // Otherwise the OnClosing method will call OnCloseButtonClick method
            Dispatcher.BeginInvoke
                (
                    new Action(() =>
                    {
                        ClosePipe();
                        NativeMethodsWrappers.SetForegroundWindow(PriorForegroundWindowHandle);
                        Close();
                    }
                    )
                )
            ;
        }



        /// <summary>
        /// When OkToClose is false, closing goes through the same query as the Close button. Yes
        /// and No leave e.Cancel unset, so the close goes ahead while the chosen path saves or
        /// discards. Cancel, or any unexpected result, keeps the window open.
        /// </summary>
        private void OnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            // Development windows are closed first, whichever way the close ends.
            CloseDevelopmentTestWindows();  // just in case they are still open

            if (!OkToClose)
            {
                switch (SaveChangesQuery())
                {
                    case YesNoWindow.Results.Yes:
                        OnOkButtonClick(sender, e);          // Don't cancel and allow OnOkButtonClick to handel the closing
                        break;
                    case YesNoWindow.Results.No:
                        ContinueWithCancelRequest();    // Don't cancel and allow ContinueWithCancelRequest to handel the closing
                        break;
                    case YesNoWindow.Results.Cancel:
                    default:
                        e.Cancel = true;
                        break;
                }

            }
            // Otherwise,
            // if OkToClose is true, the app is exiting because Settings has been saved and we want to close.
            // if OkToClose is false, the app is already exiting because user canceled.
        }

        /// <summary>
        /// Validation of the current ticket runs through ValidationModalDialog, and its Completed
        /// event continues the sequence in PrintTicketValidateCompleted.
        /// </summary>
        private void FinalizeRequestAndCloseWindow()
        {
            IPrintSchemaAsyncOperation validateOperation = printTicketInterface.ValidateAsync();
            ValidationModalDialog.Completed += PrintTicketValidateCompleted;
            ValidationModalDialog.StartAsyncOperation(validateOperation);
        }

        /// <summary>
        /// Either of the two success statuses leads to a commit; any other status skips the commit
        /// and goes straight to completing the request and closing.
        /// </summary>
        private void PrintTicketValidateCompleted(object sender, PrintSchemaAsyncOperationEventArgs e)
        {
            // S_PT_NO_CONFLICT or S_PT_CONFLICT_RESOLVED: the validated ticket is committed.
            if (e.StatusHResult == (int)HRESULT.S_PT_NO_CONFLICT || e.StatusHResult == 0x00040002)
            {
                // Invoke runs the commit on the window's dispatcher thread and waits for it to be
                // started.
                Dispatcher.Invoke(new Action(() => CommitPrintTicketAsync(e.Ticket)));
                return;
            }

            CompleteRequestAndCloseWindow();
        }

        /// <summary>
        /// Does nothing when there are no printer extension event arguments. Otherwise it commits
        /// the validated ticket into the request's ticket, and the Completed handler is attached
        /// before Start so that an early completion is still seen.
        /// </summary>
        private void CommitPrintTicketAsync(IPrintSchemaTicket validatedTicket)
        {
            if (printerExtensionEventArgs == null)
                return;

            IPrintSchemaAsyncOperation commitOperation = printerExtensionEventArgs.Ticket.CommitAsync(validatedTicket);
            commitOperation.Completed += PrintTicketCommitCompleted;
            commitOperation.Start();
        }

        /// <summary>
        /// The request is completed and the window closed whatever status the commit reports.
        /// </summary>
        private void PrintTicketCommitCompleted(object sender, PrintSchemaAsyncOperationEventArgs e)
        {
            CompleteRequestAndCloseWindow();
        }

        /// <summary>
        /// Turns an HRESULT into the system message text through Win32Exception, and returns an
        /// empty string if that throws.
        /// </summary>
        private string HResultMessage(int hResult)
        {
            try
            {
                return new Win32Exception(hResult).Message;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Without event arguments, nothing happens and the window stays open. Otherwise the
        /// request is completed on the dispatcher thread before the close is queued.
        /// </summary>
        private void CompleteRequestAndCloseWindow()
        {
            if (printerExtensionEventArgs == null)
                return;

            Dispatcher.Invoke(new Action(() => printerExtensionEventArgs.Request.Complete()));
            CloseWindow();
        }

        /// <summary>
        /// Support Routine for the development buttons
        /// </summary>
        public void OnDevelopmentButtonClick(object sender, RoutedEventArgs e)
        {
            // Dispatch is by the button's Name; names not listed are ignored, and a sender that is
            // not a Button throws on the cast.
            Button btn = (Button)sender;

            switch (btn.Name)
            {
                case "XmlJobHeaderButton":
                    ShowDorrelorXmlHeader();
                    break;
                case "PrintTicketButton":
                    ShowPrintTicket();
                    break;
                case "SnmpDllTestButton":
                    ShowSnmpDllTest();
                    break;
                case "PrinterInfoButton":
                    ShowPrinterInfo();
                    break;
                case "LocalizedStringsButton":
                    ShowLocalizedStrings();
                    break;
            }
        }

        /// <summary>
        /// Each open window is closed and its reference cleared, so the next Show call creates a
        /// new window instead of reusing a closed one.
        /// </summary>
        private void CloseDevelopmentTestWindows()
        {
            SnmpDllTestWindow?.Close();
            PrintTicketWindow?.Close();
            XmlHeaderWindow?.Close();
            PrinterInfoWindow?.Close();
            LocalizedStringWindow?.Close();
            DorrelorAdminWindow?.Close();

            SnmpDllTestWindow = null;
            PrintTicketWindow = null;
            XmlHeaderWindow = null;
            PrinterInfoWindow = null;
            LocalizedStringWindow = null;
            DorrelorAdminWindow = null;
        }

        /// <summary>
        /// Builds a table of every localized string in every culture. Each culture is installed in
        /// turn so that CultureManager.Get returns that culture's text. The output lists each
        /// string with one line per culture, and then the decimal separators. For example, 3
        /// cultures and 200 strings give a 3x200 stringMap and 200 blocks of 3 lines each.
        /// </summary>
        private void ShowLocalizedStrings()
        {
            var originalCulture = Localize.CultureManager.Culture;

            try
            {

                LocalizedStringWindow?.Close();
                LocalizedStringWindow = new()
                {
                    Title = "Localized Strings"
                };

                try
                {
                    var cultureCount = ObvoVio.PrinterExtension.Localize.CultureManager.Cultures.Count;
                    var stringCount = ObvoVio.PrinterExtension.Localize.StringIds.StringIdList.Count;

                    LocalizedStringWindow.AppendText("\nCultureCount: " + cultureCount.ToString(), Colors.Blue);

                    LocalizedStringWindow.AppendText("\nStringCount: " + stringCount.ToString() + "\n");


                    var stringMap = new string[cultureCount, stringCount];
                    var decimalSeparator = new string[cultureCount];


                    StringBuilder stringBuilder = new();

                    for (int cultureIndex = 0; cultureIndex < cultureCount; cultureIndex++)
                    {
                        string culture = Localize.CultureManager.Cultures[cultureIndex];
                        // Installing a culture changes the global culture that Get and
                        // CurrentCultureInfo read, which is why the original culture is saved
                        // first and installed again afterwards.
                        Localize.CultureManager.InstallCulture(culture);

                        stringBuilder.Clear();
                        stringBuilder.AppendFormat("\n{0}: {1}  {2}", cultureIndex, culture, Localize.CultureManager.NativeNameFromSupportedCulture(culture));
                        stringBuilder.Append(Localize.CultureManager.LogCultureInfo(Localize.CultureManager.CurrentCultureInfo));

                        LocalizedStringWindow.AppendText(stringBuilder.ToString(), Colors.Blue);

                        LocalizedStringWindow.AppendText("\n");

                        for (int stringIndex = 0; stringIndex < stringCount; stringIndex++)
                        {
                            var stringID = Localize.StringIds.StringIdList[stringIndex];
                            stringMap[cultureIndex, stringIndex] = Localize.CultureManager.Get(stringID);
                        }

                        // The separator is read while this culture is still installed.
                        decimalSeparator[cultureIndex] = ObvoVio.PrinterExtension.Localize.CultureManager.CurrentCultureInfo.NumberFormat.NumberDecimalSeparator;

                    }
                    for (int stringIndex = 0; stringIndex < stringCount; stringIndex++)
                    {
                        stringBuilder.Clear();
                        stringBuilder.AppendFormat("\n{0}: {1}", stringIndex, ObvoVio.PrinterExtension.Localize.StringIds.StringIdList[stringIndex].Value);
                        for (int cultureIndex = 0; cultureIndex < cultureCount; cultureIndex++)
                        {
                            stringBuilder.AppendFormat("\n\t{0}\t{1}", Localize.CultureManager.Cultures[cultureIndex], stringMap[cultureIndex, stringIndex]);
                        }

                        stringBuilder.Append("\n");
                        LocalizedStringWindow.AppendText(stringBuilder.ToString());
                    }

                    stringBuilder.Clear();
                    stringBuilder.AppendFormat("\nNumberDecimalSeparator");
                    for (int cultureIndex = 0; cultureIndex < cultureCount; cultureIndex++)
                    {
                        stringBuilder.AppendFormat("\n\t{0}\t{1}", Localize.CultureManager.Cultures[cultureIndex], decimalSeparator[cultureIndex]);
                    }

                    stringBuilder.Append("\n");
                    LocalizedStringWindow.AppendText(stringBuilder.ToString());
                }
                catch (Exception ex)
                {
                    LocalizedStringWindow.AppendText("\n", Colors.Red);
                    LocalizedStringWindow.AppendText(ex.ToString(), Colors.DarkRed);
                }


                // The inner catch keeps exceptions in the loops from skipping this line, so the
                // original culture comes back even after a failure.
                Localize.CultureManager.InstallCulture(originalCulture);
                LocalizedStringWindow.Show();
            }
            catch (Exception ex)
            {
                // If the shared exception handler returns true, the whole request is cancelled and
                // the window closed.
                if (Milatec.Log.MilatecExceptionHandler.Show(ex))
                    CancelRequestAndCloseWindow();
            }
        }

        /// <summary>
        /// Fills one window with sections from several sources: SNMP properties, Xcv data, WMI
        /// data, a registry summary, driver data values and two form lists. Each form list has its
        /// own try, so one failure adds an error line and the rest still appear.
        /// </summary>
        private void ShowPrinterInfo()
        {
            try
            {
                PrinterInfoWindow?.Close();
                PrinterInfoWindow = new();

                try
                {
                    PrinterInfoWindow.Title = "Printer Info";
                    var printerName = "";
                    // Without a queue the name stays empty and is passed as-is to the WMI and
                    // forms queries.
                    if (PrinterQueue is not null)
                        printerName = PrinterQueue.Name;
                    PrinterInfoWindow.AppendText("\n\nPrinter: " + printerName);
                    PrinterInfoWindow.AppendText("\n\nSnmp Data:", Colors.DarkRed);
                    PrinterInfoWindow.AppendText(printerProperties.PrinterInfo(), Colors.DarkRed);
                    PrinterInfoWindow.AppendText("\n\nXcv Data:", Colors.Blue);
                    PrinterInfoWindow.AppendText(windowsPrinterInfo.ToString(), Colors.Blue);
                    var settings = PrinterInfo.WmiPrinterProperties.PrinterInfo(printerName);
                    PrinterInfoWindow.AppendText("\n\nWMI Data:", Colors.DarkGreen);
                    PrinterInfoWindow.AppendText(settings, Colors.DarkGreen);
                    PrinterInfoWindow.AppendText("\n\n" + Helpers.RegistryHelper.ClientSideRenderingInfo(), Colors.Brown);



                    StringBuilder driverInfo = new();
                    driverInfo.Append("\n\nPrinterDriverData (specific to Zentrix V4 driver):");

                    const string cp = "DorrelorV4Driver";
                    printerDriverData.Get(out string snmpCommunity, cp + "SnmpCommunity", null);
                    driverInfo.Append("\n\tDorrelorV4DriverSnmpCommunity: " + snmpCommunity);

                    // The stored int is also shown as a TriStateBoolean string next to the number.
                    printerDriverData.Get(out int snmpEnabled, cp + "SnmpEnabled", null);
                    driverInfo.Append("\n\tDorrelorV4DriverSnmpEnabled: " + snmpEnabled.ToString());
                    DataMaps.TriStateBoolean tsb = new();
                    tsb.Set(snmpEnabled);
                    driverInfo.Append(" \"" + tsb.ToString() + "\"");

                    printerDriverData.Get(out string mac, cp + "MacAddress", null);
                    driverInfo.Append("\n\tDorrelorV4DriverMacAddress: " + mac);


                    const string sub1 = "UITemplates";
                    // Names run from T01 to T09, since idx 1 formats as "01" with D2 and the loop
                    // stops before 10. Only templates that Get finds are listed.
                    for (int idx = 1; idx < 10; idx++)
                    {
                        string name = "T" + idx.ToString("D2");
                        if (printerDriverData.Get(out string templateString, name, sub1))
                            driverInfo.Append("\n\t" + sub1 + "\\" + name + ": \"" + templateString + "\"'");
                    }

                    PrinterInfoWindow.AppendText(driverInfo.ToString(), Colors.DarkSlateBlue);

                    try
                    {
                        Color fc = Colors.DarkCyan;
                        PrinterInfoWindow.AppendText("\n\nDevice Capabilities Printer Forms: ", fc);

                        var formsList = PrinterInfo.WindowsPrinterForms.GetDeviceCapabilitiesPapers(printerName);

                        int count = 1;

                        foreach (var form in formsList)
                        {

                            // The counter is right-aligned in four characters, so 1 shows as "
                            // 1" and 12 as "  12".
                            PrinterInfoWindow.AppendText("\n\t" + count.ToString().PadLeft(4) + ": " + form.ToString(), fc);
                            count++;
                        }
                    }
                    catch (Exception ex) { PrinterInfoWindow.AppendText("\n" + ex.Message, Colors.DarkRed); }

                    try
                    {
                        Color fc = Colors.DarkSlateGray;
                        PrinterInfoWindow.AppendText("\n\nServer Forms:", fc);
                        var serverName = windowsPrinterInfo.ServerName;
                        var formsList = PrinterInfo.WindowsPrinterForms.GetForms(serverName);

                        int count = 1;

                        foreach (var form in formsList)
                        {

                            PrinterInfoWindow.AppendText("\n\t" + count.ToString().PadLeft(4) + ": " + form.ToString(), fc);
                            count++;
                        }
                    }
                    catch (Exception ex) { PrinterInfoWindow.AppendText("\n" + ex.Message, Colors.DarkRed); }

                    // A very wide page keeps long lines from wrapping in the flow document.
                    PrinterInfoWindow.textBoxFlowDocument.PageWidth = 10000;

                }
                catch (Exception ex)
                {
                    PrinterInfoWindow.AppendText("\n", Colors.Red);
                    PrinterInfoWindow.AppendText(ex.ToString(), Colors.DarkRed);
                }
                PrinterInfoWindow.Show();
            }
            catch (Exception ex)
            {
                if (Milatec.Log.MilatecExceptionHandler.Show(ex))
                    CancelRequestAndCloseWindow();
            }
        }

        /// <summary>
        /// Writes the current settings into the print ticket the same way the Normal save does, but
        /// without the orientation adjustment, the property bag or the driver data. It then shows
        /// the schema items and the pretty-printed ticket XML without the devmode.
        /// </summary>
        private void ShowPrintTicket()
        {
            try
            {
                PrintTicketWindow?.Close();
                PrintTicketWindow = new()
                {
                    Title = "Print Ticket"
                };
                DataMaps.SettingsMap settingsMap = new DataMaps.SettingsMap();
                printSettings.SaveToSettingsMap(settingsMap);
                printerConnection.SaveToSettingsMap(settingsMap);
                UISettings.SaveToSettingsMap(settingsMap);

                Print_Ticket.PrintTicketSchemaItems.SettingsMapToPrintTicket(settingsMap);

                DataMaps.SettingsMapStorer.SaveToPrintTicket(printTicketNamesMap.PrintTicketName("Settings"), settingsMap, overwriteValues: true);

                userTemplateList.SaveToPrintTicket(forceSaveRootItems: false);

                PrintTicketWindow.AppendText(PrintTicket.PrintTicketStreamHandler.SchemaItemsToString(), Colors.DarkGreen);

                PrintTicketWindow.AppendText(Milatec.Xml.MilatecXml.PrettyXmlString(PrintTicket.PrintTicketStreamHandler.PrintTicketStringNoDevmode, "\t") + "\n", Colors.Blue);

                PrintTicketWindow.textBoxFlowDocument.PageWidth = 10000;
                PrintTicketWindow.Show();

            }
            catch (Exception ex)
            {
                if (Milatec.Log.MilatecExceptionHandler.Show(ex))
                    CancelRequestAndCloseWindow();
            }
        }

        /// <summary>
        /// Shows the XML returned by CreateJobHeader, indented with tabs, in a reusable development
        /// window.
        /// </summary>
        private void ShowDorrelorXmlHeader()
        {
            try
            {
                XmlHeaderWindow?.Close();
                XmlHeaderWindow = new()
                {
                    Title = "Zentrix Job Header"
                };

                XmlHeaderWindow.AppendText(Milatec.Xml.MilatecXml.PrettyXmlString(CreateJobHeader(), "\t"), Colors.Blue);

                XmlHeaderWindow.textBoxFlowDocument.PageWidth = 10000;
                XmlHeaderWindow.Show();

            }
            catch (Exception ex)
            {
                if (Milatec.Log.MilatecExceptionHandler.Show(ex))
                    CancelRequestAndCloseWindow();
            }
        }
    }
}
