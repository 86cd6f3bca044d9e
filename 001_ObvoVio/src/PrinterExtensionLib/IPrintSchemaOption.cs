/*
 * Describes one selectable option of a print schema element to the runtime's COM interop layer. A
 * managed caller can read the option's XML node, name, namespace, display name, selection and
 * constraint state, and can look up named properties. Members are listed in vtable slot order, so
 * reordering one or inserting a new one would shift every later slot.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("66BB2F51-5844-4997-8D70-4B7CC221CF92")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaOption : IPrintSchemaDisplayableElement
    {
        [DispId(10001)]
        new object XmlNode { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }

        [DispId(10002)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10003)]
        string NamespaceUri { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10101)]
        string DisplayName { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10201)]
        int Selected { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10202)]
        tagPrintSchemaConstrainedSetting Constrained { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Looks up a property by name and namespace URI; the result comes back as an object
        /// marshaled from a COM interface pointer.
        /// </summary>
        [DispId(10203)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        object GetPropertyValue([In] [MarshalAs(UnmanagedType.BStr)] string bstrName, [In] [MarshalAs(UnmanagedType.BStr)] string bstrNamespaceUri);
    }
}
