/*
 * Names the three printer property bags: queue, driver and user properties.
 */
namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    /// <summary>
    /// Kinds of printer property bags.
    /// </summary>
    internal enum PrintPropertyBagType
    {
        QueueProperties,
        DriverProperties,
        UserProperties
    }
}
