/*
 * The binding source of LocExtension: its indexer gives the installer string of that name in the
 * current UI culture.
 */
using System.Globalization;
using TalleVio.Properties;

namespace TalleVio
{
    public class TranslationSource
    {
        public static TranslationSource Instance { get; } = new TranslationSource();

        public string this[string key]
        {
            get { return Resources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture); }
        }
    }
}
