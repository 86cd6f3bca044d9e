namespace ObvoVio.PrinterExtension {
    /// <summary>
    /// The units page sizes and margins are shown and typed in; the numbers are the unit
    /// arguments of PageSizeHelper.
    /// </summary>
    public enum PageSizeUnits {
        Millimeters = 0,
        Inches = 1
    }
}
