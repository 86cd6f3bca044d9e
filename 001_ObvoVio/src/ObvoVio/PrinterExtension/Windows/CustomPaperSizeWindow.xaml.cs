/*
 * A modal dialog for editing a custom paper size given as two extents in microns, with the caller
 * also choosing millimetre or inch display. A caller sets ShortExtent, LongExtent and UseInches,
 * then calls Query. Query copies the extents into MicronsA and MicronsB, which the text-change
 * handlers update as the user types and Radio_Click re-displays in the other unit. On OK,
 * CloseDialog checks limits before accepting, and Query writes the ordered result back and sets
 * the change flags. The UserTextBoxChange flag keeps programmatic text updates from being parsed
 * back as typing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension.Localize;
using static ObvoVio.PrinterExtension.WindowRoundedStyle;
using MeasurementUnits = ObvoVio.PrinterExtension.PageSizeUnits;

namespace ObvoVio.PrinterExtension.Windows
{
    public partial class CustomPaperSizeWindow : Window
    {
        public bool ExtentsChanged { get; private set; }
        public bool UnitsChanged { get; private set; }
        public uint ShortExtent;
        public uint LongExtent;
        public bool UseInches = false;
        /// <summary>
        /// Working copies edited by the text boxes; they become ShortExtent and LongExtent only
        /// when the dialog is confirmed.
        /// </summary>
        private uint MicronsA;
        private uint MicronsB;
        public WindowRoundedStyle.TitleBar TitleBar;
        /// <summary>
        /// Cleared while UpdateTextBoxes writes text, so the change handlers skip parsing and
        /// validating that text.
        /// </summary>
        private bool UserTextBoxChange = true;
        /// <summary>
        /// Read in OnSourceInitialized, so it must be set before Query shows the window.
        /// </summary>
        public Point WindowCenter = new Point(0, 0);

        public CustomPaperSizeWindow(Window owner)
        {
            Owner = owner;
            InitializeComponent();
            TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick) { Background = TemplateMode.TemplateNormalBrush };

            Title = CultureManager.Get(StringIds.PageSizeCustom_Header).ToUpper();
            OK_Button.Content = Localize.CultureManager.Get(Localize.StringIds.Button_Confirm_Label);
            mmButton.Content = Localize.CultureManager.Get(Localize.StringIds.MeasurementUnits_Millimeters_Name);
            inchesButton.Content = Localize.CultureManager.Get(Localize.StringIds.MeasurementUnits_Inches_Name);
        }

        /// <summary>
        /// Returns true only when OK was accepted. ExtentsChanged and UnitsChanged are reset on
        /// each call, so they describe the latest session only.
        /// </summary>
        public bool Query()
        {
            ExtentsChanged = false;
            UnitsChanged = false;
            uint oldA = ShortExtent;
            uint oldB = LongExtent;
            bool oldUnit = UseInches;
            inchesButton.IsChecked = UseInches;
            mmButton.IsChecked = !UseInches;
            MicronsA = ShortExtent;
            MicronsB = LongExtent;
            // The starting values are limited and ordered before display, so the boxes open with
            // values the dialog would accept.
            PageSizeHelper.EnforceLimits(ref MicronsA, ref MicronsB);
            PageSizeHelper.EnforceOrder(ref MicronsA, ref MicronsB);
            UpdateTextBoxes();
            textBoxA.Focus();
            ShowDialog();
            if (DialogResult == true)
            {
                // Re-ordered because the user may type a larger value into the first box;
                // ShortExtent then still gets the smaller extent.
                PageSizeHelper.EnforceOrder(ref MicronsA, ref MicronsB);
                ShortExtent = MicronsA;
                LongExtent = MicronsB;
                if ((ShortExtent != oldA) || (LongExtent != oldB))
                    ExtentsChanged = true;
                if (UseInches != oldUnit)
                    UnitsChanged = true;
            }
            return (bool)DialogResult;
        }

        new private bool? ShowDialog()
        {
            return base.ShowDialog();
        }

        /// <summary>
        /// Both boxes are formatted in the current unit from the stored microns. Switching units
        /// therefore re-displays the same micron values rather than re-parsing rounded text.
        /// </summary>
        private void UpdateTextBoxes()
        {
            UserTextBoxChange = false;
            textBoxA.Text = PageSizeHelper.MicronsToString(MicronsA, (UseInches) ? (int)MeasurementUnits.Inches : (int)MeasurementUnits.Millimeters);
            textBoxB.Text = PageSizeHelper.MicronsToString(MicronsB, (UseInches) ? (int)MeasurementUnits.Inches : (int)MeasurementUnits.Millimeters);
            UserTextBoxChange = true;
        }

        /// <summary>
        /// Only digits, '.' and ',' pass; an empty string passes too, since the loop never runs.
        /// </summary>
        private bool CheckChars(string str)
        {
            for (int x = 0; x < str.Length; x++)
            {
                string chr = str.Substring(x,1);
                if (!"1234567890.,".Contains(chr))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Both '.' and ',' count as separators, so "1,2.5" counts 2 and is rejected by the
        /// handlers just like "1..2".
        /// </summary>
        private uint CountPeriods(string str)
        {
            uint count = 0;
            foreach (char chr in str)
            {
                if (chr == '.')
                    count++;
            }
            foreach (char chr in str)
            {
                if (chr == ',')
                    count++;
            }
            return count;
        }

        private void TextA_Changed(object sender, RoutedEventArgs e)
        {
            if (!UserTextBoxChange)
                return;
            string testString = textBoxA.Text;
            // Bad input is not rejected directly: a synthetic Backspace removes a character and
            // raises this handler again with the shortened text.
            if (!CheckChars(testString) || (CountPeriods(testString) > 1))
                SendBackSpace();
            else
                MicronsA = PageSizeHelper.StringToMicrons(testString, (UseInches) ? (int)MeasurementUnits.Inches : (int)MeasurementUnits.Millimeters);
        }

        private void TextB_Changed(object sender, RoutedEventArgs e)
        {
            if (!UserTextBoxChange)
                return;
            string testString = textBoxB.Text;
            if (!CheckChars(testString) || (CountPeriods(testString) > 1))
                SendBackSpace();
            else
                MicronsB = PageSizeHelper.StringToMicrons(testString, (UseInches) ? (int)MeasurementUnits.Inches : (int)MeasurementUnits.Millimeters);
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            CloseDialog(false);
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            // Buttons are told apart by their XAML names; any other button closes as cancelled.
            switch ((sender as Button).Name)
            {
                case "CancelButton": { CloseDialog(false); break; }
                case "OK_Button": { CloseDialog(true); break; }
                default: { CloseDialog(false); break; }
            }
        }

        private void Radio_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as RadioButton).Name)
            {
                case "inchesButton":
                    {
                        UseInches = true;
                        UpdateTextBoxes();
                        break;
                    }
                case "mmButton":
                    {
                        UseInches = false;
                        UpdateTextBoxes();
                        break;
                    }
            }
        }

        private void CloseDialog(bool result)
        {
            // When EnforceLimits returns true on OK, the dialog stays open, shows the adjusted
            // values with focus on OK, and beeps. Cancel always closes without checking.
            if (result && PageSizeHelper.EnforceLimits(ref MicronsA, ref MicronsB))
            {
                UpdateTextBoxes();
                OK_Button.Focus();
                SignalError();
            }
            else
            {
                // Setting DialogResult closes the modal window and ends ShowDialog inside Query.
                DialogResult = result;
            }
        }

        static void SignalError()
        {
            uint freq = 786;
            uint duration = 100;
            Console.Beep((Int32)freq, (Int32)duration);
        }

        /// <summary>
        /// Sends a key press and release for virtual key 0x08 (Backspace) to the focused box, which
        /// deletes the character before the caret.
        /// </summary>
        private void SendBackSpace()
        {
            NativeMethods.keybd_event(0x08, 0x00, 1, UIntPtr.Zero);
            NativeMethods.keybd_event(0x08, 0x00, 1 | 2, UIntPtr.Zero);   // key up
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            LayoutHelpers.SetWindowLocation(this, WindowCenter);
        }
    }
}
