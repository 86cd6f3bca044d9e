/*
 * This delegate lets .NET code subscribe to IPrintSchemaAsyncOperationEvent.Completed, with the
 * same ticket and HRESULT arguments.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib.IPrintSchemaAsyncOperationEvent_CompletedEventHandler")]
    public delegate void IPrintSchemaAsyncOperationEvent_CompletedEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IPrintSchemaTicket pTicket, [In] [MarshalAs(UnmanagedType.Error)] int hrOperation);
}
