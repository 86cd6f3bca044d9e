/*
 * Defines the concrete print settings: fixed string lists for alignment, collation, mirror,
 * orientation, margin method and border removal, plus integer groups for color adjustments,
 * margins and page-size flags. Several settings ask the printer through SnmpDllCaller, mostly
 * using their DLL key, for what it supports: exit trays, media sources, color capability, quality
 * presets and the raw port version. Most of these answers are cached after the first request.
 * ColorModeSetting also reads the user setting from its AllSettingsGroup to restrict color and
 * monochrome, and quality presets load per-preset color shift tables on first validation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Controls;
using Milatec.Log;
using ObvoVio.Snmp;
using Localize = ObvoVio.PrinterExtension.Localize;

namespace ObvoVio.PrintSetting
{
    public class AlignmentSetting :
        StringListSetting
    {
        public AlignmentSetting() :
            base("Alignment")
        { }

        public override List<string> Options
        {
            get
            {
                // A new list is returned on each read, so callers can change it freely.
                return new List<string>
                {
                    "Default", "Left", "Center", "Right"
                };
            }
        }
    }

    public class CollationSetting :
        StringListSetting
    {
        public CollationSetting() :
            base("Collation")
        { }

    /// <summary>
    /// Cached for the life of the process: the first read asks the printer for its raw port
    /// version, and later reads reuse the answer.
    /// </summary>
    static bool? _UseSmartStacking = null;
        static bool UseSmartStacking
        {
            get
            {
                if (_UseSmartStacking == null)
                {
                    // Parsing uses the invariant culture, so a dot decimal works under any locale.
                    // A version above 1.2999, such as "1.3", turns smart stacking on. "1.2", a
                    // null version (which converts to 0) or a failed parse (which counts as 1)
                    // leaves it off.
                    _ = SnmpDllCaller.Call("Dorrelor.RawPortVersion", out string version);
                    double vd;
                    try
                    {
                        vd = Convert.ToDouble(version, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        vd = 1;
                    }
                    _UseSmartStacking = vd > 1.2999;
                }
                return (bool)_UseSmartStacking;
            }
        }

        public override List<string> Options
        {
            get
            {
                // Uses the invariant names; the localized labels come from
                // CollationInvariantStringList.
                List<string> options = new List<string>
                {
                    "On", "Reverse", "Off"
                };
            return options;
            }
        }

        /// <summary>
        /// Maps each invariant collation value to the string id for its label. Only the label for
        /// "On" changes, to the smart-stacking name when the port version allows it. The order here
        /// is Off, Reverse, On, which differs from the order in Options.
        /// </summary>
        public static List<KeyValuePair<string, Localize.StringIds.StringId>> CollationInvariantStringList
        {
            get
            {
                List<KeyValuePair<string, Localize.StringIds.StringId>> list =
                    new List<KeyValuePair<string, Localize.StringIds.StringId>>
                    {
                        new KeyValuePair<string,Localize.StringIds.StringId>("Off",Localize.StringIds.Generic_Off),
                        new KeyValuePair<string,Localize.StringIds.StringId>("Reverse",Localize.StringIds.Collation_Reverse_Name),
                    };
                if (UseSmartStacking)
                {
                    list.Add(new KeyValuePair<string,Localize.StringIds.StringId>("On",Localize.StringIds.Collation_SmartStacking_Name));
                }
                else
                {
                    list.Add(new KeyValuePair<string,Localize.StringIds.StringId>("On",Localize.StringIds.Generic_On));
                }
                return list;
            }
        }
    }

    /// <summary>
    /// Three shifts stored in slots 0, 1 and 2 (brightness, green-red, blue-yellow), all sharing
    /// one range.
    /// </summary>
    public class ColorAdjustmentsSetting :
        IntSetting
    {
        public ColorAdjustmentsSetting() :
            base("ColorAdjustments", 3)
        {
            Minimum = -60;
            Maximum = 60;
            Default = 0;
        }

        public int ColorBrightnessShift
        {
            get { return GetValue(0); }
            set { SetValue(0, value); }
        }

        public int GreenRedShift
        {
            get { return GetValue(1); }
            set { SetValue(1, value); }
        }

        public int BlueYellowShift
        {
            get { return GetValue(2); }
            set { SetValue(2, value); }
        }
    }

    public class MarginSizeSetting :
        IntSetting
    {
        public MarginSizeSetting() :
            base("MarginSize", 2)
        {
            Default = 0;
            Minimum = 0;
            // MaximumMargin is read when the setting is constructed, so a later change to that
            // static field affects only settings created afterwards.
            Maximum = MaximumMargin;
        }

        public int TopBottom
        {
            get { return GetValue(0); }
            set { SetValue(0, value); }
        }

        public int LeftRight
        {
            get { return GetValue(1); }
            set { SetValue(1, value); }
        }

        public static int MaximumMargin = 50800;
    }

    public class MarginMethodSetting :
        StringListSetting
    {
        public class Methods
        {
            public const string None = "None";
            public const string ShrinkImage = "ShrinkImage";
            public const string ClipImage = "ClipImage";
            public const string ExpandPage = "ExpandPage";
        }

        public MarginMethodSetting() :
            base("MarginMethod")
        { }

        /// <summary>
        /// Built once, and the same list instance is returned on every read, so a caller's changes
        /// to it persist.
        /// </summary>
        List<string> _options;
        public override List<string> Options
        {
            get
            {
                if (_options == null)
                {
                    _options = new List<string>
                    {
                        Methods.None, Methods.ShrinkImage, Methods.ClipImage, Methods.ExpandPage
                    };
                }
                return _options;
            }
        }
    }

    /// <summary>
    /// Offers color modes filtered by what the printer supports and what the current user may use.
    /// </summary>
    public class ColorModeSetting :
        StringListSetting
    {
        public ColorModeSetting() :
            base("ColorMode")
        { }

        public bool ColorIsAllowed
        {
            get
            {
                // The user setting is reached through the group, which must be an
                // AllSettingsGroup. Otherwise a dependency error is reported and the result
                // depends on printer capability alone.
                if (!(Group is AllSettingsGroup Group_))
                {
                    MilatecExceptionHandler.Show("Dependency Error");
                    return IsColorPrinter;
                }

                return IsColorPrinter && Group_.User.UserIsAllowedToUseColor;
            }
        }

        public bool MonoIsAllowed
        {
            get
            {
                if (!(Group is AllSettingsGroup Group_))
                {
                    MilatecExceptionHandler.Show("Dependency Error");
                    // Without a group to consult, monochrome is allowed.
                    return true;
                }

                return Group_.User.UserIsAllowedToUseMonochrome;
            }
        }

        public static readonly string NoneAvaliable = "NoneAvailable";

        static bool? _IsColorPrinter = null;
        public static bool IsColorPrinter
        {
            get
            {
                // Asked once per process. A value of 1 means color, and anything else means
                // monochrome, including the initial 0 if the call leaves Value unchanged.
                if (_IsColorPrinter == null)
                {
                    int Value = 0;
                    _ = SnmpDllCaller.Call("Dorrelor.IsColor", ref Value);
                    _IsColorPrinter = Value == 1;
                }
                return (bool)_IsColorPrinter;
            }
        }

        public override List<string> Options
        {
            get
            {
                // Built fresh on each read. Color needs a color printer and user permission, while
                // gray and black-white come together under monochrome permission. For example, a
                // monochrome printer with a user denied monochrome yields only "NoneAvailable".
                List<string> ListOption = new List<string>();

                if (IsColorPrinter && ColorIsAllowed)
                {
                    ListOption.Add("Color");
                }

                if (MonoIsAllowed)
                {
                    ListOption.Add("Gray");
                    ListOption.Add("BlackWhite");
                }

                if (ListOption.Count < 1)
                {
                    // The NoneAvaliable entry keeps the list non-empty for display, but IsValid
                    // and MakeValid both reject it.
                    ListOption.Add(NoneAvaliable);
                }

                return ListOption;
            }
        }

        public override bool IsValid()
        {
            bool isInList = IsInList && DisplaySetting != NoneAvaliable;
            return isInList;
        }

        public override bool MakeValid()
        {
            bool valid = IsInList && DisplaySetting != NoneAvaliable;
            if (valid)
            {
                return true;
            }
            List<string> options = Options;
            // Falls back to the first allowed option; if that is NoneAvaliable, the setting stays
            // invalid and false is returned.
            if (options.Count > 0 && DisplaySetting != options[0])
            {
                DisplaySetting = options[0];
            }
            valid = IsInList && DisplaySetting != NoneAvaliable;
            return valid;
        }
    }

    public class ExitTraySetting :
        StringListSetting
    {
        public ExitTraySetting() :
            base("ExitTray", "Dorrelor.ExitTray")
        { }

        List<string> _options;
        public override List<string> Options
        {
            get
            {
                // Fetched from the printer once and cached, and with an empty DllKey it stays
                // empty. Each raw value goes through NameFromValue, so different values can give
                // repeated names; for example, "0" and "9" both become "Default".
                if (_options == null)
                {
                    List<IndexedString> Values;
                    if (DllKey.Length > 0)
                    {
                        Values = SnmpDllCaller.GetIndexedList(DllKey, "Value");
                    }
                    else
                    {
                        Values = new List<IndexedString>();
                    }

                    _options = new List<string>();
                    foreach (var indexed_string in Values)
                    {
                        string item = NameFromValue(indexed_string.Str);
                        _options.Add(item);
                    }
                }
                return _options;
            }
        }

        public static string NameFromValue( string Value )
        {
            // Trims before matching, so " 2" still maps to "Rear", and any unrecognized value maps
            // to "Default". Value must not be null.
            switch(Value.Trim())
            {
                case "0":
                    return "Default";
                case "1":
                    return "Top";
                case "2":
                    return "Rear";
                case "3":
                    return "Front";
                case "4":
                    return "Below";
                default:
                    return "Default";
            }
        }
    }

    public class MediaSourceSetting :
        StringListSetting
    {
        public MediaSourceSetting() :
            base("MediaSource", "Dorrelor.Media.Current")
        { }

        List<string> _options;
        public override List<string> Options
        {
            get
            {
                if (_options == null)
                {
                    // "Default" always comes first, followed by Roll, ByPass and Cassette in that
                    // fixed order. Each is added at most once, when its type value ("6", "5" or
                    // "3") appears anywhere in IndexedOptions, whatever order the printer reports
                    // them in.
                    _options = new List<string> { "Default" };
                    foreach (IndexedString Record in IndexedOptions)
                    {
                        if (Record.Str.Equals("6"))
                        {
                            _options.Add("Roll");
                            break;
                        }
                    }
                    foreach (IndexedString Record in IndexedOptions)
                    {
                        if (Record.Str.Equals("5"))
                        {
                            _options.Add("ByPass");
                            break;
                        }
                    }
                    foreach (IndexedString Record in IndexedOptions)
                    {
                        if (Record.Str.Equals("3"))
                        {
                            _options.Add("Cassette");
                            break;
                        }
                    }
                }
                return _options;
            }
        }

        List<IndexedString> _indexedOptions;
        public List<IndexedString> IndexedOptions
        {
            get
            {
                if (_indexedOptions == null)
                {
                    // Cached after the first read. Without a DLL key, a single record of type "6"
                    // is used, which makes Options "Default" and "Roll".
                    if (DllKey.Length > 0)
                    {
                        _indexedOptions = SnmpDllCaller.GetIndexedList(DllKey, "Type");
                    }
                    else
                    {
                        _indexedOptions = new List<IndexedString> { new IndexedString("6", 0) };
                    }
                }
                return _indexedOptions;
            }
        }
    }

    public class MirrorSetting :
        StringListSetting
    {
        public MirrorSetting() :
            base("Mirror")
        { }

        public override List<string> Options
        {
            get
            {
                return new List<string> { "Off", "On" };
            }
        }
    }

    public class OrientationSetting :
        StringListSetting
    {
        public OrientationSetting() :
            base("Orientation")
        { }

        public override List<string> Options
        {
            get
            {
                List<string> options = new List<string>
                {
                    "Portrait", "Landscape", "ReversePortrait", "ReverseLandscape"
                };
                return options;
            }
        }
    }

    public class PageSizeFlagsSetting :
        IntSetting
    {

        public PageSizeFlagsSetting() : base("PageSizeFlags", 5)
        {
            // Five 0/1 slots: 0 UseInches, 1 ShowDimensionsInPageSizeList, 2 SourcesServer, 3
            // SourcesUserDefined, 4 SourcesAllPrinters.
            Minimum = 0;
            Maximum = 1;
            Default = 0;   // Must set a default

            // Slot 0 defaults to 1 (inches) only when the region of the UI culture reports
            // IsMetric false; the other slots keep the general default of 0.
            System.Globalization.CultureInfo UiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Globalization.RegionInfo CurrentRegion = new System.Globalization.RegionInfo(UiCulture.LCID);
            bool InMetric = CurrentRegion.IsMetric;
            SetDefault(0, InMetric ? 0 : 1);
        }

        public bool UseInches
        {
            get { return GetValue(0) == 1; }
            set { SetValue(0, value ? 1 : 0); }
        }

        public bool ShowDimensionsInPageSizeList
        {
            get { return GetValue(1) == 1; }
            set { SetValue(1, value ? 1 : 0); }
        }

        public bool SourcesServer
        {
            get { return GetValue(2) == 1; }
            set { SetValue(2, value ? 1 : 0); }
        }

        public bool SourcesUserDefined
        {
            get { return GetValue(3) == 1; }
            set { SetValue(3, value ? 1 : 0); }
        }

        public bool SourcesAllPrinters
        {
            get { return GetValue(4) == 1; }
            set { SetValue(4, value ? 1 : 0); }
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("\n\tPageSizeFlags: ");
            sb.AppendFormat("\n\t\t{0}: {1}", "UseInches", UseInches);
            sb.AppendFormat("\n\t\t{0}: {1}", "ShowDimensionsInPageSizeList", ShowDimensionsInPageSizeList);
            sb.AppendFormat("\n\t\t{0}: {1}", "SourcesServer", SourcesServer);
            sb.AppendFormat("\n\t\t{0}: {1}", "SourcesUserDefined", SourcesUserDefined);
            sb.AppendFormat("\n\t\t{0}: {1}", "SourcesAllPrinters", SourcesAllPrinters);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Quality presets come from the printer under the DLL key, and each preset has three color
    /// shifts held in parallel tables.
    /// </summary>
    public class QualityPresetSetting :
        StringListSetting
    {
        public QualityPresetSetting() :
            base("Quality", "Dorrelor.Presets.Quality")
        { }

        /// <summary>
        /// The shift tables are filled by the first IsValid after construction or ResetOptions, and
        /// then reused until ResetOptions clears this flag.
        /// </summary>
        bool ShiftDataIsAquired;
        readonly List<int> ColorBrightnessShiftData = new List<int>();
        readonly List<int> GreenRedShiftData = new List<int>();
        readonly List<int> BlueYellowShiftData = new List<int>();

        public override void ResetOptions()
        {
            ShiftDataIsAquired = false;
        }

        public override bool IsValid()
        {
            // The base result is taken before the tables are filled, so loading them never changes
            // the validity returned.
            bool returnValue = base.IsValid();
            if (!ShiftDataIsAquired)
            {
                AquireShiftData();
            }
            return returnValue;
        }

        private void AquireShiftData()
        {
            int value;
            string key;

            ColorBrightnessShiftData.Clear();
            GreenRedShiftData.Clear();
            BlueYellowShiftData.Clear();

            // Each table gets one entry per preset option, so table index i lines up with option
            // i.
            int optionsCount = IndexedOptions.Count;

            for (int i = 0; i < optionsCount; i++)
            {
                // Each key combines DllKey, the option index and the shift name, for example
                // "Dorrelor.Presets.Quality.2.ColorBrightnessShift". value is reset to 0 before
                // each call, so a call that does not write it records 0.
                value = 0;
                key = string.Format("{0}.{1}.ColorBrightnessShift", DllKey, i);
                _ = SnmpDllCaller.Call(key, ref value);
                ColorBrightnessShiftData.Add(value);
            }

            for (int i = 0; i < optionsCount; i++)
            {
                value = 0;
                key = string.Format("{0}.{1}.GreenRedShift", DllKey, i);
                _ = SnmpDllCaller.Call(key, ref value);
                GreenRedShiftData.Add(value);
            }

            for (int i = 0; i < optionsCount; i++)
            {
                value = 0;
                key = string.Format("{0}.{1}.BlueYellowShift", DllKey, i);
                _ = SnmpDllCaller.Call(key, ref value);
                BlueYellowShiftData.Add(value);
            }

            ShiftDataIsAquired = true;
        }

        public int ColorBrightnessShift
        {
            get
            {
                // Returns 0 when the selection is invalid or DllTableIndex falls outside the
                // table, for example an index of 5 against three fetched entries.
                if (!IsValid())
                {
                    return 0;
                }

                int tableIndex = DllTableIndex;
                if (tableIndex >= 0
                    && tableIndex < ColorBrightnessShiftData.Count
                    )
                {
                    return ColorBrightnessShiftData[tableIndex];
                }
                else
                {
                    return 0;
                }
            }
        }

        public int GreenRedShift
        {
            get
            {
                if (!IsValid())
                {
                    return 0;
                }

                int tableIndex = DllTableIndex;
                // Same bounds check as ColorBrightnessShift, against the green-red table.
                if (tableIndex >= 0
                    && tableIndex < GreenRedShiftData.Count
                    )
                {
                    return GreenRedShiftData[tableIndex];
                }
                else
                {
                    return 0;
                }
            }
        }

        public int BlueYellowShift
        {
            get
            {
                if (!IsValid())
                {
                    return 0;
                }

                int tableIndex = DllTableIndex;
                // Same bounds check, against the blue-yellow table.
                if (tableIndex >= 0
                    && tableIndex < BlueYellowShiftData.Count
                    )
                {
                    return BlueYellowShiftData[tableIndex];
                }
                else
                {
                    return 0;
                }
            }
        }
    }

    public class RemoveBorderSetting :
        StringListSetting
    {
        public RemoveBorderSetting() :
            base("RemoveBorder")
        { }

        public override List<string> Options
        {
            get
            {
                // A new list is returned on each read, like the other fixed lists here.
                return new List<string> { "Off", "TrailingEdge", "AllEdges" };
            }
        }
    }
}
