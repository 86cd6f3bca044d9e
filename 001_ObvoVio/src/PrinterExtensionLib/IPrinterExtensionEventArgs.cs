/*
 * Carries the data of one printer extension event. It has the same queue, ticket and property bags
 * as a context, plus the bidi notification text, two reason ids, the request to complete or
 * cancel, the source application, and the window modality and parent handle.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("39843BF4-C4D2-41FD-B4B2-AEDBEE5E1900")]
    [ComImport]
    [TypeIdentifier]
    public interface IPrinterExtensionEventArgs : IPrinterExtensionContext
    {
        /// <summary>
        /// The four context members are repeated with the same dispatch ids and in the same order
        /// as in IPrinterExtensionContext, since a COM import interface keeps no slots from its
        /// base. The event-specific members follow from 12001 on.
        /// </summary>
        [DispId(11801)]
        new PrinterQueue PrinterQueue { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(11802)]
        new IPrintSchemaTicket PrintSchemaTicket { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(11803)]
        new IPrinterPropertyBag DriverProperties { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(11804)]
        new IPrinterPropertyBag UserProperties { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(12001)]
        string BidiNotification { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(12002)]
        Guid ReasonId { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(12003)]
        IPrinterExtensionRequest Request { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(12004)]
        string SourceApplication { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(12005)]
        Guid DetailedReasonId { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(12006)]
        int WindowModal { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(12007)]
        IntPtr WindowParent { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
