/*
 * Dialog that lets the user choose whether the owning MainWindow shows its development test
 * buttons. On source initialization the checkbox is loaded from the parent's UISettings. Checking
 * it previews the choice at once on the parent's DevelopmentViewBox. OK stores the checkbox state
 * and applies it, while the title bar close button reapplies the stored setting, so a preview is
 * dropped unless confirmed. Development button clicks are passed on to the parent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ObvoVio.PrinterExtension.Localize;

namespace ObvoVio.PrinterExtension.Windows
{
    public partial class AdminWindow : Window
    {
        // Private members
        private readonly MainWindow ParentPreferences;

        // Public variables
        public Point WindowCenter = new Point(0, 0);
        public WindowRoundedStyle.TitleBar TitleBar;

        // Constructor
        public AdminWindow(MainWindow parent)
        {
            Owner = parent;
            // Kept as MainWindow, not just as Owner, because the handlers read and write its
            // UISettings and DevelopmentViewBox.
            ParentPreferences = parent;
            InitializeComponent();
            TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick) {
                TitleLogoIsVisible = true, 
            };
            Localize();
        }

        // Call this if the UI language changes
        public void Localize()
        {
            OK_Button.Content = CultureManager.Get( StringIds.Button_Confirm_Label );
            // The version comes from the executing assembly and goes on its own line below the
            // localized label.
            VersionTextBlock.Text = CultureManager.Get(StringIds.DriverVersion_Name) + ": " + "\n" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private void OnLoaded( object sender, RoutedEventArgs e )
        {
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            // Uses the stored setting rather than the checkbox, which undoes any preview made by
            // OnChecked.
            ParentPreferences.DevelopmentViewBox.Visibility =  ParentPreferences.UISettings.ShowDevelopmentTestButtons ? Visibility.Visible : Visibility.Hidden;
            Close();
        }

        private void OnOKButtonClick(object sender, EventArgs e)
        {
            // This is the only handler that writes the choice back to UISettings.
            ParentPreferences.UISettings.ShowDevelopmentTestButtons = ShowDevTestButtons.IsChecked.Value;
            ParentPreferences.DevelopmentViewBox.Visibility = ParentPreferences.UISettings.ShowDevelopmentTestButtons ? Visibility.Visible : Visibility.Hidden;
            Close();
        }

        private void OnDevelopmentButtonClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            ParentPreferences.OnDevelopmentButtonClick(sender, e);
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            // WindowCenter is read here, so the caller must set it before showing the window;
            // otherwise (0, 0) is passed.
            LayoutHelpers.SetWindowLocation(this, WindowCenter);
            ShowDevTestButtons.IsChecked = ParentPreferences.UISettings.ShowDevelopmentTestButtons;
        }

        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Only a preview; UISettings stays unchanged until OK.
            ParentPreferences.DevelopmentViewBox.Visibility = ShowDevTestButtons.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
