/*
 * Creates the COM PrinterExtensionManager and delivers each of its driver events, wrapped as
 * Adapters.PrinterExtensionEventArgs, to OnDriverEvent. EnableEvents registers this process for
 * the events of one printer driver; DisableEvents ends that.
 */
using System;
using System.Runtime.InteropServices;
using ComPrinterExtensionManager = PrinterExtensionLib.PrinterExtensionManager;

namespace ObvoVio.PrinterExtension.Lib.Manager
{
    public class PrinterExtensionManager
    {
        private static readonly Guid CLSID_PrinterExtensionManager = new Guid("331B60DA-9E90-4DD0-9C84-EAC4E659B61F");

        private readonly ComPrinterExtensionManager _manager;

        public event EventHandler<Adapters.PrinterExtensionEventArgs> OnDriverEvent;

        public PrinterExtensionManager()
        {
            _manager = (ComPrinterExtensionManager)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_PrinterExtensionManager));
            new ComAwareEventInfo(typeof(PrinterExtensionLib.IPrinterExtensionEvent_Event), "OnDriverEvent")
                .AddEventHandler(_manager, new PrinterExtensionLib.IPrinterExtensionEvent_OnDriverEventEventHandler(DriverEvent));
        }

        public void EnableEvents(Guid printerDriverId)
        {
            _manager.EnableEvents(printerDriverId);
        }

        public void DisableEvents()
        {
            _manager.DisableEvents();
        }

        private void DriverEvent(PrinterExtensionLib.IPrinterExtensionEventArgs eventArgs)
        {
            OnDriverEvent?.Invoke(this, new Adapters.PrinterExtensionEventArgs(eventArgs));
        }
    }
}
