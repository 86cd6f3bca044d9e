/*
 * A modal message dialog that sets its OK label from the localized strings and opens centred on
 * WindowCenter. OK returns true; Cancel, the title-bar close button and any other button return
 * false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ObvoVio.PrinterExtension.Windows
{
    public partial class InfoWindow : Window
    {
        public WindowRoundedStyle.TitleBar TitleBar;
        public Point WindowCenter = new Point(0, 0);

        public InfoWindow(MainWindow parent)
        {
            Owner = parent;
            InitializeComponent();
            TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick);
            OK_Button.Content = Localize.CultureManager.Get(Localize.StringIds.Button_Confirm_Label);
        }

        public new bool? ShowDialog()
        {
            // The title is upper-cased when shown, so any Title set beforehand is displayed in
            // capitals.
            Title = Title.ToUpper();
            return base.ShowDialog();
        }

        public void OnCloseButtonClick(object sender, EventArgs e)
        {
            DialogResult = false;
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            // Buttons are told apart by their XAML names.
            switch ((sender as Button).Name)
            {
                case "CancelButton": { DialogResult = false; break; }
                case "OK_Button": { DialogResult = true; break; }
                default: { DialogResult = false; break; }
            }
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            LayoutHelpers.SetWindowLocation(this, WindowCenter);
        }
    }

}
