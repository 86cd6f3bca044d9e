/*
 * A dialog that lets the user pick which page-size sources are listed and whether sizes are shown
 * in millimeters, in inches or not at all. The constructor fills localized labels and sets the
 * check boxes from the caller's PageSizeFlagsSetting. Only the OK button writes the check boxes
 * back into that same object and returns true; cancel, close and any other button return false and
 * leave it untouched. The caller sets WindowCenter before showing the dialog, because
 * OnSourceInitialized reads it to place the window.
 */
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension.Localize;
using ObvoVio.PrinterExtension.Windows;
using ObvoVio.PrintSetting;
using System;
using System.Windows;
using System.Windows.Controls;


namespace ObvoVio.PrinterExtension.Windows
{
    public partial class PageSizeSourcesWindow
    {
        /// <summary>
        /// Screen point the window is centered on; it is only read in OnSourceInitialized, so
        /// changing it after the window is shown has no effect.
        /// </summary>
        public Point WindowCenter = new(0, 0);
        /// <summary>
        /// The caller's settings object, changed in place and only when OK is pressed.
        /// </summary>
        private readonly PageSizeFlagsSetting Flags;
        public WindowRoundedStyle.TitleBar TitleBar;

        public PageSizeSourcesWindow(MainWindow parent, PageSizeFlagsSetting flags)
        {
            Owner = parent;
            Flags = flags;

            InitializeComponent();

            // create a standard window-bar:
            TitleBar = new(this, OnCloseButtonClick) {
                Background = ObvoVio.DataMaps.TemplateMode.TemplateNormalBrush
            };
            Title = CultureManager.Get(StringIds.Tile_PageSize_Header).ToUpper();
            

            OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);

            // translate the control names
            SourcesLabel = CultureManager.Get(StringIds.PageSources_Header).ToUpper();
            CheckServer.Content = CultureManager.Get(StringIds.PageSources_Server_Name);
            CheckUserDefined.Content = CultureManager.Get(StringIds.PageSources_UserDefined);
            CheckAllPrinters.Content = CultureManager.Get(StringIds.PageSources_AllPrinters_Name);

            ShowUnitsLabel = CultureManager.Get(StringIds.PageSize_ShowDimensions_Header).ToUpper();
            ShowMM.Content = CultureManager.Get(StringIds.MeasurementUnits_Millimeters_Name);
            ShowIN.Content = CultureManager.Get(StringIds.MeasurementUnits_Inches_Name);

            OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);

            CheckServer.IsChecked = flags.SourcesServer;
            CheckUserDefined.IsChecked = flags.SourcesUserDefined;
            CheckAllPrinters.IsChecked = flags.SourcesAllPrinters;

            // Both unit boxes stay unchecked when dimensions are hidden, whatever UseInches holds.
            // For example, ShowDimensionsInPageSizeList true with UseInches false checks only
            // ShowMM.
            ShowMM.IsChecked = flags.ShowDimensionsInPageSizeList && !flags.UseInches;
            ShowIN.IsChecked = flags.ShowDimensionsInPageSizeList && flags.UseInches;
        }

        /// <summary>
        /// Wraps the label's Content so the header can be set as plain text; the getter calls
        /// ToString on whatever Content holds.
        /// </summary>
        public string SourcesLabel
        {
            get { return PageSizeSourcesLabel.Content.ToString(); }
            set { PageSizeSourcesLabel.Content = value; }
        }

        public string ShowUnitsLabel
        {
            get { return PageSizeShowUnitsLabel.Content.ToString(); }
            set { PageSizeShowUnitsLabel.Content = value; }
        }

        /// <summary>
        /// Callback given to the title bar; for a window shown with ShowDialog, setting
        /// DialogResult also closes it.
        /// </summary>
        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            DialogResult = false;
        }


        /// <summary>
        /// Chooses the action by the sender's Name, so these strings must match the button names in
        /// the XAML.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            string? name = ((Button)sender).Name;
            switch (name)
            {
                case "CancelButton":
                    {
                        DialogResult = false;
                        break;
                    }
                case "OK_Button":
                    {
                        Flags.SourcesServer = (bool)CheckServer.IsChecked;
                        Flags.SourcesAllPrinters = (bool)CheckAllPrinters.IsChecked;
                        Flags.SourcesUserDefined = (bool)CheckUserDefined.IsChecked;
                        // ShowMM is checked first. If neither box is checked, only
                        // ShowDimensionsInPageSizeList is cleared, and UseInches keeps its
                        // previous value.
                        if ((bool)ShowMM.IsChecked)
                        {
                            Flags.ShowDimensionsInPageSizeList = true;
                            Flags.UseInches = false;
                        }
                        else if ((bool)ShowIN.IsChecked)
                        {
                            Flags.ShowDimensionsInPageSizeList = true;
                            Flags.UseInches = true;
                        }
                        else
                        {
                            Flags.ShowDimensionsInPageSizeList = false;
                        }

                        DialogResult = true;
                        break;
                    }
                default:
                    {
                        DialogResult = false;
                        break;
                    }

            }

        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            LayoutHelpers.SetWindowLocation(this, WindowCenter);

        }


        /// <summary>
        /// Keeps the two unit boxes mutually exclusive: checking one clears the other. Unchecking a
        /// box leaves both unchecked, which means "hide dimensions".
        /// </summary>
        private void OnUnitsButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkbox)
            {
                switch (checkbox.Name)
                {
                    case "ShowMM":
                        {
                            if ((bool)ShowMM.IsChecked)
                            {
                                ShowIN.IsChecked = false;
                            }
                            break;
                        }
                    case "ShowIN":
                        {
                            if ((bool)ShowIN.IsChecked)
                            {
                                ShowMM.IsChecked = false;
                            }
                            break;
                        }
                }
            }
        }

    }
}
