namespace PrinterExtensionLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass is created from CLSID_PrinterExtensionManager, 331B60DA-9E90-4DD0-9C84-EAC4E659B61F.
    /// </summary>
    [CompilerGenerated]
    [Guid("93C6EB8C-B001-4355-9629-8E8A1B3F8E77")]
    [CoClass(typeof(object))]
    [TypeIdentifier]
    [ComImport]
    public interface PrinterExtensionManager : IPrinterExtensionManager, IPrinterExtensionEvent_Event
    {
    }
}
