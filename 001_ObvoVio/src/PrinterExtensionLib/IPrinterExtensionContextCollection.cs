/*
 * Holds the printer extension contexts that are passed to the queues-enumerated callback; callers
 * can walk it by enumeration or by using Count with GetAt.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeIdentifier]
    [Guid("FB476970-9BAB-4861-811E-3E98B0C5ADDF")]
    [ComImport]
    public interface IPrinterExtensionContextCollection : IEnumerable
    {
        [DispId(12101)]
        uint Count { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(12102)]
        IPrinterExtensionContext GetAt([In] uint ulIndex);
    }
}
