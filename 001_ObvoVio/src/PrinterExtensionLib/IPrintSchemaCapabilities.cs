/*
 * COM view of a printer's PrintCapabilities document. Features are found by key name, or by name
 * and namespace. It also gives the imageable page size, the allowed copy counts, and each
 * feature's options along with the one the print ticket selects.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("5A577640-501D-4927-BCD0-5EF57A7ED175")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaCapabilities : IPrintSchemaElement
    {
        /// <summary>
        /// COM interop does not place inherited members into a derived interface's vtable. So the
        /// IPrintSchemaElement members are declared again here, first, in the same order and with
        /// the same DispIds.
        /// </summary>
        [DispId(10001)]
        new object XmlNode { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }

        [DispId(10002)]
        new string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10003)]
        new string NamespaceUri { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Looks a feature up by a single key name instead of a name plus namespace pair.
        /// </summary>
        [DispId(10801)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrintSchemaFeature GetFeatureByKeyName([In] [MarshalAs(UnmanagedType.BStr)] string bstrKeyName);

        /// <summary>
        /// bstrNamespaceUri defaults to the Print Schema keywords namespace, so passing only a name
        /// finds a standard keyword feature.
        /// </summary>
        [DispId(10802)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrintSchemaFeature GetFeature(
          [In] [MarshalAs(UnmanagedType.BStr)] string bstrName,
          [In] [MarshalAs(UnmanagedType.BStr)] string bstrNamespaceUri = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords");

        [DispId(10803)]
        IPrintSchemaPageImageableSize PageImageableSize { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The lowest allowed copy count for the whole job; use it together with the maximum below
        /// to bound user input.
        /// </summary>
        [DispId(10804)]
        uint JobCopiesAllDocumentsMinValue { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10805)]
        uint JobCopiesAllDocumentsMaxValue { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Returns the option of pFeature that the print ticket has selected, not just any option
        /// the device supports.
        /// </summary>
        [DispId(10806)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrintSchemaOption GetSelectedOptionInPrintTicket([In] [MarshalAs(UnmanagedType.Interface)] IPrintSchemaFeature pFeature);

        /// <summary>
        /// Lists every option the capabilities offer for pFeature.
        /// </summary>
        [DispId(10807)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrintSchemaOptionCollection GetOptions([In] [MarshalAs(UnmanagedType.Interface)] IPrintSchemaFeature pFeature);
    }
}
