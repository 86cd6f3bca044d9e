/*
 * Dispatch COM sink for an asynchronous Print Schema operation. Completed receives the resulting
 * ticket together with the operation's HRESULT.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("23ADBB16-0133-4906-B29A-1DCE1D026379")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaAsyncOperationEvent
    {
        /// <summary>
        /// hrOperation is marshalled as an HRESULT held in an int: zero or positive means success,
        /// and negative means failure.
        /// </summary>
        [DispId(11101)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Completed(
          [In] [MarshalAs(UnmanagedType.Interface)] IPrintSchemaTicket pTicket,
          [In] [MarshalAs(UnmanagedType.Error)] int hrOperation);
    }
}
