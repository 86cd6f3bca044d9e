/*
 * Lists the levels that an option's Constrained property can report. With no explicit values, they
 * run from 0 for None through 3 for Device.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib.tagPrintSchemaConstrainedSetting")]
    public enum tagPrintSchemaConstrainedSetting
    {
        PrintSchemaConstrainedSetting_None,
        PrintSchemaConstrainedSetting_PrintTicket,
        PrintSchemaConstrainedSetting_Admin,
        PrintSchemaConstrainedSetting_Device
    }
}
