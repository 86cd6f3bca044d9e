/*
 * Refreshes each settings tile in the main window's grid from the shared printSettings object.
 * Every UpdateTile method looks up its tile by name through GetTileFromGrid and returns quietly if
 * the tile is absent. It then sets the localized title, the icon resource name, the localized
 * value, the enabled state and the invalid-value highlight, and finishes with ShowTileBorder.
 * Passing enable = false blanks the value and disables the tile. The page size, color adjustments
 * and margins tiles also force a layout pass and edit named elements inside the icon's
 * DataTemplate, swallowing any exception there. Some icons depend on other settings: quality and
 * color adjustments read the color mode, and the page size and margins shapes read the
 * orientation.
 */
using ObvoVio.PrintSetting;
using ObvoVio.PrinterExtension.Localize;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ObvoVio.PrinterExtension
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// //////////////////////////
        /// MAIN UI TILE BUILDERS
        /// </summary>
        private void UpdateTilePageSizeSettings(bool enable = true)
        {
            // A null tile means no tile of that name is in the grid, so the method does nothing
            // and the shared settings are left untouched.
            var tile = this.GetTileFromGrid("PageSizeTile");
            if (tile == null)
                return;

            PageSizeSetting pageSizeSetting = printSettings.PageSizeSetting; //simplifies syntax

            // This stays empty when enable is false, which matches the blank tile value set
            // further down.
            string pageSizeDisplaySetting = "";
            if (enable) // e.g. page size is "locked" in Print Time context, or was disabled by presets
            {
                // At PrintTime the driver's value is read only while connected. When disconnected
                // the string stays empty, and the fallback below replaces it with
                // DisplayPageSizeDisplaySize.
                if (Context == Contexts.PrintTime) // on PrintTime, update here from RegistrySettings object (which is obtained from driver constraints by the preview.server):
                {
                    if (ConnectionStatus == PrinterConnectionStatus.Connected) // don't update setting from flaky ipp queries
                    {
                        pageSizeDisplaySetting = pageSizeSetting.DisplaySetting; // this now comes straight from the driver 2019-06-20
                    }
                    //Note: Check driver every time for emergency custom name
                    if (HelperMethods.IsNullOrWhiteSpace(pageSizeDisplaySetting) || pageSizeDisplaySetting.Equals(pageSizeSetting.CustomPageSizeInvariantName))
                    {
                        // This runs when the string is blank or equals the custom page size
                        // invariant name. For example, a disconnected PrintTime session reaches
                        // here with "" and shows the display size text instead.
                        pageSizeDisplaySetting = pageSizeSetting.DisplayPageSizeDisplaySize;
                    }
                }
                else
                    pageSizeDisplaySetting = pageSizeSetting.DisplaySetting; //use its own value on the PrintShop, because it's editable
            }
            tile.Title = CultureManager.Get(StringIds.Tile_PageSize_Header);
            tile.Icon = @"MilatecIconPageSize";
            tile.Value = enable ? pageSizeDisplaySetting : "";
            // At PrintTime this tile is always disabled, even when enable is true; elsewhere it
            // follows enable.
            tile.IsEnabled = !(Context == Contexts.PrintTime) && enable;
            // Unlike the other tiles, page size is never highlighted and its IsValid is not
            // consulted here.
            tile.Highlight = false;
            ShowTileBorder(tile, pageSizeSetting);

            // The icon work below is best effort: any exception, including a failed cast or a null
            // orientation string, lands in the empty catch and leaves the tile text already set.
            try
            {
                //Updating tile page size settings broke the page orientation tile.
                //      This Sets the shape of the page.
                this.UpdateLayout();

                // IconViewbox can be null before the tile's visuals exist, and then the icon is
                // left as the template draws it.
                if (tile.IconViewbox == null)
                    return;

                // The first ContentPresenter found depth-first under the viewbox is the one whose
                // ContentTemplate holds the named outline shapes.
                var contentPresenter = FindVisualChild<ContentPresenter>(tile.IconViewbox);
                if (contentPresenter == null)
                    return;

                // Matching the substring "port" after lowercasing makes both "Portrait" and
                // "ReversePortrait" count as portrait, while anything else, including the
                // landscape values, counts as landscape.
                var isPortrait = printSettings.OrientationSetting.CurrentSetting.ToLower().Contains("port");

                // Exactly one of the two page outlines is hidden, so the icon shows only the
                // outline that matches the current orientation.
                if (isPortrait)
                {
                    HideShape(shapeName: "PageOutlineLandscape", contentPresenter: contentPresenter);
                }
                else
                {
                    HideShape(shapeName: "PageOutlinePortrait", contentPresenter: contentPresenter);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Picks a rotation icon for the four orientation values and shows the localized value; the
        /// tile is disabled at PrintTime.
        /// </summary>
        private void UpdateTileOrientation(bool enable = true)
        {
            var tile = this.GetTileFromGrid("OrientationTile");
            if (tile == null)
                return;

            var setting = printSettings.OrientationSetting;
            string iconName;
            // The case labels are compared exactly and are case sensitive, so any other string,
            // including a null value, falls to the 0-degree icon.
            switch (setting.DisplaySetting)
            {
                case "Portrait":
                    iconName = "DORRELORIconOrientation0";
                    break;
                case "Landscape":
                    iconName = "DORRELORIconOrientation90";
                    break;
                case "ReversePortrait":
                    iconName = "DORRELORIconOrientation180";
                    break;
                case "ReverseLandscape":
                    iconName = "DORRELORIconOrientation270";
                    break;
                default:
                    iconName = "DORRELORIconOrientation0";
                    break;
            }

            tile.Title = CultureManager.Get(StringIds.Tile_Orientation_Header);
            tile.Icon = iconName;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.DefaultInvariantStringList) : "";
            tile.IsEnabled = !(Context == Contexts.PrintTime) && enable; // Orientation tile should not be enabled on PrintTime
            // The highlight is shown only while the tile is enabled and the setting reports itself
            // as not valid.
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }

        /// <summary>
        /// A plain tile with a fixed icon. Unlike page size and orientation, it stays enabled at
        /// PrintTime whenever enable is true.
        /// </summary>
        private void UpdateTileMediaType(bool enable = true)
        {
            var tile = this.GetTileFromGrid("MediaTypeTile");
            if (tile == null)
                return;

            var setting = printSettings.MediaType;

            tile.Title = CultureManager.Get(StringIds.Tile_MediaType_Header);
            tile.Icon = @"DORRELORIconMedia";
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.DefaultInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }

        private void UpdateTileColorMode(bool enable = true)
        {
            var tile = this.GetTileFromGrid("ColorModeTile");
            if (tile == null)
                return;

            var setting = printSettings.ColorMode;

            string colorModeIcon;
            // "NoneAvailable" and any unrecognised value share the black-and-white icon.
            switch (setting.DisplaySetting)
            {
                case "BlackWhite":
                    colorModeIcon = @"KcsIconColorModeBlackWhite";
                    break;
                case "Gray":
                    colorModeIcon = @"KcsIconColorModeGray";
                    break;
                case "Color":
                    colorModeIcon = @"KcsIconColorModeColor";
                    break;
                case "NoneAvailable":
                default:
                    colorModeIcon = @"KcsIconColorModeBlackWhite";
                    break;
            }

            tile.Title = CultureManager.Get(StringIds.Tile_ColorMode_Header);
            tile.Icon = colorModeIcon;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.DefaultInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }
        /// <summary>
        /// Lowercases both strings with the current culture before a substring test; for example
        /// ("Grayscale", "gray") returns true. A null argument throws a NullReferenceException.
        /// </summary>
        private static bool ContainsCaseInsensitive(string str, string target)
        {
            str = str.ToLower();
            target = target.ToLower();
            return str.Contains(target);
        }


        /// <summary>
        /// Chooses the quality icon from the color mode first and then from the quality name, so
        /// the same quality can show a greyscale, black-and-white or color icon.
        /// </summary>
        private void UpdateTileQuality(bool enable = true)
        {
            var tile = this.GetTileFromGrid("QualityTile");
            if (tile == null)
                return;

            var setting = printSettings.Quality;
            string quality = setting.DisplaySetting;

            // The color mode is read here only to choose the icon; the tile value is still the
            // quality name.
            string colorOption = printSettings.ColorMode.DisplaySetting;
            string iconName;
            // Both spellings are accepted. For example, color "Gray" with quality "HighQuality"
            // gives the greyscale Quality icon, and "Gray" with "Draft" gives the greyscale Draft
            // icon.
            if (ContainsCaseInsensitive(colorOption, "Grey") || ContainsCaseInsensitive(colorOption, "Gray"))
            {
                // Draft is tested before Quality, so a name containing both words gets the Draft
                // icon.
                if (ContainsCaseInsensitive(quality, "Draft"))
                    iconName = @"DORRELORIconImageQualityDraftGreyscale";
                else if (ContainsCaseInsensitive(quality, "Quality"))
                    iconName = @"DORRELORIconImageQualityQualityGreyscale";
                else
                    iconName = @"DORRELORIconImageQualityNormalGreyscale";
            }
            else if (ContainsCaseInsensitive(colorOption, "Black"))
            {
                // Any color mode that contains "black", such as "BlackWhite", gets this single
                // icon whatever the quality is.
                iconName = @"DORRELORIconQualityBlackAndWhite";

            }
            else if (ContainsCaseInsensitive(quality, "Line"))
            {
                // The order of these checks decides ties. For example, "PhotoQuality" matches
                // "Quality" before "Photo" and gets the Quality icon.
                iconName = @"DORRELORIconImageQualityLineColor";
            }
            else if (ContainsCaseInsensitive(quality, "Quality"))
            {
                iconName = @"DORRELORIconImageQualityQualityColor";

            }
            else if (ContainsCaseInsensitive(quality, "Draft"))
            {
                iconName = @"DORRELORIconImageQualityDraftColor";

            }
            else if (ContainsCaseInsensitive(quality, "Photo"))
            {
                iconName = @"DORRELORIconImageQualityPhotoColor";

            }
            else if (ContainsCaseInsensitive(quality, "Graphics"))
            {
                iconName = @"DORRELORIconImageQualityGraphicsColor";
            }
            else //default (normal color)
            {
                // Any quality name that matches none of the keywords above, for example "Normal",
                // gets the normal color icon.
                iconName = @"DORRELORIconImageQualityNormalColor";
            }

            tile.Title = CultureManager.Get(StringIds.Tile_PrintQualityPreset_Header);
            tile.Icon = iconName;
            tile.Value = enable ? InvariantStrings.Localized(quality, InvariantStrings.DefaultInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }

        /// <summary>
        /// Same pattern as the other tiles, but the value is localized with the
        /// CheckForDefaultOption list instead of the default list.
        /// </summary>
        private void UpdateTilePsPreset(bool enable = true)
        {
            var tile = this.GetTileFromGrid("PsPresetTile");
            if (tile == null)
                return;

            var setting = printSettings.PsPreset;

            tile.Title = CultureManager.Get(StringIds.Tile_PsPresets_Header);
            tile.Icon = @"DORRELORIconFileHpglPreset";
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.CheckForDefaultOption) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }

        /// <summary>
        /// Depth-first search of the visual tree. Each child is tested before its own descendants,
        /// and the first element of the requested type is returned; it returns null when none
        /// exists.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
    where childItem : DependencyObject
        {
            // The child count is read again on each pass, so the loop follows the tree as it is
            // while the search runs.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
        /// <summary>
        /// Shows On, Off or Default for the color adjustments and pushes the brightness and color
        /// channel shifts into the sliders and text boxes of the icon template.
        /// </summary>
        private void UpdateTileColorAdjustments(bool enable = true)
        {
            var tile = this.GetTileFromGrid("ColorAdjustmentsTile");
            if (tile == null)
                return;

            var setting = printSettings.ColorAdjustmentsSetting;
            // Only an exact "Color", ignoring case, counts as color. Gray therefore takes the
            // brightness-only path.
            bool isColor = printSettings.ColorMode.DisplaySetting.Equals("Color", StringComparison.InvariantCultureIgnoreCase);

            //No color-adjustment settings are applicable to Black-White printer jobs.
            if (printSettings.ColorMode.DisplaySetting.Equals("BlackWhite", StringComparison.InvariantCultureIgnoreCase))
                enable = false;

            // Starts as On. It becomes Default when the shifts equal the ones held by the current
            // quality preset, or Off when they are all zero.
            var defaultAdjustString = "";
            if (enable)
            {
                defaultAdjustString = CultureManager.Get(StringIds.Generic_On);
                if (isColor)
                {
                    // Default is tested before Off. For example, shifts of 5, 0, 0 against quality
                    // shifts of 5, 0, 0 show Default, and all-zero shifts also show Default when
                    // the quality's shifts are zero too.
                    if (setting.ColorBrightnessShift == printSettings.Quality.ColorBrightnessShift && setting.GreenRedShift == printSettings.Quality.GreenRedShift && setting.BlueYellowShift == printSettings.Quality.BlueYellowShift)
                        defaultAdjustString = CultureManager.Get(StringIds.Generic_Default);
                    else if (setting.ColorBrightnessShift == 0 && setting.GreenRedShift == 0 && setting.BlueYellowShift == 0)
                        defaultAdjustString = CultureManager.Get(StringIds.Generic_Off);
                }
                else
                {
                    // In a non-color mode only the brightness shift is compared, because the
                    // green-red and blue-yellow shifts have no sliders there.
                    if (setting.ColorBrightnessShift == printSettings.Quality.ColorBrightnessShift)
                        defaultAdjustString = CultureManager.Get(StringIds.Generic_Default);
                    else if (setting.ColorBrightnessShift == 0)
                        defaultAdjustString = CultureManager.Get(StringIds.Generic_Off);
                }
            }
            //Hide RGB channel adjustments if the printer is in Black-White mode or is a black-white printer only.
            if (isColor)
                tile.Title = CultureManager.Get(StringIds.Tile_ColorAdjustments_Header);
            else
                tile.Title = CultureManager.Get(StringIds.Tile_Brightness_Header);

            tile.Icon = @"MilatecColorAdjustmentIcon";
            tile.Value = enable ? defaultAdjustString : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);

            // Template lookups and casts below can throw; the empty catch keeps the tile's text
            // state even if the icon cannot be updated.
            try
            {
                //Override the DataTemplate to show/hide new elements depending on whether the printer supports Color.
                // Because this is in code and not in XAML, we need this to make the page update before we can find the visuals we need.  Otherwise the Visual will be null.
                this.UpdateLayout();

                var ColorAdjustmentsIcon = tile.IconViewbox;
                if (ColorAdjustmentsIcon == null)
                    return;

                //FindVisualChild may find the container ContentPresenter of the DataTemplate that is of type Color Adjustment, but we need the entire ContentPresenter to get the DataTemplate.
                var ColorAdjustmentsContentPresenter = FindVisualChild<ContentPresenter>(ColorAdjustmentsIcon);
                if (ColorAdjustmentsContentPresenter == null)
                    return;

                // Without a ContentTemplate, FindName has nothing to search, so the sliders are
                // left as they are.
                var template = ColorAdjustmentsContentPresenter.ContentTemplate;
                if (template == null)
                    return;

                // For non-color modes the slider grid becomes a single row and both color channel
                // grids are collapsed, leaving only brightness.
                if (!isColor)
                {
                    //In the B&W version, K channel sliders are above black and white markers.
                    UniformGrid SliderBarGrid = (UniformGrid)template.FindName("SliderBarGrid", ColorAdjustmentsContentPresenter);
                    if (SliderBarGrid != null)
                        SliderBarGrid.Rows = 1;

                    //In the B&W version, do not show color channel sliders.
                    Grid GreenRedGrid = (Grid)template.FindName("GreenRed", ColorAdjustmentsContentPresenter);
                    if (GreenRedGrid != null)
                        GreenRedGrid.Visibility = Visibility.Collapsed;

                    // The same variable is reused to collapse the BlueYellow grid.
                    GreenRedGrid = (Grid)template.FindName("BlueYellow", ColorAdjustmentsContentPresenter);
                    if (GreenRedGrid != null)
                        GreenRedGrid.Visibility = Visibility.Collapsed;
                }

                // Finds the text box and slider named by the channel prefix, for example
                // "BrightnessTextBox" and "BrightnessSlider", and skips whichever one is missing.
                void FindColorAdjustVisualsAndSetValues(string colorChannel, int setValue) // Apply these settings to XAML
                {
                    TextBox colorChannelAdjustText = (TextBox)template.FindName(colorChannel + "TextBox", ColorAdjustmentsContentPresenter);
                    Slider colorChannelAdjustSlider = (Slider)template.FindName(colorChannel + "Slider", ColorAdjustmentsContentPresenter);

                    if (colorChannelAdjustText != null)
                        colorChannelAdjustText.Text = (enable && setValue != 0) ? setValue.ToString() : string.Empty; //Do not display "0" to user in Color Adjustments tile's text fields
                    if (colorChannelAdjustSlider != null)
                        colorChannelAdjustSlider.Value = (enable) ? setValue : 0; //TextBox does not have default value, but both of these do.

                } //end FindColorAdjustVisualsAndSetValues

                // Brightness is always written; the color channels are written only when the mode
                // is Color, matching the grids collapsed above.
                int setNumber = setting.ColorBrightnessShift;
                FindColorAdjustVisualsAndSetValues("Brightness", setNumber); // set Brightness slider and text
                if (isColor)
                {
                    setNumber = setting.GreenRedShift;
                    FindColorAdjustVisualsAndSetValues("GreenRed", setNumber); // set GreenRed slider and text
                    setNumber = setting.BlueYellowShift;
                    FindColorAdjustVisualsAndSetValues("BlueYellow", setNumber); // set BlueYellow slider and text
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the stamp selection, with an off icon only for the exact "No Stamp" value.
        /// </summary>
        private void UpdateTileStamp(bool enable = true)
        {
            var tile = this.GetTileFromGrid("StampTile");
            if (tile == null)
                return;

            // stamp selector
            var setting = printSettings.Stamp;
            string stampIconName;

            string stampOptionString = setting.DisplaySetting;
            // This is an exact, case-sensitive comparison, so any other spelling gets the regular
            // stamp icon.
            if (stampOptionString == "No Stamp") // Differs from localized invariant string, same key name like in Windows Driver.
            {
                stampIconName = "DORRELORIconStampOff";
            }
            else
            {
                stampIconName = @"MilatecIconStamp";
            }

            tile.Title = CultureManager.Get(StringIds.Tile_Stamp_Header);
            tile.Icon = stampIconName;
            // The value is localized with the CheckForNoStampOption list rather than the default
            // list.
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.CheckForNoStampOption) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }
        /// <summary>
        /// Hides one named shape inside a presenter's DataTemplate and does nothing when the
        /// presenter, its template or the shape is missing.
        /// </summary>
        private static void HideShape(string shapeName, ContentPresenter contentPresenter)
        {
            if (contentPresenter == null) return;

            var template = contentPresenter.ContentTemplate;
            if (template == null) return;

            //page outline and margin icons are Paths in XAML DataTemplate.
            var shape = (Shape)template.FindName(shapeName, contentPresenter);
            if (shape != null)
                shape.Visibility = Visibility.Hidden; // Don't collapse it, because that will shrink the height of the tile when the tile templates are supposed to be a certain set size
        }

        /// <summary>
        /// Shows the margin method and redraws the margins icon: it resets the canvas scale for
        /// portrait and hides the shapes that do not belong to the chosen method.
        /// </summary>
        private void UpdateTileMargins(bool enable = true)
        {
            var tile = this.GetTileFromGrid("MarginsTile");
            if (tile == null)
                return;

            var setting = printSettings.MarginMethodSetting;
            string marginIconName = "MilatecIconMargins";

            tile.Title = CultureManager.Get(StringIds.Tile_Margin_Header);
            tile.Icon = marginIconName;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.MarginInvariantStringList) : "";
            // As with page size and orientation, this tile is disabled at PrintTime.
            tile.IsEnabled = !(Context == Contexts.PrintTime) && enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);

            try
            {
                //Override the DataTemplate to show/hide elements depending on the orientation and margin method.
                // Because this is in code and not in XAML, we need this to make the page update before we can find the visuals we need.  Otherwise the Visual will be null.
                this.UpdateLayout();

                if (tile.IconViewbox == null)
                    return;

                var contentPresenter = FindVisualChild<ContentPresenter>(tile.IconViewbox);
                if (contentPresenter == null)
                    return;

                // Uses the same "port" substring test as the page size tile, so "ReversePortrait"
                // also counts as portrait.
                var isPortrait = printSettings.OrientationSetting.CurrentSetting.ToLower().Contains("port");

                if (isPortrait)
                {
                    var template = contentPresenter.ContentTemplate;
                    if (template == null)
                        return;

                    // A portrait page resets the margin canvas to an identity scale. Landscape
                    // leaves whatever transform the template already has.
                    var MarginCanvas = (Canvas)template.FindName("MarginCanvas", contentPresenter);
                    if (MarginCanvas != null && isPortrait)
                    {
                        MarginCanvas.RenderTransform = new ScaleTransform(scaleX: 1, scaleY: 1); //scaleX is height, because of a flip transform on the entire group in XAML
                    }
                }

                // Each case hides the shapes that are not part of its picture. ShrinkImage, for
                // example, leaves the shrink arrows and the outline with margin visible.
                switch (setting.DisplaySetting) //ShrinkImage, ClipImage, ExpandPage, None
                {
                    case "ShrinkImage":
                        HideShape(shapeName: @"OffCircle", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"OffStroke", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageClipTopBottom", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageClipLeftRight", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageOutlineNoMargin", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ExpandArrows", contentPresenter: contentPresenter);
                        break;
                    case "ClipImage":
                        HideShape(shapeName: @"OffCircle", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"OffStroke", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageOutlineNoMargin", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ShrinkArrows", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ExpandArrows", contentPresenter: contentPresenter);
                        // In landscape the axes are swapped. For example, landscape with TopBottom
                        // 0 and LeftRight 10 hides ImageClipLeftRight and keeps
                        // ImageClipTopBottom.
                        if (isPortrait)
                        {
                            // A clip marker is shown only on an edge whose margin is greater than
                            // zero.
                            if (printSettings.MarginSizeSetting.TopBottom <= 0)
                                HideShape(shapeName: @"ImageClipTopBottom", contentPresenter: contentPresenter);
                            if (printSettings.MarginSizeSetting.LeftRight <= 0)
                                HideShape(shapeName: @"ImageClipLeftRight", contentPresenter: contentPresenter);
                        }
                        else
                        {
                            if (printSettings.MarginSizeSetting.TopBottom <= 0)
                                HideShape(shapeName: @"ImageClipLeftRight", contentPresenter: contentPresenter);
                            if (printSettings.MarginSizeSetting.LeftRight <= 0)
                                HideShape(shapeName: @"ImageClipTopBottom", contentPresenter: contentPresenter);
                        }
                        break;
                    // ExpandPage keeps only the expand arrows and the outline with margin from the
                    // changeable shapes.
                    case "ExpandPage":
                        HideShape(shapeName: @"OffCircle", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"OffStroke", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageOutlineNoMargin", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ShrinkArrows", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageClipTopBottom", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageClipLeftRight", contentPresenter: contentPresenter);
                        break;
                    // None and any unknown method keep the off circle, the off stroke and the
                    // no-margin outline, and hide all arrows, clips and the with-margin outline.
                    case "None":
                    default:
                        HideShape(shapeName: @"ShrinkArrows", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ExpandArrows", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageClipTopBottom", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageClipLeftRight", contentPresenter: contentPresenter);
                        HideShape(shapeName: @"ImageOutlineWithMargin", contentPresenter: contentPresenter);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps TrailingEdge and AllEdges to their own icons; every other value, including None,
        /// shows the border-off icon.
        /// </summary>
        private void UpdateTileRemoveBorder(bool enable = true)
        {
            var tile = this.GetTileFromGrid("RemoveBorderTile");
            if (tile == null)
                return;

            var setting = printSettings.RemoveBorderSetting;

            string iconName;
            switch (setting.DisplaySetting) //TrailingEdge, AllEdges, None
            {
                case "TrailingEdge":
                    iconName = @"MilatecIconTrimTrailingEdge";
                    break;
                case "AllEdges":
                    iconName = @"DORRELORIconRemoveBorderOn";
                    break;
                default:
                    iconName = @"DORRELORIconRemoveBorderOff";
                    break;
            }

            tile.Title = CultureManager.Get(StringIds.Tile_RemoveBorders_Header);
            tile.Icon = iconName;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.RemoveBorderInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }

        /// <summary>
        /// Center and Right have their own icons, while Left, Default and unknown values share the
        /// left icon.
        /// </summary>
        private void UpdateTileAlignment(bool enable = true)
        {
            var tile = this.GetTileFromGrid("AlignmentTile");
            if (tile == null)
                return;

            var setting = printSettings.AlignmentSetting;

            string iconName;
            switch (setting.DisplaySetting) //Left, Center, Right, Default
            {
                case "Center":
                    iconName = @"DORRELORIconAlignmentCenter";
                    break;
                case "Right":
                    iconName = @"DORRELORIconAlignmentRight";
                    break;
                case "Left":
                default:
                    iconName = @"DORRELORIconAlignmentLeft";
                    break;
            }

            tile.Title = CultureManager.Get(StringIds.Tile_Alignment_Header);
            tile.Icon = iconName;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.DefaultInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }


        /// <summary>
        /// Job, Set and JobSet each have an icon, and None or anything else shows the none icon.
        /// The value uses the separator string list.
        /// </summary>
        private void UpdateTileSeparator(bool enable = true)
        {
            var tile = this.GetTileFromGrid("SeparatorTile");
            if (tile == null)
                return;

            var setting = printSettings.SeparatorSetting;

            string iconName;
            switch (setting.DisplaySetting) // {SeparatorInvariantStringList}, "None" , "Job", "Set", "JobSet"
            {
                case "Job":
                    iconName = @"MilatecSeparatorIconJob";
                    break;
                case "Set":
                    iconName = @"MilatecSeparatorIconSet";
                    break;
                case "JobSet":
                    iconName = @"MilatecSeparatorIconJobSet";
                    break;
                case "None":
                default:
                    iconName = @"MilatecSeparatorIconNone";
                    break;
            }

            tile.Title = CultureManager.Get(StringIds.Tile_Separator_Header);
            tile.Icon = iconName;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.SeparatorInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }

        /// <summary>
        /// Top and Front share the front icon, and Rear, Below and any other value share the back
        /// icon.
        /// </summary>
        private void UpdateTileExitTray(bool enable = true)
        {
            var tile = this.GetTileFromGrid("ExitTrayTile");
            if (tile == null)
                return;

            var setting = printSettings.ExitTray;

            string iconName;
            switch (setting.DisplaySetting) // (Top, Rear, Front, Below, Default) {ExitTrayInvariantStringList}
            {
                case "Top":
                    iconName = @"DORRELORIconExitTrayFront";
                    break; // The rear of the printer is the (closer) front of the printer! 
                case "Rear":
                    iconName = @"DORRELORIconExitTrayBack";
                    break; // The front of the printer is the (further) rear of the printer
                case "Front":
                    iconName = @"DORRELORIconExitTrayFront";
                    break;
                case "Below":
                    iconName = @"DORRELORIconExitTrayBack";
                    break;
                default: //Out-of-Box driver setting
                    iconName = @"DORRELORIconExitTrayBack";
                    break;
            }

            tile.Title = CultureManager.Get(StringIds.Tile_ExitTray_Header);
            tile.Icon = iconName;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.DefaultInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }

        /// <summary>
        /// Off shows the grouping icon and Reverse shows 321. On, SmartStacking, Default and
        /// unknown values show 123.
        /// </summary>
        private void UpdateTileCollation(bool enable = true)
        {
            var tile = this.GetTileFromGrid("CollationTile");
            if (tile == null)
                return;

            var setting = printSettings.CollationSetting;

            string iconName;
            switch (setting.DisplaySetting) // {"Off", "On", "Reverse", "SmartStacking" } {CollationInvariantStringList}
            {
                case "Off":
                    iconName = @"DORRELORIconCollateGrouping";
                    break;
                case "Reverse":
                    iconName = @"DORRELORIconCollate321";
                    break;
                case "On":
                case "SmartStacking":
                case "Default":
                default:
                    iconName = @"DORRELORIconCollate123";
                    break;
            }

            tile.Title = CultureManager.Get(StringIds.Tile_Collation_Header);
            tile.Icon = iconName;
            // The collation list comes from CollationSetting itself rather than from
            // InvariantStrings like the other tiles.
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, CollationSetting.CollationInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }
        /// <summary>
        /// Only an exact "On" shows the mirror-on icon; Off, Default and anything else show it off.
        /// </summary>
        private void UpdateTileMirror(bool enable = true)
        {
            var tile = this.GetTileFromGrid("MirrorTile");
            if (tile == null)
                return;

            var setting = printSettings.MirrorSetting;

            string iconName;
            switch (setting.DisplaySetting) // "Off", "On", "Default"
            {
                case "On":
                    iconName = @"DORRELORIconMirrorOn";
                    break;
                case "Off":
                default:
                    iconName = @"DORRELORIconMirrorOff";
                    break;
            }

            tile.Title = CultureManager.Get(StringIds.Tile_Mirror_Header);
            tile.Icon = iconName;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.DefaultInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }
        /// <summary>
        /// Roll and Bypass have their own icons, while Auto and unknown sources share the auto
        /// icon.
        /// </summary>
        private void UpdateTileMediaSource(bool enable = true)
        {
            var tile = this.GetTileFromGrid("MediaSourceTile");
            if (tile == null)
                return;

            var setting = printSettings.MediaSourceSetting;

            string iconName;
            switch (setting.DisplaySetting) //{ MediaSourceInvariantStringList } 
            {
                case "Roll":
                    iconName = @"DORRELORIconEditMediaRoll";
                    break;
                case "Bypass":
                    iconName = @"DORRELORIconMediaSheet";
                    break;
                case "Auto":
                default:
                    iconName = @"DORRELORIconMediaAuto";
                    break;
            }

            tile.Title = CultureManager.Get(StringIds.Tile_MediaSource_Header);
            tile.Icon = iconName;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.MediaSourceInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }

        // 
        // folder
        // 
        private void UpdateTileFolder(bool enable = true)
        {
            var tile = this.GetTileFromGrid("FolderTile");
            if (tile == null)
                return;

            var setting = printSettings.Folder;

            const string iconName = @"DORRELORIconFinishing";

            tile.Title = CultureManager.Get(StringIds.Tile_Folding_Header);
            tile.Icon = iconName;
            tile.Value = enable ? InvariantStrings.Localized(setting.DisplaySetting, InvariantStrings.FolderInvariantStringList) : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();
            ShowTileBorder(tile, setting);
        }
    } // MainWindow class
} // PrinterExtension namespace
