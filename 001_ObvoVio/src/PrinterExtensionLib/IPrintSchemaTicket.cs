/*
 * Gives managed code access to a print ticket. It finds features by key name or by name and
 * namespace, exposes the capabilities behind the ticket, and reads or sets the job-wide copy
 * count. ValidateAsync and CommitAsync hand back an asynchronous operation object through an out
 * parameter rather than a return value.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeIdentifier]
    [Guid("E480B861-4708-4E6D-A5B4-A2B4EEB9BAA4")]
    [ComImport]
    public interface IPrintSchemaTicket : IPrintSchemaElement
    {
        [DispId(10001)]
        object XmlNode { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IUnknown)] get; }

        [DispId(10002)]
        new string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10003)]
        new string NamespaceUri { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(11001)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrintSchemaFeature GetFeatureByKeyName([In] [MarshalAs(UnmanagedType.BStr)] string bstrKeyName);

        /// <summary>
        /// When the namespace argument is omitted, the C# caller supplies the default namespace
        /// shown here, so GetFeature with a bare name searches only that namespace.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11002)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrintSchemaFeature GetFeature(
          [In] [MarshalAs(UnmanagedType.BStr)] string bstrName,
          [In] [MarshalAs(UnmanagedType.BStr)] string bstrNamespaceUri = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords");

        [DispId(11003)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ValidateAsync([MarshalAs(UnmanagedType.Interface)] out PrintSchemaAsyncOperation ppAsyncOperation);

        /// <summary>
        /// The ticket to commit is passed in the first argument, and the pending operation is
        /// returned through the second.
        /// </summary>
        [DispId(11004)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CommitAsync(
          [In] [MarshalAs(UnmanagedType.Interface)] IPrintSchemaTicket pPrintTicketCommit,
          [MarshalAs(UnmanagedType.Interface)] out PrintSchemaAsyncOperation ppAsyncOperation);

        [DispId(11005)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void NotifyXmlChanged();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(11006)]
        IPrintSchemaCapabilities GetCapabilities();

        [DispId(11007)]
        uint JobCopiesAllDocuments {
            [MethodImpl(MethodImplOptions.InternalCall)] get;
            [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set;
        }
    }
}
