/*
 * Exposes a counted, indexable set of print schema options to managed code, which can walk it
 * either by enumeration or by reading Count and calling GetAt.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("BAECB0BD-A946-4771-BC30-E8B24F8D45C1")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaOptionCollection : IEnumerable
    {
        [DispId(10501)]
        uint Count { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10502)]
        IPrintSchemaOption GetAt([In] uint ulIndex);
    }
}
