/*
 * Holds user interface preferences (the culture name, five flags and the window rectangle) and
 * copies them to and from a SettingsMap. The culture is a plain string entry. The flags are slots
 * 0 to 4 of UIFlags, and the window values are slots 0 to 3 of WindowPosition. Retrieving ends
 * with MakeValid, which replaces the culture with the value CultureManager.FindSupportedCulture
 * returns for it; saving writes the values unchanged.
 */
using System;
using System.Text;
using System.Windows.Controls;
using ObvoVio.PrinterExtension.Localize;

namespace ObvoVio.DataMaps
{
    public class UserInterface_SettingsCollection : ISettingsCollection
    {
        // --------------------------------------------------------------------------------

        public string Culture = "en";

        public bool IncludePrinterXmlInFileOutput = false;
        public bool DoPrintTimePreview = false;
        public bool ShowMoreSettings = false;
        public bool MaintainDriverPreferences = false;
        public bool ShowDevelopmentTestButtons = false;

        /// <summary>
        /// Window rectangle in numeric form, all 0 until a stored WindowPosition is read; slot 0 is
        /// top, 1 left, 2 width and 3 height.
        /// </summary>
        public int WindowTop = 0;
        public int WindowLeft = 0;
        public int WindowWidth = 0;
        public int WindowHeight = 0;

        /// <summary>
        /// Entry names shared by retrieve and save; the slot numbers used with them must match in
        /// both methods.
        /// </summary>
        private readonly string UIFlags_DataName = "UIFlags";
        private readonly string WindowPosition_DataName = "WindowPosition";

        // --------------------------------------------------------------------------------

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("UI Settings: ");
            sb.AppendFormat("\n\t{0}: {1}", "UICulture", Culture);
            sb.AppendFormat("\n\t{0}: {1}", "IncludePrinterXmlInFileOutput", IncludePrinterXmlInFileOutput);
            sb.AppendFormat("\n\t{0}: {1}", "DoPrintTimePreview", DoPrintTimePreview);
            sb.AppendFormat("\n\t{0}: {1}", "ShowMoreSettings", ShowMoreSettings);
            sb.AppendFormat("\n\t{0}: {1}", "MaintainDriverPreferences", MaintainDriverPreferences);
            sb.AppendFormat("\n\t{0}: {1}", "ShowDevelopmentTestButtons", ShowDevelopmentTestButtons);
            sb.AppendFormat("\n\t{0}: {1}", "WindowTop", WindowTop);
            sb.AppendFormat("\n\t{0}: {1}", "WindowLeft", WindowLeft);
            sb.AppendFormat("\n\t{0}: {1}", "WindowWidth", WindowWidth);
            sb.AppendFormat("\n\t{0}: {1}", "WindowHeight", WindowHeight);

            return sb.ToString();
        }

        // --------------------------------------------------------------------------------

        public void RetrieveFromSettingsMap(SettingsMap settingsMap)
        {
            // Assigned without a success check; MakeValid below then passes the result through
            // CultureManager.
            Culture = settingsMap.GetString("UICulture");

            bool Value;
            // Each flag is replaced only when its slot is found, so a missing slot keeps the
            // current value, false by default.
            if (settingsMap.GetBool(UIFlags_DataName, 0, out Value)) { IncludePrinterXmlInFileOutput = Value; }
            if (settingsMap.GetBool(UIFlags_DataName, 1, out Value)) { DoPrintTimePreview = Value; }
            if (settingsMap.GetBool(UIFlags_DataName, 2, out Value)) { ShowMoreSettings = Value; }
            if (settingsMap.GetBool(UIFlags_DataName, 3, out Value)) { MaintainDriverPreferences = Value; }
            if (settingsMap.GetBool(UIFlags_DataName, 4, out Value)) { ShowDevelopmentTestButtons = Value; }

            int intValue;
            // The same rule holds for the window values: a missing slot leaves the earlier number
            // in place.
            if (settingsMap.GetInt(WindowPosition_DataName, 0, out intValue)) { WindowTop = intValue; }
            if (settingsMap.GetInt(WindowPosition_DataName, 1, out intValue)) { WindowLeft = intValue; }
            if (settingsMap.GetInt(WindowPosition_DataName, 2, out intValue)) { WindowWidth = intValue; }
            if (settingsMap.GetInt(WindowPosition_DataName, 3, out intValue)) { WindowHeight = intValue; }

            MakeValid();
        }

        /// <summary>
        /// Writes every field unconditionally, so a later retrieve finds all five flag slots and
        /// all four window slots present.
        /// </summary>
        public void SaveToSettingsMap(SettingsMap settingsMap)
        {
            settingsMap.SetString("UICulture", Culture);

            settingsMap.SetBool(UIFlags_DataName, 0, IncludePrinterXmlInFileOutput);
            settingsMap.SetBool(UIFlags_DataName, 1, DoPrintTimePreview);
            settingsMap.SetBool(UIFlags_DataName, 2, ShowMoreSettings);
            settingsMap.SetBool(UIFlags_DataName, 3, MaintainDriverPreferences);
            settingsMap.SetBool(UIFlags_DataName, 4, ShowDevelopmentTestButtons);

            settingsMap.SetInt(WindowPosition_DataName, 0, WindowTop);
            settingsMap.SetInt(WindowPosition_DataName, 1, WindowLeft);
            settingsMap.SetInt(WindowPosition_DataName, 2, WindowWidth);
            settingsMap.SetInt(WindowPosition_DataName, 3, WindowHeight);
        }

        // --------------------------------------------------------------------------------

        public void MakeValid()
        {
            var original = Culture;

            Culture = CultureManager.FindSupportedCulture(Culture);

            Culture.Equals(original, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
