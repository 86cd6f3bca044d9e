/*
 * Exposes IPrinterQueueEvent.OnBidiResponseReceived as a .NET event that can be attached with +=.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [ComEventInterface(typeof(IPrinterQueueEvent), typeof(IPrinterQueueEvent))]
    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib.IPrinterQueueEvent_Event")]
    [ComVisible(false)]
    public interface IPrinterQueueEvent_Event
    {
        event IPrinterQueueEvent_OnBidiResponseReceivedEventHandler OnBidiResponseReceived;
    }
}
