/*
 * Preferences dialog that copies the owning MainWindow's UI settings and SNMP connection values
 * into its controls and writes them back to the parent only when OK is pressed. The SNMP community
 * is edited through a nested EnterWindow and held in a local field until then. OnLoaded hides or
 * dims sections depending on the print-time context, write access and client-side rendering.
 * Picking a language re-localizes this window and the parent immediately.
 */
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension.Localize;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ObvoVio.PrinterExtension.Windows
{
  /// <summary>
  /// Interaction logic for SettingsWindow.xaml
  /// </summary>
  public partial class SettingsWindow : Window
  {
    public WindowRoundedStyle.TitleBar TitleBar = null;
    /// <summary>
    /// The parent whose UISettings and printerConnection are read when the dialog opens and written
    /// on OK.
    /// </summary>
    private readonly MainWindow ParentPreferences;
    /// <summary>
    /// Working copy of the community string; only OK copies it to the parent's connection.
    /// </summary>
    private string SnmpCommunity = "";
    public string UILanguageNativeName = "";
    public List<string> LanguageList = new List<string>();
    public Point WindowCenter = new Point(0d, 0d);
    bool firstTime = true;
    public SettingsWindow(MainWindow parent)
    {
      this.Owner = parent;
      ParentPreferences = parent;
      this.InitializeComponent();
      TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick);
      IncludePrinterXmlInFile.IsChecked = ParentPreferences.UISettings.IncludePrinterXmlInFileOutput;
      EnablePreview.IsChecked = ParentPreferences.UISettings.DoPrintTimePreview;
      MaintainPreferences.IsChecked = ParentPreferences.UISettings.MaintainDriverPreferences;
      EnablePrinterConnection.IsChecked = ParentPreferences.printerConnection.SnmpIsEnabled.IsTrue;
      SnmpCommunity = ParentPreferences.printerConnection.SnmpCommunity;
      // A blank stored community is shown and kept as "public".
      if (HelperMethods.IsNullOrWhiteSpace(SnmpCommunity))
      {
        SnmpCommunity = "public";
      }
      SnmpCommunityValue.Content = SnmpCommunity;
      // Localize runs again after each language change, so every translated label is set in this
      // one method.
      Localize();
    }

    public void Localize()
    {
      Title = CultureManager.Get(StringIds.Settings_Preferences_Header).ToUpper();
      PrintTimePreviewLabel.Content = CultureManager.Get(StringIds.PrintTimePreview_Header).ToUpper();
      EnablePreview.Content = CultureManager.Get(StringIds.Generic_On);
      PreferencesLabel.Content = CultureManager.Get(StringIds.Preferences_Header).ToUpper(); 
      MaintainPreferencesLabel.Text = CultureManager.Get(StringIds.Preferences_SaveChangesByApplications_Name); 
      FileOutputLabel.Content = (CultureManager.Get(StringIds.FileOutput_Header)).ToUpper(); 
      XmlInFileLabel.Text = CultureManager.Get(StringIds.FileOutput_AddXMLSettings_Name); 
      OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);
      // Appends the executing assembly's version on a new line after the translated label.
      VersionTextBlock.Text = CultureManager.Get(StringIds.DriverVersion_Name) + ": \n" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
      EnableSNMPLabel.Text = CultureManager.Get(StringIds.Preferences_EnableSNMP);
      SnmpCommunityLabel.Content = CultureManager.Get(StringIds.PrinterInfo_SnmpCommunity_Name) + ":";
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      LanguageListBox.ItemsSource = LanguageList;
      // Preselects the current language by its native name; if there is more than one language and
      // none matched, the first entry is selected.
      LanguageListBox.SelectedValue = UILanguageNativeName;
      if (LanguageList.Count > 1)
      {
        if (LanguageListBox.SelectedIndex < 0)
        {
          LanguageListBox.SelectedIndex = 0;
        }
      }

      // At print time the SNMP toggle is dimmed. The community section is dimmed or hidden
      // depending on SNMP, the edit button, driver-preferences and preview sections are hidden,
      // and file output stays visible only when printing to a file.
      if (MainWindow.Context == MainWindow.Contexts.PrintTime)
      {
        EnablePrinterConnection.Opacity = 0.5;
        if (ParentPreferences.printerConnection.SnmpIsEnabled.IsTrue)
        {
          SnmpCommunitySection.Opacity = 0.5;
        }
        else
        {
          SnmpCommunitySection.Visibility = Visibility.Collapsed;
        }
        SnmpCommunity_Button.Visibility = Visibility.Collapsed;
        MaintainPreferences.Visibility = Visibility.Collapsed;
        PrintTimePreviewSection.Visibility = Visibility.Collapsed;
        if (!ParentPreferences.printerConnection.IsPrintToFile)
        {
          FileOutputSection.Visibility = Visibility.Collapsed;
        }
      }
      else
      {
        // Without write access to the driver data the community cannot be edited, and its section
        // is hidden entirely when SNMP is off.
        if (!ParentPreferences.printerDriverData.HasWriteAccess)
        {
          SnmpCommunity_Button.Visibility = Visibility.Collapsed;
          if (ParentPreferences.printerConnection.SnmpIsEnabled.IsFalse)
          {
            SnmpCommunitySection.Visibility = Visibility.Collapsed;
          }

        }
        // The print-time preview option is offered only when the connection uses client-side
        // rendering.
        if (!ParentPreferences.printerConnection.ClientSideRendering)
        {
          PrintTimePreviewSection.Visibility = Visibility.Collapsed;
        }
      }

    }

    private void OnCloseButtonClick(object sender, EventArgs e) 
    {
      DialogResult = false;
    }

    private void OnButtonClick(object sender, EventArgs e)
    {
      Button activeButton = sender as Button;
      switch (activeButton.Name)
      {
        case "OK_Button":
          // Commits every control back to the parent, reading the nullable IsChecked values with
          // .Value.
          UILanguageNativeName = LanguageListBox.SelectedItem.ToString();
          ParentPreferences.UISettings.IncludePrinterXmlInFileOutput = IncludePrinterXmlInFile.IsChecked.Value;
          ParentPreferences.UISettings.DoPrintTimePreview = EnablePreview.IsChecked.Value;
          ParentPreferences.UISettings.MaintainDriverPreferences = MaintainPreferences.IsChecked.Value;
          ParentPreferences.printerConnection.SnmpCommunity = SnmpCommunity;
          ParentPreferences.printerConnection.SnmpIsEnabled.Set(EnablePrinterConnection.IsChecked);
          DialogResult = true;
          break;
        case "SnmpCommunity_Button":
          // Edits a copy, so a cancelled or blank entry leaves the stored community unchanged.
          // EnterWindow requires 1 to 100 characters and the result is trimmed, so "  abc "
          // becomes "abc".
          string newCommunityValue = SnmpCommunity;
          Point computedPoint = LayoutHelpers.CenterInScreenCoords(sender as FrameworkElement);
          EnterWindow enterWindow = new EnterWindow(this)
          {
            WindowCenter = computedPoint,
            Title = CultureManager.Get(StringIds.PrinterInfo_SnmpCommunity_Name).ToUpper(),
            MinCharacters = 1,
            MaxCharacters = 100,
          };
          if (enterWindow.Enter(ref newCommunityValue))
          {
            newCommunityValue = newCommunityValue.Trim();
            if (newCommunityValue.Length > 0)
            {
              SnmpCommunity = newCommunityValue;
              SnmpCommunityValue.Content = SnmpCommunity;
            }
          }
          break;
        case "CancelButton":
        default:
          DialogResult = false;
          break;
      }
    }

    private void OnSourceInitialized(object sender, EventArgs e)
    {
      LayoutHelpers.SetWindowLocation(this, WindowCenter);
    }

    private void LanguageListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!firstTime) // LanguageListBox.SelectedItem was set at initialization when localization was not an option yet.
      {
        // After the initial selection, each change switches CultureManager at once, re-localizes
        // this window and refreshes the parent, independent of OK or Cancel.
        CultureManager.NativeName = LanguageListBox.SelectedItem.ToString();
        Localize();
        ParentPreferences.UpdateDisplay();
      }
      firstTime = false;
    }

  }
}
