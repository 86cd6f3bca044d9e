/*
 * Exposes both IPrinterExtensionEvent callbacks as .NET events, so handlers attach with += rather
 * than by implementing the dispatch sink.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [ComEventInterface(typeof(IPrinterExtensionEvent), typeof(IPrinterExtensionEvent))]
    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib.IPrinterExtensionEvent_Event")]
    [ComVisible(false)]
    public interface IPrinterExtensionEvent_Event
    {
        event IPrinterExtensionEvent_OnDriverEventEventHandler OnDriverEvent;

        event IPrinterExtensionEvent_OnPrinterQueuesEnumeratedEventHandler OnPrinterQueuesEnumerated;
    }
}
