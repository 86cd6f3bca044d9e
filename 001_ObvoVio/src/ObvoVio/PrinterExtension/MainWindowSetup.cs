/*
 * Prepares the main window's state for two launch contexts and then builds and refreshes its grid
 * of setting tiles. The Normal context reads the ticket, the property bag and the queue from
 * printer extension event args. The StandAlone context reads a print ticket from a file. Both fill
 * printerConnection, UISettings, printSettings, userTemplateList and a startup snapshot, which the
 * tile methods later read, so one initializer must run before any tile update. Each tile is a Grid
 * wrapped in a Viewbox and placed in the "TileGrid" panel; it is found again by the Grid's Name.
 * AddAllTilesToGrid rebuilds that set of tiles, and UpdateSettingsTiles fills in their text, icons
 * and enabled state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using ObvoVio.DataMaps;
using ObvoVio.PrintSetting;
using ObvoVio.PrintTicket;
using ObvoVio.Print_Ticket;
using ObvoVio.PrinterExtension.Helpers;
using ObvoVio.PrinterExtension.Lib;
using ObvoVio.PrinterExtension.Lib.Adapters;
using ObvoVio.PrinterExtension.Localize;
using ObvoVio.PrinterExtension.Windows;
using ObvoVio.PrinterInfo;
using ContentControl = System.Windows.Controls.ContentControl;
using Label = System.Windows.Controls.Label;
using Viewbox = System.Windows.Controls.Viewbox;
using Grid = System.Windows.Controls.Grid;
using StackPanel = System.Windows.Controls.StackPanel;
using Border = System.Windows.Controls.Border;
using Panel = System.Windows.Controls.Panel;
using RowDefinition = System.Windows.Controls.RowDefinition;
using TextBlock = System.Windows.Controls.TextBlock;

namespace ObvoVio.PrinterExtension
{
    public partial class MainWindow
    {
        /// <summary>
        /// Runs in the Normal context. Settings are read first from the print ticket and then, when
        /// present, from the user property bag. Driver data and Windows port information then
        /// override connection values, and last-resort defaults fill any gaps.
        /// </summary>
        public void InitializeNormal(PrinterExtensionEventArgs eventArgs)
        {
           

            try
            {
                Context = Contexts.Normal;

                // Get the current foreground program handle 
                PriorForegroundWindowHandle = NativeMethods.GetForegroundWindow();
                string Caption = NativeMethodsWrappers.GetWindowText(PriorForegroundWindowHandle);
             

                // Keeps the event args and their ticket, queue and property bag in fields so that
                // later methods can use them.
                printerExtensionEventArgs = eventArgs;
                printTicketInterface = eventArgs.Ticket;
                PrinterQueue = eventArgs.Queue;
                UserPropertyBag = eventArgs.UserProperties;

                // Both handlers are bound to the live ticket before any settings are read from it
                // below.
                PrintTicketStreamHandler.Initialize(new PrintTicketStreamProviderFromIPrintSchemaTicket(printTicketInterface));
                PrintTicketFeatureHandler.Initialize(printTicketInterface);
                

                // Loads the "Settings" entry into printTicketSettingsMap, using the ticket name
                // that printTicketNamesMap returns, and then merges the ticket's schema items into
                // that map.
                SettingsMapStorer.RetrieveFromPrintTicket(printTicketNamesMap.PrintTicketName("Settings"), printTicketSettingsMap);
                PrintTicketSchemaItems.PrintTicketToSettingsMap(printTicketSettingsMap);

                // Check for our PropertyBag tag
                bool hasOurProperties = SettingsMapStorer.RetrieveFromPropertyBag(UserPropertyBag, "Settings", propertyBagSettingsMap);
                if (hasOurProperties)
                {
                    printerConnection.RetrieveFromSettingsMap(propertyBagSettingsMap);
                    UISettings.RetrieveFromSettingsMap(propertyBagSettingsMap);
                }
                else
                {
                    printerConnection.RetrieveFromSettingsMap(printTicketSettingsMap);
                    UISettings.RetrieveFromSettingsMap(printTicketSettingsMap);
                }

                printSettings = new AllSettingsGroup();

                // Print settings come from the bag only when the bag exists and the UI settings
                // ask to keep driver preferences. For example, if the bag exists but
                // MaintainDriverPreferences is false, connection and UI settings come from the bag
                // while print settings come from the ticket.
                if (hasOurProperties && UISettings.MaintainDriverPreferences)
                {
                    // The ticket's schema items are written into the bag map before printSettings
                    // reads from it.
                    PrintTicketSchemaItems.PrintTicketToSettingsMap(propertyBagSettingsMap);
                    printSettings.RetrieveFromSettingsMap(propertyBagSettingsMap);
                    // A copy of whichever map fed printSettings becomes the startup snapshot;
                    // connection and UI values are added to it at the end.
                    startupSettingsMap = propertyBagSettingsMap.GetCopy();
                }
                else
                {
                    PrintTicketSchemaItems.PrintTicketToSettingsMap(printTicketSettingsMap);
                    printSettings.RetrieveFromSettingsMap(printTicketSettingsMap);
                    startupSettingsMap = printTicketSettingsMap.GetCopy();
                }

                // Defaults are set before the driver data is read, so each driver data key below
                // replaces a value only when its Get returns true.
                printerConnection.SnmpCommunity = "public";
                printerConnection.SnmpIsEnabled.Set(2);

                // If the driver data cannot be opened with write access, the three keys are
                // skipped and the defaults above remain.
                if (printerDriverData.Open(PrinterQueue.Name, PrinterDriverData.AccessType.Write))
                {
                    if (printerDriverData.Get(out string community, "DorrelorV4DriverSnmpCommunity"))
                    {
                        printerConnection.SnmpCommunity = community;
                    }
                    if (printerDriverData.Get(out int isEnabled, "DorrelorV4DriverSnmpEnabled"))
                    {
                        printerConnection.SnmpIsEnabled.Set(isEnabled);
                    }
                    if (printerDriverData.Get(out string address, "DorrelorV4DriverMacAddress"))
                    {
                        printerConnection.MacAddress = address;
                    }
                }

                // When Windows reports port information, it replaces the port name, IP address,
                // server name and client-side rendering flag, and it resets print-to-file to
                // false.
                windowsPrinterInfo.GetInfo(printerDriverData.PrinterHandle);

                if (windowsPrinterInfo.PortInfoIsAvailable)
                {
                    printerConnection.PortName = windowsPrinterInfo.PortName;
                    printerConnection.IpAddress = windowsPrinterInfo.HostAddress;
                    printerConnection.IsPrintToFile = false;
                    printerConnection.Server = windowsPrinterInfo.ServerName;
                    printerConnection.ClientSideRendering = windowsPrinterInfo.ClientSideRenderingIsAllowed;
                }

                // This check runs after the port information, so a "FILE:" or "PORTPROMPT:" port
                // turns print-to-file back on even though it was set to false just above.
                if (printerConnection.PortName.Equals("FILE:") || printerConnection.PortName.Equals("PORTPROMPT:"))
                {
                    printerConnection.IsPrintToFile = true;
                }

                // These final fallbacks run after every source has been read. For example, if the
                // driver data supplied an empty community string, the community is set back to
                // "public", and an unknown SNMP state is set to 2 again.
                if (printerConnection.SnmpIsEnabled.IsUnknown)
                {
                    printerConnection.SnmpIsEnabled.Set(2);
                }

                if (string.IsNullOrEmpty(printerConnection.SnmpCommunity))
                {
                    printerConnection.SnmpCommunity = "public";
                }

                // Templates come from the same source that was chosen for the settings, and then
                // userTemplateList reads from the driver data through the printer handle.
                userTemplateList = new UserTemplateList();
                if (hasOurProperties)
                {
                    userTemplateList.RetrieveFromPropertyBag(UserPropertyBag);
                }
                else
                {
                    userTemplateList.RetrieveFromPrintTicket();
                }

                userTemplateList.RetreiveFromPrinterDriverData(printerDriverData.PrinterHandle);
                userTemplateList.HasRegistryWriteAccess = printerDriverData.HasWriteAccess;

                printSettings.PageSizeSetting.ServerName = printerConnection.Server;

                // The connection and UI settings are saved into the snapshot only after all
                // overrides, so the snapshot holds their final startup values.
                startupSettingsMap.Name = "Startup settings";
                printerConnection.SaveToSettingsMap(startupSettingsMap);
                UISettings.SaveToSettingsMap(startupSettingsMap);

            }
            catch (Exception exception)
            {
                // Exceptions go to the shared handler. The request is cancelled and the window
                // closed only when the handler returns true.
                if (Milatec.Log.MilatecExceptionHandler.Show(exception))
                {
                    CancelRequestAndCloseWindow();
                }
            }
        }

        /// <summary>
        /// Runs in the StandAlone context. The ticket stream comes from a file, the feature handler
        /// gets no ticket, and there is no property bag or driver data.
        /// </summary>
        public void InitializeStandAlone()
        {
            try
            {
                Context = Contexts.StandAlone;

                PrintTicketStreamHandler.Initialize(new PrintTicketStreamProviderFromFile());
                PrintTicketFeatureHandler.Initialize(null);

                // A single map feeds the connection settings, UI settings and print settings, and
                // it is also the source of the startup snapshot.
                SettingsMap sm = new SettingsMap();
                SettingsMapStorer.RetrieveFromPrintTicket(printTicketNamesMap.PrintTicketName("Settings"), sm);

                printerConnection.RetrieveFromSettingsMap(sm);
                UISettings.RetrieveFromSettingsMap(sm);

                printSettings = new AllSettingsGroup();
                printSettings.RetrieveFromSettingsMap(sm);
                startupSettingsMap = sm.GetCopy();

                startupSettingsMap.Name = "Startup settings";

                // Read templates from print ticket file 
                userTemplateList = new UserTemplateList {HasRegistryWriteAccess = true};
                userTemplateList.RetrieveFromPrintTicket();

                // Connection values are fixed here: not print-to-file, client-side rendering on,
                // and SNMP on unless the IP address equals the dummy default address, in which
                // case SNMP is turned off.
                printerConnection.IsPrintToFile = false;
                printerConnection.ClientSideRendering = true;

                printerConnection.SnmpIsEnabled.Set(true);
                if (printerConnection.IpAddress.Equals(DorrelorDefaultPrinterDummyIpAddress))
                {
                    printerConnection.SnmpIsEnabled.Set(false);
                }

                printSettings.PageSizeSetting.ServerName = printerConnection.Server;

            }
            catch (Exception exception)
            {
                if (Milatec.Log.MilatecExceptionHandler.Show(exception))
                {
                    CancelRequestAndCloseWindow();
                }
            }
        }



        /// <summary>
        /// Builds the last tile in the grid. It is named "ShowItemsTile" and holds a stack of two
        /// clickable borders, one for more/less settings and one for templates. Their English
        /// captions are placeholders that UpdateShowItemsTile replaces with localized text. The
        /// tile is returned even when building it throws.
        /// </summary>
        public Tile CreateShowItemsTile()
        {
            Tile tile = new Tile();

            try
            {
                tile._grid = new Grid
                {
                    Style = FindResource("TileGridStyle") as Style,
                    Name = "ShowItemsTile"
                };

                var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Top };

                var label = new Label
                {
                    Name = "ShowMoreButtonLabel",
                    Style = FindResource("TileTitleLabelStyle") as Style,
                    Content = "MORE ->",
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Padding = new Thickness(10, 5, 5, 5)
                };

                var border = new Border
                {
                    Background = (SolidColorBrush)FindResource("KcsColorTextHeaderBrush"),
                    Style = FindResource("BorderMouseOverStyle") as Style,
                    Child = label,
                    Height = 30,
                    Margin = new Thickness(0,0,0,2)
                };
                // The click handler is attached to the border rather than to the label, so the
                // whole 30-pixel strip responds to a click.
                border.MouseUp += OnShowMoreButtonClick;
                panel.Children.Add(border);

                label = new Label
                {
                    Name = "TemplateButtonLabel",
                    Style = FindResource("TileTitleLabelStyle") as Style,
                    Content = "Templates ",
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Padding = new Thickness(10, 5, 5, 5)
                };

                // This border is named so that UpdateShowItemsTile can find it in the logical tree
                // and hide or disable it.
                border = new Border
                {
                    Name = "TemplateButtonBorder",
                    Background = (SolidColorBrush)FindResource("KcsColorTextHeaderBrush"),
                    Style = FindResource("BorderMouseOverStyle") as Style,
                    Child = label,
                    Height = 30,
                    Margin = new Thickness(0, 2, 0, 0)
                };
                border.MouseUp += OnShowTemplatesButtonClick;
                panel.Children.Add(border);

                tile._grid.Children.Add(panel);
            }
            catch (Exception exception)
            {
                Milatec.Log.MilatecExceptionHandler.Show(exception);
            }

            return tile;
        }

        /// <summary>
        /// The tile is enabled only while the status is Connected or SnmpDisabled. Each named
        /// element is changed only if the logical tree search finds it.
        /// </summary>
        private void UpdateShowItemsTile()
        {
            bool enable = ConnectionStatus == PrinterConnectionStatus.Connected || ConnectionStatus == PrinterConnectionStatus.SnmpDisabled;

            Tile tileFromGrid = GetTileFromGrid("ShowItemsTile");
            if (tileFromGrid != null)
            {
                tileFromGrid._grid.IsEnabled = enable;
            }

            if (LogicalTreeHelper.FindLogicalNode(this, "ShowMoreButtonLabel") is Label labelName)
            {
                // The caption follows the current ShowMoreSettings flag: it reads "show less"
                // while extra tiles are shown and "show more" otherwise, in upper case.
                labelName.Content = UISettings.ShowMoreSettings ? CultureManager.Get(StringIds.Button_ShowLess_Label).ToUpper() : CultureManager.Get(StringIds.Button_ShowMore_Label).ToUpper();
            }

            if (LogicalTreeHelper.FindLogicalNode(this, "TemplateButtonLabel") is Label label)
            {
                label.Content = CultureManager.Get(StringIds.Title_Templates).ToUpper();
            }

            // During print time with no user templates, the template button is collapsed; this
            // method does not make it visible again.
            if (Context == Contexts.PrintTime && userTemplateList.Count < 1)
            {
                if (LogicalTreeHelper.FindLogicalNode(this, "TemplateButtonBorder") is Border border)
                {
                    border.Visibility = Visibility.Collapsed;
                }
            }

            // The template button can be clicked only while template mode is normal.
            if (LogicalTreeHelper.FindLogicalNode(this, "TemplateButtonBorder") is Border templateBorder)
            {
                templateBorder.IsEnabled = TemplateMode.IsNormal;
            }
        }

        /// <summary>
        /// Marking the event handled stops parent elements' ordinary MouseUp handlers from also
        /// running for this click. The template window is opened modelessly and given this tile as
        /// its caller.
        /// </summary>
        public void OnShowTemplatesButtonClick(object sender, RoutedEventArgs eventArgs)
        {
            eventArgs.Handled = true;
            TemplateWindow window = new TemplateWindow(this)
            {
                CallerTile = GetTileFromGrid("ShowItemsTile")
            };

            window.Show();
        }

        public void OnShowMoreButtonClick(object sender, RoutedEventArgs eventArgs)
        {
            eventArgs.Handled = true;
            // The flag is flipped first because AddAllTilesToGrid reads it to decide which tiles
            // exist, and UpdateDisplay then fills them.
            UISettings.ShowMoreSettings = !UISettings.ShowMoreSettings;

            AddAllTilesToGrid();
            UpdateDisplay();
        }

        /// <summary>
        /// Returns false only when the printer is reachable (Connected or SnmpDisabled) and the
        /// setting offers at most one option. For example, a Quality setting with one option is
        /// hidden while Connected but shown while disconnected, because the option list cannot be
        /// trusted to limit the tiles then.
        /// </summary>
        private bool HasOptions(StringListSetting setting)
        {
            if (ConnectionStatus == PrinterConnectionStatus.Connected || ConnectionStatus == PrinterConnectionStatus.SnmpDisabled)
            {
                if (setting.Options.Count <= 1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Clears the panel and appends tiles in a fixed order, with optional tiles added according
        /// to HasOptions and ShowOrientationTile. The tiles are created blank and get their content
        /// from the update methods. The show-items tile always goes last, and the resize handler is
        /// called with null arguments to lay out the new children.
        /// </summary>
        public void AddAllTilesToGrid()
        {
            RemoveAllTilesInGrid();
            AddTileToGrid("UserTile");
            AddTileToGrid("ProjectTile");
            AddTileToGrid("DepartmentTile");
            AddTileToGrid("CopiesTile");
            AddTileToGrid("PageSizeTile");
            if (ShowOrientationTile)
            {
                AddTileToGrid("OrientationTile");
            }

            AddTileToGrid("ColorModeTile");
            if (HasOptions(printSettings.Quality))
            {
                AddTileToGrid("QualityTile");
            }

            if (HasOptions(printSettings.PsPreset))
            {
                AddTileToGrid("PsPresetTile");
            }

            AddTileToGrid("CollationTile");
            if (HasOptions(printSettings.MediaType))
            {
                AddTileToGrid("MediaTypeTile");
            }

            if (UISettings.ShowMoreSettings)
            {
                // These tiles exist only while the extra settings are expanded. Their update
                // methods then return early, because GetTileFromGrid finds nothing.
                if (HasOptions(printSettings.MediaSourceSetting))
                {
                    AddTileToGrid("MediaSourceTile");
                }

                AddTileToGrid("ColorAdjustmentsTile");
                if (HasOptions(printSettings.MirrorSetting))
                {
                    AddTileToGrid("MirrorTile");
                }

                AddTileToGrid("ScalingTile");
                if (HasOptions(printSettings.AlignmentSetting))
                {
                    AddTileToGrid("AlignmentTile");
                }

                AddTileToGrid("MarginsTile");
                if (HasOptions(printSettings.RemoveBorderSetting))
                {
                    AddTileToGrid("RemoveBorderTile");
                }

                if (HasOptions(printSettings.Stamp))
                {
                    AddTileToGrid("StampTile");
                }

                if (HasOptions(printSettings.SeparatorSetting))
                {
                    AddTileToGrid("SeparatorTile");
                }

                if (HasOptions(printSettings.ExitTray))
                {
                    AddTileToGrid("ExitTrayTile");
                }

                if (HasOptions(printSettings.Folder))
                {
                    AddTileToGrid("FolderTile");
                }

                AddTileToGrid("SecurePrintTile");
            }

            Tile tile = CreateShowItemsTile();
            AddTileToGrid(tile);

            OnTileGridResize(null, null);
        }

        private void RemoveAllTilesInGrid()
        {
            if (FindName("TileGrid") is Panel panel)
            {
                panel.Children.Clear();
            }
        }

        /// <summary>
        /// Creates an empty tile. Its grid has three rows: the first and last are auto-sized, and
        /// the middle takes the remaining space, since a RowDefinition has a star height by
        /// default. Children are added as the title border, underlay, icon Viewbox and value text,
        /// with the mouse-over border on top. Anything thrown is reported, and the tile is returned
        /// as built so far.
        /// </summary>
        public Tile CreateTile(string name)
        {
            var tile = new Tile();

            try
            {
                var row1 = new RowDefinition();
                var row2 = new RowDefinition();
                var row3 = new RowDefinition();

                row1.Height = GridLength.Auto;
                row3.Height = GridLength.Auto;

                tile._grid = new Grid
                {
                    Style = FindResource("TileGridStyle") as Style,
                    Name = name
                };

                tile._grid.RowDefinitions.Add(row1);
                tile._grid.RowDefinitions.Add(row2);
                tile._grid.RowDefinitions.Add(row3);

                // A click anywhere on the tile grid goes to OnTileClick.
                tile._grid.MouseUp += OnTileClick;

                Label dummyLabel = new Label
                {
                    Style = FindResource("TileTitleLabelStyle") as Style,
                    Content = ""
                };

                Border borderTitle = new Border { Style = FindResource("TileTitleBorderStyle") as Style, Child = dummyLabel };
                tile._grid.Children.Add(borderTitle);

                Border borderIcon = new Border { Style = FindResource("TileUnderlayBorderStyle") as Style };
                tile._grid.Children.Add(borderIcon);

                Viewbox icon = new Viewbox { Style = FindResource("TileIconViewBoxStyle") as Style };

                tile._grid.Children.Add(icon);

                TextBlock text = new TextBlock { Style = FindResource("TileValueTextBlockStyle") as Style, Text = "" };
                tile._grid.Children.Add(text);

                // The transparent background makes the top border hit-testable across its whole
                // area. A null background would let clicks pass through to the elements below.
                Border border = new Border
                {
                    Style = FindResource("BorderMouseOverStyle") as Style,
                    Background = new SolidColorBrush(Colors.Transparent)
                };
                tile._grid.Children.Add(border);

                // Starting at row 0 with a span larger than the row count makes the overlay cover
                // all three rows.
                border.SetValue(Grid.RowProperty, 0);
                border.SetValue(Grid.RowSpanProperty, 10);


                Border templateBorder = new Border
                {
                    Style = FindResource("TemplateBorderStyleOff") as Style
                };
                // The inner template border starts with the "off" style, which ShowTileBorder
                // later swaps according to the template mode.
                border.Child = templateBorder;

            }
            catch (Exception exception)
            {
                Milatec.Log.MilatecExceptionHandler.Show(exception);
            }

            return tile;
        }

        /// <summary>
        /// Scans the panel's children in order for a Viewbox whose child is a Grid with the given
        /// Name, matching how AddTileToGrid wraps each tile. It returns the first match, or null
        /// when the panel or the tile is missing.
        /// </summary>
        private Tile GetTileFromGrid(string tileName)
        {
            if (FindName("TileGrid") is Panel panel)
            {
                foreach (object obj in panel.Children)
                {
                    if (obj is Viewbox viewBox)
                    {
                        if (viewBox.Child is Grid grid)
                        {
                            if (tileName.Equals(grid.Name))
                            {
                                return Tile.From(grid);
                            }
                        }
                    }
                }

            }

            return null;
        }

        /// <summary>
        /// Creates a tile by name and inserts it. It returns null when creation or insertion fails.
        /// </summary>
        private Tile AddTileToGrid(string tileName, int index = -1)
        {
            try
            {
                Tile tile = CreateTile(tileName);
                return AddTileToGrid(tile, index);
            }
            catch (Exception exception)
            {
                Milatec.Log.MilatecExceptionHandler.Show(exception);
            }

            return null;
        }

        private Tile AddTileToGrid(Tile tile, int index = -1)
        {
            try
            {
                if (FindName("TileGrid") is Panel panel)
                {
                    // A negative index means append. For example, with 5 children the index
                    // becomes 5 and the tile goes last.
                    if (index < 0)
                    {
                        index = panel.Children.Count;
                    }

                    // Every tile is given a fixed 200 by 130 logical size, and the Viewbox with
                    // uniform stretch scales it to the space the panel allows without changing its
                    // proportions.
                    tile._grid.Width = 200;
                    tile._grid.Height = 130;

                    var viewBox = new Viewbox
                    {
                        Stretch = Stretch.Uniform,
                        Child = tile._grid
                    };

                    panel.Children.Insert(index, viewBox);
                    return tile;
                }

            }
            catch (Exception exception)
            {
                Milatec.Log.MilatecExceptionHandler.Show(exception);
            }

            return null;
        }

         /// <summary>
         /// Tiles are enabled only while the status is Connected or SnmpDisabled. Each updater
         /// returns quietly if its tile is not in the grid. Because one try block covers every
         /// call, an exception in one updater skips all the updaters after it.
         /// </summary>
         public void UpdateSettingsTiles()
        {
            bool enable = true;

            if (ConnectionStatus != PrinterConnectionStatus.Connected && ConnectionStatus != PrinterConnectionStatus.SnmpDisabled)
            {
                enable = false;
            }

            try
            {
                UpdateTileAccounting("UserTile", enable);
                UpdateTileAccounting("ProjectTile", enable);
                UpdateTileAccounting("DepartmentTile", enable);

                UpdateTileSecurePrint(enable);
                UpdateTileCopies(enable);
                UpdateTilePageSizeSettings(enable);
                UpdateTileOrientation(enable);
                UpdateTileMediaType(enable);
                UpdateTileColorMode(enable);
                UpdateTileQuality(enable);
                UpdateTilePsPreset(enable);
                UpdateTileColorAdjustments(enable);
                UpdateTileStamp(enable);
                UpdateTileMargins(enable);
                UpdateTileRemoveBorder(enable);
                UpdateTileExitTray(enable);
                UpdateTileFolder(enable);
                UpdateTileCollation(enable);
                UpdateTileMirror(enable);
                UpdateTileMediaSource(enable);
                UpdateTileScaling(enable);
                UpdateTileAlignment(enable);
                UpdateTileSeparator(enable);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// In normal template mode, or on a disabled tile, the default mouse-over style is restored
        /// and the template marker is turned off. In show mode, mouse-over feedback is turned off
        /// and the marker is shown only where the current value differs from the user template
        /// value, compared with the culture-sensitive string.Compare. In any other mode the styles
        /// are left unchanged.
        /// </summary>
        private void ShowTileBorder(Tile tile, PrintSetting.PrintSetting setting)
        {
            if (TemplateMode.IsNormal || !tile.IsEnabled)
            {
                tile.BorderOver.Style = FindResource("BorderMouseOverStyle") as Style;
                tile.TemplateBorder.Style = FindResource("TemplateBorderStyleOff") as Style;
                return;
            }

            if (TemplateMode.IsShow)
            {
                tile.BorderOver.Style = FindResource("BorderMouseOverStyleOff") as Style;

                if (string.Compare(setting.CurrentSetting, setting.UserTemplateSetting) != 0)
                {
                    tile.TemplateBorder.Style = FindResource("TemplateBorderStyleShowModeInTemplate") as Style;
                }
                else
                {
                    tile.TemplateBorder.Style = FindResource("TemplateBorderStyleOff") as Style;
                }
            }
        }

        /// <summary>
        /// Serves the user, project and department tiles, with the tile name choosing the
        /// accounting setting; any other name returns without changes. The title is the setting's
        /// prompt, or a fixed word when the prompt is blank, localized through the accounting list
        /// of invariant strings. A disabled tile shows an empty title and value.
        /// </summary>
        private void UpdateTileAccounting(string tileName, bool enable = true)
        {
            Tile tile = GetTileFromGrid(tileName);

            if (tile == null)
            {
                return;
            }

            string iconName;
            AccountingSetting setting;
            string valueText;

            switch (tileName)
            {
            case "UserTile":
                setting = printSettings.User;
                valueText = "Username";
                iconName = "KcsWpdUsersIcon";
                break;

            case "ProjectTile":
                setting = printSettings.Project;
                valueText = "Project";
                iconName = "MilatecProjectIcon";
                break;

            case "DepartmentTile":
                setting = printSettings.Department;
                valueText = "Department";
                iconName = "MilatecDepartmentIcon";
                break;

            default:
                return;
            }

            string title = "";
            if (enable)
            {
                title = setting.Prompt;

                if (HelperMethods.IsNullOrWhiteSpace(title))
                {
                    title = valueText;
                }

                title = InvariantStrings.Localized(title, InvariantStrings.AccountingInvariantStringList);
            }

            tile.Title = enable ? title : "";
            tile.Icon = iconName;
            tile.IsEnabled = enable;
            tile.Value = enable ? setting.DisplaySetting : "";
            // The tile is highlighted only when it is enabled and its setting reports itself
            // invalid.
            tile.Highlight = enable && !setting.IsValid();

            ShowTileBorder(tile, setting);
        }

        /// <summary>
        /// The icon starts as the "off" variant and changes only for the user-password or PIN
        /// modes. If none of the three flags is set, the value stays empty. The title is set even
        /// when the tile is disabled.
        /// </summary>
        private void UpdateTileSecurePrint(bool enable = true)
        {
            Tile tile = GetTileFromGrid("SecurePrintTile");

            if (tile == null)
            {
                return;
            }

            SecurePrintSetting setting = printSettings.SecurePrint;
            string iconName = "DORRELORIconSecurePrintOff";

            string valueText = "";
            if (enable)
            {
                if (setting.IsUser)
                {
                    valueText = CultureManager.Get(StringIds.SecurePrint_UserPassword_Name);
                    iconName = "DORRELORIconSecurePrint";
                }
                else if (setting.IsPIN)
                {
                    valueText = CultureManager.Get(StringIds.SecurePrint_PIN_Name);
                    iconName = "DORRELORIconSecurePrint";
                }
                else if (setting.IsOff)
                {
                    valueText = CultureManager.Get(StringIds.Generic_Off);
                }
            }

            tile.Title = CultureManager.Get(StringIds.Tile_SecurePrint_Header);
            tile.Icon = iconName;
            tile.IsEnabled = enable;
            tile.Value = enable ? valueText : "";
            tile.Highlight = enable && !setting.IsValid();

            ShowTileBorder(tile, setting);
        }

        private void UpdateTileCopies(bool enable = true)
        {
            Tile tile = GetTileFromGrid("CopiesTile");

            if (tile == null)
            {
                return;
            }

            IntSetting setting = printSettings.CopiesSetting;

            tile.Title = CultureManager.Get(StringIds.Tile_Copies_Header);
            tile.Icon = "DORRELORIconHomeCopies";
            // The copy count is shown with a plain ToString.
            tile.Value = enable ? setting.Value.ToString() : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();

            ShowTileBorder(tile, setting);
        }

        /// <summary>
        /// The icon is chosen by comparing the scale with 100, whether or not the tile is enabled.
        /// For example, 150 gives the scaling-up icon, 75 the scaling-down icon, and exactly 100
        /// the scaling-off icon.
        /// </summary>
        private void UpdateTileScaling(bool enable = true)
        {
            Tile tile = GetTileFromGrid("ScalingTile");

            if (tile == null)
            {
                return;
            }

            DoubleSetting setting = printSettings.ScalingSetting;
            string iconName;

            if (setting.Value > 100.0)
            {
                iconName = "DORRELORIconEditScalingUp";
            }
            else if (setting.Value < 100.0)
            {
                iconName = "DORRELORIconEditScalingDown";
            }
            else
            {
                iconName = "DORRELORIconScalingOff";
            }

            tile.Title = CultureManager.Get(StringIds.Tile_Scaling_Header);

            tile.Icon = iconName;
            // The value is formatted with the culture manager's number format and then followed by
            // " %". For example, 87.5 appears as "87.5 %" or "87,5 %", depending on that format's
            // decimal separator.
            tile.Value = enable ? String.Format(CultureManager.NumberFormat, "{0}", setting.Value) + " %" : "";
            tile.IsEnabled = enable;
            tile.Highlight = enable && !setting.IsValid();

            ShowTileBorder(tile, setting);
        }
    }
}
