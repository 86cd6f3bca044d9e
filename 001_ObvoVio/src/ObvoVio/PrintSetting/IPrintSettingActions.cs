/*
 * Declares what a print setting offers: moving its values to and from a SettingsMap, checking and
 * making itself valid, installing, applying and saving templates, resetting its options, and the
 * PrintSettingsGroup it belongs to.
 */
using ObvoVio.DataMaps;

namespace ObvoVio.PrintSetting
{
    public interface IPrintSettingActions
    {

        void RetrieveFromSettingsMap(SettingsMap settingsMap);
        void SaveToSettingsMap(SettingsMap settingsMap);
        bool MakeValid();

        bool IsValid();

        void InstallTemplate(SettingsMap template);
        void ApplyTemplate();
        void SaveToTemplate(SettingsMap template);

        void ResetOptions();

        PrintSettingsGroup Group { get; set; }
    }
}
