/*
 * Holds one printer setting as text and keeps two copies of it: CurrentSetting, which is loaded
 * from and saved to a SettingsMap, and UserTemplateSetting, which is edited while a user template
 * is shown. DisplaySetting chooses between the two from TemplateMode and the print-time context.
 * The derived classes read and write through DisplaySetting, so the same validation code works on
 * whichever copy is active. A typical order is RetrieveFromSettingsMap to load, InstallTemplate to
 * stage template values, ApplyTemplate to copy them into CurrentSetting, then SaveToSettingsMap.
 * StringSetting adds length limits, StringListSetting limits values to an option list, and
 * IntSetting and DoubleSetting store numbers as text and clamp them.
 */
#pragma warning disable IDE0066 // Convert switch statement to expression
namespace ObvoVio.PrintSetting
{
    using ObvoVio.DataMaps;
    using ObvoVio.PrinterExtension;
    using ObvoVio.Snmp;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// A print setting is a string setting that refers to a specific setting on the printer
    /// There is a printer item name in the DataNames list, and the current stored value for that item.
    /// In user template mode, the values may be reset when they switch to a new template.
    /// </summary>
    public abstract class PrintSetting : IPrintSettingActions
    {
        /// <summary>
        /// Backing reference for Group; the Group getter does not hand this object back but its own
        /// Group.
        /// </summary>
        private PrintSettingsGroup? _Group = null;

        /// <summary>
        /// Has an effect only while MainWindow.Context is PrintTime; see ExcludeFromUserTemplate.
        /// </summary>
        public bool ExcludeFromUserTemplateAtPrintTime = false;

        protected PrintSetting(string dataName)
        {
            DataName = dataName;
        }

        public string DataName { get; private set; }
        public int DataIndex { get { return DataNamesMap.DataIndex(DataName); } }

        /// <summary>
        /// Reading returns the Group of the assigned group, so a value read back is not the value
        /// that was set; it is null when nothing has been assigned.
        /// </summary>
        public PrintSettingsGroup? Group
        {
            get
            {
                if (_Group == null)
                { return null; }
                return _Group.Group;
            }
            set
            {
                _Group = value;
            }
            }

        /// <summary>
        /// Value loaded from and saved to a SettingsMap; it stays empty until
        /// RetrieveFromSettingsMap finds the key.
        /// </summary>
        public string CurrentSetting = "";
        /// <summary>
        /// Value shown and edited while a template is displayed; InstallTemplate fills it and
        /// ApplyTemplate copies it to CurrentSetting.
        /// </summary>
        public string UserTemplateSetting = "";

        // External user interface calls this
        // Reads and writes the value the user sees: the template value while a template is shown
        public virtual string DisplaySetting
        {
            get
            {
                // An excluded setting shows its real value even in template mode.
                if (ExcludeFromUserTemplate)
                { return CurrentSetting; }

                if (TemplateMode.IsShow)
                {
                    return UserTemplateSetting;
                }
                return CurrentSetting;
            }
            set
            {
                // Writes go to the same copy that the getter reads under the same conditions, so a
                // read right after a write returns the written text.
                if (!ExcludeFromUserTemplate && TemplateMode.IsShow)
                { UserTemplateSetting = value; }
                else
                { CurrentSetting = value; }
            }
        }

        /// <summary>
        /// True only while the print-time context is active and ExcludeFromUserTemplateAtPrintTime
        /// is set; in every other context the setting takes part in templates.
        /// </summary>
        public bool ExcludeFromUserTemplate
        {
            get
            {
                if (MainWindow.Context == MainWindow.Contexts.PrintTime)
                {
                    if (ExcludeFromUserTemplateAtPrintTime)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// This changes UserTemplateSetting to match the stored and remembered user value.
        /// The stored values does not change - to save the modified values the user must press the "Store" button
        /// </summary>
        public virtual void InstallTemplate(SettingsMap? template)
        {
            // Copied first so that a null template, an excluded setting, or a template without
            // this DataName leaves the staged value equal to the current one.
            UserTemplateSetting = CurrentSetting;
 
            if (template == null) 
            { 
                return; 
            }

            if (ExcludeFromUserTemplate)
            {
                return;
            }

            string tempor;
            // The staged value is replaced only when the template has a key for this DataName.
            if (template.GetString(DataName, out tempor))
            {
                UserTemplateSetting = tempor;
            }
        }

        /// <summary>
        /// This changes the CurrentSetting to the template setting
        /// The stored values does not change
        /// </summary>
        public virtual void ApplyTemplate()
        {
            if (ExcludeFromUserTemplate)
            {
                return;
            }
            // Overwrites the loaded value, but nothing reaches a SettingsMap until
            // SaveToSettingsMap is called.
            CurrentSetting = UserTemplateSetting;
        }

        public virtual void SaveToTemplate(SettingsMap? template)
        {
            if (template == null) 
            { 
                return; 
            }
            // Saves CurrentSetting, not the staged template value, so call ApplyTemplate first if
            // template edits should be saved.
            template.SetString(DataName, CurrentSetting);
        }

        public virtual void RetrieveFromSettingsMap(SettingsMap? settingsMap)
        {
            if (settingsMap == null)
            {
                return;
            }
            string tempor;
            if (settingsMap.GetString(DataName, out tempor))
            {
                // Both copies are set, so a template shown afterwards starts from the loaded
                // value; a missing key clears both copies to "" instead of keeping earlier values.
                CurrentSetting = tempor;
                UserTemplateSetting = tempor;
                return;
            }

            // Couldn't get string for this dataName
            CurrentSetting = "";
            UserTemplateSetting = "";
        }

        public virtual void SaveToSettingsMap(SettingsMap? settingsMap)
        {
            if (settingsMap == null)
            { 
                return;
            }
            settingsMap.SetString(DataName, CurrentSetting);
        }

        public override string ToString()
        {
            // Example: DataName Copies at index 3 showing 2 gives Copies [3]: "2".
            return $"{DataName} [{DataIndex}]: \"{DisplaySetting}\"";
        }

        // Override this in derived classes to reset options
        // Used for items that can have different options depending on the selected printer
        public virtual void ResetOptions()
        {
            // Do nothing
            // Override this in derived classes
            return;
        }

        /// <summary>
        /// Derived classes correct DisplaySetting in place and return whether it now passes
        /// IsValid.
        /// </summary>
        public abstract bool MakeValid();
        public abstract bool IsValid();
    }

    /// <summary>
    /// Can be a text boxes, or drop down list, perhaps other things in the future
    /// </summary>
    public class StringSetting : PrintSetting
    {
        public StringSetting(string dataName)
            : base(dataName)
        {
        }

        /// <summary>
        /// These limits apply to DisplaySetting; the minimum counts trimmed characters while the
        /// maximum counts the raw length.
        /// </summary>
        public bool ConstraintAllowEmptyString = true;
        public int ConstraintMaximumStringLength = 128;
        public int ConstraintMinimumStringLength = 0;

        public string? PrintTicketSchemaName = null;

        // External user interface can call this to get the data cleaned up to obey the constraints
        // If it cannot be corrected, the text is left unchanged, and IsValid will return false
        public override bool MakeValid()
        {
            // Maximum string size
            if (IsValid())
            {
                 return true;
            }
            // The fixes run from least to most destructive (trim, then cut to the maximum, then
            // blank), and each stage stops as soon as IsValid passes.
            if (DisplaySetting.Length > ConstraintMaximumStringLength)
            {
                DisplaySetting = DisplaySetting.Trim();
            }
            if (IsValid())
            {
                return true;
            }
            if (DisplaySetting.Length > ConstraintMaximumStringLength)
            {
                // Example: with a maximum of 5, "  abcdefg " trims to "abcdefg" (7 characters) and
                // is then cut to "abcde".
                DisplaySetting = DisplaySetting.Substring(0,ConstraintMaximumStringLength);
            }
            if (IsValid())
            {
                return true;
            }

            // A value that is too short is blanked only when empty strings are allowed; otherwise
            // it is left as it is and IsValid stays false.
            if ((DisplaySetting.Trim().Length < ConstraintMinimumStringLength) && ConstraintAllowEmptyString)
            {
                DisplaySetting = "";
            }
            return IsValid();
        }

        // External user interface can call this to determine if the current data is ok
        // This function reads from CurrentSetting, which is not necesarilly the template setting
        public override bool IsValid()
        {
            // Maximum string size
            if (DisplaySetting.Length > ConstraintMaximumStringLength)
            {
                return false;
            }
            // Measures DisplaySetting after trimming, so in template mode it checks the template
            // value; for example a minimum of 2 rejects " a ".
            int totchars = (DisplaySetting.Trim()).Length;
            // Minimum string length
            if (totchars < ConstraintMinimumStringLength)
            {
                if ((totchars == 0) && ConstraintAllowEmptyString)
                {
                    // A whitespace-only value that may be empty is rewritten as "", so this check
                    // can change DisplaySetting.
                    DisplaySetting = "";
                    return true;
                }
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// List settings can be drop down lists, or a set of constants that form a table
    /// </summary>
    public class StringListSetting : StringSetting
    {
        /// <summary>
        /// Cache built from IndexedOptions; setting Options to null clears it.
        /// </summary>
        private List<string>? _Options = null;                  // list from among pipe separated strings in full options
        private List<IndexedString>? _IndexedOptions = null;    // index, followed by ; followed by string ... repeat


        public StringListSetting(string dataName, string dllKey = "")
            : base(dataName)
        {
            DllKey = dllKey;
        }

        /// <summary>
        /// When true, a value must exactly match an option, using case-sensitive string Equals.
        /// </summary>
        public bool ConstraintOnlyFromList = true;

        /// <summary>
        /// Key passed to SnmpDllCaller to fetch the options; an empty key means an empty option
        /// list.
        /// </summary>
        public string DllKey = "";

        public virtual int DllTableIndex
        {
            get
            {
                // Returns a position in IndexedOptions, not an index stored inside an
                // IndexedString; for example options A and B with B shown give 1, and no match
                // gives -1.
                int index = 0;
                foreach (IndexedString item in IndexedOptions)
                {
                    if (item.Str.Equals(DisplaySetting))
                    {
                        return index;
                    }
                    index++;
                }
                return -1;
            }
        }

        public virtual List<string>? Options
        {
            get
            {
                // Built on first use and kept until ResetOptions or an assignment of null clears
                // it.
                if (_Options == null)
                {
                    _Options = new List<string>();
                    foreach(IndexedString str in IndexedOptions)
                    {
                        _Options.Add(str.Str);
                    }
                }

                return _Options;
            }
            set
            {
                // Any non-null assignment is ignored; only null clears both caches so the options
                // are fetched again on the next read.
                if (value != null)
                {
                    // Only support resetting the list - not setting with specific values
                    // Will reget data when needed
                    return;
                }
                _IndexedOptions = null;
                _Options = null;
            }
        }

        public virtual List<IndexedString>? IndexedOptions
        {
            get
            {
                if (_IndexedOptions == null)
                {
                    if (DllKey.Length > 0)
                    {
                        // The fetched list is cached, so after a printer change ResetOptions is
                        // needed before it is fetched again.
                        _IndexedOptions = SnmpDllCaller.GetIndexedList(DllKey, "Name");
                    }
                    else
                    {
                        _IndexedOptions = new List<IndexedString>();
                    }
                }

                return _IndexedOptions;
            }
        }

        public override void ResetOptions()
        {
            Options = null;
        }

        public override bool IsValid()
        {

            if (ConstraintOnlyFromList)
            {
                // An empty option list accepts any value because there is nothing to choose from;
                // a value missing from a non-empty list fails.
                if (!IsInList)
                {
                    if (Options!=null)
                    {
                        if (Options.Count < 1) 
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            // Values in the list, and any value when the list constraint is off, must still pass
            // the length limits.
            return base.IsValid();
        }

        public override bool MakeValid()
        {
            if (IsValid()) { return true; }
            if (ConstraintOnlyFromList)
            {
                if (!IsInList)
                {
                    if (Options!=null)
                    {
                        // Falls back to the first option; with no options DisplaySetting is left
                        // unchanged.
                        if (Options.Count > 0) { DisplaySetting = Options[0]; }
                    }
                    if (IsValid()) { return true; }
                }
            }
            
            // The length fixes from StringSetting run last; their result is ignored and IsValid
            // decides.
            base.MakeValid();
            return IsValid();
        }

        public virtual bool IsInList
        {
            get
            {
                bool ret = false;   // is in list
                if (Options != null)
                {
                    foreach (string option in Options)
                    {
                        if (option.Equals(DisplaySetting))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
                return ret;
            }
        }
        public override string ToString()
        {
            return $"{DataName} [{DataIndex}]: \"{DisplaySetting}\", DllKey: \"{DllKey}\"";
        }
    }

    public class IntSetting : StringSetting
    {
        /// <summary>
        /// Count is how many integers are stored together in the setting text, separated by ';'.
        /// The arrays are sized before the broadcast setters run, so every index starts with
        /// default 0 and the full int range as its limits.
        /// </summary>
        public IntSetting(string dataName, uint count = 1)
            :base(dataName)
        {
            Count = count;
            Minimums = new int[Count];
            Maximums = new int[Count];
            Defaults = new int[Count];
            Default = 0;
            Minimum = Int32.MinValue;
            Maximum = Int32.MaxValue;
        }

        private int[] Defaults { get; set; }
        private int[] Minimums { get; set; }
        private int[] Maximums { get; set; }
        /// <summary>
        /// These write-only setters apply one value to every index and do not touch the current
        /// text.
        /// </summary>
        public int Default { set { for (uint i = 0; i < Count; i++) { Defaults[i] = value; } } }
        public int Maximum { set { for (uint i = 0; i < Count; i++) { Maximums[i] = value; } } }
        public int Minimum { set { for (uint i = 0; i < Count; i++) { Minimums[i] = value; } } }

        /// <summary>
        /// Shortcut for index 0, which is the only index when Count is 1.
        /// </summary>
        public int Value { get { return GetValue(0); } set { SetValue(0, value); } }

        public void SetDefault(uint index, int value)
        {
            if (index<0) { return; }
            if (index>= Count) { return; }
            Defaults[index] = value;
            // Setting a default also writes it as the current value, clamped to that index's
            // limits.
            SetValue(index, value);
        }

        public void SetMinimum(uint index, int value)
        {
            if (index < 0) { return; }
            if (index >= Count) { return; }
            Minimums[index] = value;
            // Only a current value below the new minimum is raised; SetMaximum lowers values above
            // a new maximum in the same way.
            if (GetValue(index) < value)
            {
                SetValue(index, value);
            }
        }

        public void SetMaximum(uint index, int value)
        {
            if (index < 0) { return; }
            if (index >= Count) { return; }
            Maximums[index] = value;
            if (GetValue(index) > value)
            {   
                SetValue(index, value);
            }
        }

        public void SetValue(uint index, int value)
        {
            if (index < 0) { return; }
            if (index >= Count) { return; }
            // Example: with limits 0 to 10, SetValue(0, 15) stores 10.
            if (value < Minimums[index]) { value = Minimums[index]; }
            if (value > Maximums[index]) { value = Maximums[index]; }

            // Could have multiple indexes
            int[] values = SettingToValues();
            values[index] = value;
            ValuesToSetting(values);
        }

        public int GetValue(uint index)
        {
            if (index < 0) { return 0; }
            // An out-of-range index reads as 0 instead of throwing.
            if (index >= Count) { return 0; }

            int[] values =  SettingToValues();
            return values[index];
        }
        
        private uint Count { get; set;  }

        /// <summary>
        /// Parses one item of a ';' list: "3;7" with index 1 sets 7 and returns true, while index 2
        /// or a non-numeric item sets 0 and returns false.
        /// </summary>
        public static bool GetValueFromListOfIntegers(string str, uint index, ref int Value)
        {
            string[] stringval = str.Split(';');
            if (index >= stringval.Length)
            {
                Value = 0;
                return false;
            }
            try
            {
                Value = Convert.ToInt32(stringval[index]);
                return true;
            }
            catch
            {
                Value = 0;
                return false;
            }
        }

        /// <summary>
        /// Fields past Count are ignored and missing or unparseable fields take Defaults; for
        /// example Count 3, defaults 0 and the text "5;x" give 5, 0, 0. An empty string splits into
        /// one empty field, which fails to parse and so takes the default.
        /// </summary>
        private int[] SettingToValues()
        {
            uint index = 0;
            int[] values = new int[Count];
            string[] stringvals = DisplaySetting.Split(';');
            uint totn = (uint)stringvals.Length;
            if (totn > Count) { totn = Count; }
            while (index < totn)
            {
                try
                {
                    values[index] = Convert.ToInt32(stringvals[index]);
                }
                catch
                {
                    values[index] = Defaults[index];
                }
                index++;
            }
            while (index < Count)
            {
                values[index] = Defaults[index];
                index++;
            }
            return values;
        }

        private void ValuesToSetting(int[] values)
        {
            StringBuilder stringbuilder = new StringBuilder();
            for (uint index = 0; index < Count; index++)
            {
                if (index != 0)
                {
                    stringbuilder.Append(";");
                }
                stringbuilder.Append(values[index]);
            }
            // Writes through DisplaySetting, so which copy changes depends on template mode; for
            // example values 5 and 0 become "5;0".
            DisplaySetting = stringbuilder.ToString();
        }

        /// <summary>
        /// Clamps each value and rewrites the text, which also replaces unparseable fields with
        /// their defaults; it returns true in every case.
        /// </summary>
        public override bool MakeValid()
        {
            int[] values = SettingToValues();
            for (uint index = 0; index < Count; index++)
            {
                if (values[index] < Minimums[index]) { values[index] = Minimums[index]; }
                if (values[index] > Maximums[index]) { values[index] = Maximums[index]; }
            }
            ValuesToSetting(values);
            return true;
        }

        public override bool IsValid()
        {
            // Parsing substitutes defaults, so non-numeric text counts as valid whenever the
            // defaults lie within the limits.
            int[] values = SettingToValues();
            for (uint index = 0; index < Count; index++)
            {
                if (values[index] < Minimums[index]) { return false; }
                if (values[index] > Maximums[index]) { return false; }
            }
            return true;
        }
    }

    /// <summary>
    /// For setting with decimal places.  Such as in inches.
    /// </summary>
    public class DoubleSetting : StringSetting
    {
        public DoubleSetting(string dataName)
            : base(dataName)
        {
        }

        public double Default = 0;
        public double Minimum = Double.MinValue;
        public double Maximum = Double.MaxValue;

        public double Value
        {
            get
            {
                try
                {
                    // Invariant culture makes '.' the decimal separator whatever the user's locale
                    // is; text that fails to parse reads as Default.
                    return Convert.ToDouble(DisplaySetting, System.Globalization.NumberFormatInfo.InvariantInfo);
                }
                catch
                {
                    return Default;
                }
            }
            set
            {
                // Written with the same invariant format that the getter parses, so the value
                // reads back the same.
                DisplaySetting = value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
        }

        public override bool MakeValid()
        {
            // Unparseable text becomes Default here and is then clamped and written back as a
            // number.
            double val = Value;
            if (val < Minimum) { val = Minimum; }
            if (val > Maximum) { val = Maximum; }
            Value = val;
            return IsValid();
        }

        public override bool IsValid()
        {
            double val = Value;
            if (val < Minimum) { return false; }
            if (val > Maximum) { return false; }
            return true;
        }
    }
}
#pragma warning restore IDE0066 // Convert switch statement to expression
