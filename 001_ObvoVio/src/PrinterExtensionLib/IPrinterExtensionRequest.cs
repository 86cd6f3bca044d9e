/*
 * Lets an extension finish a request taken from its event arguments, either by completing it or by
 * cancelling it with an HRESULT status and a log message string.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeIdentifier]
    [Guid("39843BF3-C4D2-41FD-B4B2-AEDBEE5E1900")]
    [ComImport]
    public interface IPrinterExtensionRequest
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11901)]
        void Cancel(
          [In] [MarshalAs(UnmanagedType.Error)] int hrStatus,
          [In] [MarshalAs(UnmanagedType.BStr)] string bstrLogMessage);

        [DispId(11902)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Complete();
    }
}
