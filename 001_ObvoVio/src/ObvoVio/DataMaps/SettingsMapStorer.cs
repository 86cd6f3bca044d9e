/*
 * Stores a SettingsMap as one string and reads it back, either from a named print ticket parameter
 * through PrintTicketStreamHandler or from a printer property bag, with SettingsMapCompressor
 * doing the conversion both ways. Retrieves clear the target map before reading, so reading
 * nothing leaves it empty. Saves write an empty string when no map is given or the string is too
 * long, which blanks out whatever was stored before.
 */
using Milatec.Log;
using ObvoVio.PrinterExtension.Lib.Types;
using ObvoVio.PrintTicket;
using System;

namespace ObvoVio.DataMaps
{
    public static class SettingsMapStorer
    {

        // .Net PropertyBag object will crash with strings longer than 2048 chars.
        private const int PropertyBagMaxStringLength = 2048; 


        public static bool RetrieveFromPrintTicket(string printTicketName, SettingsMap settingsMap)
        {
            // Clearing happens outside the try, so a null settingsMap throws to the caller instead
            // of returning false.
            settingsMap.Clear();
            try
            {
                string immutablePrinterString = PrintTicketStreamHandler.GetParametertValue(printTicketName);
                if (immutablePrinterString != null)
                {
                    // A stored string needs more than one non-blank character; null, empty or
                    // one-character values return false with the map left empty.
                    if (immutablePrinterString.Trim().Length > 1)
                    {
                        return SettingsMapCompressor.RetrieveFromString(immutablePrinterString, settingsMap);
                   }
                }
            }
            catch (Exception)
            {
                    // just proceed to return false.
            }

            return false;
        }

        public static bool SaveToPrintTicket(string printTicketName, SettingsMap settingsMap = null, bool CheckLength = true, bool overwriteValues = true)
        {
            try
            {
                bool success = true;
                string immutablePrinterString = "";
                if (settingsMap != null)
                {
                    success = SettingsMapCompressor.SaveToString(settingsMap, ref immutablePrinterString);
                }

                // With CheckLength false the limit is int.MaxValue, so a string of any length
                // reaches the print ticket.
                int allowableLength = int.MaxValue;
                if (CheckLength)
                {
                    allowableLength = DevModeMapChecker.GetAllowableStringLength(printTicketName);

                    if (immutablePrinterString.Length > allowableLength)
                    {
                        MilatecExceptionHandler.Show($"SettingsMap {printTicketName} length {immutablePrinterString.Length} exceeds allowable length.");
                        immutablePrinterString = "";
                        success = false;
                    }
                }

                // The write happens even after a failed length check, so an over-long map replaces
                // the stored value with an empty string and the method still returns false.
                if (!PrintTicketStreamHandler.SetParameterValue(printTicketName, immutablePrinterString))
                {
                    success = false;
                }

                return success;
            }
            catch (Exception ex)
            {
                // Exceptions are reported through the shared exception handler and end in false,
                // while both retrieve methods drop theirs silently.
                MilatecExceptionHandler.Show(ex);
            }

            return false; // Unable to save the transient string to the print ticket.
        }

        public static bool RetrieveFromPropertyBag(IPrinterPropertyBag propertyBag, string propertyName, SettingsMap settingsMap)
        {
            try
            {
                // Here Clear sits inside the try, so a null settingsMap is caught and gives false;
                // a null propertyBag also gives false, but only after the map has been cleared.
                settingsMap.Clear();
                if (propertyBag == null)
                    return false;

                string immutablePrinterString = propertyBag.GetString(propertyName);
                if (immutablePrinterString.Trim().Length > 1)
                {
                    return SettingsMapCompressor.RetrieveFromString(immutablePrinterString, settingsMap);
                }
            }

            catch (System.IO.FileNotFoundException)
            {
                // This is common with newer versions of the driver, and this exception gets called a lot, therefore,
                // don't post this to the log.
            }
            catch (Exception)
            {
                // Property bag not found?  Return the false below.
            }

            return false;
        }

        public static bool SaveToPropertyBag(IPrinterPropertyBag propertyBag, string propertyName, SettingsMap settingsMap = null)
        {
            if (propertyBag == null)
                return false;

            try
            {
                bool success = true;
                string immutablePrinterString = "";
                // A null map stores an empty string and returns true when the bag accepts it.
                if (settingsMap != null)
                {
                    success = SettingsMapCompressor.SaveToString(settingsMap, ref immutablePrinterString);
                }

                // .Net PropertyBag object will crash with strings longer than 2048 chars, so such strings are not stored.
                if (immutablePrinterString.Length > PropertyBagMaxStringLength)
                {
                    MilatecExceptionHandler.Show($"SettingsMap {propertyName} length {immutablePrinterString.Length} exceeds allowable length.");
                    immutablePrinterString = "";
                    success = false;
                }


                propertyBag.SetString(propertyName, immutablePrinterString);
                return success;
            }
            catch (Exception)
            {
                // Any exception, including one thrown by the bag, gives false without being
                // reported.
                return false;
            }
        }

    }
}
