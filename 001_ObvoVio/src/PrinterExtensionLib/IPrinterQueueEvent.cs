/*
 * Dispatch COM sink for a printer queue. It receives the response string of a bidirectional
 * request together with its HRESULT.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("214685F6-7B78-4681-87E0-495F739273D1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface IPrinterQueueEvent
    {
        /// <summary>
        /// hrStatus is an HRESULT; when it is negative, bstrResponse should not be relied on.
        /// </summary>
        [DispId(11701)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBidiResponseReceived(
          [In] [MarshalAs(UnmanagedType.BStr)] string bstrResponse,
          [In] [MarshalAs(UnmanagedType.Error)] int hrStatus);
    }
}
