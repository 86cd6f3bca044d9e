/*
 * Defines the callback signature that receives a bidi response string together with an HRESULT
 * status for it.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib.IPrinterQueueEvent_OnBidiResponseReceivedEventHandler")]
    public delegate void IPrinterQueueEvent_OnBidiResponseReceivedEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string bstrResponse, [In] [MarshalAs(UnmanagedType.Error)] int hrStatus);
}
