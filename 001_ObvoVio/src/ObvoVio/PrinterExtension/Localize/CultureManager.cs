using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace ObvoVio.PrinterExtension.Localize
{
    /// <summary>
    /// 
    /// CultureManager.Translate(defalutLanguageString);
    ///
    /// This method does a translation from the string to be displayed to a Culture.StringId value.
    /// The original string must match the string in the embedded string resource for the default language en.
    /// The translation lookup finds a matching string, then looks up the translation in the resource using the Culture.StringId value as a key.
    /// If no translation is found the supplied string is returned.
    /// 
    /// How to use cultures with the string localisation system.
    /// To set English (EN) language;
    /// CultureManager.Culture = "en";
    /// To set German (DE) language;
    /// CultureManager.Culture = "de";
    /// 
    /// NOTE:
    /// The Culture.Get(StringId.StringIdName) is the method to use for getting a localised string from code,
    /// it falls back to the default culture resource when the current culture has no value.
    /// </summary>
    public static class CultureManager
    {
        private const string ResourceNameBase = "ObvoVio.PrinterExtension.Localize.Strings_";

        /// <summary>
        /// Filter the cultures so that only cultures with embedded resources are in the list.
        /// This allows the culture to be switched at run time without missing string resources.
        /// </summary>
        public static void FilterCultures()
        {
            List<string> tempCultures = new List<string>();
            string[] resNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            foreach (string s in Cultures)
            {
                string match = ResourceNameBase + s + ".resources";
                foreach (string resName in resNames)
                {
                    if (match.Equals(resName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        ResourceManager nextRM = CreateResourceManager(s);
                        if (nextRM != null)
                        {
                            tempCultures.Add(s);
                        }
                    }
                }
            }
            Cultures = tempCultures;
            //Ensure that a native names correspond to the cultures.
            _NativeNames = null;
        }
        #region PublicProperties

        /// <summary>
        /// The name of the installed culture.
        /// </summary>
        static string _Culture = "";

        /// <summary>
        /// Set the current culture name (two character language, optionally + "-" + region, eg. en-GB).
        /// The best matching supported culture is installed, otherwise the default culture.
        /// </summary>
        public static string Culture
        {
            get { return _Culture; }
            set
            {
                try
                {
                    if (value == null) value = SystemCulture;
                    if (value.Length < 2) value = SystemCulture;

                    if (value == null) value = "";
                    if (Culture.Equals(value, StringComparison.InvariantCultureIgnoreCase)) return;
                    string language = value.Substring(0, 2);

                    List<string> matchCultures = new List<string>();

                    foreach (string c in Cultures)
                    {
                        //Application culture
                        if (c.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (InstallCulture(c))
                            {
                                return;
                            }
                        }
                        //A culture exists with the base language (eg. en-US)
                        if (c.Substring(0, 2).Equals(language, StringComparison.InvariantCultureIgnoreCase))
                        {
                            matchCultures.Add(c);
                        }
                    }

                    if (matchCultures.Count < 1)
                    {
                        InstallCulture(DefaultCulture);
                        return;
                    }

                    if (matchCultures.Count == 1)
                    {
                        if (InstallCulture(matchCultures[0])) return;
                        InstallCulture(DefaultCulture);
                    }

                    //Try short form "en"
                    foreach (string c in matchCultures)
                    {
                        if (c.Length == 2)
                        {
                            if (InstallCulture(c)) return;
                        }
                    }

                    string identicalCulture = language + "-" + language;

                    //Try identical form "en-en"
                    foreach (string c in matchCultures)
                    {
                        if (c.Equals(identicalCulture, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (InstallCulture(c)) return;
                        }
                    }

                    //Install first culturematch in list.
                    if (InstallCulture(matchCultures[0])) return;

                    InstallCulture(DefaultCulture);
                }
                catch (Exception)
                {
                }
            }
        }

        public static NumberFormatInfo NumberFormat
        {
            get
            {
                return CurrentCultureInfo.NumberFormat;
            }
        }

        /// <summary>
        /// Install a culture by setting resource manager and culture strings.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static bool InstallCulture(string culture)
        {
            ResourceManager newResourceManager = CreateResourceManager(culture);
            if (newResourceManager == null)
            {
                return false;
            }
            _ResourceManager = newResourceManager;
            _Culture = culture;
            
            CurrentCultureInfo = new System.Globalization.CultureInfo(_Culture);
            SystemCulture = Culture;
            return true;
        }

        /// <summary>
        /// International culture codes to be dynamically supported in the application.
        /// The en culture is the default, so there must be a string resource for this culture.
        /// </summary>
        public static List<string> Cultures = new List<string>()
        {
            "cs",//Czech
            "de",//German
            "el",//Greek
            "en",//English UK
            "en-GB",
            "es",//Spanish
            "es-US",
            "fi",//Finnish
            "fr",//French
            "fr-CA",//Canada
            "hu",//Hungarian
            "it",
            "ja",//Japanese
            "ko",
            "nl",//Dutch
            "pl",
            "pt",//Portugese
            "ro",//Romanian
            "ru",//Russian
            "sl",
            "th",//thai
            "tr",//Turkey
            "zh-CN",//Chinese Simplified PRC
            "zh-TW"//" Traditional Taiwan"
        };

        public static CultureInfo CurrentCultureInfo { get; private set; } = new CultureInfo("en");
        public static string SystemCulture
        {
            get
            {
                return Thread.CurrentThread.CurrentUICulture.Name;
            }
            set
            {
                try
                {
                    var cultureInfo = new CultureInfo(value);
                    Thread.CurrentThread.CurrentUICulture = cultureInfo;
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion PublicProperties

        #region Private

        static ResourceManager _ResourceManager = null;
        static bool _ResourceManagerDefaultErrorIsNotified = false;

        private static ResourceManager ResourceManager
        {
            get
            {
                if (_ResourceManager == null)
                {
                    Culture = SystemCulture;
                }
                if (_ResourceManager == null)
                {
                    Culture = DefaultCulture;
                }
                return _ResourceManager;
            }
            set
            {
                _ResourceManager = value;
            }
        }

        static ResourceManager _ResourceManagerDefault = null;

        private static ResourceManager ResourceManagerDefault
        {
            get
            {
                if (_ResourceManagerDefault == null)
                {
                    ResourceManager newResourceManagerDefault = CreateResourceManager(DefaultCulture);
                    if (newResourceManagerDefault == null)
                    {
                        if (!_ResourceManagerDefaultErrorIsNotified)
                        {
                            Exception ex1 = new Exception("Resource for default culture is not available: " + ResourceNameBase + DefaultCulture);
                            Milatec.Log.MilatecExceptionHandler.Show(ex1);
                            _ResourceManagerDefaultErrorIsNotified = true;
                        }
                    }
                    else
                    {
                        _ResourceManagerDefault = newResourceManagerDefault;
                    }
                }
                return _ResourceManagerDefault;
            }
        }

        /// <summary>
        /// Create a resource manager for a culture if it exists, otherwise return null
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        private static ResourceManager CreateResourceManager(string culture)
        {
            string resourceName = ResourceNameBase + culture;
            try
            {
                ResourceManager newResourceManager = new ResourceManager(resourceName, Assembly.GetExecutingAssembly());
                newResourceManager.GetString("test");
                return newResourceManager;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// If a value in the default culture has the same value, return the value in the current culture.
        /// If the value is not of type string or the value has no translation, return the defalut language string.
        /// If the supplied string is not in the embedded string resource the the translation will not occur, so a correct string must be supplied.
        /// </summary>
        /// <param name="defalutLanguageString"></param>
        /// <returns></returns>
        public static string Translate(object defalutLanguageString)
        {
            if (defalutLanguageString == null) return "";
            string defaultLanguageString = defalutLanguageString as string;
            if (defaultLanguageString != null)
            {
                try
                {
                    if (defaultLanguageString.Length < 1)
                    {
                        return defaultLanguageString;
                    }
                    foreach (StringIds.StringId stringId in StringIds.StringIdList)
                    {
                        string str = ResourceManagerDefault.GetString(stringId.Value);
                        if (str != null && str.Length > 0 && str.Equals(defaultLanguageString, StringComparison.InvariantCultureIgnoreCase))
                        {
                            str = ResourceManager.GetString(stringId.Value);
                            if (str != null && str.Length > 0)
                            {
                                return str;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return defalutLanguageString.ToString();
        }
        /// <summary>
        /// Get the translated string for the StringId value in the current culture.
        /// If that string does not exist, get the translated string for the StringId value in the default culture.
        /// If that fails then return an empty string.
        /// </summary>
        /// <param name="stringId"></param>
        /// <returns></returns>
        public static string Get(StringIds.StringId stringId, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            string resultstr = "";
            string logstr = "Localized string: " + Path.GetFileName(file) + " " + line  + " " + stringId.Value + " = ";
            try
            {
                if (ResourceManager == null)
                {
                    resultstr = "";
                }
                else
                {
                    resultstr = ResourceManager.GetString(stringId.Value);
                }             
                if (resultstr == null || resultstr.Length <= 0)
                {
                    AddUnique(logstr + "Not in resource " + Culture);
                    if (ResourceManagerDefault != null)
                    {
                        resultstr = ResourceManagerDefault.GetString(stringId.Value);
                        if (resultstr == null || resultstr.Length <= 0)
                        {
                            AddUnique(logstr + "Not in default culture resource en");                            
                        }
                        else
                        {
                            AddUnique(logstr + "Using default culture resource: " + resultstr);
                        }
                    }
                }
                else
                {
                    AddUnique(logstr + resultstr);                    
                }
            }
            catch(Exception ex)
            {
                AddUnique(logstr + ex.Message);
            }
            if (resultstr == null)
            {
                resultstr = "";
            }
            return resultstr;
        }
        
        public static void LogResources([CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            string[] resNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            foreach (string resName in resNames)
            {
            }
        }
        public static string LogCultureInfo(CultureInfo cultureInfo)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("\n\tName: {0}", cultureInfo.Name);
            sb.AppendFormat("\n\tEnglishName: {0}",cultureInfo.EnglishName);
            sb.AppendFormat("\n\tNativeName: {0}",cultureInfo.NativeName);
            sb.AppendFormat("\n\tDisplayName: {0}",cultureInfo.DisplayName);
            sb.AppendFormat("\n\tTwoLetterISOLanguageName: {0}",cultureInfo.TwoLetterISOLanguageName);
            sb.AppendFormat("\n\tThreeLetterISOLanguageName: {0}",cultureInfo.ThreeLetterISOLanguageName);
            sb.AppendFormat("\n\tThreeLetterWindowsLanguageName: {0}",cultureInfo.ThreeLetterWindowsLanguageName);
            sb.AppendFormat("\n\tNumberDecimalSeparator: {0}",cultureInfo.NumberFormat.NumberDecimalSeparator);
            return sb.ToString();
        }
        /// <summary>
        /// Checks whether a culture can be created, an exception is ignored.
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="file"></param>
        /// <param name="line"></param>
        /// <param name="method"></param>
        public static void LogCulture(string culture, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            try
            {
                CultureInfo cultureInfo = new CultureInfo(culture);
            }
            catch
            {
            }
        }

        #endregion
        #region NativeNameInterface

        /// <summary>
        /// The native name of the current culture, setting it installs the corresponding supported culture.
        /// </summary>
        public static string NativeName
        {
            get
            {
                return NativeNameFromSupportedCulture(Culture);
            }
            set
            {
                Culture = SupportedCultureFromNativeName(value);
            }
        }
        #endregion
        #region private

        private const string DefaultCulture = "en";
        /// <summary>
        /// Find the best matching culture in the Cultures list, otherwise the default culture.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static string FindSupportedCulture(string culture)
        {
            if (culture == null) culture = SystemCulture;
            if (culture.Length < 2) culture = SystemCulture;

            if (culture == null) return DefaultCulture;
            if (culture.Length < 2) return DefaultCulture;
            string language = culture.Substring(0, 2);

            List<string> matchCultures = new List<string>();

            foreach (string c in Cultures)
            {
                //Application culture
                if (c.Equals(culture, StringComparison.InvariantCultureIgnoreCase))
                {
                    return c;
                }
                //A culture exists with the base language (eg. en-US)
                if (c.Substring(0, 2).Equals(language, StringComparison.InvariantCultureIgnoreCase))
                {
                    matchCultures.Add(c);
                }
            }

            if (matchCultures.Count < 1)
            {
                return DefaultCulture;
            }

            if (matchCultures.Count == 1)
            {
                return matchCultures[0];
            }

            //Try short form "en"
            foreach (string c in matchCultures)
            {
                if (c.Length == 2)
                {
                    return c;
                }
            }
            string identicalCulture = language + "-" + language;

            //Try identical form "en-en"
            foreach (string c in matchCultures)
            {
                if (c.Equals(identicalCulture, StringComparison.InvariantCultureIgnoreCase))
                {
                    return c;
                }
            }

            //Install first culturematch in list.
            return matchCultures[0];
        }

        public static bool DoTesting = false;

        private static void AddUnique(string str)
        {
            if (DoTesting)
            {
                int index = LocalizedStrings.IndexOf(str);
                if (index < 0)
                {
                    LocalizedStrings.Add(str);
                }
            }
        }
        static readonly List<string> LocalizedStrings = new List<string>();

        /// <summary>
        /// Sorts the strings collected while testing.
        /// </summary>
        public static void LogLocalizedStrings()
        {
            LocalizedStrings.Sort();
            foreach (string str in LocalizedStrings)
            {
            }
        }
        private static string SystemNativeName(string ID)
        {
            try
            {
                CultureInfo cui = new CultureInfo(ID);
                return cui.NativeName;
            }
            catch (Exception)
            {
            }
            return "";
        }

        static List<string> _NativeNames = null;
        /// <summary>
        /// List of native names of the cultures, built on first use from the Cultures list.
        /// </summary>
        public static List<string> NativeNames
        {
            get
            {
                if (_NativeNames == null)
                {
                    _NativeNames = new List<string>();
                    foreach (string ID in Cultures)
                    {
                        string name = SystemNativeName(ID);
                        if (name.Length > 0) _NativeNames.Add(name);
                    }
                }
                return _NativeNames;
            }
        }

        public static string NativeNameFromSupportedCulture(string culture)
        {
            if (culture == null) return "";
            int index = CultureManager.Cultures.IndexOf(culture);
            if (index >= 0 && index < CultureManager.NativeNames.Count)
            {
                return CultureManager.NativeNames[index];
            }
            return "";
        }
        public static string SupportedCultureFromNativeName(string nativeName)
        {
            if (nativeName == null) return "";
            int index = CultureManager.NativeNames.IndexOf(nativeName);
            if (index >= 0 && index < CultureManager.Cultures.Count)
            {
                return CultureManager.Cultures[index];
            }
            return "";
        }
        #endregion
    }
}
