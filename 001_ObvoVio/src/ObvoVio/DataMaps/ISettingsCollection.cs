/*
 * Declares load, save and MakeValid steps for settings kept in a SettingsMap.
 */
using ObvoVio.DataMaps;

namespace ObvoVio.DataMaps
{
    public interface ISettingsCollection
    {
        void RetrieveFromSettingsMap(SettingsMap settingsMap);
        void SaveToSettingsMap(SettingsMap settingsMap);
        void MakeValid();
    }
}
