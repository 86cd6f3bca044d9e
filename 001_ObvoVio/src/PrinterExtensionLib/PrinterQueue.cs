/*
 * Joins IPrinterQueue with its bidirectional response event, so one reference gives both.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [CompilerGenerated]
    [Guid("3580A828-07FE-4B94-AC1A-757D9D2D3056")]
    [CoClass(typeof(object))]
    [TypeIdentifier]
    [ComImport]
    public interface PrinterQueue : IPrinterQueue, IPrinterQueueEvent_Event
    {
    }
}
