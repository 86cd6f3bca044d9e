/*
 * IUnknown-only COM interface that turns printer extension events on for one driver and off again.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("93C6EB8C-B001-4355-9629-8E8A1B3F8E77")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    [ComImport]
    public interface IPrinterExtensionManager
    {
        /// <summary>
        /// Events are enabled for the driver identified by printerDriverId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void EnableEvents([In] Guid printerDriverId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void DisableEvents();
    }
}
