/*
 * Base COM interface of every Print Schema element: its underlying XML node, its name and its
 * namespace URI.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("724C1646-E64B-4BBF-8EB4-D45E4FD580DA")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaElement
    {
        /// <summary>
        /// XmlNode comes back as a plain IUnknown object, so callers must cast it to the interface
        /// they expect.
        /// </summary>
        [DispId(10001)]
        object XmlNode { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }

        [DispId(10002)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10003)]
        string NamespaceUri { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
