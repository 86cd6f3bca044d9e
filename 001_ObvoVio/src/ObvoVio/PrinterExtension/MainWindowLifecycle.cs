/*
 * Backs the printer companion window: it makes itself the binding source, builds a rounded title
 * bar, and on load applies the saved culture and window geometry before laying out the tiles. Once
 * the first frame renders, it pins the window's z-order and starts fetching printer data. Printer
 * searches run on a background task whose cancellation source is shared with the cancel-and-close
 * path. That path suspends SNMP work, stops accounting, cancels the search and waits on a
 * completed event. Resize handlers switch the tile and status layouts between rows and columns
 * based on the aspect ratio.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Threading;
using Milatec.Controls;
using Milatec.Log;
using ObvoVio.Snmp;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension.Windows;
using ObvoVio.PrinterInfo;
using ObvoVio.PrinterExtension.Localize;
using ObvoVio.Accounting;
using ObvoVio.Pipe;
using ObvoVio.PrinterExtension.Helpers;
using System.Net.NetworkInformation;
using System.Media;

namespace ObvoVio.PrinterExtension
{
    public partial class MainWindow : Window, INotifyPropertyChanged, IDisposable
    {
        private readonly DataMaps.PrintTicketNamesMap printTicketNamesMap = new DataMaps.PrintTicketNamesMap();

        /// <summary>
        /// Each search replaces this source after cancelling the previous one, and the
        /// cancel-and-close path reads the same field, so both always act on the newest search.
        /// </summary>
        private CancellationTokenSource? GetPrinterData_CancelSource;

        /// <summary>
        /// Field initializers cannot reference instance members, so this handler only forwards the
        /// command text and the sending test window to QueryDll.
        /// </summary>
        private readonly EventHandler<Windows.DevelopmentTestWindow.CommandArgs> CommandReceived = (sender, EventArgs) =>
            QueryDll(EventArgs.Command, sender as Windows.DevelopmentTestWindow);

        private readonly string DorrelorDefaultPrinterDummyIpAddress = "Contoso Default Printer (SNMP disabled)";

        /// <summary>
        /// Created signaled, so a cancel-and-close request made before any fetch has started
        /// returns from its wait at once instead of timing out.
        /// </summary>
        public readonly ManualResetEvent GetPrinterData_CompletedEvent = new(true);

        private ClientPipe Pipe;
        /// <summary>
        /// Static, so every window instance shares it; only PrintTime keeps the window topmost
        /// after the first render.
        /// </summary>
        public static Contexts Context;

        public readonly WindowRoundedStyle.TitleBar TitleBar;

        private string PrintTimeDocumentName = "";
        private string PrintTimePrinterName = "";
        private string PrintTimeJobUserName = "";

        private readonly SettingsMap printTicketSettingsMap = new SettingsMap();
        private readonly SettingsMap propertyBagSettingsMap = new SettingsMap();

        private readonly WindowsPrinterInfo windowsPrinterInfo = new WindowsPrinterInfo();

        public PrinterDriverData printerDriverData = new PrinterDriverData();

        public PrinterConnection_SettingsCollection printerConnection = new PrinterConnection_SettingsCollection();
        public UserInterface_SettingsCollection UISettings = new UserInterface_SettingsCollection();

        private readonly LanvaTra printerProperties = new LanvaTra();

        private nint PriorForegroundWindowHandle = IntPtr.Zero;

        private enum HRESULT
        {
            S_OK = 0,
            S_FALSE = 0x0001,
            S_PT_NO_CONFLICT = 0x00040001,
            E_INVALIDARG = -2147024809, // 0x80070057
            E_OUTOFMEMORY = -2147024882, // 0x8007000E
            ERROR_NOT_FOUND = -2147023728,
            E_HANDLE = -2147024890 // 0x80070006
        };

        // constructor
        public MainWindow()
        {
            // Set before InitializeComponent so that bindings created while the XAML loads resolve
            // against this window's own properties.
            this.DataContext = this;

            InitializeComponent();

            TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick)
            {
                TitleFontFamily = new FontFamily("Verdana"),
                TitleAlignment = HorizontalAlignment.Center,
                TitleFontSize = 16.0d,
                TitleFontWeight = FontWeights.Normal,
                TitleLogoIsVisible = true,
            };

            // The settings gear is wired after construction because the title bar constructor
            // takes only the close handler.
            TitleBar.SetTitleBarSettingsButtonClick(OnAppSettingsGearClick);
        }

        private void OnInitialized(object sender, EventArgs e)
        {
            // Ensure window floats above all other windows
            this.Topmost = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            CultureManager.LogResources();
            // The culture is applied before UpdateDisplay so the first display pass already uses
            // localized text.
            CultureManager.Culture = UISettings.Culture;

            ConnectionStatus = PrinterConnectionStatus.None;

            this.Topmost = true;    // do not let key dialog recede behind primary window

            // Saved geometry is applied only when both dimensions exceed 1, so unset or zero
            // settings leave the XAML size; the helper call below then adjusts the result to the
            // display.
            if (UISettings.WindowWidth > 1 && UISettings.WindowHeight > 1)
            {
                this.Top = UISettings.WindowTop;
                this.Left = UISettings.WindowLeft;

                this.Width = UISettings.WindowWidth;
                this.Height = UISettings.WindowHeight;
            }

            // Position Window
            LayoutHelpers.ResizeAndCenterWindowInDisplay(this);
            AddAllTilesToGrid();
            UpdateDisplay();
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            WindowInteropHelper window = new(this);
            IntPtr windowHandle = window.Handle;
            // A window handle exists only once the window is shown, which is why this runs here;
            // the handle is sent to the DLL as lowercase hexadecimal inside the command string.
            SnmpDllCaller.Call("WindowNoPinToTaskBar." + windowHandle.ToString("x"));
            NativeMethods.SetWindowPosFlags flags = NativeMethods.SetWindowPosFlags.IgnoreMove | NativeMethods.SetWindowPosFlags.IgnoreResize;
            // A handle of -1 is HWND_TOPMOST, and with the move and resize flags only the z-order
            // changes; the return value is discarded.
            _ = NativeMethods.SetWindowPos(windowHandle, new IntPtr(-1), 0, 0, 0, 0, flags);        // topmost

            TitleBar.CloseButtonIsCancel = false;

            if (Context != Contexts.PrintTime)
                this.Topmost = false;

            // Data fetching starts only after rendering, so the window is visible while the first
            // request runs.
            GetPrinterData_Start();
        }

        private void OnTileGridResize(object sender, SizeChangedEventArgs e)
        {
            double TileGridWidth;
            double TileGridHeight;
            double TilesPerRow;
            try
            {
                int TileCount = TileGrid.Children.Count; // e.g. 6

                TileGridWidth = TileGrid.ActualWidth; // e.g. 600
                TileGridHeight = TileGrid.ActualHeight; // e.g. 200

                // Taller grids give more rows. Example: 8 tiles in a 400 by 300 grid gives 0.75 *
                // 1.7 * 8 = 10.2; its square root is 3.19, which rounds to 3 rows.
                TilesPerRow = (TileGridHeight / TileGridWidth) * 1.7 * TileCount; // two columns -- 2/2 -- for 6 tiles
                TilesPerRow = Math.Sqrt(TilesPerRow); //  1.714
                TilesPerRow = Math.Round(TilesPerRow); // 2

                // A zero width makes the ratio infinite, which this guard also catches, leaving
                // Rows unchanged.
                if (TilesPerRow > 100)      // something wrong inside TileGrid XAML that these functions can't fix
                    return;
            }
            catch (Exception ex)
            {
                if (MilatecExceptionHandler.Show(ex))
                    CancelRequestAndCloseWindow();
                return;
            }

            int NewRowsCount = (int)TilesPerRow;
            TileGrid.Rows = NewRowsCount;
        }

        private void OnStatusRowSizeChange(object sender, SizeChangedEventArgs e)
        {
            // on startup, StatusRowSize does not initially fire, so Status pane does not resize until some other element is resized
            double squareness = StatusRowGrid.ActualWidth / StatusRowGrid.ActualHeight;
            // Below a 3.5 width-to-height ratio the three panes stack vertically. Example: 800 by
            // 100 has ratio 8, so they sit in one row and each gets 110 * 8 / 3 ≈ 293 wide.
            if (squareness < 3.5)
            {
                StatusRowGrid.Rows = 3;
                StatusRowGrid.Columns = 1;
                squareness *= 3;
            }
            else
            {
                StatusRowGrid.Rows = 1;
                StatusRowGrid.Columns = 3;
                squareness /= 3;
            }

            double BaseWidth = 110;
            PrinterStatusGrid.Width = BaseWidth * squareness;
            MediaLevelsGrid.Width = BaseWidth * squareness;
            TonerLevelsGrid.Width = BaseWidth * squareness;
        }

        private void OnFinalRowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The development buttons appear only when the setting allows them and they take less
            // than a third of the main grid's width.
            if (DevelopmentViewBox.ActualWidth < 0.33 * MainGrid.ActualWidth && UISettings.ShowDevelopmentTestButtons)
                DevelopmentViewBox.Visibility = Visibility.Visible;
            else
                DevelopmentViewBox.Visibility = Visibility.Collapsed;
        }

        // ShowProgress
        ////////////////

        private bool _ShowProgress = false;
        public bool ShowProgress
        {
            get { return _ShowProgress; }
            set
            {
                try
                {
                    // Returning on an unchanged value avoids restarting the progress ring
                    // animation.
                    if (value == _ShowProgress)
                        return;
                    _ShowProgress = value;

                    if (value)
                    {
                        ProgressGrid.Visibility = Visibility.Visible;
                        ProgressRingControl.Run = true;
                    }
                    else
                    {
                        ProgressRingControl.Run = false;
                        ProgressGrid.Visibility = Visibility.Hidden;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are reported here and not thrown, so callers that toggle progress
                    // from catch blocks cannot fail a second time.
                    MilatecExceptionHandler.Show(ex);
                }
            }
        }

        #region IDisposable members
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Only the managed disposables are released when disposing is true; the finalizer
                // path just marks the object disposed.
                Pipe?.Close();

                if (GetPrinterData_CancelSource != null)
                    GetPrinterData_CancelSource.Dispose();

                if (GetPrinterData_CompletedEvent != null)
                    GetPrinterData_CompletedEvent.Dispose();


                if (printerDriverData != null)
                    printerDriverData.Dispose();

            }

            disposed = true;
        }

        ~MainWindow()
        {
            Dispose(false);
        }

        #endregion IDisposable members

        private void OnActivated(object sender, EventArgs e)
        {
        }

        public void OnMainWindowMouseUpWarning(object sender, MouseButtonEventArgs e)
        {
            // The warning sound plays only when the template mode is not normal.
            if (TemplateMode.IsNormal)      // normal mode does not play a warning sound
                return;

            SystemSounds.Asterisk.Play();
        }

        async private void AsyncGetPrinterList()
        {
            ConnectionStatus = PrinterConnectionStatus.Searching;
            ShowProgress = true;

            try
            {
                int returnCode;

                // Any earlier search is cancelled first; exceptions from cancelling an old source
                // are ignored.
                try { GetPrinterData_CancelSource?.Cancel(); } catch (Exception _) { }      // cancel any prior
                GetPrinterData_CancelSource = new CancellationTokenSource();

                // This needs to be restarted before search
                SnmpDllCaller.Call("Restart");

                // The token only stops the task from starting; once SearchForPrinters is running
                // it is not interrupted.
                Task<int> t = new(() => SearchForPrinters(), GetPrinterData_CancelSource.Token);
                t.Start();
                returnCode = await t;
                // After the await the code runs on the dispatcher thread again, so it can update
                // the progress grid and call SelectPrinter.
                ShowProgress = false;
                ConnectionStatus = PrinterConnectionStatus.None;
                SelectPrinter();
            }
            catch (Exception ex)
            {
                // The status and progress are reset on failure too, so the window does not stay in
                // the Searching state, and the error is shown.
                ShowProgress = false;
                ConnectionStatus = PrinterConnectionStatus.None;
                MilatecExceptionHandler.Show(ex);
            }
        }


        private int SearchForPrinters()
        {
            // Runs on the background task and searches with the configured SNMP community.
            return SnmpDllCaller.SearchForPrinters(printerConnection.SnmpCommunity);
        }

        async private void CancelRequestAndCloseWindow(bool Wait = true)
        {
            // The wait runs on a separate task so the dispatcher thread stays responsive; it gives
            // up after 15000 ms whether or not the event was signaled.
            async Task WaitForEvent()
            {
                Task t = new(() =>
                {
                    try
                    {
                        GetPrinterData_CompletedEvent.WaitOne(15000);
                    }
                    catch
                    {
                    }
                });
                t.Start();
                await t;
            }

            // Cancelled before the wait below, which is only for the printer fetch.
            if (printerExtensionEventArgs != null)
                printerExtensionEventArgs.Request.Cancel(1, "User canceled the operation");

            try
            {
                // The Suspend call is queued on the dispatcher at Send priority, ahead of ordinary
                // queued work.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, (Action)(() =>
                {
                    SnmpDllCaller.Call("Suspend");
                }));
                Accounting.AccountingData.StopBackgroundAccountingTasks();

                try
                {
                    GetPrinterData_CancelSource?.Cancel();
                }
                catch (Exception ex)
                {
                }

                // With Wait false, the method cancels the search and returns without waiting for
                // it to finish.
                if (Wait)
                    await WaitForEvent();
            }
            catch (Exception ex) { }

            ShowProgress = false;

            CloseWindow();
        }

        /// <summary>
        /// Pairs a printer's IP address with its description, and neither value starts as null.
        /// </summary>
        private class PrinterListItem
        {
            public string IpAddress { get; set; } = "";
            public string Description { get; set; } = "";

            public PrinterListItem(string ipAddress, string description)
            {
                this.IpAddress = ipAddress;
                this.Description = description;
            }
        }

        public enum PrinterConnectionStatus
        {
            None,
            NoConnection,
            SnmpDisabled,
            Connecting,
            Waking,
            RetrievingData,
            Connected,
            Searching
        }

        public enum Contexts
        {
            Normal,
            PrintTime,
            StandAlone
        }

        /// <summary>
        /// Makes GridView columns re-fit their content as each item is prepared.
        /// </summary>
        private class AutoSizedGridView : GridView
        {
            protected override void PrepareItem(ListViewItem item)
            {
                foreach (GridViewColumn col in Columns)
                {
                    // A column already set to NaN is first given its current actual width, so the
                    // following NaN assignment is a real change that makes the column measure
                    // itself again.
                    if (double.IsNaN(col.Width))
                    {
                        col.Width = col.ActualWidth;
                    }

                    col.Width = double.NaN;
                }

                base.PrepareItem(item);
            }
        }
    }
}
