/*
 * A dialog for managing saved print-setting templates against a working copy of the main window's
 * template list. OnSourceInitialized places the window over the calling tile, loads the list icons
 * and copies the list. Each selection change installs the chosen template into the main window's
 * print settings at once. Save, Share, Rename and Delete change only the copy, within limits of 10
 * shared and 10 non-shared templates. On closing, the copy replaces the main list unless the user
 * discards the changes in the save prompt. OK applies the selected template and skips that prompt.
 */
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension.Localize;
using ObvoVio.PrinterExtension.Windows;
using ObvoVio.PrintSetting;
using Milatec.Log;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ObvoVio.PrinterExtension.Windows
{
    public partial class TemplateWindow
    {
        /// <summary>
        /// When set before the window is shown, the window opens with its top-left corner on this
        /// tile's grid.
        /// </summary>
        public Tile? CallerTile = null;
        /// <summary>
        /// Working copy of the main window's list, assigned in OnSourceInitialized; every handler
        /// that reads it relies on that having run first.
        /// </summary>
        private UserTemplateList templateList;
        /// <summary>
        /// The selected template, or null for no selection. It decides the button states and what
        /// is installed into the main window's print settings.
        /// </summary>
        private UserTemplate? currentTemplate;

        // The templates as shown in the list view.
        private List<UserTemplate>? TemplateDisplayList = null;




        /// <summary>
        /// This is the main window of the application.
        /// </summary>
        public readonly MainWindow mainWindow;

        public WindowRoundedStyle.TitleBar TitleBar;


        public TemplateWindow(MainWindow owner)
        {
            Owner = owner;
            mainWindow = owner;
            InitializeComponent();
            // Create a standard window-bar
            // This also defines the action of the close-button
            TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick);
        }



        private void OnSourceInitialized(object sender, EventArgs e)
        {
            if (CallerTile != null)
            {
                // Converts the tile's rectangle to screen pixels, then its top-left corner back
                // into WPF units for this window.
                var screenRect = LayoutHelpers.RectInScreenCoords(CallerTile._grid);
                var location = LayoutHelpers.ScreenToWpfCoords(screenRect.TopLeft, this);
                Left = location.X;
                Top = location.Y;
            }
            try
            {
                UserTemplate.SharedIcon = FindResource("MilatecTemplateSharedIcon") as System.Windows.DataTemplate;
                UserTemplate.SharedNotIcon = FindResource("MilatecTemplateSharedNotIcon") as System.Windows.DataTemplate;
                
                // When printing, the locked icon uses the same resource as the shared icon.
                if (MainWindow.Context == MainWindow.Contexts.PrintTime)
                {
                    UserTemplate.SharedLockedIcon = FindResource("MilatecTemplateSharedIcon") as System.Windows.DataTemplate;
                }
                else
                {
                    UserTemplate.SharedLockedIcon = FindResource("MilatecTemplateSharedLockedIcon") as System.Windows.DataTemplate;
                }


            }
            catch (Exception ex)
            {
                MilatecExceptionHandler.Show(ex);
            }

            // A copy lets OnClosing compare it with the original and discard the edits.
            templateList = mainWindow.userTemplateList.GetCopy();
            currentTemplate = null;

            // Set the template window mode to template mode.
            // This will make the title bar to have a specific color.
            TemplateMode.IsShow = true;

            UpdateAllUserInterfaces();

            listView.Focus();

            // The template buttons of this window don't appear
            // when doing a print.
            if (MainWindow.Context == MainWindow.Contexts.PrintTime)
            {
                TemplateButtonGrid.Visibility = Visibility.Collapsed;
                // A zero width keeps the empty button column from taking up space.
                TemplateButtonColumn.Width = new GridLength(0d);
            }
            else
            {
                Save_Button.Content = CultureManager.Get(StringIds.Button_TemplateSave_Label);
                Rename_Button.Content = CultureManager.Get(StringIds.Button_TemplateRename_Label);
                Delete_Button.Content = CultureManager.Get(StringIds.Button_TemplateDelete_Label);
                OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);
            }
        }

        /// <summary>
        /// The list view's index maps directly into templateList, because UpdateListView builds the
        /// display list in the same sorted order.
        /// </summary>
        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, which maps to no template.
            if (listView.SelectedIndex < 0 || listView.SelectedIndex >= templateList.Count)
            {
                currentTemplate = null;
            }
            else
            {
                currentTemplate = templateList[listView.SelectedIndex];
            }

            UpdateMainWindowUserInterface();
            UpdateTemplateWindowButtons();
            listView.Focus();
        }



        /// <summary>
        /// The list is rebuilt first so that the selection is restored before currentTemplate is
        /// installed into the main window and the buttons are set.
        /// </summary>
        public void UpdateAllUserInterfaces()
        {
            UpdateListView();
            UpdateMainWindowUserInterface();
            UpdateTemplateWindowButtons();

            listView.Focus();
        }

        /// <summary>
        /// updates listView.
        /// </summary>
        private void UpdateListView()
        {
            // Intentionally make no selection in listView
            listView.SelectionChanged -= OnSelectionChanged;
            // ItemsSource is detached before sorting so the view doesn't show the list while it is
            // being reordered.
            listView.ItemsSource = null;
            templateList.SortListByName();

            TemplateDisplayList = new List<UserTemplate>();
            foreach (var item in templateList)
            {
                TemplateDisplayList.Add(item);
            }

            int newIndex = -1;

            if (currentTemplate != null)
            {
                // IndexOf returns -1 if the template is no longer in the list, which leaves
                // nothing selected.
                newIndex = TemplateDisplayList.IndexOf(currentTemplate);
            }

            listView.ItemsSource = TemplateDisplayList;
            // Setting the index while the handler is detached stops OnSelectionChanged from
            // installing the template again.
            listView.SelectedIndex = newIndex;

            listView.SelectionChanged += OnSelectionChanged;
            listView.Focus();
        }

        private void UpdateMainWindowUserInterface()
        {
            // Passes the current template, which may be null when nothing is selected.
            mainWindow.printSettings.InstallTemplate(currentTemplate);
            // If the main window reports that invalid tiles must be shown, its tile grid is
            // rebuilt before the display refresh.
            if (mainWindow.EnforceShowingInvalidTiles())
            {
                mainWindow.AddAllTilesToGrid();
            }
            mainWindow.UpdateDisplay();
        }

        private void UpdateTemplateWindowButtons()
        {
            TitleBar.Background = TemplateMode.TemplateNormalBrush;
            Title = CultureManager.Get(StringIds.Title_Templates).ToUpper();

            Save_Button.Visibility = Visibility.Visible;
            // Saving is allowed only with no selection and fewer than 10 non-shared templates. For
            // example, NotSharedCount 10 disables the button.
            Save_Button.IsEnabled = ((currentTemplate == null) && (templateList.NotSharedCount < 10));

            Rename_Button.Visibility = Visibility.Visible;
            Rename_Button.IsEnabled = false;
            if ((currentTemplate != null) && (currentTemplate.IsEditable))
            {
                Rename_Button.IsEnabled = true;
            }

            Delete_Button.Visibility = Visibility.Visible;
            Delete_Button.IsEnabled = (currentTemplate != null);

            OK_Button.Visibility = templateList.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

            // The share toggle is shown only with registry write access. Unsharing needs room
            // among the non-shared templates (fewer than 10), and sharing needs fewer than 10
            // shared ones.
            if (templateList.HasRegistryWriteAccess)
            {
                Share_Button.Visibility = Visibility.Visible;
                Share_Button.IsEnabled = false;
                if (currentTemplate == null)
                {
                    Share_Button.Content = CultureManager.Get(StringIds.Button_TemplateShare_Label);
                    return;
                }
                if (currentTemplate.IsShared)
                {
                    Share_Button.Content = CultureManager.Get(StringIds.Button_TemplateDoNotShare_Label);
                    Share_Button.IsEnabled = (templateList.NotSharedCount < 10);
                    return;
                }
                Share_Button.Content = CultureManager.Get(StringIds.Button_TemplateShare_Label);
                Share_Button.IsEnabled = (templateList.SharedCount < 10);
                return;
            }
            Share_Button.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Returns the first unused name among startString, "startString 2" up to "startString 20",
        /// compared case-sensitively. For example, if "T" and "T 2" exist, it returns "T 3". If all
        /// 20 names are taken, startString is returned unchanged.
        /// </summary>
        private string NewName(string startString)
        {
            string result = startString;
            for (int i = 1; i <= 20; i++)
            {
                bool isInList = false;
                foreach (var settingsMap in templateList)
                {
                    if (settingsMap.Name.Equals(result))
                    {
                        isInList = true;
                        break;
                    }
                }

                if (!isInList)
                {
                    return result;
                }

                result = startString + " " + (i + 1).ToString();
            }

            return startString;
        }

        /// <summary>
        /// This funcion is mainly used for the "OK"- button, but it is also
        /// the event handler for all other button clicks in this widow.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {

            try
            {
                EnterWindow EnterWindow;

                // Dispatches on the button's Name, which must match the XAML.
                string? name = ((System.Windows.Controls.Button)sender).Name;
                switch (name)
                {
                    case "Save_Button":
                        {
                            // Do not allow more than 10 templates.
                            if ((templateList.NotSharedCount >= 10))
                            {
                                return;
                            }

                            // The name prompt is centered on the Save button and accepts 1 to 100
                            // characters.
                            EnterWindow = new(this)
                            {
                                WindowCenter = LayoutHelpers.CenterInScreenCoords(Save_Button),
                                Title = CultureManager.Get(StringIds.Title_TemplateName).ToUpper(),
                                MaxCharacters = 100,
                                MinCharacters = 1
                            };

                            string newtemplateName = NewName(CultureManager.Get(StringIds.Template_Default_Name));

                            // A false result from Enter adds nothing to the list.
                            if (!EnterWindow.Enter(ref newtemplateName))
                            {
                                break;
                            }

                            // The new template takes the current values of all three settings
                            // groups. Because it becomes currentTemplate, the refresh selects it.
                            currentTemplate = new UserTemplate() { Name = newtemplateName };
                            templateList.Add(currentTemplate);

                            mainWindow.printSettings.BasicSettingsGroup.SaveToTemplate(currentTemplate);
                            mainWindow.printSettings.MoreSettingsGroup.SaveToTemplate(currentTemplate);
                            mainWindow.printSettings.AccountingSettingsGroup.SaveToTemplate(currentTemplate);

                            UpdateAllUserInterfaces();

                            break;
                        }
                    case "Share_Button":
                        {
                            // Toggles sharing only within the limits; the list is rebuilt so the
                            // item's shared icon updates.
                            if ((currentTemplate != null) && (currentTemplate.IsEditable))
                            {
                                {
                                    if (currentTemplate.IsShared)
                                    {
                                        if (templateList.NotSharedCount < 10)
                                        {
                                            currentTemplate.IsShared = false;
                                        }
                                    }
                                    else
                                    {
                                        if (templateList.SharedCount < 10)
                                        {
                                            currentTemplate.IsShared = true;
                                        }
                                    }
                                }
                                UpdateListView();
                                UpdateTemplateWindowButtons();
                            }
                            break;
                        }
                    case "Rename_Button":
                        {
                            if ((currentTemplate != null) && (currentTemplate.IsEditable))
                            {
                                EnterWindow = new(this)
                                {
                                    WindowCenter = LayoutHelpers.CenterInScreenCoords(this),
                                    Title = CultureManager.Get(StringIds.Title_TemplateName).ToUpper(),
                                    MaxCharacters = 100,
                                    MinCharacters = 1
                                };
                                string templateName = currentTemplate.Name;
                                // The return value of Enter is not used; IsChanged alone decides
                                // whether the name is taken.
                                EnterWindow.Enter(ref templateName);
                                if (EnterWindow.IsChanged)
                                {
                                    currentTemplate.Name = templateName;
                                    UpdateListView();
                                    UpdateTemplateWindowButtons();
                                }
                            }
                            break;
                        }
                    case "Delete_Button":
                        {
                            if ((currentTemplate != null) && (currentTemplate.IsEditable))
                            {
                                // After removal, the template now at the same index is selected,
                                // or the last one if the final item was removed. For example,
                                // deleting index 2 of 3 leaves count 2, so index 1 is selected.
                                int iterator = templateList.IndexOf(currentTemplate);
                                templateList.RemoveAt(iterator);
                                if (templateList.Count < 1)
                                {
                                    currentTemplate = null;
                                }
                                else
                                {
                                    if (iterator >= templateList.Count)
                                    {
                                        iterator = templateList.Count - 1;
                                    }
                                    currentTemplate = templateList[iterator];
                                }

                                // The full refresh also installs the newly selected template into
                                // the main window.
                                UpdateAllUserInterfaces();
                            }
                            break;
                        }
                    case "OK_Button":
                        {
                            // ApplyTemplate runs only when a template is selected. OKtoClose makes
                            // OnClosing skip the save prompt, and the early return skips the focus
                            // call below.
                            if (currentTemplate != null)
                            {
                                mainWindow.printSettings.ApplyTemplate();
                            }

                            OKtoClose = true;
                            Close();
                            return;
                        }
                }

                listView.Focus();

            }
            catch (Exception ex)
            {
                MilatecExceptionHandler.Show(ex);
            }

        }



        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        private bool OKtoClose = false;
        private void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Without OK, the user is prompted only if the copy differs from the main list. Cancel
        /// keeps the window open, and No closes it without saving the copy. Yes, like the OK path,
        /// falls through and stores the copy.
        /// </summary>
        private void OnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!OKtoClose)
            {
                if (!UserTemplateList.IsSameList(mainWindow.userTemplateList, templateList))
                { 
                    // Both title bars are dimmed while the modal prompt is open and restored
                    // afterwards.
                    mainWindow.TitleBar.IsDim = true;
                    TitleBar.IsDim = true;
                    YesNoWindow yesNoWindow = new YesNoWindow(this, true)
                    {
                        WindowCenter = LayoutHelpers.CenterInScreenCoords(this)
                    };
                    yesNoWindow.TitleBar.Background = TemplateMode.TemplateNormalBrush;
                    yesNoWindow.TitleBar.BorderGradientIsOn = false;
                    yesNoWindow.Title = CultureManager.Get(StringIds.Title_TemplateEdit).ToUpper();
                    yesNoWindow.textBlock.Text = CultureManager.Get(StringIds.Template_SaveChanges);
                    yesNoWindow.Yes_Button.Content = CultureManager.Get(StringIds.Button_Changes_Save_Label);
                    yesNoWindow.No_Button.Content = CultureManager.Get(StringIds.Button_Changes_Discard_Label);
                    yesNoWindow.ShowDialog();
                    mainWindow.TitleBar.IsDim = false;
                    TitleBar.IsDim = false;

                    if (yesNoWindow.Result == YesNoWindow.Results.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }

                    if (yesNoWindow.Result == YesNoWindow.Results.No)
                    {
                        e.Cancel = false;
                        TemplateMode.IsNormal = true;
                        mainWindow.UpdateDisplay();
                        return;
                    }

                }
            }
            // Reached on OK, when nothing changed, or on Yes; the copy becomes the main window's
            // list.
            mainWindow.userTemplateList = templateList;
            e.Cancel = false;
            TemplateMode.IsNormal = true;
            mainWindow.UpdateDisplay();

            // Brings the main window to the front; this is not done on the discard path.
            mainWindow.Topmost = true;
            mainWindow.Focus();
        }
    }
}
