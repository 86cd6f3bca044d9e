/*
 * IUnknown-based COM byte stream with read and write calls. The number of bytes actually moved
 * comes back in pcbRead or pcbWritten.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The GUID is the standard ISequentialStream interface id, so any COM stream can be cast to
    /// this interface.
    /// </summary>
    [ComImport]
    [Guid("0c733a30-2a1c-11ce-ade5-00aa0044773a")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface ISequentialStream
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteRead(out byte pv, [In] uint cb, out uint pcbRead);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteWrite([In] ref byte pv, [In] uint cb, out uint pcbWritten);
    }
}
