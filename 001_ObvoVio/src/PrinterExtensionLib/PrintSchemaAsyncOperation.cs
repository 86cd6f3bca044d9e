/*
 * Joins the operation's Start and Cancel methods with its Completed event, so one reference can
 * start, cancel and subscribe.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [CompilerGenerated]
    [Guid("143C8DCB-D37F-47F7-88E8-6B1D21F2C5F7")]
    [CoClass(typeof(object))]
    [TypeIdentifier]
    [ComImport]
    public interface PrintSchemaAsyncOperation : IPrintSchemaAsyncOperation, IPrintSchemaAsyncOperationEvent_Event
    {
    }
}
