/*
 * COM interface of an asynchronous Print Schema operation. Start begins the operation and Cancel
 * stops it. The result is reported through the Completed event of IPrintSchemaAsyncOperationEvent.
 */
namespace PrinterExtensionLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("143C8DCB-D37F-47F7-88E8-6B1D21F2C5F7")]
    [TypeIdentifier]
    [ComImport]
    public interface IPrintSchemaAsyncOperation
    {
        [DispId(10901)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Start();

        [DispId(10902)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Cancel();
    }
}
