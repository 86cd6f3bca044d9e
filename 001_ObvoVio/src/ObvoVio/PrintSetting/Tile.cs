/*
 * Wraps a WPF Grid that forms one tile and reads or changes its parts. The first TextBlock child
 * holds the value, a Border around a Label holds the title, a Viewbox holds the icon, and a Border
 * around another Border forms the overlay. Each part is found by scanning the grid's direct
 * children on first use and is then cached, so later changes to those children are not seen. Every
 * member checks for a missing grid and then does nothing or returns an empty default instead of
 * throwing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ObvoVio.PrinterExtension;

namespace ObvoVio.PrintSetting
{
    public class Tile
    {
        public bool IsBusy;
        public Grid _grid;
        private TextBlock _ValueTextBlock;
        private Label _TitleLabel;
        private Border _TitleBorder;
        private Viewbox _IconViewbox;
        private Border _BorderOver;
        private Border _TemplateBorder;

        public Tile()
        {
        }

        /// <summary>
        /// A Grid is used directly, and a Border is used through its parent Grid. Anything else,
        /// null included, gives a tile whose IsNull is true rather than a null reference.
        /// </summary>
        public static Tile From(object obj)
        {
            var t = new Tile();
            if (obj is Grid grid)
            {
                t._grid = grid;
                return t;
            }

            if (obj is Border border)
                if (border.Parent is Grid parentGrid)
                {
                    t._grid = parentGrid;
                    return t;
                }

            return t;
        }

        public Point Center
        {
            get
            {
                // Any exception from the screen-coordinate helper, including one caused by a
                // missing grid, yields (0, 0).
                try
                {
                    return LayoutHelpers.CenterInScreenCoords(_grid);
                }
                catch
                {
                }

                return new Point(0, 0);
            }
        }

        public Point LeftTop
        {
            get
            {
                try
                {
                    return LayoutHelpers.LeftTopInScreenCoords(_grid);
                }
                catch
                {
                }

                return new Point(0, 0);
            }
        }

        public bool IsNull()
        {
            return _grid == null;
        }

        private TextBlock ValueTextBlock
        {
            get
            {
                if (_grid == null) return null;
                // Only a found element is cached; when none exists, the scan repeats on every
                // access.
                if (_ValueTextBlock == null)
                    foreach (UIElement child in _grid.Children)
                        if (child is TextBlock textBlock)
                        {
                            _ValueTextBlock = textBlock;
                            break;
                        }

                return _ValueTextBlock;
            }
        }

        public object Value
        {
            get
            {
                if (ValueTextBlock != null) return ValueTextBlock.Text;
                return "";
            }
            set
            {
                if (ValueTextBlock != null) ValueTextBlock.Text = value?.ToString() ?? "";
            }
        }

        private Label TitleLabel
        {
            get
            {
                if (_grid == null) return null;
                if (_TitleLabel == null)
                    foreach (UIElement child in _grid.Children)
                        if (child is Border border)
                            if (border.Child is Label label)
                            {
                                _TitleLabel = label;
                                break;
                            }

                return _TitleLabel;
            }
        }

        private Border TitleBorder
        {
            get
            {
                if (_grid == null) return null;
                // Without a break, the last matching Border wins, while TitleLabel keeps the first
                // match; the two agree when the grid has only one such Border.
                if (_TitleBorder == null)
                    foreach (UIElement child in _grid.Children)
                        if (child is Border border)
                            if (border.Child is Label)
                                _TitleBorder = border;
                return _TitleBorder;
            }
        }

        public string Title
        {
            set
            {
                // Title text is stored upper-cased, so the getter returns "COPIES" after "Copies"
                // is set.
                if (TitleLabel != null) TitleLabel.Content = value?.ToUpper() ?? "";
            }
            get
            {
                if (TitleLabel != null) return TitleLabel.Content?.ToString() ?? "";
                return "";
            }
        }

        public Viewbox IconViewbox
        {
            get
            {
                if (_grid == null) return null;
                if (_IconViewbox == null)
                    foreach (UIElement child in _grid.Children)
                        if (child is Viewbox viewbox)
                        {
                            _IconViewbox = viewbox;
                            break;
                        }

                return _IconViewbox;
            }
        }

        public object Icon // XAML resource name
        {
            set
            {
                // value is a resource key looked up from the grid upward. A missing key, or a
                // resource that is not a DataTemplate, throws; the exception is swallowed and the
                // previous icon stays. A null value installs an empty ContentControl, which clears
                // the icon.
                if (IconViewbox != null)
                    try
                    {
                        var content = new ContentControl();
                        if (value != null)
                        {
                            var template = _grid.FindResource(value) as DataTemplate;
                            content.ContentTemplate = template ?? throw new ArgumentNullException();
                        }

                        IconViewbox.Child = content;
                    }
                    catch (Exception)
                    {
                    }
            }
        }

        public string Name
        {
            get
            {
                if (_grid == null) return "";
                return _grid.Name;
            }
            private set
            {
                if (_grid == null) return;
                if (value == null) return;
                _grid.Name = value;
            }
        }

        public bool Highlight
        {
            set
            {
                if (_grid == null) return;

                // True picks the KcsColorEmpty resource and false picks KcsColorTextHeader. If the
                // resource is missing or is not a Color, the brush stays null and the title
                // background is left unchanged.
                Brush brush = null;
                if (value)
                    try
                    {
                        var color = (Color) _grid.FindResource("KcsColorEmpty");
                        brush = new SolidColorBrush(color);
                    }
                    catch (Exception)
                    {
                    }
                else
                    try
                    {
                        var color = (Color) _grid.FindResource("KcsColorTextHeader");
                        brush = new SolidColorBrush(color);
                    }
                    catch (Exception)
                    {
                    }

                if (brush == null) return;
                if (TitleBorder != null) TitleBorder.Background = brush;
            }
        }

        public bool IsEnabled
        {
            get
            {
                if (_grid == null) return false;
                return _grid.IsEnabled;
            }
            set
            {
                if (_grid == null) return;
                _grid.IsEnabled = value;
                // A disabled tile is also dimmed to half opacity, and enabling it restores full
                // opacity.
                _grid.Opacity = value ? 1 : 0.5;
            }
        }

        public Visibility Visiblity
        {
            get
            {
                // Without a grid, the tile reports Collapsed.
                if (_grid == null) return Visibility.Collapsed;
                return _grid.Visibility;
            }
            set
            {
                if (_grid == null) return;
                _grid.Visibility = value;
            }
        }

        public Border BorderOver
        {
            get
            {
                // As with TitleBorder, the last Border whose child is a Border is kept.
                if (_BorderOver == null)
                {
                    if (_grid == null) return null;
                    foreach (UIElement child in _grid.Children)
                        if (child is Border border)
                            if (border.Child is Border)
                                _BorderOver = border;
                }

                return _BorderOver;
            }
        }

        public Border TemplateBorder
        {
            get
            {
                if (_TemplateBorder == null)
                {
                    // Found through BorderOver, so it is null whenever the overlay Border is
                    // missing.
                    if (BorderOver == null) return null;
                    if (BorderOver.Child is Border border) _TemplateBorder = border;
                }

                return _TemplateBorder;
            }
        }
    }
}
