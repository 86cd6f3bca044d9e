/*
 * Styles rounded WPF windows through a TitleBar object that drives named parts of the owner
 * window's control template, and defines PageSources as flags that can be combined. Each public
 * setter records its value in a backing field and applies it at once if the template part can
 * already be found. When the window raises Loaded, OnTitleBarLoaded replays every recorded value,
 * so settings made before the template exists still take effect. Template parts are found by name
 * through Template.FindName or the title grid's FindName, and some lookups are cached after their
 * first success. The close and settings buttons are shown only while a click handler is stored for
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ObvoVio.PrinterExtension
{
    /// <summary>
    /// Enumeration for the various page sources.
    /// </summary>
    [Flags]
    public enum PageSources: uint
    {
        /// <summary>
        /// Each value is a distinct power of two, so sources combine with bitwise OR and are tested
        /// with &amp; or HasFlag. For example, Server | Snmp is 1 + 16 = 17. None (0) means no bit
        /// is set, and HasFlag(None) is always true, so test for None with == instead.
        /// </summary>
        None = 0,
        Server = 1,
        AllPrinters = 2,
        UserDefined = 4,
        PrintTicket = 8,
        Snmp = 16,
        PrintTicketSchema = 32,
        Custom = 64,
        Unknown = 128
    }   
    public static class WindowRoundedStyle
    {
        public class TitleBar
        {
            /// <summary>
            /// This field may be null. In that case nothing touches the UI, because every template
            /// lookup checks OwnerWindow first and no window events are attached.
            /// </summary>
            private readonly Window OwnerWindow;
            /// <summary>
            /// Set on the first Loaded so that the one-time wiring in OnTitleBarLoaded is not
            /// repeated.
            /// </summary>
            private bool IsLoaded;
            /// <summary>
            /// Defaults to Bold. Because TitleFontWeight is always applied, the title becomes bold
            /// on Loaded unless another weight was set.
            /// </summary>
            private FontWeight _TitleFontWeight = FontWeights.Bold;
            /// <summary>
            /// Caches the title grid once it has been found. A null value means it has not been
            /// found yet.
            /// </summary>
            private Grid _TitleBarGrid;
            private FontFamily _TitleFontFamily;
            private Brush _TitleForeground;
            /// <summary>
            /// Stays 0 until a size is set. The setter treats 0 as unset, so the template's own
            /// font size is kept.
            /// </summary>
            private double _TitleFontSize;
            /// <summary>
            /// Defaults to HorizontalAlignment.Left, the enum's zero value. It is applied on Loaded
            /// even if never set, so it overrides whatever alignment the template gives the title.
            /// </summary>
            private HorizontalAlignment _TitleAlignment;
            /// <summary>
            /// Holds the single close handler. Each assignment replaces any earlier handler instead
            /// of adding to it.
            /// </summary>
            private EventHandler InternalTitleBarCloseButtonClick;
            private bool _LogoIsVisible;
            private Border _RoundedBorderBorder;
            private DockPanel _TitleBarDockPanel;
            private Brush _Background;
            private Border _DimmerBorderBorder;
            /// <summary>
            /// Defaults to true, so the gradient borders are shown on Loaded unless they were
            /// turned off first.
            /// </summary>
            private bool _BorderGradientIsOn = true;
            /// <summary>
            /// Records the last IsDim value so that Loaded can replay it. It defaults to false,
            /// which collapses the dimmer.
            /// </summary>
            private bool _IsDim;

            /// <summary>
            /// With a null window the object stays inert: no events are attached, and setters only
            /// record their values. The close handler is recorded here, but its button may not be
            /// findable yet, so its visibility is settled when Loaded replays the handler.
            /// </summary>
            public TitleBar(Window ownerWindow, EventHandler CloseButtonClick = null)
            {
                OwnerWindow = ownerWindow;
                if(ownerWindow == null)
                {
                    return;
                }

                OwnerWindow.Loaded += OnTitleBarLoaded;
                SetTitleBarCloseButtonClick(CloseButtonClick);
                OwnerWindow.SourceInitialized += OnSourceInitialized;
            }

            private void OnSourceInitialized(object sender, EventArgs e)
            {
                // Forces a new measure pass once the native window has been created.
                OwnerWindow.InvalidateMeasure();
            }

            private void OnTitleBarLoaded(object sender, EventArgs eventArgs)
            {
                // Loaded can be raised more than once for the same window. Without this guard the
                // button handlers would be attached again, and each click would invoke the
                // callbacks twice.
                if (IsLoaded)
                {
                    return;
                }
                IsLoaded = true;

                // The settings control is a Grid, not a Button, so it reacts to MouseUp instead of
                // Click. Both template parts must exist at this point, because their members are
                // used here without a null check.
                SettingsButton.MouseUp += InternalTileMouseUp;
                CloseButton.Click += InternalCloseButtonClick;
                // IsCancel lets the Escape key activate the close button's Click, and through it
                // the stored close handler.
                CloseButton.IsCancel = true;

                // Both buttons are hidden first. The two Set calls below show each one again only
                // if a handler has been stored for it.
                SettingsButtonIsVisible = false;
                CloseButtonIsVisible = false;
                // Replays the recorded values now that the template parts can be found. The
                // setters skip null brushes and fonts and a zero size, so the template's own
                // values remain in those cases.
                Background = _Background;
                TitleForeground = _TitleForeground;
                TitleLogoIsVisible = _LogoIsVisible;
                TitleFontFamily = _TitleFontFamily;
                TitleFontSize = _TitleFontSize;
                TitleFontWeight = _TitleFontWeight;

                TitleAlignment = _TitleAlignment;
                IsDim = _IsDim;
                BorderGradientIsOn = _BorderGradientIsOn;
                // Passes the event's current delegate back into its own setter so the matching
                // visibility is applied. A handler given earlier through the public setter is
                // kept.
                SetTitleBarSettingsButtonClick(InternallTitleBarSettingsButtonClick);
                SetTitleBarCloseButtonClick(InternalTitleBarCloseButtonClick);

                LayoutHelpers.DisableMaximize(OwnerWindow);
            }

            public string TitleText
            {
                set
                {
                    // Write-only. It sets the window's Title and records nothing, so it is not
                    // replayed on Loaded.
                    if(OwnerWindow != null)
                    {
                        OwnerWindow.Title = value;
                    }
                }
            }

            // Title Bar Grid
            private Grid TitleBarGrid
            {
                get
                {
                    // A successful lookup is cached and a failed one is not. A lookup made before
                    // the template is applied returns null, and the next access tries again.
                    if(_TitleBarGrid == null)
                    {
                        if(OwnerWindow == null)
                        {
                            return null;
                        }
                        if (OwnerWindow.Template.FindName("TitleBarGrid", OwnerWindow) is Grid grid)
                        {
                            _TitleBarGrid = grid;
                        }
                    }
                    return _TitleBarGrid;
                }
            }

            private TextBlock TitleTextBlock
            {
                get
                {
                    if(TitleBarGrid == null)
                    {
                        return null;
                    }

                    // The text block is looked up on every access and never cached, so a setter
                    // that reads this property twice performs two lookups.
                    if(TitleBarGrid.FindName("TitleBarTextBlock") is TextBlock textBlock)
                    {
                        return textBlock;
                    }

                    return null;
                }
            }

            //Title
            public FontFamily TitleFontFamily
            {
                private get
                {
                    return _TitleFontFamily;
                }
                set
                {
                    _TitleFontFamily = value;
                    // A null family is recorded but not applied, so the template's font stays in
                    // place.
                    if(TitleTextBlock != null && _TitleFontFamily != null)
                    {
                        TitleTextBlock.FontFamily = value;
                    }
                }
            }
            public Brush TitleForeground
            {
                private get
                {
                    return _TitleForeground;
                }
                set
                {
                    _TitleForeground = value;
                    if(TitleTextBlock != null && _TitleForeground != null)
                    { 
                        TitleTextBlock.Foreground = value;
                    }
                }
            }
            public double TitleFontSize
            {
                private get
                {
                    return _TitleFontSize;
                }
                set
                {
                    _TitleFontSize = value;
                    // A size of 0 counts as unset, so a size that was never assigned does not
                    // override the template. Any other value is applied.
                    if(TitleTextBlock != null && _TitleFontSize != 0)
                    {
                        TitleTextBlock.FontSize = value;
                    }
                }
            }

            public FontWeight TitleFontWeight
            {
                private get
                {
                    return _TitleFontWeight;
                }
                set
                {
                    _TitleFontWeight = value;
                    // Applied with no filter, unlike the other title setters, because there is no
                    // unset weight here.
                    if (TitleTextBlock != null)
                    {
                        TitleTextBlock.FontWeight = value;
                    }
                }
            }
            public HorizontalAlignment TitleAlignment
            {
                private get
                {
                    return _TitleAlignment;
                }
                set
                {
                    _TitleAlignment = value;
                    if(TitleTextBlock != null)
                    {
                        TitleTextBlock.HorizontalAlignment = value;
                    }
                }
            }
            //Close Button
            private void SetTitleBarCloseButtonClick(EventHandler value)
            {
                InternalTitleBarCloseButtonClick = value;
                // The close button is visible exactly when a handler is stored, and passing null
                // hides it.
                CloseButtonIsVisible = value != null;
            }
            private void InternalCloseButtonClick(object sender, RoutedEventArgs e)
            {
                // The window, not the button, is passed as sender, and the routed event arguments
                // are forwarded as plain EventArgs.
                InternalTitleBarCloseButtonClick?.Invoke(OwnerWindow, e);
            }
            private bool CloseButtonIsVisible
            {
                set
                {
                    var CloseButton1 = CloseButton;
                    if (CloseButton1 == null)
                    {
                        return;
                    }
                    // Collapsed removes the button from layout instead of leaving an empty gap.
                    CloseButton1.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            public bool CloseButtonIsCancel
            {
                // The value is not recorded, and OnTitleBarLoaded sets IsCancel to true, so a
                // change here only lasts if it is made after the window has loaded.
                set
                {
                    var CloseButton1 = CloseButton;
                    if (CloseButton1 == null)
                    {
                        return;
                    }
                    CloseButton1.IsCancel = value;
                }
            }
            private Button CloseButton
            {
                get
                {
                    if (TitleBarGrid == null)
                    {
                        return null;
                    }
                    if (TitleBarGrid.FindName("TitleBarCloseButton") is Button button)
                    {
                        return button;
                    }
                    return null;
                }
            }

            public void SetTitleBarSettingsButtonClick(EventHandler value)
            {
                // Replaces any earlier settings handler and shows the settings control only while
                // a handler is stored.
                InternallTitleBarSettingsButtonClick = value;
                SettingsButtonIsVisible = value != null;
            }

            /// <summary>
            /// Used as a single-handler slot: SetTitleBarSettingsButtonClick assigns it directly
            /// instead of adding to it.
            /// </summary>
            private event EventHandler InternallTitleBarSettingsButtonClick;

            private void InternalTileMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                // Fires when any mouse button is released over the settings grid, and passes the
                // window as sender.
                InternallTitleBarSettingsButtonClick?.Invoke(OwnerWindow, e);
            }
            //Settings button
            public bool SettingsButtonIsVisible
            {
                // The value is not recorded. OnTitleBarLoaded hides the control and then shows it
                // again only if a settings handler is stored, so a value set before Loaded is
                // lost.
                set
                {
                    var SettingsButton1 = SettingsButton;
                    if(SettingsButton1 == null)
                    {
                        return;
                    }
                    SettingsButton1.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            public bool SettingsButtonIsEnabled
            {
                // Neither recorded nor replayed on Loaded, so it only takes effect if the control
                // can already be found.
                set
                {
                    var SettingsButton1 = SettingsButton;
                    if (SettingsButton1 != null)
                    {
                        SettingsButton1.IsEnabled = value;
                    }
                }
            }
            private Grid SettingsButton
            {
                get
                {
                    if (TitleBarGrid == null)
                    {
                        return null;
                    }
                    if (TitleBarGrid.FindName("TitleBarGearGrid") is Grid grid)
                    {
                        return grid;
                    }
                    return null;
                }
            }
            public bool TitleSettingsButtonCenter(ref Point point)
            {
                // Returns false and leaves point as the caller passed it when the settings control
                // cannot be found. Otherwise point receives the result of
                // LayoutHelpers.CenterInScreenCoords for that control.
                if (SettingsButton == null)
                {
                    return false;
                }

                point = LayoutHelpers.CenterInScreenCoords(SettingsButton);
                return true;
            }
            // Logo
            public bool TitleLogoIsVisible
            {
                private get
                {
                    return _LogoIsVisible;
                }
                set
                {
                    _LogoIsVisible = value;
                    if (TitleBarGrid == null)
                    {
                        return;
                    }

                    if (TitleBarGrid.FindName("TitleBarLogo") is Viewbox viewbox)
                    {
                        viewbox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }
                    if( TitleBarGrid.FindName("TitleBarGridLogoColumnDefinition") is ColumnDefinition columnDefinition)
                    {
                        // The logo column is 36 device-independent units wide when shown and 0
                        // when hidden, so hiding the logo also removes the space it took.
                        columnDefinition.Width = new GridLength(value ? 36 : 0);
                    }
                }
            }
            private Border RoundedBorderBorder
            {
                get
                {
                    // Cached in the same way as TitleBarGrid: a failed lookup is tried again on
                    // the next access.
                    if (_RoundedBorderBorder == null)
                    {
                        if (OwnerWindow == null)
                        {
                            return null;
                        }
                        if (OwnerWindow.Template.FindName("RoundedBorderBorder", OwnerWindow) is Border border)
                        {
                            _RoundedBorderBorder = border;
                        }
                    }
                    return _RoundedBorderBorder;
                }
            }
            DockPanel TitleBarDockPanel
            {
                get
                {
                    if(_TitleBarDockPanel == null)
                    {
                        if (OwnerWindow == null)
                        {
                            return null;
                        }
                        if (OwnerWindow.Template.FindName("TitleBarDockPanel", OwnerWindow) is DockPanel dockPanel)
                        {
                            _TitleBarDockPanel = dockPanel;
                        }
                    }
                    return _TitleBarDockPanel;
                }
            }
            // Styling
            public Brush Background
            {
                private get
                {
                    return _Background;
                }
                set
                {
                    _Background = value;
                    // A null brush is recorded but not applied. Otherwise the same brush fills the
                    // rounded border, its outline and the title dock panel, so all three share one
                    // colour.
                    if (_Background != null)
                    {
                        if (RoundedBorderBorder != null)
                        {
                            RoundedBorderBorder.BorderBrush = value;
                            RoundedBorderBorder.Background = value;
                        }
                        if (TitleBarDockPanel != null)
                        {
                            TitleBarDockPanel.Background = value;
                        }
                    }
                }
            }



            /// <summary>
            /// The border that dims the window
            /// </summary>
            private Border DimmerBorderBorder
            {
                get
                {
                    if (_DimmerBorderBorder == null)
                    {
                        if (OwnerWindow == null)
                        {
                            return null;
                        }

                        if (OwnerWindow.Template.FindName("DimmerBorder", OwnerWindow) is Border border)
                        {
                            _DimmerBorderBorder = border;
                        }
                    }
                    return _DimmerBorderBorder;
                }
            }
            public bool IsDim
            {
                set
                {
                    // The visibility is applied first and the value recorded after, so Loaded can
                    // replay the last value. If the template has no dimmer part, only the
                    // recording takes effect.
                    if(DimmerBorderBorder != null)
                    {
                        DimmerBorderBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }
                    _IsDim = value;
                }
            }
            ///<summary>
            /// Gradient that creates the shiny transition on the border
            ///</summary>
            public bool BorderGradientIsOn
            {
                set
                {
                    // The value is recorded before the null-window check, so it is kept even with
                    // no window. Both gradient borders are looked up on every call without
                    // caching, and a missing one is skipped on its own.
                    _BorderGradientIsOn = value;
                    if (OwnerWindow == null)
                    {
                        return;
                    }

                    if (OwnerWindow.Template.FindName("BorderGradient1", OwnerWindow) is Border border1)
                    {
                        border1.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }
                    if (OwnerWindow.Template.FindName("BorderGradient2", OwnerWindow) is Border border2)
                    {
                        border2.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    }


                }
            }
        }
    }
}
