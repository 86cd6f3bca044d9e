/*
 * Tells whether a feature allows one selected option or several; the values are 0 and 1.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib.tagPrintSchemaSelectionType")]
    public enum tagPrintSchemaSelectionType
    {
        PrintSchemaSelectionType_PickOne,
        PrintSchemaSelectionType_PickMany
    }
}
