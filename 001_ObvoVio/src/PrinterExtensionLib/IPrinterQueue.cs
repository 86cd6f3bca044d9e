/*
 * Represents one printer queue: its native handle and name, a call that sends a bidi query string,
 * and a call that returns the queue's printer property bag.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("3580A828-07FE-4B94-AC1A-757D9D2D3056")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrinterQueue
    {
        [DispId(11601)]
        IntPtr Handle { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(11602)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(11603)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SendBidiQuery([In] [MarshalAs(UnmanagedType.BStr)] string bstrBidiQuery);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11604)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrinterPropertyBag GetProperties();
    }
}
