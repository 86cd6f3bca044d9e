/*
 * Modal dialog that collects two strings through two text boxes under shared rules: a maximum
 * length, an optional digits-only mode and a set of forbidden characters (a double quote by
 * default). Callers set the public options and titles, then call Enter, which fills the boxes,
 * runs the dialog and returns the results through its ref parameters. Each box's handler rejects a
 * bad edit with a beep and a synthesized Backspace, or records the text in CurrentString1 or
 * CurrentString2. CloseDialog checks the minimum length before accepting OK, and a cancel restores
 * the original strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ObvoVio.PrinterExtension.Localize;

namespace ObvoVio.PrinterExtension.Windows
{
    public partial class EnterTwoStingsWindow : Window
    {
        /// <summary>
        /// Digits only with no minus, so negative numbers are refused when NumbersOnly is set.
        /// </summary>
        private const string ValidChars = "1234567890";

        // Public variables
        public Point WindowCenter = new Point(0, 0);
        public int MaxCharacters = 9999;
        public int MinCharacters = 0;
        /// <summary>
        /// Refused in either box whatever NumbersOnly is set to.
        /// </summary>
        public string CharactersNotAllowed = "\""; // '"' do not allow
        public bool NumbersOnly = false;
        public bool IsPassword = false;
        /// <summary>
        /// When true, an empty string skips the MinCharacters check, but a non-empty one must still
        /// meet it.
        /// </summary>
        public bool AllowNoCharacters = false;
        public WindowRoundedStyle.TitleBar TitleBar;

        public bool IsChanged
        {
            get;
            private set;
        }
        /// <summary>
        /// Live values: updated on each accepted edit and put back to the originals on cancel.
        /// </summary>
        public string CurrentString1 = "";
        public string CurrentString2 = "";

        public EnterTwoStingsWindow(Window owner)
        {
            Owner = owner;
            InitializeComponent();
            TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick) { Background = ObvoVio.DataMaps.TemplateMode.TemplateNormalBrush };
            OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);

            IsChanged = false;
        }

        /// <summary>
        /// Null inputs are treated as "". Returns the dialog result and sets IsChanged when either
        /// returned string differs from what was passed in.
        /// </summary>
        public bool Enter(ref string currentString1, ref string currentString2)
        {

            if (currentString1 == null )
            {
                currentString1 = "";
            }
            string current1 = currentString1;
            CurrentString1 = currentString1;
            if (currentString2 == null)
            {
                currentString2= "";
            }
            string current2 = currentString2;
            CurrentString2 = currentString2;


            // Done here rather than in the constructor so that titles the caller sets after
            // construction are also uppercased.
            Title = Title.ToUpper();
            Title2 = Title2.ToUpper();
            IsChanged = false;
            // Setting Text runs Text_Changed, which returns at once because CurrentString already
            // holds the same value.
            textBox2.Text = CurrentString2;
            textBox2.CaretIndex = textBox2.Text.Length;
            textBox1.Text = CurrentString1;
            textBox1.CaretIndex= textBox1.Text.Length;
            textBox1.Focus();

            // Blocks until CloseDialog assigns DialogResult.
            ShowDialog();
            if (DialogResult != null && DialogResult == false)
            {
                // On cancel, edits accepted while the dialog was open are discarded.
                CurrentString1 = current1;
                CurrentString2 = current2;
            }
            currentString1 = CurrentString1;
            currentString2 = CurrentString2;
            if (! currentString1.Equals( current1))
            {
                IsChanged = true;
            }
            if (!currentString2.Equals(current2))
            {
                IsChanged = true;
            }

            return (bool)DialogResult;
        }

        /// <summary>
        /// Hidden from callers that use this type, so they go through Enter instead.
        /// </summary>
        private new bool? ShowDialog()
        {
            return base.ShowDialog();
        }

        /// <summary>
        /// Second heading, passed straight through to Title2TextBlock.
        /// </summary>
        public string Title2
        {
            get
            {
                return Title2TextBlock.Text;
            }
            set
            {
                Title2TextBlock.Text = value;
            }
        }

        // Check if digit(s) entered
        private bool IsAllDigits( string str )
        {
            // An empty string counts as all digits.
            foreach (char c in str)
            {
                if (!ValidChars.Contains(c.ToString()))
                {
                    return false;
                }
            }
            return true;
        }

        private void Text_Changed1(object sender, RoutedEventArgs e)
        {
            string  Str =  textBox1.Text;
            // Returns early for text that was set from code and for the change that the synthetic
            // Backspace makes when it restores the previous text.
            if (CurrentString1 == Str)
            {
                return;
            }

            // For example, with MaxCharacters 4, typing a fifth character gives a beep and a
            // Backspace.
            if (Str.Length > MaxCharacters)
            {
                SendBackSpace();
                SignalError();
                return;
            }

            if ( NumbersOnly && !IsAllDigits( Str ) )
            {
                SendBackSpace();
                SignalError();
                return;
            }

            if (Str.IndexOfAny(CharactersNotAllowed.ToCharArray()) >= 0)
            {
                SendBackSpace();
                SignalError();
                return;
            }

            // Only edits that pass every check are recorded, so CurrentString1 always holds the
            // last valid text.
            CurrentString1 = Str;
        }

        private void Text_Changed2(object sender, RoutedEventArgs e)
        {
            // The same rules as Text_Changed1, applied to the second box.
            string str = textBox2.Text;
            if (CurrentString2 == str)
            {
                return;
            }

            if (str.Length > MaxCharacters)
            {
                SendBackSpace();
                SignalError();
                return;
            }

            if (NumbersOnly && !IsAllDigits(str))
            {
                SendBackSpace();
                SignalError();
                return;
            }

            if (str.IndexOfAny(CharactersNotAllowed.ToCharArray()) >= 0)
            {
                SendBackSpace();
                SignalError();
                return;
            }

            CurrentString2 = str;
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            CloseDialog(false);
        }

        public void OnButtonClick(object sender, EventArgs e)
        {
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

        /// <summary>
        /// For example, with MinCharacters 3 and AllowNoCharacters true, "" closes but "ab" beeps,
        /// focuses the box and leaves the dialog open. Cancel skips the length checks.
        /// </summary>
        public void CloseDialog(bool result)
        {
            try
            {
                if (result)
                { 
                    // Check if too short
                    if (!AllowNoCharacters || CurrentString1.Length > 0)
                    {
                        if (CurrentString1.Length < MinCharacters)
                        {
                            SignalError();
                            textBox1.Focus();
                            return;
                        }
                    }
                    if (!AllowNoCharacters || CurrentString2.Length > 0)
                    {
                        if (CurrentString2.Length < MinCharacters)
                        {
                            SignalError();
                            textBox2.Focus();
                            return;
                        }
                    }
                }
                // Any exception here is swallowed, including WPF's InvalidOperationException when
                // the window was not opened by ShowDialog.
                DialogResult = result; // this will close dialog
            }
            catch (Exception)
            {
            }
        }
        private static void SignalError()
        {
            // Console.Beep takes a frequency in hertz and a duration in milliseconds.
            System.Console.Beep(786, 100);
        }
        private void SendBackSpace()
        {
            // Presses and then releases Backspace (virtual key 0x08) through keybd_event; 0x0002
            // is the key-up flag.
            NativeMethods.keybd_event(0x08, 0, 0x0001, UIntPtr.Zero);
            NativeMethods.keybd_event(0x08, 0, 0x0001 | 0x0002, UIntPtr.Zero);   // key up
        }
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            LayoutHelpers.SetWindowLocation(this, WindowCenter);
        }
    }
}
