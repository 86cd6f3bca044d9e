/*
 * Holds a 64-bit value as two 32-bit halves; the full value is the high half shifted left by 32
 * bits plus the low half.
 */
namespace PrinterExtensionLib
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("91ce54ee-c67c-4b46-a4ff-99416f27a8bf", "PrinterExtensionLib._FILETIME")]
    public struct _FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }
}
