/*
 * Starts the app in one of three modes chosen by the first command-line argument and, in driver
 * mode, opens the print-preferences window for each printer event. Stand-alone and print-time
 * modes show a MainWindow modally and shut down when it closes. Driver mode creates one
 * PrinterExtensionManager, subscribes OnDriverEvent and keeps running to receive events. On exit,
 * the request of the last received event is completed, and the subscription and event delivery are
 * torn down.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using ObvoVio.PrinterExtension.Lib.Adapters;
using ObvoVio.PrinterExtension.Lib.Manager;
using ObvoVio.PrinterExtension.Lib.Types;

namespace ObvoVio.PrinterExtension
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Holds only the most recent event; Application_Exit completes that event's request, so
        /// requests from earlier events are not completed there.
        /// </summary>
        private static PrinterExtensionEventArgs printerExtensionEventArgs;

        private const string PrinterDriverID = "{9B2AA015-C486-49AA-8E88-AAA34781EDA3}";
        private static PrinterExtensionManager manager;

        private static void OnDriverEvent(object sender, PrinterExtensionEventArgs eventArgs)
        {
            printerExtensionEventArgs = eventArgs;
            // A null eventArgs is treated as a modal print-preferences request, so the non-modal
            // branch, which dereferences eventArgs, is only reached with real arguments.
            Guid reasonId = eventArgs != null ? eventArgs.ReasonId : PrinterExtensionReason.PrintPreferences;
            bool windowModal = eventArgs != null ? eventArgs.WindowModal : true;

            // launch print preferences
            if (reasonId.Equals(PrinterExtensionReason.PrintPreferences))
            {
                MainWindow myWindow = new MainWindow();
                myWindow.InitializeNormal(eventArgs);

                if (windowModal)
                    myWindow.ShowDialog();
                else
                {
                    WindowInteropHelper windowHelper = new WindowInteropHelper(myWindow);
                    // Making the caller's native window the owner keeps this window above it,
                    // while Show lets the handler return without blocking.
                    windowHelper.Owner = eventArgs.WindowParent;

                    myWindow.Show();
                    NativeMethods.FlashWindow(windowHelper.Handle);
                }
            }
        }

        /// <summary>
        /// Only e.Args[0] is examined, and each marker matches as a substring anywhere in it. The
        /// checks run in order, so StandAlone wins over PrintTime if both appear. Any exception
        /// during startup shuts the app down.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // called without args - exit
                if (e.Args.GetLength(0) == 0)
                {
                    Shutdown();
                    return;
                }
                // called with "<stand alone>" as arg - we ignore parent window and show window
                // used for e.g. debugging outside of print preferences
                else if (e.Args[0].Contains("<StandAlone>"))
                {
                    bool createdNew;
                    // The named mutex is owned from creation and allows one stand-alone instance
                    // at a time; a second instance sees createdNew false and exits.
                    var mutex = new Mutex(true, "ObvoVioV4-PrintPreferences-StandAlone", out createdNew);
                    if (!createdNew)
                    {
                        // bail out
                        Shutdown();
                        return;
                    }

                    MainWindow myWindow = new MainWindow();

                    ShutdownMode = ShutdownMode.OnMainWindowClose;
                    MainWindow = myWindow;
                    myWindow.InitializeStandAlone();
                    // ShowDialog blocks until the window closes; only then is the mutex released
                    // and the app shut down.
                    myWindow.ShowDialog();

                    mutex.ReleaseMutex();
                    Shutdown();
                    return;
                }
                // called with "<PrintTime>" - we just popup and PrintTime function and exit
                else if (e.Args[0].Contains("<PrintTime>"))
                {
                    MainWindow myWindow = new MainWindow();
                    // The window is shown only when InitializePrintTime returns true; either way
                    // the app shuts down afterwards.
                    if(myWindow.InitializePrintTime(e))
                        myWindow.ShowDialog();
                    Shutdown();
                    return;
                }
                // called with printer driver guid - driver event
                else if (e.Args[0].Contains(PrinterDriverID))
                {
                    // A second driver-GUID startup in the same process does not create another
                    // manager.
                    if (manager != null)
                        return;

                    manager = new PrinterExtensionManager();
                    manager.OnDriverEvent += new EventHandler<PrinterExtensionEventArgs>(OnDriverEvent);

                    // Events are enabled only after the handler is attached, so the handler is in
                    // place before the driver identified by PrinterDriverID can deliver anything.
                    manager.EnableEvents(Guid.Parse(PrinterDriverID));
                }
                // called with unknown arg - exit
                else
                {
                    Shutdown();
                    return;
                }
            }
            catch (Exception)
            {
                Shutdown();
                return;
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (manager == null)
                return;

            if(printerExtensionEventArgs != null)
                printerExtensionEventArgs.Request.Complete();


            // A new delegate over the same static method compares equal to the one added, so this
            // line removes the subscription.
            manager.OnDriverEvent -= new EventHandler<PrinterExtensionEventArgs>(OnDriverEvent);
            manager.DisableEvents();
            manager = null;
        }
    }
}
