/*
 * Exposes the COM source interface IPrintSchemaAsyncOperationEvent as a .NET event, so handlers
 * attach with += instead of implementing the sink themselves.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [ComEventInterface(typeof(IPrintSchemaAsyncOperationEvent), typeof(IPrintSchemaAsyncOperationEvent))]
    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib.IPrintSchemaAsyncOperationEvent_Event")]
    [ComVisible(false)]
    public interface IPrintSchemaAsyncOperationEvent_Event
    {
        event IPrintSchemaAsyncOperationEvent_CompletedEventHandler Completed;
    }
}
