/*
 * COM property bag of a printer. Named values can be read and written as booleans, 32-bit
 * integers, strings, raw bytes, or through read and write streams.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("FEA77364-DF95-4A23-A905-019B79A8E481")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrinterPropertyBag
    {
        /// <summary>
        /// The boolean is returned as an int, so treat nonzero as true.
        /// </summary>
        [DispId(11401)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetBool([In] [MarshalAs(UnmanagedType.BStr)] string bstrName);

        /// <summary>
        /// bValue is an int as well, so pass 0 or 1.
        /// </summary>
        [DispId(11402)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetBool([In] [MarshalAs(UnmanagedType.BStr)] string bstrName, [In] int bValue);

        [DispId(11403)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetInt32([In] [MarshalAs(UnmanagedType.BStr)] string bstrName);

        [DispId(11404)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetInt32([In] [MarshalAs(UnmanagedType.BStr)] string bstrName, [In] int nValue);

        [DispId(11405)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetString([In] [MarshalAs(UnmanagedType.BStr)] string bstrName);

        [DispId(11406)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetString([In] [MarshalAs(UnmanagedType.BStr)] string bstrName, [In] [MarshalAs(UnmanagedType.BStr)] string bstrValue);

        /// <summary>
        /// The value comes back as a byte count and a pointer to unmanaged memory, which must be
        /// copied, for example with Marshal.Copy, before use.
        /// </summary>
        [DispId(11407)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetBytes([In] [MarshalAs(UnmanagedType.BStr)] string bstrName, out uint pcbValue, out IntPtr ppValue);

        /// <summary>
        /// SizeParamIndex = 1 makes the marshaller take the array length from cbValue. For example,
        /// cbValue 4 sends four bytes of pValue, so it must not exceed pValue.Length.
        /// </summary>
        [DispId(11408)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetBytes([In] [MarshalAs(UnmanagedType.BStr)] string bstrName, [In] uint cbValue, [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pValue);

        /// <summary>
        /// Returns a stream for reading the named value, which suits values too large for GetBytes.
        /// </summary>
        [DispId(11409)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStream GetReadStream([In] [MarshalAs(UnmanagedType.BStr)] string bstrName);

        /// <summary>
        /// Returns a stream for writing the named value.
        /// </summary>
        [DispId(11410)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStream GetWriteStream([In] [MarshalAs(UnmanagedType.BStr)] string bstrName);
    }
}
