/*
 * Defines the callback signature for a driver event, which receives that event's arguments as a
 * COM interface.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib.IPrinterExtensionEvent_OnDriverEventEventHandler")]
    public delegate void IPrinterExtensionEvent_OnDriverEventEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IPrinterExtensionEventArgs pEventArgs);
}
