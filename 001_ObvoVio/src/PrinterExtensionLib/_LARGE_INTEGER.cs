/*
 * Holds a signed 64-bit offset in one field with eight-byte packing; RemoteSeek uses it for the
 * move distance.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib._LARGE_INTEGER")]
    public struct _LARGE_INTEGER
    {
        public long QuadPart;
    }
}
