/*
 * Modal yes/no question whose answer the caller reads from Result after ShowDialog returns. Result
 * starts as Cancel and changes only when the Yes or No button is clicked, so closing the window
 * any other way reports Cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ObvoVio.PrinterExtension.Localize;

namespace ObvoVio.PrinterExtension.Windows
{
    public partial class YesNoWindow : Window
    {
        public enum Results { Yes, No, Cancel };
        public WindowRoundedStyle.TitleBar TitleBar;

        public YesNoWindow(Window parent, bool ShowCancelButton)
        {
            Owner = parent;
            InitializeComponent();

            if (ShowCancelButton )
            {
                // The title bar gets a close handler only when a cancel option is wanted;
                // otherwise null is passed.
                TitleBar = new WindowRoundedStyle.TitleBar( this, OnCancelButtonClick);
            }
            else
            {
                TitleBar = new WindowRoundedStyle.TitleBar(this, null);
            }

            Yes_Button.Content = CultureManager.Get(StringIds.Button_Yes_Label);
            No_Button.Content = CultureManager.Get(StringIds.Button_No_Label);
            // Placeholder text, shown unless textBlock.Text is set after construction.
            textBlock.Text = "?";
        }

        public Results Result = Results.Cancel;
        public Point WindowCenter = new Point(0, 0);

        /// <summary>
        /// Uppercases at show time so that a Title set after construction is included.
        /// </summary>
        new public bool? ShowDialog()
        {
            Title = Title.ToUpper();
            return base.ShowDialog();
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Any other button leaves Result unchanged before the window closes.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            switch (( (Button)sender).Name)
            {
                case "Yes_Button":
                    Result = Results.Yes;
                    break;
                case "No_Button":
                    Result = Results.No;
                    break;
                default:
                    break;
            }
            Close();
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            LayoutHelpers.SetWindowLocation(this, WindowCenter);
        }
    }
}
