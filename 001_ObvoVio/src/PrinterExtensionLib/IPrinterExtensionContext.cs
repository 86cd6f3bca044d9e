/*
 * Bundles what a printer extension works with for one printer: its queue, its print ticket, and
 * two property bags, one for driver properties and one for user properties. Each of these is
 * fetched from COM as an interface.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeIdentifier]
    [Guid("39843BF2-C4D2-41FD-B4B2-AEDBEE5E1900")]
    [ComImport]
    public interface IPrinterExtensionContext
    {
        [DispId(11801)]
        PrinterQueue PrinterQueue { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(11802)]
        IPrintSchemaTicket PrintSchemaTicket { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(11803)]
        IPrinterPropertyBag DriverProperties { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(11804)]
        IPrinterPropertyBag UserProperties { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
