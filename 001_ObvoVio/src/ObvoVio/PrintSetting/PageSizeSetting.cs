/*
 * Holds the page size for printing as three PageSize objects that are updated in place: the
 * current size, a copy shown while template mode is on, and a custom size. PageSizes builds the
 * selectable list from the printer's sizes, falls back to built-in defaults when none pass, and
 * then merges server-side entries chosen by PageSizeFlags. Settings maps and templates store each
 * size as "short;long" text in microns. The load methods parse and clamp that text, and the save
 * methods normalize with EnforceLimits and EnforceOrder before writing. InstallTemplate fills the
 * template copy that ApplyTemplate and the template-mode display read.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension;
using ObvoVio.PrinterExtension.Localize;
using ObvoVio.Snmp;
using Milatec.Log;

namespace ObvoVio.PrintSetting
{
    public class PageSizeSetting :
        PrintSetting
    {
        /// <summary>
        /// Five on/off flags that choose inch or metric display and which server sources PageSizes
        /// merges; they are loaded and saved together with the sizes.
        /// </summary>
        public PageSizeFlagsSetting PageSizeFlags = new PageSizeFlagsSetting();

        public string ServerName = "";
        public PageSize CurrentPageSize = new PageSize("", 0, 0, PageSources.Unknown, "");
        /// <summary>
        /// Filled by InstallTemplate and returned by DisplayPageSize in template mode; because it
        /// is readonly, it only changes in place through SetEqual or member writes.
        /// </summary>
        readonly PageSize UserTemplatePageSize = new PageSize("", 0, 0, PageSources.Unknown, "");

        /// <summary>
        /// Backing object for CustomPageSize; the property setter copies values into it with
        /// SetEqual, so any reference to it already held elsewhere sees every change.
        /// </summary>
        readonly PageSize _CustomPageSize = new PageSize("", 0, 0, PageSources.Unknown, "");

        public readonly string CustomPageSizeInvariantName = "&Custom&";

        public PageSizeSetting() : base("PageSizeGroup")
        {
            ExcludeFromUserTemplateAtPrintTime = true;
        }

        public PageSize DisplayPageSize
        {
            get
            {
                // An excluded setting ignores template mode and always shows the current size;
                // otherwise template mode shows the copy filled by InstallTemplate.
                if (ExcludeFromUserTemplate)
                {
                    return CurrentPageSize;
                }
                else if (TemplateMode.IsShow)
                {
                    return UserTemplatePageSize;
                }
                else
                {
                    return CurrentPageSize;
                }
            }
            set
            {
                CurrentPageSize.SetEqual(value);
            }
        }

        public override string DisplaySetting
        {
            get
            {
                // Looks the displayed size up in the full list that PageSizes builds, passing 200
                // to PageSizeFromSize; when nothing matches, the dimensions are shown as text
                // instead of a name.
                PageSize Size = PageSizes().PageSizeFromSize(DisplayPageSize, 200);
                if (Size == null)
                {
                    return DisplayPageSizeDisplaySize;
                }
                return Size.Name;
            }
        }

        public string DisplayPageSizeDisplaySize
        {
            get
            {
                // Passes the UseInches flag to DisplaySize, so the same size prints in either unit
                // depending on PageSizeFlags.
                return DisplayPageSize.DisplaySize(PageSizeFlags.UseInches);
            }
        }

        public PageSize CustomPageSize
        {
            get
            {
                return _CustomPageSize;
            }
            set
            {
                _CustomPageSize.SetEqual(value);
            }
        }

        public static string CustomPageSizeDisplayName
        {
            get
            {
                // The localized custom-size name from CultureManager with " ..." appended.
                string Name =
                        CultureManager.Get(StringIds.PageSize_Custom_Name) + " ..." ;

                return Name;
            }
        }

        public override void ResetOptions()
        {
            PageSizeListFetcher.ResetPrinterPageSizeList();
        }

        public PageSizeList PageSizes()
        {
            // A new list is built on every call, so callers can keep or change it without
            // affecting later calls; printer sizes failing IsOkSize are dropped.
            PageSizeList PageSizesList = new PageSizeList();

            foreach (PageSize Size in PageSizeListFetcher.PrinterPageSizeList())
            {
                if (Size.IsOkSize())
                {
                    PageSizesList.Add(Size);
                }
            }

            // Built-in defaults are used only when no printer size survives. Each default is
            // copied into a new PageSize, with DisplayName used as both name and display name, and
            // these copies skip the IsOkSize check.
            if (PageSizesList.Count < 1)
            {
                foreach (PageSize Size in PageSizeListFetcher.DefaultPageSizeList)
                {
                    PageSizesList.Add(new PageSize(Size.DisplayName, (int)Size.ShortExtentMicrons, (int)Size.LongExtentMicrons, Size.Source, Size.DisplayName));
                }
            }

            // Server entries merge in a fixed order: user-defined, then server, then all-printers.
            // The first two skip any entry whose name is already listed, so earlier sources win
            // name clashes. ServerPageSizeList is fetched again for each enabled source.
            if (PageSizeFlags.SourcesUserDefined)
            {
                foreach (PageSize size in PageSizeListFetcher.ServerPageSizeList(ServerName))
                {
                    if (size.Source.HasFlag(PageSources.UserDefined))
                    {
                        if (size.IsOkSize())
                        {
                            PageSizesList.AddIfUniqueName(size);
                        }
                    }
                }
            }

            if (PageSizeFlags.SourcesServer)
            {
                foreach (PageSize size in PageSizeListFetcher.ServerPageSizeList(ServerName))
                {
                    if (size.Source.HasFlag(PageSources.Server))
                    {
                        if (size.IsOkSize())
                        {
                            PageSizesList.AddIfUniqueName(size);
                        }
                    }
                }
            }

            if (PageSizeFlags.SourcesAllPrinters)
            {
                foreach (PageSize size in PageSizeListFetcher.ServerPageSizeList(ServerName))
                {
                    if (size.Source.HasFlag(PageSources.AllPrinters))
                    {
                        if (size.IsOkSize())
                        {
                            // All-printers entries are deduplicated by dimensions through
                            // AddIfUniqueSize with 150, not by name, so differently named sizes of
                            // matching extents are merged.
                            PageSizesList.AddIfUniqueSize(size, 150);
                        }
                    }
                }
            }

            return PageSizesList;
        }

        public override bool MakeValid()
        {
            return IsValid();
        }

        /// <summary>
        /// Any page size is accepted; range and order are handled instead by EnforceLimits and
        /// EnforceOrder on load and save.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }

        public override void RetrieveFromSettingsMap(SettingsMap settingsMap)
        {
            if (settingsMap == null)
            {
                return;
            }
            // Fallback when a size key is missing, in the same "short;long" micron format that the
            // save methods write.
            const string defaultSize = "609600;914400";
            PageSizeFlags.RetrieveFromSettingsMap(settingsMap);
            PageSizeFlags.MakeValid();

            // When PageSizeOriginalName is absent, the existing name is kept even though the
            // dimensions may fall back to the default.
            if(settingsMap.GetString("PageSizeOriginalName", out string pageSizeOriginalName))
            {
                CurrentPageSize.Name = pageSizeOriginalName;
            }
            if(!settingsMap.GetString("CurrentPageSize", out string currentPageSize))
            {
                currentPageSize = defaultSize;
            }
            int x = 0, y = 0;
            // Element 0 is the short extent and element 1 the long one. x and y start at 0, and
            // Math.Max turns a parsed negative such as -5 into 0 before the uint cast, instead of
            // letting it wrap to a huge value.
            _ = IntSetting.GetValueFromListOfIntegers(currentPageSize, 0, ref x);
            _ = IntSetting.GetValueFromListOfIntegers(currentPageSize, 1, ref y);
            CurrentPageSize.ShortExtentMicrons = (uint)Math.Max(0, x);
            CurrentPageSize.LongExtentMicrons = (uint)Math.Max(0, y);
            // EnforceLimits runs before EnforceOrder, so ordering works on extents that are
            // already limited.
            CurrentPageSize.EnforceLimits();
            CurrentPageSize.EnforceOrder();

            // The custom size is parsed the same way, independently of the current one.
            if(!settingsMap.GetString("CustomPageSize", out string customPageSize))
            {
                customPageSize = defaultSize;
            }
            x = 0;
            y = 0;
            _ = IntSetting.GetValueFromListOfIntegers(customPageSize, 0, ref x);
            _ = IntSetting.GetValueFromListOfIntegers(customPageSize, 1, ref y);
            CustomPageSize.ShortExtentMicrons = (uint)Math.Max(0, x);
            CustomPageSize.LongExtentMicrons = (uint)Math.Max(0, y);
            CustomPageSize.EnforceLimits();
            CustomPageSize.EnforceOrder();

            _ = new StringBuilder()
                .Append("\nPage Sizes ---------------------------------")
                .Append("\n\tCurrentPageSize (microns): " + CurrentPageSize.ToString())
                .Append("\n\tCurrentPageSize: " + CurrentPageSize.DisplaySize(PageSizeFlags.UseInches))
                .Append("\n\tCustomPageSize (microns): " + CustomPageSize.ToString())
                .Append("\n\tCustomPageSize: " + CustomPageSize.DisplaySize(PageSizeFlags.UseInches))
                ;
        }

        public override void SaveToSettingsMap(SettingsMap settingsMap)
        {
            if (settingsMap == null)
            {
                return;
            }
            PageSizeFlags.SaveToSettingsMap(settingsMap);
            settingsMap.SetString("PageSizeOriginalName", CurrentPageSize.Name);
            // Normalizing before formatting keeps the stored pair in the shape
            // RetrieveFromSettingsMap produces; it also changes CurrentPageSize itself.
            CurrentPageSize.EnforceLimits();
            CurrentPageSize.EnforceOrder();
            // Formats as "short;long" in microns; for example, extents 210000 and 297000 become
            // "210000;297000".
            string CurrenSize = CurrentPageSize.ShortExtentMicrons.ToString()
                                + ";"
                                + CurrentPageSize.LongExtentMicrons.ToString()
                                ;
            settingsMap.SetString("CurrentPageSize", CurrenSize);

            CustomPageSize.EnforceLimits();
            CustomPageSize.EnforceOrder();
            string CustomSize = CustomPageSize.ShortExtentMicrons.ToString()
                                + ";"
                                + CustomPageSize.LongExtentMicrons.ToString()
                                ;
            settingsMap.SetString("CustomPageSize", CustomSize);
        }

        public override void InstallTemplate(SettingsMap template)
        {
            // The template copy is seeded from the current size first. A null template, an
            // excluded setting or a template without CurrentPageSize therefore all leave the
            // template view equal to the current size.
            UserTemplatePageSize.SetEqual(CurrentPageSize);
            if (template == null)
            {
                return;
            }
            if (ExcludeFromUserTemplate)
            {
                return;
            }
            if (template.GetString("CurrentPageSize", out string userTemplatePageSize))
            {
                // The result of the name lookup is not checked; the out value is used as the
                // template size's name as returned.
                template.GetString("PageSizeOriginalName", out string pageSizeOriginalName);
                int x = 0, y = 0;
                _ = IntSetting.GetValueFromListOfIntegers(userTemplatePageSize, 0, ref x);
                _ = IntSetting.GetValueFromListOfIntegers(userTemplatePageSize, 1, ref y);
                UserTemplatePageSize.Name = pageSizeOriginalName;
                UserTemplatePageSize.ShortExtentMicrons = (uint)Math.Max(0, x);
                UserTemplatePageSize.LongExtentMicrons = (uint)Math.Max(0, y);
                UserTemplatePageSize.EnforceLimits();
                UserTemplatePageSize.EnforceOrder();
            }
        }

        public override void ApplyTemplate()
        {
            if (ExcludeFromUserTemplate)
            {
                return;
            }
            // Copies into the existing CurrentPageSize object rather than replacing it, so
            // references to it stay valid.
            CurrentPageSize.SetEqual(UserTemplatePageSize);
        }

        public override void SaveToTemplate(SettingsMap template)
        {
            if (template == null)
            {
                return;
            }
            // Only the current size and its name go into the template; the custom size is not
            // stored in templates.
            template.SetString("PageSizeOriginalName", CurrentPageSize.Name);
            CurrentPageSize.EnforceLimits();
            CurrentPageSize.EnforceOrder();
            string currentPageSize = CurrentPageSize.ShortExtentMicrons.ToString()
                                + ";"
                                + CurrentPageSize.LongExtentMicrons.ToString()
                                ;
            template.SetString("CurrentPageSize", currentPageSize);
        }

        public override string ToString()
        {
            return String.Format("{0}: \"{1}\"", DataName, DisplaySetting);
        }
    }
}
