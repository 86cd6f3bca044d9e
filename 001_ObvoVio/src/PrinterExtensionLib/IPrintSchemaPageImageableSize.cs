/*
 * Reports a page's imageable area as a print schema element: its width and height, its origin
 * offset and its full extent, each read through COM as an unsigned count of microns.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("7C85BF5E-DC7C-4F61-839B-4107E1C9B68E")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaPageImageableSize : IPrintSchemaElement
    {
        [DispId(10001)]
        new object XmlNode { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }

        [DispId(10002)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10003)]
        string NamespaceUri { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// All six sizes are unsigned microns, so 1 mm reads as 1000 and 210 mm reads as 210000;
        /// convert them before mixing them with other units.
        /// </summary>
        [DispId(10701)]
        uint ImageableSizeWidthInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10702)]
        uint ImageableSizeHeightInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10703)]
        uint OriginWidthInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10704)]
        uint OriginHeightInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10705)]
        uint ExtentWidthInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10706)]
        uint ExtentHeightInMicrons { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
