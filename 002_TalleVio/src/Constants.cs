/*
 * Holds process-wide static values that are computed once, when Constants is first touched. They
 * cover the assembly identity, driver and INF names, the x64 printer driver directory, matching
 * driver store folders, temp and log paths, and the form names handed to form deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;

namespace TalleVio
{
    internal class Constants
    {
        public Constants(){}
        #region Common Strings and Items.
        /// <summary>
        /// Static initializers run in textual order, so these buffers, ExecutingAssemblyName and
        /// DriverInfName must stay above the fields that read them, or those fields see null. An
        /// exception in any initializer makes every later use of Constants, logging included, throw
        /// TypeInitializationException.
        /// </summary>
        private static uint cbNeeded = 0;
        private static StringBuilder driverDirx64 = new StringBuilder(1024);

        public readonly static string ApplicationTitle = "Contoso System K: Universal Windows Printer Driver Installation v." + Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        public static readonly Assembly ExecutingAssembly = Assembly.GetExecutingAssembly();
        public static readonly string ExecutingAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
        public static readonly string DriverName = "DORRELOR System K V4";
        public static readonly string DriverInfName = "ObvoVio.inf";
        /// <summary>
        /// Scans System32\DriverStore\FileRepository once, at load, for folder names containing the
        /// lowercased DriverInfName. Contains is case-sensitive, so only folders whose names hold
        /// that lowercase form match.
        /// </summary>
        public static readonly List<string> DriverStoreInfPaths = (from x in Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\DriverStore\FileRepository") where x.Contains(DriverInfName.ToLower()) select x).ToList();
        public static readonly string DriverDirectory = NativeMethods.GetPrinterDriverDirectory(null, "Windows x64", 1, driverDirx64, 1024, ref cbNeeded).ToString();
        public static readonly string TempPath = Path.GetTempPath();
        /// <summary>
        /// LogFile ends in ".Log", which WriteLogEntry relies on when it inserts the rotation
        /// timestamp before the last dot.
        /// </summary>
        public static readonly string LogFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ExecutingAssemblyName + @"\" + ExecutingAssemblyName + ".Log";
        /// <summary>
        /// Used to remove USER created custom forms from the printer queues.
        /// </summary>
        public static readonly List<string> PrinterForms = new List<string>()
        {
            "ANSI_A 8.5x11",
            "ANSI_B 11x17",
            "ANSI_C 17x22",
            "ANSI_D 22x34",
            "ANSI_E 34x44",
            "ARCH_A 9x12",
            "ARCH_B 12x18",
            "ARCH_C 18x24",
            "ARCH_D 24x36",
            "ARCH_E 36x48",
            "ARCH_E1 30x42",
            "ISO_A0 841x1189",
            "ISO_A1 594x841",
            "ISO_A2 420x594",
            "ISO_A3 297x420",
            "ISO_A4 210x297",
            "ISO_B1 707x1000",
            "ISO_B2 500x707",
            "CHN_A0 880x1230",
            "CHN_A1 620x880",
            "CHN_A2 440x620",
            "CHN_A3 310x440",
            "CHN_A4 220x310",
            "JIS_B1 728x1030",
            "JIS_B2 515x728",
            "JIS_B3 364x515",
            "JIS_B4 257x364"
        };
        #endregion
    }
}
