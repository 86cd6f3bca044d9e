/*
 * Modal dialog for three integer color shifts (brightness, green-red and blue-yellow), each edited
 * through a slider paired with a text box. The caller sets the public shift fields, ShowColors and
 * WindowCenter before showing it. At source initialization each shift is clamped to
 * Minimum..Maximum and written into its text box. Typed text is filtered, clamped and pushed into
 * the matching slider, and slider moves are rounded and written back as text, with two flags
 * stopping each side from re-triggering the other. OK parses the boxes into the fields and sets
 * DialogResult true; Reset reloads the boxes from the parent's print quality settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ObvoVio.PrinterExtension.Localize;

namespace ObvoVio.PrinterExtension.Windows
{
    public partial class ColorAdjustmentsWindow : Window
    {
        /// <summary>
        /// Only the set of allowed characters; Text_Changed checks the position and count of the
        /// minus sign separately.
        /// </summary>
        private const string ValidChars = "-1234567890";

        // Public variables
        public Point WindowCenter = new Point(0, 0);
        public WindowRoundedStyle.TitleBar TitleBar;
        /// <summary>
        /// Bounds that EnforceLimits applies both to the values given at open and to typed text. A
        /// Minimum below zero is what permits a leading minus.
        /// </summary>
        public int Maximum = 60;
        public int Minimum = -60;

        private readonly MainWindow ParentPreferences;

        /// <summary>
        /// These act as both input and output: they are read and clamped at source initialization
        /// and overwritten on OK.
        /// </summary>
        public int BrightnessShift = 0;
        public int GreenRedShift = 0;
        public int BlueYellowShift = 0;
        public bool ShowColors = true;
        /// <summary>
        /// Set true when a value is clamped at open or differs on OK; this class never sets it back
        /// to false.
        /// </summary>
        public bool IsChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Re-entry guards: each sync handler clears the other side's flag while it writes, so the
        /// change event that its write raises is ignored.
        /// </summary>
        private bool UserTextBoxChange = true;
        private bool UserSliderChange = true;

        public ColorAdjustmentsWindow(MainWindow parent )
        {
            Owner = parent;
            ParentPreferences = parent;
            InitializeComponent();
            TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick) {Background = ObvoVio.DataMaps.TemplateMode.TemplateNormalBrush};
            Title = CultureManager.Get(StringIds.Tile_ColorAdjustments_Header);
            OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);
            ResetButton.Content = CultureManager.Get( StringIds.Button_Reset_Label);
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            // Assigning DialogResult closes the modal window, and ShowDialog returns false.
            DialogResult = false;
        }
        
        private void OnButtonClick(object sender, EventArgs e)
        {
            switch (((Button) sender).Name)
            {
                case "OK_Button" :
                {
                    // Text that cannot be parsed becomes 0 through StringToInt, so a box holding
                    // only "-" stores 0.
                    int X = StringToInt(BrightnessTextBox.Text);
                    if (X != BrightnessShift)
                    {
                        IsChanged = true;
                    }
                    BrightnessShift = X;
                    X = StringToInt(GreenRedTextBox.Text);
                    if (X != GreenRedShift)
                    {
                        IsChanged = true;
                    }
                    GreenRedShift = X;
                    X = StringToInt(BlueYellowTextBox.Text);
                    if (X != BlueYellowShift)
                    {
                        IsChanged = true;
                    }
                    BlueYellowShift = X;

                    // The fields are already updated at this point, so the caller reads them after
                    // ShowDialog returns true.
                    DialogResult = true;
                    break;
                }
                case "ResetButton":
                    // Only the text boxes are rewritten. Text_Changed then clamps the values and
                    // moves the sliders, and nothing reaches the fields until OK.
                    BrightnessTextBox.Text = ParentPreferences.printSettings.Quality.ColorBrightnessShift.ToString();
                    GreenRedTextBox.Text = ParentPreferences.printSettings.Quality.GreenRedShift.ToString();
                    BlueYellowTextBox.Text = ParentPreferences.printSettings.Quality.BlueYellowShift.ToString();
                    break;
                default:
                    // Any other button closes the dialog as cancelled.
                    DialogResult = false;
                    break;
            }

        }


        private void OnSourceInitialized(object sender, EventArgs e)
        {
            LayoutHelpers.SetWindowLocation(this, WindowCenter);
            // A clamp at open counts as a change. For example, a BrightnessShift of 75 becomes 60
            // and IsChanged turns true even if the user then presses OK without editing.
            if (EnforceLimits(ref BrightnessShift))
            {
                IsChanged = true;
            }
            if (EnforceLimits(ref GreenRedShift))
            {
                IsChanged = true;
            }
            if (EnforceLimits(ref BlueYellowShift))
            {
                IsChanged = true;
            }

            // Writing the text runs Text_Changed, which also moves each slider to the starting
            // value.
            BrightnessTextBox.Text = BrightnessShift.ToString();
            GreenRedTextBox.Text = GreenRedShift.ToString();
            BlueYellowTextBox.Text = BlueYellowShift.ToString();
            Title = Title.ToUpper();

            // Hide color adjust if not supported
            if ( ! ShowColors )
            {
                // With ShowColors false, only the brightness row is left and the grid shrinks to
                // one row.
                SliderBarGrid.Rows = 1;
                GreenRed.Visibility = Visibility.Collapsed;
                BlueYellow.Visibility = Visibility.Collapsed;
            }
        }

        public override string ToString()
        {
            return string.Format( "IsChanged: {0}, Brightness: {1}, GreenRed: {2}, BlueYellow: {3}  [{4}]", IsChanged, BrightnessShift, GreenRedShift, BlueYellowShift, base.ToString() );
        }

        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignores slider changes caused by Text_Changed setting the Value.
            if (!UserSliderChange) return;

            if ( sender is Slider S)
            { 
                // Math.Round defaults to rounding half to even, so 2.5 gives "2" and 3.5 gives
                // "4".
                string Str = Math.Round( e.NewValue). ToString();
                UserTextBoxChange = false;
                switch (S.Name)
                {
                    case "BrightnessSlider":
                        // The null checks cover the handler running before the named text boxes
                        // are assigned.
                        if (null != BrightnessTextBox)
                        {
                            BrightnessTextBox.Text = Str;
                        }
                        break;
                    case "GreenRedSlider":
                        if (null !=GreenRedTextBox)
                        {
                            GreenRedTextBox.Text = Str;
                        }
                        break;
                    case "BlueYellowSlider":
                        if ( null != BlueYellowTextBox )
                        {
                            BlueYellowTextBox.Text = Str;
                        }
                        break;
                }
                UserTextBoxChange = true;
            }
        }

        /// <summary>
        /// Returns true only if every character is in ValidChars; an empty string passes.
        /// </summary>
        private bool CheckChars(string str)
        {
            foreach (char t in str)
            {
                if (!ValidChars.Contains(t.ToString()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Counts minus signs so that Text_Changed can reject a second one at index 0.
        /// </summary>
        private uint CountDashes(string str)
        {
            uint Count = 0;
            foreach (char t in str)
            {
                if (t == '-')
                {
                    Count++;
                }
            }

            return Count;
        }

        /// <summary>
        /// Clamps X in place to [Minimum, Maximum] and reports whether it moved. For example, -75
        /// becomes -60 and the method returns true; 12 stays 12 and it returns false.
        /// </summary>
        private bool EnforceLimits(ref int X )
        {
            bool Result = false;
            if (X < Minimum )
            {
                X = Minimum;
                Result = true;
            }
            if (X > Maximum)
            {
                X = Maximum;
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// Convert.ToInt32 returns 0 for null and throws on bad format or overflow, and both are
        /// caught as 0. For example, "" and "99999999999" both give 0.
        /// </summary>
        private static int StringToInt(string str)
        {
            try
            {
                return Convert.ToInt32(str);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Validates each edit of a text box and then moves the matching slider; it is skipped
        /// while OnSliderValueChanged is writing the text.
        /// </summary>
        private void Text_Changed(object sender, RoutedEventArgs e)
        {
            if (!UserTextBoxChange) return;
            if (sender is TextBox TB)
            {
                // Check if digit(s) entered
                string Str = TB.Text;
                if (!CheckChars(Str))
                {
                    // The bad input is undone by a synthesized Backspace, which deletes the
                    // character before the caret. That keystroke arrives later and runs this
                    // handler again with the corrected text.
                    SendBackSpace();
                    return;
                }

                if (Minimum >= 0 && Str.Contains("-"))
                {
                    SendBackSpace();
                    return;
                }

                // "-" not at start
                if (Str.IndexOf("-") > 0)
                {
                    SendBackSpace();
                    return;
                }

                // For example, "--5" passes the position check because the first dash is at index
                // 0, but it is rejected here.
                if (CountDashes(Str) > 1)
                {
                    SendBackSpace();
                    return;
                }

                // An empty box or a lone "-" gives 0, so the slider moves to 0 while the box keeps
                // that text.
                int X = StringToInt(Str);

                if (EnforceLimits(ref X))
                {
                    // For example, typing 7 after 6 gives "67", which is rewritten as "60". This
                    // write runs the handler again with an in-range value, and moving the caret to
                    // the end lets typing continue after it.
                    TB.Text = X.ToString();
                    TB.CaretIndex = TB.Text.Length;
                }

                // Stops OnSliderValueChanged from writing the text back while the slider is moved.
                UserSliderChange = false;
                switch (TB.Name)
                {
                    case "BrightnessTextBox":
                        if (null != BrightnessSlider)
                        {
                            BrightnessSlider.Value = X;
                        }
                        break;
                    case "GreenRedTextBox":
                        if (null != GreenRedSlider)
                        {
                            GreenRedSlider.Value = X;
                        }
                        break;
                    case "BlueYellowTextBox":
                        if (null != BlueYellowSlider)
                        {
                            BlueYellowSlider.Value = X;
                        }
                        break;
                }
                UserSliderChange = true;
            }
        }

        private void SendBackSpace()
        {
            // Virtual key 0x08 is Backspace and 0x0001 is the extended-key flag. The key is
            // pressed here and released by the second call, which adds the key-up flag 0x0002;
            // both go to the window that has keyboard focus.
            NativeMethods.keybd_event(0x08, 0, 0x0001, UIntPtr.Zero);
            NativeMethods.keybd_event(0x08, 0, 0x0001 | 0x0002, UIntPtr.Zero);   // key up
        }
    }
}
