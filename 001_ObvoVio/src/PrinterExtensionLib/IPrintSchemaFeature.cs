/*
 * A Print Schema feature. It exposes the currently selected option, which can also be set, and
 * whether one or many options may be chosen. It can look up one of its options by name and
 * namespace, and reports a display flag.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("EF189461-5D62-4626-8E57-FF83583C4826")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaFeature : IPrintSchemaDisplayableElement
    {
        /// <summary>
        /// All four ancestor members are repeated, in order, so the vtable slots line up for COM.
        /// </summary>
        [DispId(10001)]
        new object XmlNode { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }

        [DispId(10002)]
        new string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10003)]
        new string NamespaceUri { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10101)]
        new string DisplayName { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// SelectedOption has a setter, so assigning an option from this feature changes the
        /// selection in the underlying document.
        /// </summary>
        [DispId(10601)]
        IPrintSchemaOption SelectedOption {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get;
            [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set;
        }

        /// <summary>
        /// PickOne allows a single selected option, and PickMany allows several.
        /// </summary>
        [DispId(10602)]
        tagPrintSchemaSelectionType SelectionType { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// As in IPrintSchemaCapabilities.GetFeature, the namespace defaults to the Print Schema
        /// keywords namespace.
        /// </summary>
        [DispId(10603)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrintSchemaOption GetOption(
          [In] [MarshalAs(UnmanagedType.BStr)] string bstrName,
          [In] [MarshalAs(UnmanagedType.BStr)] string bstrNamespaceUri = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords");

        /// <summary>
        /// DisplayUI is an int, not a bool, so test it against zero.
        /// </summary>
        [DispId(10604)]
        int DisplayUI { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
