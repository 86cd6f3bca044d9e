/*
 * Opens the dialog of the tile that was clicked and applies what it returns. List settings are
 * chosen in a SelectWindow that shows their localized names; copies and scaling are typed in a
 * NumberRequester; margins, colour adjustments and custom page sizes have their own windows, and
 * the page size list's gear opens the page size sources. Accounting and secure print ask through
 * a SelectWindow where the printer gives a list and through an EnterWindow for names, passwords
 * and PINs. Only normal template mode takes clicks; in the other modes the click goes on to the
 * window, which warns. Disabled tiles take no clicks at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ObvoVio.Accounting;
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension.Localize;
using ObvoVio.PrintSetting;

namespace ObvoVio.PrinterExtension
{
    public partial class MainWindow
    {
        /// <summary>
        /// Handles a mouse click on a tile. Outside normal template mode it returns before setting
        /// e.Handled, so the click keeps routing up to the window. A sender with no real tile
        /// behind it is passed on in the same way.
        /// </summary>
        private void OnTileClick(object sender, MouseButtonEventArgs e)
        {
            if (!TemplateMode.IsNormal)
                return;

            Tile tile = Tile.From(sender);
            if (tile == null || tile.IsNull())
                return;
            // The click is marked handled only after a real tile has been found, so clicks that
            // reach no tile still route on.
            e.Handled = true;

            try
            {
                // False means the dialog was cancelled or the tile has no handler. In that case
                // the display is not refreshed and the OK button is not re-checked.
                if (!OpenTileDialog(tile))
                    return;

                UpdateDisplay();
                // At print time the OK button follows the settings' validity after every accepted
                // change.
                if (Context == Contexts.PrintTime)
                    OK_Button.IsEnabled = printSettings.IsValid();
            }
            catch (Exception exception)
            {
                // Any exception from a dialog or a setting ends up here. Settings already written
                // before the throw stay as they were left.
                Milatec.Log.MilatecExceptionHandler.Show(exception);
            }
        }

        /// <summary>
        /// True when the dialog changed a setting.
        /// </summary>
        private bool OpenTileDialog(Tile tile)
        {
            // Dispatches on the tile's name, so these strings must match the tile names exactly;
            // an unknown name gives false. The third argument to SelectOption picks the table that
            // maps invariant option names to localized texts.
            switch (tile.Name)
            {
                case "OrientationTile": return SelectOption(tile, printSettings.OrientationSetting, InvariantStrings.DefaultInvariantStringList);
                case "ColorModeTile": return SelectOption(tile, printSettings.ColorMode, InvariantStrings.DefaultInvariantStringList);
                case "QualityTile": return SelectOption(tile, printSettings.Quality, InvariantStrings.DefaultInvariantStringList);
                case "PsPresetTile": return SelectOption(tile, printSettings.PsPreset, InvariantStrings.CheckForDefaultOption);
                case "CollationTile": return SelectOption(tile, printSettings.CollationSetting, CollationSetting.CollationInvariantStringList);
                case "MediaTypeTile": return SelectOption(tile, printSettings.MediaType, InvariantStrings.DefaultInvariantStringList);
                case "MediaSourceTile": return SelectOption(tile, printSettings.MediaSourceSetting, InvariantStrings.MediaSourceInvariantStringList);
                case "MirrorTile": return SelectOption(tile, printSettings.MirrorSetting, InvariantStrings.DefaultInvariantStringList);
                case "AlignmentTile": return SelectOption(tile, printSettings.AlignmentSetting, InvariantStrings.DefaultInvariantStringList);
                case "RemoveBorderTile": return SelectOption(tile, printSettings.RemoveBorderSetting, InvariantStrings.RemoveBorderInvariantStringList);
                case "StampTile": return SelectOption(tile, printSettings.Stamp, InvariantStrings.CheckForNoStampOption);
                case "SeparatorTile": return SelectOption(tile, printSettings.SeparatorSetting, InvariantStrings.SeparatorInvariantStringList);
                case "ExitTrayTile": return SelectOption(tile, printSettings.ExitTray, InvariantStrings.DefaultInvariantStringList);
                case "FolderTile": return SelectOption(tile, printSettings.Folder, InvariantStrings.FolderInvariantStringList);
                case "CopiesTile": return QueryCopies(tile);
                case "ScalingTile": return QueryScaling(tile);
                // The margin window's own bool result is passed back as whether a setting changed.
                case "MarginsTile": return new Windows.MarginWindow(this) { WindowCenter = TileCenter(tile) }.Query();
                case "ColorAdjustmentsTile": return QueryColorAdjustments(tile);
                case "PageSizeTile": return SelectPageSize(tile);
                case "UserTile": return EnterAccount(tile, printSettings.User);
                case "ProjectTile": return EnterAccount(tile, printSettings.Project);
                case "DepartmentTile": return EnterAccount(tile, printSettings.Department);
                case "SecurePrintTile": return SelectSecurePrint(tile);
                default: return false;
            }
        }

        /// <summary>
        /// Every dialog is centred on the tile's centre in screen coordinates.
        /// </summary>
        private static Point TileCenter(Tile tile)
        {
            return LayoutHelpers.CenterInScreenCoords(tile._grid);
        }

        /// <summary>
        /// Shows the texts in a SelectWindow with the one at index selected; gives the chosen index,
        /// or -1 when the dialog was cancelled.
        /// </summary>
        private int SelectIndex(Tile tile, List<string> texts, int index, EventHandler gearClick = null)
        {
            // An index of -1 preselects nothing. If the dialog is confirmed with nothing selected,
            // SelectedIndex is -1, and callers treat that like a cancel.
            Windows.SelectWindow dialog = new Windows.SelectWindow(this)
            {
                Title = tile.Title,
                WindowCenter = TileCenter(tile)
            };
            // The title bar's gear button is hooked up only when a handler is given, which here is
            // only for the page size list.
            if (gearClick != null)
                dialog.TitleBar.SetTitleBarSettingsButtonClick(gearClick);

            dialog.listView.ItemsSource = texts;
            dialog.listView.SelectedIndex = index;
            if (!dialog.Select())
                return -1;
            return dialog.listView.SelectedIndex;
        }

        private bool SelectOption(Tile tile, StringListSetting setting, List<KeyValuePair<string, StringIds.StringId>> invariantStringList)
        {
            // With no options no dialog opens and nothing changes.
            List<string> options = setting.Options;
            if (options == null || options.Count == 0)
                return false;

            // Select keeps the order, so an index into the localized texts is also an index into
            // options. IndexOf gives -1 when the current value is not among the options, so then
            // nothing is preselected.
            int index = SelectIndex(tile, options.Select(x => InvariantStrings.Localized(x, invariantStringList)).ToList(), options.IndexOf(setting.DisplaySetting));
            if (index < 0)
                return false;

            // The invariant option is stored, not its localized text. The result is true even when
            // the same option is picked again.
            setting.DisplaySetting = options[index];
            return true;
        }

        private bool QueryCopies(Tile tile)
        {
            // Copies have a lower bound of 1 and no upper bound set here. The dialog starts from
            // the current value and writes back through ref only on confirmation.
            IntSetting setting = printSettings.CopiesSetting;
            var dialog = new Windows.NumberRequester(this)
            {
                Title = tile.Title,
                WindowCenter = TileCenter(tile),
                Minimum = 1
            };
            int value = setting.Value;
            if (!dialog.Query(ref value))
                return false;

            setting.Value = value;
            return true;
        }

        private bool QueryScaling(Tile tile)
        {
            // Scaling takes its allowed range from the setting itself.
            DoubleSetting setting = printSettings.ScalingSetting;
            var dialog = new Windows.NumberRequester(this)
            {
                Title = tile.Title,
                WindowCenter = TileCenter(tile),
                Minimum = setting.Minimum,
                Maximum = setting.Maximum
            };
            double value = setting.Value;
            if (!dialog.Query(ref value))
                return false;

            setting.Value = value;
            return true;
        }

        private bool QueryColorAdjustments(Tile tile)
        {
            ColorAdjustmentsSetting setting = printSettings.ColorAdjustmentsSetting;
            // The colour shift controls are shown only when the colour mode's display value equals
            // "Color" ignoring case, so "color" matches as well.
            var dialog = new Windows.ColorAdjustmentsWindow(this)
            {
                WindowCenter = TileCenter(tile),
                BrightnessShift = setting.ColorBrightnessShift,
                GreenRedShift = setting.GreenRedShift,
                BlueYellowShift = setting.BlueYellowShift,
                ShowColors = printSettings.ColorMode.DisplaySetting.Equals("Color", StringComparison.InvariantCultureIgnoreCase)
            };
            // ShowDialog returns a nullable bool; only true counts, and false or null leaves the
            // setting untouched.
            if (dialog.ShowDialog() != true)
                return false;

            // All three shifts are written back together, even if only one of them was moved.
            setting.ColorBrightnessShift = dialog.BrightnessShift;
            setting.GreenRedShift = dialog.GreenRedShift;
            setting.BlueYellowShift = dialog.BlueYellowShift;
            return true;
        }

        /// <summary>
        /// The page size list ends with the custom size entry, which opens CustomPaperSizeWindow.
        /// </summary>
        private bool SelectPageSize(Tile tile)
        {
            PageSizeSetting setting = printSettings.PageSizeSetting;
            PageSizeList sizes = setting.PageSizes();
            // When no listed size matches, current is null and the preselected index becomes
            // sizes.Count. That is the custom entry PageSizeTexts appends last; with 5 sizes,
            // index 5.
            PageSize current = sizes.PageSizeFromSize(setting.DisplayPageSize, 200);

            int index = SelectIndex(tile, PageSizeTexts(sizes), current == null ? sizes.Count : sizes.IndexOf(current), OnGearClickToSetPageSizeSources);
            if (index < 0)
                return false;

            // The sources may have changed while the list was open.
            sizes = setting.PageSizes();
            // An index below the count picks a listed size. Index sizes.Count, the appended custom
            // entry, falls through to the custom size dialog; with 5 sizes, index 5 opens it.
            if (index < sizes.Count)
            {
                setting.DisplayPageSize = sizes[index];
                return true;
            }

            // The dialog starts from the stored custom extents in microns and the stored unit
            // choice.
            var dialog = new Windows.CustomPaperSizeWindow(this)
            {
                WindowCenter = TileCenter(tile),
                ShortExtent = setting.CustomPageSize.ShortExtentMicrons,
                LongExtent = setting.CustomPageSize.LongExtentMicrons,
                UseInches = setting.PageSizeFlags.UseInches
            };
            if (!dialog.Query())
                return false;

            setting.PageSizeFlags.UseInches = dialog.UseInches;
            // The dialog's extents are cast to int, which truncates any fraction. A new PageSize
            // from the Custom source replaces the old custom size and becomes the displayed size.
            setting.CustomPageSize = new PageSize(setting.CustomPageSizeInvariantName, (int)dialog.ShortExtent, (int)dialog.LongExtent, PageSources.Custom);
            setting.DisplayPageSize = setting.CustomPageSize;
            return true;
        }

        private List<string> PageSizeTexts(PageSizeList sizes)
        {
            PageSizeFlagsSetting flags = printSettings.PageSizeSetting.PageSizeFlags;
            // Each entry uses DisplayName, or Name when DisplayName is blank. When the flag is
            // set, the dimensions in the chosen unit follow after two spaces in parentheses.
            List<string> texts = sizes.Select(x =>
                (string.IsNullOrWhiteSpace(x.DisplayName) ? x.Name : x.DisplayName)
                + (flags.ShowDimensionsInPageSizeList ? "  (" + x.DisplaySize(flags.UseInches) + ")" : "")).ToList();
            // The custom entry goes last so that its index equals sizes.Count, which is what
            // SelectPageSize and the gear handler rely on.
            texts.Add(PageSizeSetting.CustomPageSizeDisplayName);
            return texts;
        }

        private void OnGearClickToSetPageSizeSources(object sender, EventArgs eventArgs)
        {
            // The sources dialog is centred on the sender, which is cast with as, so a sender that
            // is not a FrameworkElement reaches CenterInScreenCoords as null.
            var dialog = new Windows.PageSizeSourcesWindow(this, printSettings.PageSizeSetting.PageSizeFlags)
            {
                WindowCenter = LayoutHelpers.CenterInScreenCoords(sender as FrameworkElement)
            };
            // On confirmation, the still-open select window gets a rebuilt list and a reselection
            // computed the same way as in SelectPageSize. This is why SelectPageSize re-reads the
            // sizes after it closes.
            if (dialog.ShowDialog() == true && sender is Windows.SelectWindow selectWindow)
            {
                PageSizeList sizes = printSettings.PageSizeSetting.PageSizes();
                PageSize current = sizes.PageSizeFromSize(printSettings.PageSizeSetting.DisplayPageSize, 200);
                selectWindow.listView.ItemsSource = PageSizeTexts(sizes);
                selectWindow.listView.SelectedIndex = current == null ? sizes.Count : sizes.IndexOf(current);
            }
        }

        /// <summary>
        /// A printer that keeps a list of accounts lets the user pick one, and with password
        /// access then asks for its password; otherwise the name is typed.
        /// </summary>
        private bool EnterAccount(Tile tile, AccountingSetting setting)
        {
            // The name starts as the current account name, so an untouched dialog keeps it.
            string name = setting.DisplaySetting;
            if (setting.Account.UsesList)
            {
                List<string> options = setting.Options;
                if (options == null || options.Count == 0)
                    return false;
                // Account names are shown as they are, without the localization SelectOption
                // applies.
                int index = SelectIndex(tile, options, options.IndexOf(name));
                if (index < 0)
                    return false;
                name = options[index];
            }
            else
            {
                // When access is Required, at least one character must be typed. Otherwise an
                // empty name can be confirmed.
                var nameDialog = new Windows.EnterWindow(this)
                {
                    Title = tile.Title,
                    WindowCenter = TileCenter(tile),
                    MinCharacters = setting.Access == AccountingData.AccessType.Required ? 1 : 0
                };
                if (!nameDialog.Enter(ref name))
                    return false;
            }

            // Unless password access asks anew, the stored password is written back unchanged.
            string password = setting.PasswordDisplaySetting;
            if (setting.Access == AccountingData.AccessType.Password)
            {
                var passwordDialog = new Windows.EnterWindow(this)
                {
                    Title = CultureManager.Get(StringIds.Password_Header),
                    WindowCenter = TileCenter(tile),
                    IsPassword = true,
                    AllowNoCharacters = true
                };
                // The password field starts empty rather than showing the stored password. An
                // empty password can still be confirmed.
                password = "";
                if (!passwordDialog.Enter(ref password))
                    return false;
            }

            // Nothing is written until every dialog has been confirmed, so cancelling the password
            // also keeps the old name.
            setting.DisplaySetting = name;
            setting.PasswordDisplaySetting = password;
            return true;
        }

        /// <summary>
        /// Offers off and the user's password only where the printer allows them; a PIN is always
        /// offered and is typed as four digits.
        /// </summary>
        private bool SelectSecurePrint(Tile tile)
        {
            SecurePrintSetting setting = printSettings.SecurePrint;
            // The choices run parallel to the texts. A null action marks the PIN entry, which
            // needs further input.
            var choices = new List<Action>();
            var texts = new List<string>();
            // Stays -1, preselecting nothing, when the current state is not among the offered
            // entries, for example off while off is not allowed.
            int selected = -1;

            if (SecurePrintSetting.OffIsAllowed)
            {
                // The index is taken before Add, so it equals the position of the entry about to
                // be added.
                if (setting.IsOff) selected = texts.Count;
                texts.Add(CultureManager.Get(StringIds.Generic_Off));
                choices.Add(setting.SetOff);
            }
            if (SecurePrintSetting.UserIsAllowed)
            {
                if (setting.IsUser) selected = texts.Count;
                texts.Add(CultureManager.Get(StringIds.SecurePrint_UserPassword_Name));
                choices.Add(setting.SetUser);
            }
            // The PIN entry is always added last. With both others allowed the order is Off 0,
            // User 1, PIN 2; with only user allowed it is User 0, PIN 1.
            if (setting.IsPIN) selected = texts.Count;
            texts.Add(CultureManager.Get(StringIds.SecurePrint_PIN_Name));
            choices.Add(null);

            int index = SelectIndex(tile, texts, selected);
            if (index < 0)
                return false;
            // Off and user-password modes are applied at once and need no further dialog.
            if (choices[index] != null)
            {
                choices[index]();
                return true;
            }

            // A PIN must be exactly four digits and is masked while typed.
            var dialog = new Windows.EnterWindow(this)
            {
                Title = CultureManager.Get(StringIds.SecurePrint_PIN_Name),
                WindowCenter = TileCenter(tile),
                NumbersOnly = true,
                MinCharacters = 4,
                MaxCharacters = 4,
                IsPassword = true
            };
            // The dialog starts from the current PIN, and the setting is written only on
            // confirmation.
            string pin = setting.PIN;
            if (!dialog.Enter(ref pin))
                return false;

            setting.PIN = pin;
            return true;
        }
    }
}
