/*
 * Asks for a number in a modal window and writes it back through a ref argument only when the user
 * confirms. Query rounds and clamps the starting value, shows it and opens the dialog. Every edit
 * is screened in Text_Changed, which keeps Value in step with the text or undoes the keystroke.
 * Arrow buttons step Value to a whole number, and a thread-pool timer repeats the step while one
 * is held. OK rounds and clamps again, and keeps the window open if the number had to be
 * corrected.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObvoVio.PrinterExtension.Localize;

namespace ObvoVio.PrinterExtension.Windows
{
    public partial class NumberRequester : Window, IDisposable
    {
        /// <summary>
        /// With the defaults below the accepted range is 0 to 100 and, since DecimalPlacesAllowed
        /// is 0, only whole numbers are accepted. Set limits, digit counts and WindowCenter before
        /// calling Query.
        /// </summary>
        public double Value;
        public double Minimum;
        public double Maximum = 100;
        public Point WindowCenter = new Point(0, 0);

        public int IntegerPlacesAllowed = 10;
        public int DecimalPlacesAllowed;

        public bool IsChanged { get; private set; }
        /// <summary>
        /// False while the code writes the text itself, so Text_Changed skips validation of that
        /// write.
        /// </summary>
        bool UserTextBoxChange = true;

        public WindowRoundedStyle.TitleBar TitleBar;

        public NumberRequester(Window owner)
        {
            this.Owner = owner;
            InitializeComponent();

            // The title bar's close action goes through CloseDialog(false), so it cancels without
            // rounding or clamping.
            TitleBar = new WindowRoundedStyle.TitleBar(this, new EventHandler((x, y) => OnCloseButtonClick(x, y)))
            {
                Background = DataMaps.TemplateMode.TemplateNormalBrush,
            };
            OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);
        }

        public bool Query(ref int value)
        {
            var tmp = (double) value;

            if (Query(ref tmp))
            {
                // The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2 when
                // decimals are allowed.
                value = (int) tmp;
                return true;
            }

            return false;
        }

        public bool Query(ref double value)
        {
            // Runs on every call, so repeated queries keep the upper-cased title.
            Title = Title.ToUpper();

            IsChanged = false;

            // The unrounded input is kept, so confirming can set IsChanged from rounding alone:
            // 1.234 with two decimals comes back as 1.23, which differs.
            var oldValue = value;
            Value = Math.Round(value, DecimalPlacesAllowed);
            EnforceLimits(ref Value);
            UpdateTextBox();
            textBox.Focus();

            ShowDialog();

            if (DialogResult == true)
            {
                value = Value;
                if (Value != oldValue)
                    IsChanged = true;
            }

            // True only when OK closed the dialog; a cancel or the title bar close gives false and
            // leaves the argument untouched.
            return DialogResult.Value;
        }

        new bool? ShowDialog()
        {
            return base.ShowDialog();
        }

        /// <summary>
        /// Minimum is applied before Maximum, so if Minimum exceeds Maximum the result ends at
        /// Maximum. Returns true when either bound changed X.
        /// </summary>
        bool EnforceLimits(ref double X)
        {
            var result = false;
            if (X < Minimum)
            {
                X = Minimum;
                result = true;
            }
            if (X > Maximum)
            {
                X = Maximum;
                result = true;
            }
            return result;
        }

        static void SignalError()
        {
            Console.Beep(786, 100);
        }

        #region Arancó Desesperat!

        static double StringToDouble(string str)
        {
            try
            {
                // Commas become dots, so "1,5" and "1.5" both parse as 1.5 whatever the culture.
                str = str.Replace(',', '.');
                return Convert.ToDouble(str, NumberFormatInfo.InvariantInfo);
            }
            catch
            {
                // Text that does not parse, such as "", "-" or ".", counts as 0.
                return 0;
            }
        }

        void UpdateTextBox()
        {
            UserTextBoxChange = false;
            // Formats with the add-on's culture, so the decimal separator may be a comma;
            // StringToDouble accepts both forms.
            textBox.Text = String.Format(CultureManager.CurrentCultureInfo.NumberFormat, "{0}", Value);
            textBox.CaretIndex = textBox.Text.Length;
            UserTextBoxChange = true;
        }

        bool CheckChars(string str)
        {
            foreach (char C in str)
            {
                if (!"1234567890.,-".Contains(C.ToString()))
                    return false;
            }

            return true;
        }

        uint CountDecimalSeparators(string str)
        {
            uint result = 0;

            // Dots and commas both count, so "1.2,3" gives 2 and is rejected.
            foreach (char C in str)
                if (C == '.') result++;

            foreach (char C in str)
                if (C == ',') result++;

            return result;
        }

        uint CountDashes(string str)
        {
            uint result = 0;

            foreach (char C in str)
                if (C == '-') result++;

            return result;
        }

        int CountDecimalPlaces(string str)
        {
            // Example: "12,345" becomes "12.345", the dot is at 2, and 6 - 2 - 1 gives 3 decimal
            // places.
            str = str.Replace(',', '.');
            int p = str.IndexOf('.');

            if (p < 0)
                return 0;

            return str.Length - p - 1;
        }

        int CountIntgerPlaces(string str)
        {
            str = str.Replace(',', '.');
            int p = str.IndexOf('.');

            // Without a separator the whole string counts, including a leading dash; the caller
            // subtracts dashes.
            if (p < 0)
                return str.Length;

            return p;
        }

        private void Text_Changed(object sender, RoutedEventArgs e)
        {
            if (!UserTextBoxChange)
                return;

            string str = textBox.Text;

            // Each failed check sends a Backspace and returns, so Value keeps its last accepted
            // number.
            if (!CheckChars(str))
            {
                SendBackSpace();
                return;
            }

            // A non-negative minimum forbids the dash altogether.
            if ((Minimum >= 0) && str.Contains("-"))
            {
                SendBackSpace();
                return;
            }

            // A dash is only allowed as the first character.
            if (str.IndexOf("-") > 0)
            {
                SendBackSpace();
                return;
            }

            if (CountDashes(str) > 1)
            {
                SendBackSpace();
                return;
            }

            if (DecimalPlacesAllowed > 0)
            {
                if (CountDecimalSeparators(str) > 1)
                {
                    SendBackSpace();
                    return;
                }

                if (CountDecimalPlaces(str) > DecimalPlacesAllowed)
                {
                    SendBackSpace();
                    return;
                }
            }
            else
            {
                if (CountDecimalSeparators(str) > 0)
                {
                    SendBackSpace();
                    return;
                }
            }

            // The dash is subtracted so it does not use an integer place: "-123.45" has 4 places
            // before the dot, minus 1 dash, giving 3.
            if (CountIntgerPlaces(str) - CountDashes(str) > IntegerPlacesAllowed)
            {
                SendBackSpace();
                return;
            }

            // Only text that passed every check reaches Value; limits are not applied while
            // typing, only on the arrows and on OK.
            Value = StringToDouble(str);
        }

        #endregion
        //************************* Generic methods *********************************

        void RaiseValue()
        {
            Value = StringToDouble(textBox.Text);
            // Steps to the next whole number above: 2.3 becomes 3, and 3, already whole, becomes
            // 4. The result is then clamped and shown.
            var lastDecimal = Math.Ceiling(Value);

            if (Value == lastDecimal)
                Value += 1;
            else
                Value = lastDecimal;

            EnforceLimits(ref Value);
            UpdateTextBox();
        }

        void LowerValue()
        {
            Value = StringToDouble(textBox.Text);
            // Steps to the next whole number below: 2.7 becomes 2, 2 becomes 1, and -2.3 becomes
            // -3.
            var lastDecimal = Math.Floor(Value);

            if (Value == lastDecimal)
                Value -= 1;
            else
                Value = lastDecimal;

            EnforceLimits(ref Value);
            UpdateTextBox();
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            CloseDialog(false);
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            // Chooses by the sender's Name; any name other than OK_Button closes as cancelled.
            switch (((Button)sender).Name)
            {
                case "CancelButton":
                    CloseDialog(false);
                    break;
                case "OK_Button":
                    CloseDialog(true);
                    break;
                default:
                    CloseDialog(false);
                    break;
            }
        }

        void CloseDialog(bool result)
        {
            if (result)
            {
                // Rounding comes first, so a value that rounds past a limit is also clamped.
                Value = Math.Round(Value, DecimalPlacesAllowed);

                // When clamping changed the value, the corrected number is shown, focus moves to
                // OK and a beep sounds, but the dialog stays open; a second OK then closes it
                // because the value now lies in range.
                if (EnforceLimits(ref Value))
                {
                    UpdateTextBox();
                    OK_Button.Focus();
                    SignalError();
                    return;
                }
            }

            this.DialogResult = result;
        }

        void SendBackSpace()
        {
            // Sends a Backspace key press and release through keybd_event, the way this dialog
            // removes a rejected character.
            NativeMethods.keybd_event(0x08, 0x00, 0x0001, UIntPtr.Zero);
            NativeMethods.keybd_event(0x08, 0x00, 0x0001 | 0x0002, UIntPtr.Zero);
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            // Placement runs here, after the window handle exists but before it is shown, using
            // WindowCenter.
            LayoutHelpers.SetWindowLocation(this, WindowCenter);
            textBox.CaretIndex = textBox.Text.Length;
        }

        bool ButtonIsPressed;
        System.Threading.Timer PressTimer;

        private void Raise_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stopping first keeps only one timer alive, even after a missed release.
            StopTimer();
            // The flag is read on the UI thread by every queued tick, so a tick queued before the
            // release does nothing once it is cleared.
            ButtonIsPressed = true;
            RaiseValue();
            // The first step happens at once, and the timer repeats it while the button stays
            // held.
            StartTimer(true);
        }

        private void Lower_MouseDown(object sender, MouseButtonEventArgs e)
        {
            StopTimer();
            ButtonIsPressed = true;
            LowerValue();
            StartTimer(false);
        }

        private void Mouse_Up(object sender, MouseButtonEventArgs e)
        {
        }

        private void Mouse_Leave(object sender, MouseEventArgs e)
        {
            // Leaving the button ends the repeat, so it never runs on after the pointer has gone.
            StopTimer();
        }

        void ArrowClick(object sender, RoutedEventArgs e)
        {
            // The button's Click, raised on release, ends the repeat.
            StopTimer();
        }

        void StopTimer()
        {
            ButtonIsPressed = false;

            try
            {
                if (PressTimer != null)
                {
                    PressTimer.Dispose();
                    PressTimer = null;
                }
            }
            catch (Exception)
            {

            }
        }

        void StartTimer(bool IsUp)
        {
            // First repeat after 500 ms, then one every 50 ms, about 20 steps a second; the
            // direction travels as the timer state.
            PressTimer = new System.Threading.Timer(PressTimerCallback, IsUp, 500, 50);
        }

        void PressTimerCallback(object stateInfo)
        {
            try
            {
                // Timer callbacks run on a pool thread, so the step is queued to the UI thread,
                // where the text box and Value are handled.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (ButtonIsPressed)
                    {
                        if ((bool)stateInfo)
                            RaiseValue();
                        else
                            LowerValue();
                    }
                }), System.Windows.Threading.DispatcherPriority.Input, null);
            }
            catch (Exception)
            {

            }
        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the repeat timer if a press left it running.
                if (PressTimer != null)
                {
                    PressTimer.Dispose();
                    PressTimer = null;
                }
            }
        }
        #endregion
    }
}
