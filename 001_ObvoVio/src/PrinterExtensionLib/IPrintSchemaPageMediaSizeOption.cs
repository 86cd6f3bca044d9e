/*
 * Extends the option contract for a page media size option, giving managed callers the paper's
 * width and height in microns alongside the general option data.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("68746729-F493-4830-A10F-69028774605D")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaPageMediaSizeOption : IPrintSchemaOption
    {
        /// <summary>
        /// The first eight members repeat IPrintSchemaOption in the same order and with the same
        /// dispatch ids, because a COM import interface does not take its base members' slots.
        /// WidthInMicrons and HeightInMicrons must stay after them.
        /// </summary>
        [DispId(10001)]
        new object XmlNode { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }

        [DispId(10002)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10003)]
        new string NamespaceUri { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10101)]
        string DisplayName { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10201)]
        new int Selected { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10202)]
        new tagPrintSchemaConstrainedSetting Constrained { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10203)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new object GetPropertyValue([In] [MarshalAs(UnmanagedType.BStr)] string bstrName, [In] [MarshalAs(UnmanagedType.BStr)] string bstrNamespaceUri);

        /// <summary>
        /// Unsigned microns: a width of 215900 means 215.9 mm.
        /// </summary>
        [DispId(10301)]
        uint WidthInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10302)]
        uint HeightInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
