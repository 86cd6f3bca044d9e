/*
 * Wraps one IPrintSchemaTicket, held in a static field, so that callers can list, read and change
 * the selected option of a print schema feature by its key name. Initialize must run first; until
 * then the getters return empty results and the setters do nothing. Each call looks the feature up
 * again through GetFeatureByKeyName. Option lists come from the ticket's capabilities, not from
 * the ticket itself.
 */
namespace ObvoVio.PrintTicket
{
    using ObvoVio.PrinterExtension.Lib.Types;
    using System.Collections;
    using System.Collections.Generic;

    public static class PrintTicketFeatureHandler
    {
        /// <summary>
        /// Shared by all callers; each call to Initialize replaces it.
        /// </summary>
        private static IPrintSchemaTicket? PrintTicket = null;

        public static void Initialize(IPrintSchemaTicket printSchemaTicket)
        {
            PrintTicket = printSchemaTicket;
        }

        public static bool HasPrintTicket
        { 
            get 
            {
                return PrintTicket != null;
            }
        }

        /// <summary>
        /// Returns an empty list, not null, when there is no ticket, no such feature or no
        /// capabilities.
        /// </summary>
        public static IEnumerable<IPrintSchemaOption> Options(string featureName)
        {
            IEnumerable<IPrintSchemaOption>? options = null;
            if (HasPrintTicket)
            {
                IPrintSchemaFeature? feature = PrintTicketFeature(featureName);
                if (feature != null)
                {
                    IPrintSchemaCapabilities? capabilities = PrintTicket!.GetCapabilities();
                    if (capabilities != null)
                    {
                        options = capabilities.GetOptions(feature);
                    }
                }
            }
            if (options == null)
            {
                options = new List<IPrintSchemaOption>();
            }
            return options;
        }

        /// <summary>
        /// Get currently selected option name for one feature
        /// </summary>
        /// <param name="featureName">Name of the feature, such as "PageOutputColor"</param>
        /// <returns> current option name</returns>
        public static string GetSelectedOptionName(string featureName)
        {
            if (HasPrintTicket)
            {
                IPrintSchemaOption? option = GetSelectedOption(featureName);
                if (option != null)
                {
                    return option.Name;
                }
            }

            // An empty string covers three cases: no ticket, no such feature, or no selected
            // option.
            return "";
        }

        public static void SetSelectedOptionName(string featureName, string newOptionName)
        {
            if (!HasPrintTicket)
            {
                return;
            }
            if (newOptionName == null) 
            {
                return;
            }
            IEnumerable<IPrintSchemaOption>? options = Options(featureName);
            if (options != null)
            {
                foreach (IPrintSchemaOption option in options)
                {
                    // Matching is exact and case-sensitive; a name that is not among the feature's
                    // capability options leaves the selection unchanged.
                    if (option.Name.Equals(newOptionName)) 
                    {
                        SetSelectedOption(featureName, option);
                        return;
                    }
                }
            }
        }

        private static IPrintSchemaFeature? PrintTicketFeature(string featureName)
        {
            if (PrintTicket == null)
            {
                return null;
            }
            IPrintSchemaFeature? feature = PrintTicket.GetFeatureByKeyName(featureName);
            return feature;
        }

        private static IPrintSchemaOption? GetSelectedOption(string featureName)
        {
            IPrintSchemaFeature? feature = PrintTicketFeature(featureName);
            if (feature != null)
            {
                return feature.SelectedOption;
            }
            return null;
        }

        private static void SetSelectedOption(string featureName, IPrintSchemaOption option)
        {
            IPrintSchemaFeature? feature = PrintTicketFeature(featureName);
            if (feature != null)
            {
                feature.SelectedOption = option;
            }
        }

        public static void LogCapabilities()
        {
            if (PrintTicket == null)
            {
                return;
            }

            IPrintSchemaCapabilities? capabilities = PrintTicket.GetCapabilities();
            if (capabilities == null)
            {
                return;
            }
        }
    }
}
