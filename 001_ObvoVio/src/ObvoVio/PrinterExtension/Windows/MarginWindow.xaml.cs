/*
 * Implements a modal dialog that edits how margins are applied to the printed page, the left/right
 * and top/bottom margin sizes, and the unit they are shown in. Query copies the current print
 * settings into public fields, shows the window, and writes the method, margins and unit back only
 * when the user confirms with OK. While the window is open, radio clicks, typed text and arrow
 * presses all update the same micron-valued fields and then redraw the preview canvas through
 * UpdateIcon. Text boxes are refilled through UpdateTextBox, which lowers UserTextBoxChange so
 * TextBox_Changed ignores those programmatic edits. A held arrow repeats through a thread-pool
 * timer whose ticks are marshalled back to the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using static ObvoVio.PrinterExtension.WindowRoundedStyle;
using ObvoVio.DataMaps;
using ObvoVio.PrintSetting;
using ObvoVio.PrinterExtension.Windows;
using ObvoVio.PrinterExtension.Localize;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace ObvoVio.PrinterExtension.Windows
{
    /// <summary>
    /// Interaction logic for MarginWindow.xaml
    /// </summary>
    public partial class MarginWindow : Window
    {

        /// <summary>
        /// Margin sizes in microns, applied to each side of their axis; the preview subtracts or
        /// adds them twice per axis.
        /// </summary>
        public int TopBottom;
        public int LeftRight;
        /// <summary>
        /// Page extents in microns, already arranged so that the width is the shorter side for
        /// portrait and the longer side for landscape.
        /// </summary>
        public int PageWidth;
        public int PageHeight;
        public bool IsPortrait;

        /// <summary>
        /// Selects the display unit only; the stored values stay in microns whichever unit is
        /// chosen.
        /// </summary>
        public bool UseInches;
        public string Method = MarginMethodSetting.Methods.None;

        /// <summary>
        /// Set by Query after OK by comparing the edited values with the settings before they are
        /// overwritten, so a caller can tell whether anything actually changed.
        /// </summary>
        public bool MarginsChanged;
        public bool UnitsChanged;

        /// <summary>
        /// Stays false until the native window exists; UpdateIcon and TextBox_Changed return early
        /// before then, so nothing is parsed or drawn during InitializeComponent or while Query
        /// prepares the controls.
        /// </summary>
        private bool SourceIsInitialized = false;
        /// <summary>
        /// Read in OnSourceInitialized to place the window, so a caller has to set it before
        /// calling Query.
        /// </summary>
        public Point WindowCenter = new Point(0,0);

        private readonly AllSettingsGroup CurrentSettings;
        private readonly UserInterface_SettingsCollection UISettings;

        public WindowRoundedStyle.TitleBar TitleBar;

        /// <summary>
        /// Lowered around every programmatic Text assignment so TextBox_Changed does not parse text
        /// the code itself just wrote and feed it back into the fields.
        /// </summary>
        private bool UserTextBoxChange = true;

        /// <summary>
        /// Takes its settings objects from the parent window; Query later reads from and writes to
        /// the parent's printSettings, not to a private copy held here.
        /// </summary>
        public MarginWindow(MainWindow parent)
        {
            Owner = parent;

            InitializeComponent();
            TitleBar = new TitleBar(this, OnCloseButtonClick);

            CurrentSettings = parent.printSettings;
            UISettings = parent.UISettings;

            this.OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);
            this.mmButton.Content = CultureManager.Get(StringIds.MeasurementUnits_Millimeters_Name);
            this.inchesButton.Content = CultureManager.Get(StringIds.MeasurementUnits_Inches_Name);
            this.Title = CultureManager.Get(StringIds.Tile_Margin_Header).ToUpper();
            this.MarginMethodNoneLabel.Text = CultureManager.Get(StringIds.Margin_None_Name);
            this.MarginMethodShrinkImageLabel.Text = CultureManager.Get(StringIds.Margin_ShrinkImage_Name);
            this.MarginMethodClipImageLabel.Text = CultureManager.Get(StringIds.Margin_ClipImage_Name);
            this.MarginMethodExpandPageLabel.Text = CultureManager.Get(StringIds.Margin_ExpandPage_Name);
            this.LabelLR.Content = CultureManager.Get(StringIds.Margin_LeftRight_Name);
            this.LabelTB.Content = CultureManager.Get(StringIds.Margin_TopBottom_Name);
        }

        private void SwapInts(ref int x, ref int y)
        { int temp = x; x = y; y = temp; }

        /// <summary>
        /// Returns true only when the dialog closed through OK; on cancel or close the settings are
        /// left untouched and the change flags stay false.
        /// </summary>
        public bool Query()
        {
            Method = CurrentSettings.MarginMethodSetting.CurrentSetting;

            TopBottom = CurrentSettings.MarginSizeSetting.TopBottom;
            LeftRight = CurrentSettings.MarginSizeSetting.LeftRight;

            UseInches = CurrentSettings.PageSizeSetting.PageSizeFlags.UseInches;
            UnitsChanged = false;
            MarginsChanged = false;

            // The page size is stored as short and long extents, so width and height are first
            // taken as short and long and then swapped when that contradicts the orientation. For
            // example, A4 landscape starts as 210000 by 297000, the height is larger, and the swap
            // gives 297000 by 210000.
            PageWidth = (int)CurrentSettings.PageSizeSetting.CurrentPageSize.ShortExtentMicrons;
            PageHeight = (int)CurrentSettings.PageSizeSetting.CurrentPageSize.LongExtentMicrons;
            // Orientation is detected by a case-insensitive search for the substring "port"; any
            // other value is treated as landscape.
            IsPortrait = CurrentSettings.OrientationSetting.CurrentSetting.ToLower().Contains("port");
            if (IsPortrait)
            {
                if (PageWidth > PageHeight) { SwapInts(ref PageWidth, ref PageHeight); }
            }
            else
            {
                if (PageHeight > PageWidth) { SwapInts(ref PageWidth, ref PageHeight); }
            }

            inchesButton.IsChecked = UseInches;
            mmButton.IsChecked = !UseInches;

            // Setting IsChecked from code does not raise Click, so Radio_Click does not run here.
            // An unknown stored method falls back to None, and that None is what gets written back
            // on OK.
            switch (Method)
            {
                case MarginMethodSetting.Methods.None: MarginMethodNone.IsChecked = true; break;
                case MarginMethodSetting.Methods.ShrinkImage: MarginMethodShrinkImage.IsChecked = true; break;
                case MarginMethodSetting.Methods.ClipImage: MarginMethodClipImage.IsChecked = true; break;
                case MarginMethodSetting.Methods.ExpandPage: MarginMethodExpandPage.IsChecked = true; break;
                default: Method = MarginMethodSetting.Methods.None; MarginMethodNone.IsChecked = true; break;
            }

            // Any exception thrown while the dialog is showing is swallowed, so execution still
            // reaches the DialogResult check below.
            try { this.ShowDialog(); }
            catch (Exception) { }

            if (DialogResult == true)
            {
                // The comparisons run before the assignments below; done afterwards they would
                // always find the values equal.
                if (UseInches != CurrentSettings.PageSizeSetting.PageSizeFlags.UseInches) { UnitsChanged = true; }
                if ((CurrentSettings.MarginMethodSetting.CurrentSetting != Method)
                 || (CurrentSettings.MarginSizeSetting.LeftRight != LeftRight)
                 || (CurrentSettings.MarginSizeSetting.TopBottom != TopBottom)
                ) { MarginsChanged = true; }

                // Only the unit, the method and the two margins are written back. Edits to
                // PageWidth and PageHeight affect the preview alone.
                CurrentSettings.PageSizeSetting.PageSizeFlags.UseInches = UseInches;
                CurrentSettings.MarginMethodSetting.CurrentSetting = Method;
                CurrentSettings.MarginSizeSetting.LeftRight = LeftRight;
                CurrentSettings.MarginSizeSetting.TopBottom = TopBottom;
            }

            return (bool)DialogResult;
        }

        /// <summary>
        /// Inside this class, calls to ShowDialog resolve to this private wrapper, which simply
        /// forwards to the base window.
        /// </summary>
        private new bool? ShowDialog()
        { return base.ShowDialog(); }

        private void OnLoaded(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Runs once the native window exists, before first render. It positions the window,
        /// enables the drawing guard, and then fills the boxes and preview for the first time.
        /// </summary>
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            LayoutHelpers.SetWindowLocation(this, WindowCenter);
            SourceIsInitialized = true;
            UpdateTextBoxesAndIcon();
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        { CloseDialog(false); }

        /// <summary>
        /// Dispatches on the button's name; any name other than OK closes the dialog as cancelled.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            string ButtonName = ((Button)sender).Name;
            switch (ButtonName)
            {
                case "CancelButton":    { CloseDialog(false); } break;
                case "OK_Button":       { CloseDialog(true); } break;
                default:                { CloseDialog(false); } break;
            }

        }

        /// <summary>
        /// Setting DialogResult on a modal window closes it and makes ShowDialog return in Query.
        /// On OK, an out-of-range margin is clamped and the dialog stays open with a beep so the
        /// user sees the corrected value.
        /// </summary>
        private void CloseDialog(bool result)
        {
            if (result)
            {
                // The || stops at the first true result, so when LeftRight needs correction
                // TopBottom is not passed to EnforceLimits in this call.
                if (EnforceLimits(ref LeftRight) || EnforceLimits(ref TopBottom))
                {
                    UpdateTextBoxesAndIcon();
                    OK_Button.Focus();
                    SignalError();
                    return;
                }
            }
            DialogResult = result;
        }

        public void OnArrowClick(object sender, EventArgs e)
        { StopTimer(); }

        /// <summary>
        /// Shared by the four method buttons and the two unit buttons; each one changes a single
        /// field and then refreshes every box in the new state.
        /// </summary>
        private void Radio_Click(object sender, RoutedEventArgs e)
        {
            string ButtonName = ((RadioButton)sender).Name;
            switch (ButtonName)
            {
                case "MarginMethodNone": Method = MarginMethodSetting.Methods.None; break;
                case "MarginMethodShrinkImage": Method = MarginMethodSetting.Methods.ShrinkImage; break;
                case "MarginMethodClipImage": Method = MarginMethodSetting.Methods.ClipImage; break;
                case "MarginMethodExpandPage": Method = MarginMethodSetting.Methods.ExpandPage; break;
                case "inchesButton": UseInches = true; break;
                case "mmButton": UseInches = false; break;
                default: return;
            }
            UpdateTextBoxesAndIcon();
        }

        /// <summary>
        /// Reformats all four boxes in the current unit and redraws the preview. When the method is
        /// None, the margin inputs and the margin markers on the canvas are disabled and hidden.
        /// </summary>
        private void UpdateTextBoxesAndIcon()
        {
            UpdateTextBox(textBoxLR, LeftRight);
            UpdateTextBox(textBoxTB, TopBottom);
            UpdateTextBox(textBoxWidth, PageWidth);
            UpdateTextBox(textBoxHeight, PageHeight);
            UpdateIcon();
            if (Method.Equals(MarginMethodSetting.Methods.None))
            {
                MarginSizes.Opacity = 0.5;
                textBoxLR.IsEnabled = false;
                textBoxTB.IsEnabled = false;
                // The boxes are cleared with the guard lowered, because TextBox_Changed would
                // otherwise read the empty text and overwrite LeftRight and TopBottom.
                UserTextBoxChange = false;
                textBoxLR.Text = "";
                textBoxTB.Text = "";
                UserTextBoxChange = true;
                TopBottomTextBlock.Visibility = Visibility.Hidden;
                ArrowLeft.Visibility = Visibility.Hidden;
                LeftRightMarginTextBlockWithArrow.Visibility = Visibility.Hidden;
                ArrowUp.Visibility = Visibility.Hidden;
                ArrowDown.Visibility = Visibility.Hidden;
            }
            else
            {
                MarginSizes.Opacity = 1.0;
                textBoxLR.IsEnabled = true;
                textBoxTB.IsEnabled = true;
                TopBottomTextBlock.Visibility = Visibility.Visible;
                ArrowLeft.Visibility = Visibility.Visible;
                LeftRightMarginTextBlockWithArrow.Visibility = Visibility.Visible;
                ArrowUp.Visibility = Visibility.Visible;
                ArrowDown.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Snaps a value to the nearest integer when its fractional part is within 0.01 of it; for
        /// example 24.999 becomes 25.0 and 3.004 becomes 3.0. For negative input the fraction is
        /// never above 0.01, so it is always dropped and the value is truncated toward zero.
        /// </summary>
        private void FuzzyRounding(ref double d)
        {
            double IntPart = Math.Truncate(d);
            double FracPart = d - IntPart;
            if (FracPart >= 0.99) { FracPart = 1.00; }
            if (FracPart <= 0.01) { FracPart = 0.00; }
            d = IntPart + FracPart;
        }

        /// <summary>
        /// Converts microns to text: unit 0 divides by 1000 for millimetres with at most two
        /// decimals, and unit 1 divides by 25400 for inches with one to three decimals. For
        /// example, 5000 microns gives "5" in mm and "0.197" in inches, and 24999 microns snaps to
        /// "25" in mm. Any other unit value prints the raw number.
        /// </summary>
        public string MicronsToString(double Microns, int StringUnits = -1 /* -1:display raw, 0:display mm, 1:display inches */)
        {
            double dMicrons = Microns;
            string display;
            if (StringUnits == 0)
            {
                dMicrons = dMicrons / 1000;
                FuzzyRounding(ref dMicrons);
                display = dMicrons.ToString("0.##", CultureManager.NumberFormat);
            }
            else if (StringUnits == 1)
            {
                dMicrons = dMicrons / 25400;
                FuzzyRounding(ref dMicrons);
                display = dMicrons.ToString("0.0##", CultureManager.NumberFormat); ;
            }
            else
            {
                display = dMicrons.ToString();
            }
            // Trim removes separators from both ends of the string, so a dot or comma left at the
            // start or end by the formatting is dropped.
            display = display.Trim(".".ToCharArray());
            display = display.Trim(",".ToCharArray());
            display = display.Trim();
            return display;
        }

        /// <summary>
        /// Recomputes the preview from the current fields. The page drawn depends on the method: it
        /// grows by two margins per axis for ExpandPage. The image drawn also depends on the
        /// method: it is scaled for ShrinkImage, cut down by the margins for ClipImage, and equal
        /// to the page otherwise. Any exception is swallowed, so a failed draw leaves the previous
        /// drawing on screen.
        /// </summary>
        private void UpdateIcon()
        {
            if (!SourceIsInitialized) { return; }

            try
            {
                // Clamping works on copies, so the preview never draws a negative or oversized
                // margin while the fields keep what the user typed until OK validates them.
                int tmpLeftRight = LeftRight;
                int tmpTopBottom = TopBottom;
                EnforceLimits(ref tmpLeftRight);
                EnforceLimits(ref tmpTopBottom);

                // Collapses the grid row holding the page width and height editors unless
                // development test buttons are enabled in the UI settings.
                if (!UISettings.ShowDevelopmentTestButtons)
                {
                    PageSizeTest.Height = new GridLength(0, GridUnitType.Pixel);
                }

                double PW = PageWidth;
                double PH = PageHeight;

                // For ExpandPage, the margins are added outside the page, so the printed sheet and
                // its dimension labels grow while the image keeps the original size.
                if (Method.Equals(MarginMethodSetting.Methods.ExpandPage))
                {
                    PW = PW + 2 * tmpLeftRight;
                    PH = PH + 2 * tmpTopBottom;
                }

                PageHeightTextBlock.Text = "← " + MicronsToString(PH, UseInches ? 1 : 0) + " →";
                PageWidthTextBlock.Text = "← " + MicronsToString(PW, UseInches ? 1 : 0) + " →";

                double IW = PageWidth;
                double IH = PageHeight;
                double scale = 1.0;
                double halfMargX = tmpLeftRight;
                double halfMargY = tmpTopBottom;

                // For ShrinkImage, the image keeps its aspect ratio by using the smaller of the
                // two shrink factors. For example, a 210000 by 297000 page with 10000 margins
                // gives sx 0.9048 and sy 0.9327, so the scale is 0.9048 and the label reads
                // "90.48%". The effective top/bottom margin is then recomputed as (297000 −
                // 268714) / 2 = 14143.
                if (Method.Equals(MarginMethodSetting.Methods.ShrinkImage))
                {
                    double sx = (PW - 2 * halfMargX) / PW;
                    double sy = (PH - 2 * halfMargY) / PH;
                    scale = (sx < sy) ? sx : sy;
                    IW = IW * scale;
                    IH = IH * scale;
                    halfMargX = (PW - IW) / 2.0;
                    halfMargY = (PH - IH) / 2.0;
                    PageScaleTextBlock.Text = ((scale * 100).ToString("0.##")) + "%";
                }
                else if (Method.Equals(MarginMethodSetting.Methods.ClipImage))
                {
                    // For ClipImage, the image keeps its scale and loses a margin on each side,
                    // which the red dashed lines below mark.
                    IW = IW - 2 * halfMargX;
                    IH = IH - 2 * halfMargY;
                    PageScaleTextBlock.Text = "100%";
                }
                else
                {
                    PageScaleTextBlock.Text = "100%";
                }

                // The margin labels show the effective margins; for ShrinkImage these can be
                // larger than what was typed on the axis that did not limit the scale.
                TopBottomTextBlock.Text = MicronsToString(halfMargY, UseInches ? 1 : 0);
                LeftRightMarginTextBlockWithArrow.Text = MicronsToString(halfMargX, UseInches ? 1 : 0) + " →";

                // Forces a layout pass so the ActualWidth and ActualHeight of the text blocks used
                // for positioning below reflect the text just assigned.
                UpdateLayout();
                
                // Preview scaling works in canvas units (the canvas is 500 by 500, inside a
                // Viewbox). GeometryMargin keeps room around the drawing for the labels and tick
                // marks.
                double DistanceBetweenPageAndImage = 60d;
                double GeometryMargin = 1.33 * DistanceBetweenPageAndImage;
                double TopMargin = 51000d;
                double CW = MainCanvas.Width;

                double CH = MainCanvas.Height;
                // The fit is computed from the unexpanded page plus a fixed 51000-micron allowance
                // per side, so the drawing scale does not jump when the method or margins change.
                double PWL = PageWidth + 2 * TopMargin;
                double PHL = PageHeight + 2 * TopMargin;
                double sxL = (MainCanvas.Width - 2 * GeometryMargin) / PWL;
                double syL = (MainCanvas.Height - 2 * GeometryMargin) / PHL;
                // Example for A4 portrait: sxL = 340.4 / 312000 = 0.001091 and syL = 340.4 /
                // 399000 = 0.000853. The smaller value wins, so the page is drawn about 179 by 253
                // units.
                double scaleL = (sxL < syL) ? sxL : syL;
                double PWi = PW * scaleL;
                double PHi = PH * scaleL;
                // Page and image rectangles are each centred on the canvas independently, so an
                // image smaller than the page keeps an equal border on both sides.
                double halfMargLPageX = (CW - PWi) / 2.0;
                double halfMargLPageY = (CH - PHi) / 2.0;
                double IWi = IW * scaleL;
                double IHi = IH * scaleL;
                double halfMargIX = (CW - IWi) / 2.0;
                double halfMargIY = (CH - IHi) / 2.0;



                Rect PageRect = new Rect(new Point(halfMargLPageX, halfMargLPageY), new Point(halfMargLPageX + PWi, halfMargLPageY + PHi));
                PathGeometry PG = new PathGeometry();
                PG.AddGeometry(new RectangleGeometry(PageRect));
                // The four extra lines are short extension ticks, 10 to 70 units out from the page
                // corners, above the top edge and to the right of the right edge, framing the
                // width and height labels.
                double margin = 60d;
                double left = 10d;
                double right = left + margin;
                PG.AddGeometry(new LineGeometry(new Point(halfMargLPageX, halfMargLPageY - left), new Point(halfMargLPageX, halfMargLPageY - right)));
                PG.AddGeometry(new LineGeometry(new Point(halfMargLPageX + PWi, halfMargLPageY - left), new Point(halfMargLPageX + PWi, halfMargLPageY - right)));
                PG.AddGeometry(new LineGeometry(new Point(halfMargLPageX + PWi + left, halfMargLPageY), new Point(halfMargLPageX + PWi + right, halfMargLPageY)));
                PG.AddGeometry(new LineGeometry(new Point(halfMargLPageX + PWi + left, halfMargLPageY + PHi), new Point(halfMargLPageX + PWi + right, halfMargLPageY + PHi)));
                PageOutline.Data = PG;

                Rect ImageRect = new Rect(new Point(halfMargIX, halfMargIY), new Point(halfMargIX + IWi, halfMargIY + IHi));
                ImageOutline.Data = new RectangleGeometry(ImageRect);

                // Top and Bottom of Image Rect
                double htmg = halfMargY * scaleL;
                // The clip lines sit inset from the page edge by the scaled margins and only span
                // between the insets, forming a dashed rectangle when both margins are non-zero.
                double hlmg = halfMargX * scaleL;
                // Clip lines for an axis are shown only in ClipImage mode and only when that
                // axis's clamped margin is positive; otherwise they are hidden rather than
                // removed.
                if (Method.Equals(MarginMethodSetting.Methods.ClipImage) && tmpTopBottom > 0)
                {
                    PathGeometry TBGeometry = new PathGeometry();
                    TBGeometry.AddGeometry(new LineGeometry(new Point(halfMargLPageX + hlmg, halfMargLPageY + htmg),
                                                        new Point(halfMargLPageX + PWi - hlmg, halfMargLPageY + htmg)));
                    TBGeometry.AddGeometry(new LineGeometry(new Point(halfMargLPageX + hlmg, halfMargLPageY + PHi - htmg), 
                                                        new Point(halfMargLPageX + PWi - hlmg, halfMargLPageY + PHi - htmg)));
                    TopBottomClip.Data = TBGeometry;
                    TopBottomClip.Visibility = Visibility.Visible;
                }
                else { TopBottomClip.Visibility = Visibility.Hidden; }

                // Left and Right of Image Rect
                if (Method.Equals(MarginMethodSetting.Methods.ClipImage) && tmpLeftRight > 0)
                {
                    PathGeometry LRGeometry = new PathGeometry();
                    LRGeometry.AddGeometry(new LineGeometry(new Point(halfMargLPageX + hlmg, halfMargLPageY + htmg),
                                                        new Point(halfMargLPageX + hlmg, halfMargLPageY + PHi -htmg)));
                    LRGeometry.AddGeometry(new LineGeometry(new Point(halfMargLPageX + PWi - hlmg, halfMargLPageY + htmg),
                                                        new Point(halfMargLPageX + PWi - hlmg, halfMargLPageY + PHi - htmg)));
                    LeftRightClip.Data = LRGeometry;
                    LeftRightClip.Visibility = Visibility.Visible;
                }
                else { LeftRightClip.Visibility = Visibility.Hidden; }

                // Text Locations
                double WID = PageScaleTextBlock.ActualWidth;
                double HEI = PageScaleTextBlock.ActualHeight;
                // The scale percentage is centred inside the image rectangle.
                Canvas.SetLeft(PageScaleTextBlock, halfMargIX + (IWi - WID) / 2);
                Canvas.SetTop(PageScaleTextBlock, halfMargIY + (IHi - HEI) / 2);

                WID = PageWidthTextBlock.ActualWidth;
                HEI = PageWidthTextBlock.ActualHeight;
                Canvas.SetLeft(PageWidthTextBlock, halfMargLPageX + (PWi - WID) / 2);
                Canvas.SetTop(PageWidthTextBlock, halfMargLPageY - HEI - 10);

                WID = PageHeightTextBlock.ActualWidth;
                HEI = PageHeightTextBlock.ActualHeight;
                // PageHeightTextBlock is rotated 90 degrees by a render transform, which does not
                // affect layout size, so its ActualWidth runs vertically. That is why WID centres
                // it along the page height and HEI offsets it to the right.
                Canvas.SetLeft(PageHeightTextBlock, halfMargLPageX + PWi + HEI + 10);
                Canvas.SetTop(PageHeightTextBlock, halfMargLPageY + (PHi - WID) / 2);


                // The arrows: down-up, and margin text
                double DownUpArrowX = halfMargIX + 0.25 * IWi;
                // The vertical arrows and top/bottom text are placed a quarter of the way across
                // the image, below the page's bottom edge; the offsets scaled by the arrows' own
                // heights tuck them against the edges.
                Canvas.SetLeft(ArrowDown, DownUpArrowX);
                Canvas.SetTop(ArrowDown, halfMargIY + IHi - ArrowDown.ActualHeight * 0.833);
                Canvas.SetLeft(ArrowUp, DownUpArrowX);
                Canvas.SetTop(ArrowUp, halfMargLPageY + PHi - ArrowUp.ActualHeight * 0.3);

                Canvas.SetLeft(TopBottomTextBlock, DownUpArrowX);
                Canvas.SetTop(TopBottomTextBlock, halfMargLPageY + PHi + ArrowUp.ActualHeight * 0.5);

                // The left/right margin text is placed three quarters of the way down the image
                // and right-aligned to the page's left edge, with the arrow glyph starting at the
                // image's left edge.
                double LeftRightArrowY = halfMargIY + IHi * 0.75 - LeftRightMarginTextBlockWithArrow.ActualHeight / 2;
                Canvas.SetLeft(LeftRightMarginTextBlockWithArrow, halfMargLPageX - LeftRightMarginTextBlockWithArrow.ActualWidth + 4);
                Canvas.SetTop(LeftRightMarginTextBlockWithArrow, LeftRightArrowY);

                Canvas.SetLeft(ArrowLeft, halfMargIX - 4);
                Canvas.SetTop(ArrowLeft, LeftRightArrowY);

            }
            catch (Exception) { }
        }

        /// <summary>
        /// The cast to uint is applied before formatting. The guard is lowered only around the
        /// assignment, so TextChanged raised by this write is ignored.
        /// </summary>
        private void UpdateTextBox(TextBox textBox, int microns)
        {
            UserTextBoxChange = false;
            textBox.Text = MicronsToString((uint)microns, UseInches ? 1 : 0);
            UserTextBoxChange = true;
        }

        /// <summary>
        /// Accepts either a comma or a dot as the decimal separator by normalizing to a dot and
        /// parsing with invariant culture, so "12,5" and "12.5" both give 12.5. Text that cannot be
        /// parsed yields 0.0.
        /// </summary>
        private static double StringToDouble(string str)
        {
            try
            {
                str = str.Replace(',', '.');
                return Convert.ToDouble(str, System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            catch { return 0.0; }
        }

        /// <summary>
        /// Allows only digits, dots and commas; an empty string passes.
        /// </summary>
        private bool CheckChars(string str)
        {
            for (int i = 0; i < str.Length; ++i)
            {
                if (!"1234567890.,".Contains(str.Substring(i, 1))) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Counts dots and commas together, so text such as "1.5,2" counts as two separators and is
        /// rejected by TextBox_Changed.
        /// </summary>
        private uint CountPeriods(string str)
        {
            uint count = 0;
            foreach (char c in str) {if (c == '.') { ++count; }}
            foreach (char c in str){ if (c == ',') { ++count; } }
            return count;
        }

        /// <summary>
        /// Clamps to the range from 0 to MarginSizeSetting.MaximumMargin and reports whether the
        /// value had to change; CloseDialog uses that result to block OK.
        /// </summary>
        private bool EnforceLimits(ref int X)
        {
            bool correctionMade = false;
            if (X < 0) { X = 0; correctionMade = true; }
            if (X > MarginSizeSetting.MaximumMargin) { X = MarginSizeSetting.MaximumMargin; correctionMade = true; }
            return correctionMade;
        }

        /// <summary>
        /// Handles user edits in any of the four boxes. Rejected text triggers SendBackSpace;
        /// accepted text is converted to microns in the current unit and stored in the field
        /// matching the box's name. Only the preview is redrawn, so the box keeps exactly what the
        /// user typed.
        /// </summary>
        private void TextBox_Changed(object sender, RoutedEventArgs e)
        {
            if (!UserTextBoxChange) { return; }
            if (!SourceIsInitialized) { return; }
            string str = ((TextBox)sender).Text;
            // Rejects text with characters other than digits and separators, or with more than one
            // separator of either kind.
            if (!CheckChars(str) || (CountPeriods(str) > 1))
            {
                SendBackSpace();
                return;
            }
            int microns = (int)PageSizeHelper.StringToMicrons(str, UseInches ? 1 : 0);
            switch (((TextBox)sender).Name)
            {
                case "textBoxLR": { LeftRight = microns; } break;
                case "textBoxTB": { TopBottom = microns; } break;
                case "textBoxWidth": { PageWidth = microns; } break;
                case "textBoxHeight": { PageHeight = microns; } break;
                default: { } break;
            }
            UpdateIcon();
        }

        /// <summary>
        /// Console.Beep takes a frequency in hertz and a duration in milliseconds.
        /// </summary>
        private void SignalError()
        { Console.Beep(786, 100); }

        /// <summary>
        /// Injects a Backspace press and release through keybd_event; TextBox_Changed calls this
        /// whenever the text fails its character or separator checks.
        /// </summary>
        private void SendBackSpace()
        {
            NativeMethods.keybd_event(8, 0,
                                      1, (UIntPtr)0);
            NativeMethods.keybd_event(8, 0,
                                      1 | 2, (UIntPtr)0);   // key up
        }

        /// <summary>
        /// Steps up to the next multiple of increment. A value already within 0.01 steps of a
        /// multiple moves a full step instead of staying put. For example, 5.3 mm becomes 6, 5.0
        /// becomes 6, and 0.197 inch with step 0.1 gives 1.97, which rounds up to 2, so the result
        /// is 0.2.
        /// </summary>
        private void RaiseValue(ref double value, double increment)
        {
            double dbl = (double)value;
            try
            {
                dbl = dbl / increment;
                double intPart = Math.Ceiling(dbl);
                // The tolerance absorbs floating-point error from the division, such as 0.3 / 0.1
                // evaluating just above 3.
                if ((dbl < (intPart + .01)) && (dbl > (intPart - .01)))
                { dbl = dbl + 1; }
                else
                { dbl = intPart; }
                value = dbl * increment;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Mirrors RaiseValue using Floor. For example, 0.197 inch with step 0.1 gives 1.97, which
        /// floors to 1, so the result is 0.1; 6.0 mm becomes 5.
        /// </summary>
        private void LowerValue(ref double value, double increment)
        {
            double dbl = (double)value;
            try
            {
                dbl = dbl / increment;
                double intPart = Math.Floor(dbl);
                if ((dbl < (intPart + .01)) && (dbl > (intPart - .01)))
                { dbl = dbl - 1; }
                else
                { dbl = intPart; }
                value = dbl * increment;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Converts a value in the current unit to microns, truncating toward zero, and clamps it
        /// between minimum and maximum. For example, 0.2 inch gives 5080 microns.
        /// </summary>
        private int TextBoxValueToMicrons(double value, int maximum, int minimum = 0)
        {
            int microns = UseInches ? (int)(value * 25400) : (int)(value * 1000);
            if (microns > maximum) { microns = maximum; }
            if (microns < minimum) { microns = minimum; }
            return microns;
        }

        /// <summary>
        /// Performs one arrow step for the arrow whose Viewbox name is given. Margins step by 1 mm
        /// or 0.1 inch and are capped at MaximumMargin, while page sizes step by 10 mm or 1 inch
        /// within fixed micron bounds. The box is rewritten and the preview redrawn.
        /// </summary>
        private void ProcessArrow(string arrow)
        {
            // Margin steps are also blocked for None, where the margin boxes are cleared and
            // disabled, so arrows cannot change values that are not shown.
            if (Method.Equals(MarginMethodSetting.Methods.None)) { return; }
            double dub;
            switch (arrow)
            {
                case "RaiseArrowLR":
                    // Steps from the text currently shown rather than from the field, so a partly
                    // typed or snapped value is the starting point; an unparsable box counts as 0.
                    dub = StringToDouble(textBoxLR.Text);
                    RaiseValue(ref dub, UseInches ? 0.1 : 1);
                    LeftRight = TextBoxValueToMicrons(dub, MarginSizeSetting.MaximumMargin);
                    UpdateTextBox(textBoxLR, LeftRight);
                    break;
                case "LowerArrowLR":
                    dub = StringToDouble(textBoxLR.Text);
                    LowerValue(ref dub, UseInches ? 0.1 : 1);
                    LeftRight = TextBoxValueToMicrons(dub, MarginSizeSetting.MaximumMargin);
                    UpdateTextBox(textBoxLR, LeftRight);
                    break;
                case "RaiseArrowTB":
                    dub = StringToDouble(textBoxTB.Text);
                    RaiseValue(ref dub, UseInches ? 0.1 : 1);
                    TopBottom = TextBoxValueToMicrons(dub, MarginSizeSetting.MaximumMargin);
                    UpdateTextBox(textBoxTB, TopBottom);
                    break;
                case "LowerArrowTB":
                    dub = StringToDouble(textBoxTB.Text);
                    LowerValue(ref dub, UseInches ? 0.1 : 1);
                    TopBottom = TextBoxValueToMicrons(dub, MarginSizeSetting.MaximumMargin);
                    UpdateTextBox(textBoxTB, TopBottom);
                    break;
                case "RaiseArrowWidth":
                    dub = StringToDouble(textBoxWidth.Text);
                    RaiseValue(ref dub, UseInches ? 1 : 10);
                    PageWidth = TextBoxValueToMicrons(dub, 2540000, 76200);
                    UpdateTextBox(textBoxWidth, PageWidth);
                    break;
                case "LowerArrowWidth":
                    dub = StringToDouble(textBoxWidth.Text);
                    LowerValue(ref dub, UseInches ? 1 : 10);
                    PageWidth = TextBoxValueToMicrons(dub, 2540000, 76200);
                    UpdateTextBox(textBoxWidth, PageWidth);
                    break;
                case "RaiseArrowHeight":
                    dub = StringToDouble(textBoxHeight.Text);
                    RaiseValue(ref dub, UseInches ? 1 : 10);
                    PageHeight = TextBoxValueToMicrons(dub, 2540000, 76200);
                    UpdateTextBox(textBoxHeight, PageHeight);
                    break;
                case "LowerArrowHeight":
                    dub = StringToDouble(textBoxHeight.Text);
                    LowerValue(ref dub, UseInches ? 1 : 10);
                    PageHeight = TextBoxValueToMicrons(dub, 2540000, 76200);
                    UpdateTextBox(textBoxHeight, PageHeight);
                    break;
                default:
                    return;
            }
            UpdateIcon();
        }

        /// <summary>
        /// A press stops any running repeat timer, applies one step at once, and then starts a new
        /// timer for the same arrow, so at most one timer exists at a time.
        /// </summary>
        private void Mouse_Down(object sender, MouseButtonEventArgs e)
        {
            StopTimer();
            // Set before the first step so timer ticks queued from now on are honoured until a
            // release, leave or click clears it.
            buttonIsPressed = true;
            string name = ((Viewbox)sender).Name;
            ProcessArrow(name);
            StartTimer(name);
        }

        private void Mouse_Up(object sender, MouseButtonEventArgs e) { StopTimer(); }
        private void Mouse_Leave(object sender, MouseEventArgs e) { StopTimer(); }
        private void ArrowClick(object sender, RoutedEventArgs e) { StopTimer(); }
        
        /// <summary>
        /// Repeat timer for a held arrow; it is created only in StartTimer and released in
        /// StopTimer and Dispose.
        /// </summary>
        private Timer PressTimer = null;
        private bool buttonIsPressed = false;
        
        /// <summary>
        /// Clearing buttonIsPressed first makes any tick already queued on the dispatcher do
        /// nothing, even if it runs after the timer is disposed.
        /// </summary>
        private void StopTimer()
        {
            buttonIsPressed = false;
            try
            {
                if (PressTimer != null)
                {
                    PressTimer.Dispose();
                    PressTimer = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The first repeat comes 500 ms after the press and then every 50 ms, with the arrow name
        /// passed as the callback state.
        /// </summary>
        private void StartTimer(string arrow)
        { PressTimer = new System.Threading.Timer(PressTimerCallback, arrow, 500, 50); }

        /// <summary>
        /// Runs on a thread-pool thread, so the step is posted to the window's dispatcher at Input
        /// priority and checks buttonIsPressed there before touching any control.
        /// </summary>
        private void PressTimerCallback(Object stateInfo)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (buttonIsPressed)
                    {
                        ProcessArrow((string)stateInfo);
                    }
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Releases the press timer if one is still running; the window itself is not closed here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (PressTimer != null)
                {
                    PressTimer.Dispose();
                    PressTimer = null;
                }
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) { }
    }
}
