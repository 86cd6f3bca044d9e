/*
 * Holds the reason GUIDs compared with an event's ReasonId; App opens the preferences window only
 * for PrintPreferences.
 */
using System;

namespace ObvoVio.PrinterExtension.Lib.Types
{
    public static class PrinterExtensionReason
    {
        public static Guid PrintPreferences = new Guid(0xEC8F261F, 0x267C, 0x469F, 0xB5, 0xD6, 0x39, 0x33,
                                                                0x02, 0x3C, 0x29, 0xCC);
        public static Guid DriverEvent = new Guid(0x23BB1328, 0x63DE, 0x4293, 0x91, 0x5B, 0xA6, 0xA2, 0x3D, 0x92, 0x9A, 0xCB);
    }
}
