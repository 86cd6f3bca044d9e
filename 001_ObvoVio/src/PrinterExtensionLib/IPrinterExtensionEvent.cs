/*
 * Dispatch COM sink for printer extension events. It receives driver events and the collection of
 * printer queue contexts once the queues have been enumerated.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("C093CB63-5EF5-4585-AF8E-4D5637487B57")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface IPrinterExtensionEvent
    {
        /// <summary>
        /// pEventArgs carries the details of one driver event.
        /// </summary>
        [DispId(12201)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnDriverEvent([In] [MarshalAs(UnmanagedType.Interface)] IPrinterExtensionEventArgs pEventArgs);

        /// <summary>
        /// Called with one context per printer queue that was enumerated.
        /// </summary>
        [DispId(12202)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPrinterQueuesEnumerated([In] [MarshalAs(UnmanagedType.Interface)] IPrinterExtensionContextCollection pContextCollection);
    }
}
