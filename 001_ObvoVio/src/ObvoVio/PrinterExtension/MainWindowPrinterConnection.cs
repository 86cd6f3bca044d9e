/*
 * Connects the settings window to a printer and to the print-time launcher that starts it.
 * InitializePrintTime reads settings messages from a named pipe into the shared printSettings,
 * printerConnection and userTemplateList. GetPrinterData_Start queues GetPrinterData_Async on the
 * dispatcher, which restarts the SNMP DLL, connects and fetches printer and accounting data on
 * background tasks, and moves ConnectionStatus through its states. The ConnectionStatus setter
 * relabels the OK button and status text on each change. CreateJobHeader pushes account, setting
 * and job values into the DLL one item at a time and reads back the assembled header string. A
 * shared CancellationTokenSource and a completion event let a restart or stop abandon a run in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ObvoVio.Accounting;
using ObvoVio.DataMaps;
using ObvoVio.Pipe;
using ObvoVio.PrintSetting;
using ObvoVio.Snmp;
using ObvoVio.PrinterExtension.Helpers;
using ObvoVio.PrinterExtension.Localize;
using Milatec.Log;


#nullable enable

namespace ObvoVio.PrinterExtension
    {
    /// <summary>
    /// Main Window
    ///
    /// ----------------------------------------
    /// 
    /// This file handles the connection between the Driver and selected printer,
    /// and the startup at print time.
    /// 
    /// ----------------------------------------
    /// 
    /// </summary>
    public partial class MainWindow
    {
        //
        // Build the job header of selected attributes
        // used to override the current printer settings for a single job.
        //
        private string CreateJobHeader()
        {
            //
            // Derive user, project and department names
            //
            string UserName = printSettings.User.DisplaySetting;
            // ReplaceEnvironmentVariable rewrites each name in place only when the whole trimmed
            // value is a single %NAME% token; any other display setting is passed on unchanged.
            // For example, "%USERNAME%" at print time becomes the job's user name when one was
            // received.
            ReplaceEnvironmentVariable(ref UserName);
            string ProjectName = printSettings.Project.DisplaySetting;
            ReplaceEnvironmentVariable(ref ProjectName);
            string DepartmentName = printSettings.Department.DisplaySetting;
            ReplaceEnvironmentVariable(ref DepartmentName);

            //
            // Add account info
            //
            SnmpDllCaller.SetSolvaLiaItem("UserName", UserName);
            // The project goes into the AcctInfo0 items and the department into the AcctInfo1
            // items, both here and in the password items below, so each pair of keys must stay
            // aligned.
            SnmpDllCaller.SetSolvaLiaItem("AcctInfo0Name", ProjectName);
            SnmpDllCaller.SetSolvaLiaItem("AcctInfo1Name", DepartmentName);
            // Each password is passed through EncryptedString.Encrypt before it is stored as an
            // item, while the names above go out as plain display text.
            SnmpDllCaller.SetSolvaLiaItem("UserValidPassword", EncryptedString.Encrypt(printSettings.User.PasswordDisplaySetting));
            SnmpDllCaller.SetSolvaLiaItem("AcctInfo0ValidPassword", EncryptedString.Encrypt(printSettings.Project.PasswordDisplaySetting));
            SnmpDllCaller.SetSolvaLiaItem("AcctInfo1ValidPassword", EncryptedString.Encrypt(printSettings.Department.PasswordDisplaySetting));

            //
            // Add settings
            //
            // Instead of asking the OS string for a specific page size,
            // we send the page size micron extents to the printer.
            //
            SnmpDllCaller.SetSolvaLiaItem("Alignment", printSettings.AlignmentSetting.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("Collation", printSettings.CollationSetting.DisplaySetting);
            // The three color shifts are numeric values turned into text with ToString, while
            // every other setting here sends its display string as it is.
            SnmpDllCaller.SetSolvaLiaItem("ColorShiftBrightness", printSettings.ColorAdjustmentsSetting.ColorBrightnessShift.ToString());
            SnmpDllCaller.SetSolvaLiaItem("ColorShiftGreenRed", printSettings.ColorAdjustmentsSetting.GreenRedShift.ToString());
            SnmpDllCaller.SetSolvaLiaItem("ColorShiftBlueYellow", printSettings.ColorAdjustmentsSetting.BlueYellowShift.ToString());
            SnmpDllCaller.SetSolvaLiaItem("ColorMode", printSettings.ColorMode.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("Copies", printSettings.CopiesSetting.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("ExitTray", printSettings.ExitTray.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("FolderPresetName", printSettings.Folder.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("MediaSource", printSettings.MediaSourceSetting.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("MediaName", printSettings.MediaType.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("Mirror", printSettings.MirrorSetting.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("Orientation", printSettings.OrientationSetting.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("PsPresetName", printSettings.PsPreset.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("QualityPresetName", printSettings.Quality.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("RemoveBorder", printSettings.RemoveBorderSetting.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("Scaling", printSettings.ScalingSetting.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("SecurePrint", printSettings.SecurePrint.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("Separator", printSettings.SeparatorSetting.DisplaySetting);
            SnmpDllCaller.SetSolvaLiaItem("StampName", printSettings.Stamp.DisplaySetting);
            // The page size is sent as its short and long extents in microns. For example, a 210
            // by 297 millimetre page goes out as 210000 and 297000.
            SnmpDllCaller.SetSolvaLiaItem("CurrentMediaSizeShortExtent", printSettings.PageSizeSetting.DisplayPageSize.ShortExtentMicrons.ToString());
            SnmpDllCaller.SetSolvaLiaItem("CurrentMediaSizeLongExtent", printSettings.PageSizeSetting.DisplayPageSize.LongExtentMicrons.ToString());
            
            //
            // Add job info
            //
            string JobSource = "Contoso Windows V4 Driver";

            // The machine name and the login are each read under their own try. A failure in one
            // leaves an empty string and drops only that part of the job source.
            String ComputerName;
            try
            {
                ComputerName = Environment.MachineName;
            }
            catch
            {
                ComputerName = "";
            }

            // The job source is built as the base text, then " : " and the machine, then " : " and
            // the login, each added only when non-empty. For example, "base : PC1 : user1", or
            // "base : user1" when the machine name could not be read.
            if (ComputerName.Length > 0)
            {
                JobSource += " : " + ComputerName;
            }

            String UserLogin;
            try
            {
                UserLogin = Environment.UserName;
            }
            catch
            {
                UserLogin = "";
            }

            if (UserLogin.Length > 0)
            {
                JobSource += " : " + UserLogin;
            }

            string DocumentName = "DocumentName";

            // ISO-8601 date-time string without the timezone designation (e.g. 2019-04-16T01:11:04).
            DateTime CurrentDateTime = DateTime.Now;
            // D4 and D2 zero-pad every field to a fixed width, and DateTime.Now gives local time
            // with no offset. For example, month 3, day 9 at 7:05:03 yields "-03-09T07:05:03"
            // after the year.
            String JobDateTime = String.Format("{0:D4}-{1:D2}-{2:D2}T{3:D2}:{4:D2}:{5:D2}",
                CurrentDateTime.Year,
                CurrentDateTime.Month,
                CurrentDateTime.Day,
                CurrentDateTime.Hour,
                CurrentDateTime.Minute,
                CurrentDateTime.Second);

            SnmpDllCaller.SetSolvaLiaItem("JobSource", JobSource);
            SnmpDllCaller.SetSolvaLiaItem("JobName", DocumentName);
            SnmpDllCaller.SetSolvaLiaItem("JobCreationDateTime", JobDateTime);
            //
            // Get JobHeader and return as a string
            //
            string DorrelorHeaderStr = "";
            // The empty string is passed by reference for GetSolvaLia to fill with the header
            // built from the items set above. Items must therefore be set before this call to
            // appear in the result.
            SnmpDllCaller.GetSolvaLia(ref DorrelorHeaderStr);
            return DorrelorHeaderStr;
        }

        /// <summary>
        /// Opens a fresh diagnostic window, closing any existing one first so only one stays open.
        /// Typed commands are routed to CommandReceived, and the DllBuild query prints the DLL
        /// build answer before the usage hints.
        /// </summary>
        private void ShowSnmpDllTest()
        {
            if (SnmpDllTestWindow != null)
            {
                SnmpDllTestWindow.Close();
            }

            SnmpDllTestWindow = new Windows.DevelopmentTestWindow();
            SnmpDllTestWindow.Title = "SnmpDll Test";
            SnmpDllTestWindow.CommandReceived += CommandReceived;

            QueryDll("DllBuild", SnmpDllTestWindow);

            SnmpDllTestWindow.AppendText("\nExample command sequence:", System.Windows.Media.Colors.Blue);
            SnmpDllTestWindow.AppendText("\n      Printer.Set.\"printer IP address or host name\"", System.Windows.Media.Colors.Blue);
            SnmpDllTestWindow.AppendText("        Connects to printer");
            SnmpDllTestWindow.AppendText("\n      Dorrelor.Fetch.All", System.Windows.Media.Colors.Blue);
            SnmpDllTestWindow.AppendText("        Gets Contoso data from printer via SNMP into local DLL storage");
            SnmpDllTestWindow.AppendText("\n      Dorrelor.Info", System.Windows.Media.Colors.Blue);
            SnmpDllTestWindow.AppendText("        Displays Contoso printer data from local DLL storage");
            SnmpDllTestWindow.AppendText("\n      .?", System.Windows.Media.Colors.Blue);
            SnmpDllTestWindow.AppendText("        after any command, returns list of sub-commands");
            SnmpDllTestWindow.Show();
        }

        /// <summary>
        /// Sends one command string to the DLL and echoes the command and its outcome into the
        /// window. A call status of 0 means success, and any other value is treated as an error
        /// code.
        /// </summary>
        private static void QueryDll(string InputStr, PrinterExtension.Windows.DevelopmentTestWindow window)
        {
            int ReturnedValue = 0;
            string ReturnString;

            int CallStatus = ObvoVio.Snmp.SnmpDllCaller.Call(InputStr, out ReturnString, ref ReturnedValue);

            string str = String.Format("\n{0} -> ", InputStr);
            window.AppendText(str, window.InputColor);

            if (CallStatus == 0)
            {
                // A return string shorter than 25 characters stays on the result line after a
                // space, while a longer one starts on a new line. Leading and trailing newlines
                // are trimmed. For example, a 10-character reply stays inline.
                str = String.Format("   Result: OK     Returned Value: {0},      Return String:{1}{2}",
                                    ReturnedValue,
                                    (ReturnString.Length < 25) ? " " : "\n",
                                    ReturnString.Trim(new char[] { '\n' }));
                window.AppendText(str);
            }
            else
            {
                int CallStatus2;
                string ReturnString2;
                // On failure the DLL is asked to translate the code with the command
                // "Error.<status>", so status 7 sends "Error.7". If that call also fails, only "
                // Error 7" is shown. Either way the text is dark red.
                CallStatus2 = ObvoVio.Snmp.SnmpDllCaller.Call(String.Format("Error.{0}", CallStatus), out ReturnString2);
                if (CallStatus2 == 0)
                {
                    str = String.Format(" {0}", ReturnString2);
                }
                else
                {
                    str = String.Format(" Error {0}", CallStatus);
                }
                window.AppendText(str, System.Windows.Media.Colors.DarkRed);
            }
        }

        /// <summary>
        /// Replace strings in the format %x% with the value of the environment variable 'x'
        /// </summary>
        /// <param name="str"></param>
        private bool ReplaceEnvironmentVariable(ref string? str)
        {
            // Returns true only when str has been replaced; on false, str is left as it was. The
            // trimmed value must be at least three characters long and both start and end with
            // '%', so "%X%" qualifies but "%%" and "a%X%" do not.
            string InStr = str;

            InStr = InStr.Trim();
            if (InStr.Length < 3) { return false; }

            // string starts with '%' ?
            if (InStr.IndexOf('%') != 0) { return false; }

            // last character of string is '%' ?
            if (InStr.LastIndexOf('%') != (InStr.Length - 1)) { return false; }

            // discard leading and trailing character '%'
            string EnvironmentVar = InStr.Trim('%');

            // special case for %USERNAME% on print time
            if (EnvironmentVar.Equals("USERNAME") && Context == Contexts.PrintTime && PrintTimeJobUserName.Length > 0)
            {
                // At print time, %USERNAME% resolves to the job user name received through the
                // pipe, as long as that name is non-empty. The comparison is case-sensitive, so
                // "%username%" falls through to the environment lookup.
                str = PrintTimeJobUserName;
                return true;
            }

            // get value of environment variable
            try
            {
                // what value does the string point to
                string? envVal = GetEnv(EnvironmentVar);
                // A null result leaves str unchanged and returns false. An empty string returned
                // by GetEnv counts as found and replaces str with empty text.
                if (envVal != null)
                {
                    str = envVal;
                    return true;
                }
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Looks the name up in the process block first, then the user scope, then the machine
        /// scope, and returns the first non-null value. The result is null when the name is absent
        /// from all three, and "" when a lookup throws.
        /// </summary>
        private static string GetEnv(string str)
        {
            try
            {
                // Check within the process as set by the app with Environment.SetEnvironmentVariable.
                string? envVal = Environment.GetEnvironmentVariable(str, EnvironmentVariableTarget.Process);
                if (envVal != null) { return envVal; }

                // See if any variables have been set for the current user in the registry (for example, HKCU\Environment).
                envVal = Environment.GetEnvironmentVariable(str, EnvironmentVariableTarget.User);
                if (envVal != null) { return envVal; }

                // Check for variables set at the computer (or machine) level in the registry (for example, HKLM\SYSTEM\CCS\Control\Session Manager\Environment).
                envVal = Environment.GetEnvironmentVariable(str, EnvironmentVariableTarget.Machine);

                return envVal;
            }
            catch (Exception ex)
            {
            }
            return "";
        }

        #region Printer Connection

        /// <summary>
        /// The setter refreshes the button and status text on every assignment, even when the value
        /// is unchanged. It touches WPF controls, so it must be assigned on the window's dispatcher
        /// thread, as GetPrinterData_Async does after each await.
        /// </summary>
        public PrinterConnectionStatus ConnectionStatus
        {
            get { return _printerConnectionStatus; }
            private set
            {
                _printerConnectionStatus = value;
                UpdateStatusAndOKButton(value);
            }
        }

        /// <summary>
        /// Maps each status to the OK button caption, its enabled state and the status text. While
        /// a step is running, the button reads Stop and stays enabled. None and NoConnection
        /// disable it and show the no-connection text.
        /// </summary>
        private void UpdateStatusAndOKButton(PrinterConnectionStatus currentStatus)
        {
            switch (currentStatus)
            {
                case PrinterConnectionStatus.None:
                OK_Button.Content = CultureManager.Get(StringIds.Button_Connect_Label);
                OK_Button.IsEnabled = false;
                StatusTextBox.Text = CultureManager.Get(StringIds.PrinterStatus_NoConnection);
                break;

                case PrinterConnectionStatus.NoConnection:
                OK_Button.Content = CultureManager.Get(StringIds.Button_Connect_Label);
                OK_Button.IsEnabled = false;
                StatusTextBox.Text = CultureManager.Get(StringIds.PrinterStatus_NoConnection);
                break;

                case PrinterConnectionStatus.SnmpDisabled:
                // For SnmpDisabled and Connected, the caption is Print at print time and Confirm
                // otherwise. At print time the button is enabled only when printSettings.IsValid()
                // holds; otherwise it is always enabled.
                if (Context == Contexts.PrintTime)
                {
                    OK_Button.Content = CultureManager.Get(StringIds.Button_Print_Label);
                }
                else
                {
                    OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);
                }
                OK_Button.IsEnabled = true;
                if (Context == Contexts.PrintTime)
                {
                    // OK button enabled depends on all setting values
                    OK_Button.IsEnabled = printSettings.IsValid();
                }
                StatusTextBox.Text = CultureManager.Get(StringIds.PrinterStatus_SnmpIsDisabled);
                break;

                case PrinterConnectionStatus.Connecting:
                OK_Button.Content = CultureManager.Get(StringIds.Button_Stop_Label);
                OK_Button.IsEnabled = true;
                StatusTextBox.Text = CultureManager.Get(StringIds.PrinterStatus_ConnectingToPrinter);
                break;

                case PrinterConnectionStatus.Waking:
                OK_Button.Content = CultureManager.Get(StringIds.Button_Stop_Label);
                OK_Button.IsEnabled = true;
                StatusTextBox.Text = CultureManager.Get(StringIds.PrinterStatus_WakingPrinter);
                break;

                case PrinterConnectionStatus.RetrievingData:
                OK_Button.Content = CultureManager.Get(StringIds.Button_Stop_Label);
                OK_Button.IsEnabled = true;
                {
                    // The status text is the printer name, then a newline, then the localized
                    // message. The newline is added only when both parts are non-empty; for
                    // example, an empty printer name shows just the message.
                    string str = printerProperties.PrinterName;
                    string appendStatus = CultureManager.Get(StringIds.PrinterStatus_RetrievingData);
                    if (appendStatus.Length > 0)
                    {
                        if (str.Length > 0)
                        {
                            str += "\n";
                        }
                        str += appendStatus;
                    }
                    StatusTextBox.Text = str;
                }
                break;

                case PrinterConnectionStatus.Connected:
                if (Context == Contexts.PrintTime)
                {
                    OK_Button.Content = CultureManager.Get(StringIds.Button_Print_Label);
                }
                else
                {
                    OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);
                }
                OK_Button.IsEnabled = true;
                if (Context == Contexts.PrintTime)
                {
                    // OK button enabled depends on all setting values
                    OK_Button.IsEnabled = printSettings.IsValid();
                }
                {
                    string str = printerProperties.PrinterName;
                    // The printer's own reported state is preferred. When it is null or
                    // whitespace, the generic connected text is shown instead.
                    string? appendStatus = printerProperties.CurrentPrinterState;
                    if (appendStatus.IsNullOrWhiteSpace())
                    {
                        appendStatus = CultureManager.Get(StringIds.PrinterStatus_Connected);
                    }

                    if (appendStatus.Length > 0)
                    {
                        if (str.Length > 0)
                        {
                            str += "\n";
                        }
                        str += appendStatus;
                    }
                    StatusTextBox.Text = str;
                }
                break;

                case PrinterConnectionStatus.Searching:
                OK_Button.Content = CultureManager.Get(StringIds.Button_Stop_Label);
                OK_Button.IsEnabled = true;
                StatusTextBox.Text = CultureManager.Get(StringIds.PrinterStatus_SearchingForPrinters);
                break;

                // Any other status clears the status text and leaves the OK button as it was.
                default:
                StatusTextBox.Text = "";
                break;
            }
        }

        /// <summary>
        /// Cancels any earlier run's token, ignoring an exception from that call, before installing
        /// a new source. The run then sees only its own token.
        /// </summary>
        private void GetPrinterData_Start()
        {
            try
            {
                GetPrinterData_CancelSource?.Cancel();
            }
            catch (Exception ex)
            {
            }
            GetPrinterData_CancelSource = new CancellationTokenSource();

            // The status drops to NoConnection at once. The run is queued at ApplicationIdle
            // priority, so it starts only after pending UI work on the dispatcher. The completion
            // event is reset just before the run, so GetPrinterData_Stop(true) waits for this run.
            ConnectionStatus = PrinterConnectionStatus.NoConnection;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GetPrinterData_CompletedEvent.Reset();
                GetPrinterData_Async();
            }),
            DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Cancels the current run's token. With Wait set, it blocks the calling thread for up to
        /// 2000 ms on the completion event and then returns whether or not the run has finished.
        /// There is no await, so the method completes synchronously.
        /// </summary>
        private async void GetPrinterData_Stop(bool Wait = false)
        {
            //
            // Stop any running background process that is trying to connect to the printer
            //
            GetPrinterData_CancelSource?.Cancel();
            if (Wait)
            {
                GetPrinterData_CompletedEvent.WaitOne(2000);
            }
        }

        private async void GetPrinterData_Async()
        {
            // A restart cancels this run's token and replaces the field, so the run keeps its own.
            CancellationToken token = GetPrinterData_CancelSource.Token;
            try
            {
                // Status holds the last DLL or accounting return code, where 0 means success.
                int Status = 0;

                ShowProgress = true;
                // Accounting data and the DLL are reset on the UI thread before any connection
                // attempt, so data from a previously selected printer is not carried into this
                // run.
                AccountingData.Initialize();

                //
                // Restart the DLL because the printer might have changed.
                //
                Status = ObvoVio.Snmp.SnmpDllCaller.Call("Restart");

                //
                // Reset printer settings and default settings.
                //
                printSettings.ResetOptions();

                // With SNMP off, the DLL is pointed at its default printer, and startup accounting
                // runs with three empty OID lists. Only when that first call returns 0 does the
                // status become SnmpDisabled; otherwise it stays at the NoConnection set by
                // GetPrinterData_Start.
                if (!printerConnection.SnmpIsEnabled.IsTrue)
                {
                    Status = ObvoVio.Snmp.SnmpDllCaller.Call("Printer.Set.DorrelorDefaultPrinter");
                    if (Status == 0)
                    {
                        //
                        // Check for startup accounting data (meter or job).
                        //
                        Status = AccountingData.FetchAccountingStartup(new List<int>(), new List<int>(), new List<int>());
                        ConnectionStatus = PrinterConnectionStatus.SnmpDisabled;
                    }
                }
                else
                {
                    //
                    // Try to connect to a printer.
                    //
                    if (printerConnection.IpAddress.IsNullOrWhiteSpace())
                    {
                        // Without an IP address, no connection is attempted and the status stays
                        // NoConnection.
                        ConnectionStatus = PrinterConnectionStatus.NoConnection;
                    }
                    else
                    {
                        ConnectionStatus = PrinterConnectionStatus.Connecting;
                        try
                        {
                            // The connect call runs on a thread-pool task so the UI stays
                            // responsive. The token only stops the task from starting: a call
                            // already running is not interrupted, and cancellation is noticed by
                            // the checks after the await. If the token is cancelled before the
                            // task runs, Start or await throws and the catch sets NoConnection.
                            Task<int> task = new Task<int>(() =>
                            {
                                // MacAddress is passed by reference, so the DLL call can write the
                                // printer's MAC address back into printerConnection.
                                return ObvoVio.Snmp.SnmpDllCaller.ConnectToPrinter(printerConnection.IpAddress,
                                                                                    printerConnection.SnmpCommunity,
                                                                                    ref printerConnection.MacAddress);
                            },
                            token);
                            task.Start();
                            Status = await task;

                            // A status already at SnmpDisabled is left alone. Otherwise a return
                            // of 0 moves on to RetrievingData and any other code to NoConnection.
                            if (ConnectionStatus != PrinterConnectionStatus.SnmpDisabled)
                            {
                                if (Status == 0)
                                {
                                    ConnectionStatus = PrinterConnectionStatus.RetrievingData;
                                }
                                else
                                {
                                    ConnectionStatus = PrinterConnectionStatus.NoConnection;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ConnectionStatus = PrinterConnectionStatus.NoConnection;
                        }

                        // A cancellation that arrives during the connect overrides a successful
                        // result, so the data fetch below is skipped.
                        if (token.IsCancellationRequested)
                        {
                            ConnectionStatus = PrinterConnectionStatus.NoConnection;
                        }

                        if (ConnectionStatus == PrinterConnectionStatus.RetrievingData)
                        {
                            //
                            // Since printer is connected, get printer data
                            //
                            try
                            {
                                // The preferences data fetch uses the same task-and-token pattern
                                // as the connect. A cancellation seen after it returns ends the
                                // run as NoConnection, even if the fetch succeeded.
                                Task<int> task = new Task<int>(() =>
                                {
                                    return ObvoVio.Snmp.SnmpDllCaller.FetchDataForPreferencesUserInterface();
                                },
                                token);
                                task.Start();
                                Status = await task;

                                if (token.IsCancellationRequested)
                                {
                                    ConnectionStatus = PrinterConnectionStatus.NoConnection;
                                }
                                else if (Status == 0)
                                {
                                    //
                                    // Check for startup accounting data (meter or job).
                                    //
                                    List<int> UserOids = new List<int>();
                                    List<int> ProjOids = new List<int>();
                                    List<int> DeptOids = new List<int>();
                                    AddOid(ref UserOids, printSettings.User.OidCurrentSetting);
                                    AddOid(ref ProjOids, printSettings.Project.OidCurrentSetting);
                                    AddOid(ref DeptOids, printSettings.Department.OidCurrentSetting);
                                    foreach (UserTemplate Template in userTemplateList)
                                    {
                                        AddOid(ref UserOids, Template.GetInt("UserOID", 0));
                                        AddOid(ref ProjOids, Template.GetInt("ProjectOID", 0));
                                        AddOid(ref DeptOids, Template.GetInt("DepartmentOID", 0));
                                    }
                                    {
                                        // Startup accounting for the collected OIDs also runs on a
                                        // background task. Its return code alone decides between
                                        // Connected and NoConnection.
                                        Task<int> task2 = new Task<int>(() =>
                                        {
                                            return AccountingData.FetchAccountingStartup(UserOids, ProjOids, DeptOids);
                                        },
                                        token);
                                        task2.Start();
                                        Status = await task2;
                                    }

                                    if (Status == 0)
                                    {
                                        ConnectionStatus = PrinterConnectionStatus.Connected;
                                    }
                                    else
                                    {
                                        ConnectionStatus = PrinterConnectionStatus.NoConnection;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // connection error
                                ConnectionStatus = PrinterConnectionStatus.NoConnection;
                            }
                        }
                    }
                }

                // A final cancellation check makes any run stopped along the way end as
                // NoConnection, whatever state it had reached.
                if (token.IsCancellationRequested)
                {
                    ConnectionStatus = PrinterConnectionStatus.NoConnection;
                }

                ShowProgress = false;
                // On NoConnection the OK button is re-enabled, overriding the disabled state the
                // status setter just applied. Any other outcome marks the settings valid and
                // rebuilds the tiles and display.
                if (ConnectionStatus == PrinterConnectionStatus.NoConnection)
                {
                    OK_Button.IsEnabled = true;
                }
                else
                {
                    // printer data is all valid
                    printSettings.MakeValid();

                    EnforceShowingInvalidTiles();
                    AddAllTilesToGrid();
                    UpdateDisplay();

                    if (Context == Contexts.PrintTime)
                    {
                        // OK button enabled depends on all setting values
                        OK_Button.IsEnabled = printSettings.IsValid();
                    }
                    else
                    {
                        OK_Button.IsEnabled = true;
                    }

                    //
                    // Fetch accounting data lists from printer
                    // Fetching the lists can take a long time; do not wait for it to finish
                    //
                    if (ConnectionStatus == PrinterConnectionStatus.Connected)
                    {
                        if (!token.IsCancellationRequested)
                        {
                            AccountingData.FetchUserListTaskController.Start();
                        }

                        if (!token.IsCancellationRequested)
                        {
                            AccountingData.FetchProjectListTaskController.Start();
                        }

                        if (!token.IsCancellationRequested)
                        {
                            AccountingData.FetchDepartmentListTaskController.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an unexpected exception the progress indicator is hidden. The window is
                // closed only when the exception handler's Show returns true.
                ShowProgress = false;
                if (MilatecExceptionHandler.Show(ex))
                {
                    CancelRequestAndCloseWindow();
                }
            }
            // Signalled at the end of every path, including after the catch, so a caller blocked
            // in GetPrinterData_Stop(true) is released.
            GetPrinterData_CompletedEvent.Set();
        }
        /// <summary>
        /// Adds i to the list only if it is positive and not already present, using a linear scan.
        /// The order of first appearance is kept.
        /// </summary>
        private void AddOid(ref List<int> list, int i)
        {
            if (i <= 0) { return; }
            foreach (int a in list)
            {
                if (i == a) { return; }
            }
            list.Add(i);
        }

        #endregion

        #region Pipe

        public void OnPipeClosedEvent(object sender, EventArgs args)
        {
            // Dispatcher.Invoke runs CloseWindow on the window's thread and blocks the thread that
            // raised the event until it finishes.
            this.Dispatcher.Invoke(() =>
            {
                CloseWindow();
            });
        }

        private void ClosePipe()
        {
            // The handler is detached before Close, so a closed event raised from here no longer
            // reaches OnPipeClosedEvent. Pipe is set to null, so a second call does nothing.
            if (Pipe != null)
            {
                Pipe.PipeClosedEvent -= new EventHandler<PipeEventArgs>(OnPipeClosedEvent);
                Pipe.Close();
                Pipe = null;
            }
        }

        #endregion

        #region Print Time

        /// <summary>
        /// Returns false when the pipe cannot connect within 5000 ms, when reading fails or throws,
        /// or when no message arrives. Once messages are in hand it returns true, even if
        /// processing them throws; that exception goes to the exception handler instead.
        /// </summary>
        public bool InitializePrintTime(StartupEventArgs startArgs)
        {
            Context = Contexts.PrintTime;

            //
            // Get the window in the foreground at the time that the PrintTime extension is called.
            //
            PriorForegroundWindowHandle = NativeMethods.GetForegroundWindow();
            string CaptionString = NativeMethodsWrappers.GetWindowText(PriorForegroundWindowHandle);

            //
            // Connect to the named pipe
            //
            string? PipeName = startArgs.Args[1];
            List<string> messages = new List<string>();
            try
            {
                Pipe = new ClientPipe(PipeName, ".");
                Pipe.PipeClosedEvent += new EventHandler<PipeEventArgs>(OnPipeClosedEvent);

                if (!Pipe.Connect(5000))
                {
                    return false;
                }

                // can take a while if we are sending large thumbnail images                                    
                bool Result = Pipe.ReadMessages(ref messages, 1000000);

                if (!Result)
                {
                    // error reading pipe
                    return false;
                }
            }
            catch (Exception ex)
            {
                // pipe could not connect
                return false;
            }

            // process client data
            try
            {
                // number of xml messages received
                if (messages.Count < 1)
                {
                    // error with pipe protocol
                    return false;
                }

                SettingsMap map = new SettingsMap();

                // first element is always proof-printer settings
                SettingsMapCompressor.RetrieveFromString(messages[0], map);
                printerConnection.RetrieveFromSettingsMap(map);
                UISettings.RetrieveFromSettingsMap(map);
                printSettings = new AllSettingsGroup();
                printSettings.RetrieveFromSettingsMap(map);
                printSettings.PageSizeSetting.ServerName = printerConnection.Server;

                PrintTimeDocumentName = map.GetString("DocumentName");
                PrintTimePrinterName = map.GetString("PrinterName");
                // PrintTimeJobUserName is the value ReplaceEnvironmentVariable uses for %USERNAME%
                // at print time.
                PrintTimeJobUserName = map.GetString("JobUserName");

                // following elements, if any, are templates
                userTemplateList = new UserTemplateList();
                // Template messages start at index 1 because index 0 holds the settings. Each one
                // is decoded into the same template object, marked not shared, and GetCopy's
                // result is added. With a single message the loop does not run.
                UserTemplate template = new UserTemplate();
                for (int i = 1; i < messages.Count; i++)
                {
                    // convert received message string into a template
                    SettingsMapCompressor.RetrieveFromString(messages[i], template);

                    template.IsShared = false;

                    userTemplateList.Add(template.GetCopy());
                }

                //
                // Read in any remaining user templates
                // that were presumably saved in the registry.
                //
                printerDriverData.Open(PrintTimePrinterName, PrinterDriverData.AccessType.Read);
                userTemplateList.RetreiveFromPrinterDriverData(printerDriverData.PrinterHandle);
                userTemplateList.HasRegistryWriteAccess = false;
                printerDriverData.Close();

                // A copy of the startup map is kept under the name "Startup settings", separate
                // from the map that fed the live settings above.
                startupSettingsMap = map.GetCopy();
                startupSettingsMap.Name = "Startup settings";
            }
            catch (Exception ex)
            {
                if (MilatecExceptionHandler.Show(ex))
                {
                    CancelRequestAndCloseWindow();
                }
            }

            return true;
        }

        #endregion
    }
}
