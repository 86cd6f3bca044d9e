/*
 * Computes where WPF elements and windows sit on screen and moves windows so they stay on one
 * display. Element rectangles are taken in device pixels through PointToScreen, and displays are
 * found with Windows Forms Screen.FromPoint. Rectangles are shifted or resized in those pixels,
 * and only the final corner points are converted to WPF units through the window's
 * PresentationSource before Left, Top, Width or Height are written. Every helper that converts
 * coordinates therefore needs a window that is already shown. Cursor helpers and a style change
 * that removes the maximize box complete the class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;

/// <summary>
/// used for window/element location arithmetics
/// </summary>
namespace ObvoVio.PrinterExtension
{
    public static class LayoutHelpers
    {
        #region location of elements
        // get an element's rect in screen coords
        public static Rect RectInScreenCoords(this FrameworkElement element)
        {
            if (element == null)
                return new Rect(0, 0, 0, 0);

            Point p1 = new Point(0, 0);
            Point p2 = element.PointToScreen(p1);

            p1.X = element.ActualWidth;
            p1.Y = element.ActualHeight;
            Point p3 = element.PointToScreen(p1);

            return new Rect(p2, p3);
        }

        // get an element's center of it's bounding rect in screen coords
        public static Point CenterInScreenCoords(FrameworkElement element)
        {
            if (element == null)
                return new Point(0, 0);

            var rect = element.RectInScreenCoords();

            // For example, a screen rect from (100,200) to (500,400) gives the center (300,300).
            return new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
        }

        public static Point LeftTopInScreenCoords(FrameworkElement element)
        {
            if (element == null)
                return new Point(0, 0);

            var rect = element.RectInScreenCoords();

            return new Point(rect.Left, rect.Top);
        }

        #endregion
        #region rect arithmetics
        // check if a rect still completely fits into bounds
        // if not - move it so it does fit
        // used by SetWindowLocation and ResizeAndCenterWindowInDisplay
        public static Rect CheckBounds(Rect rect, Rect bounds, double margin = 10)
        {
            // handle virtual multi screen
            if (rect.Bottom + margin > bounds.Bottom)
                rect.Offset(new Vector(0, bounds.Bottom - (rect.Bottom + margin)));
            // The top check runs after the bottom check, so a rect taller than the bounds minus
            // both margins ends up pinned to the top; the right check runs last, so an over-wide
            // rect is pinned to the right. Example: bounds 0..1920, margin 10, X 1850, width 200:
            // right plus margin is 2060, so the rect shifts by -140 to X 1710. Rect is a value
            // type, so the caller's rect is not changed.
            if (rect.Top - margin < bounds.Top)
                rect.Offset(new Vector(0, bounds.Top - (rect.Top - margin)));
            if (rect.Left - margin < bounds.Left)
                rect.Offset(new Vector(bounds.Left - (rect.Left - margin), 0));
            if (rect.Right + margin > bounds.Right)
                rect.Offset(new Vector(bounds.Right - (rect.Right + margin), 0));

            return rect;
        }

        /// <summary>
        /// Keeps Width and Height and places the rect so its center lands on the point; for
        /// example, 200 by 100 centered at (500,300) gets X 400 and Y 250.
        /// </summary>
        public static Rect MoveCenter(Rect rect, Point center)
        {
            rect.X = center.X - rect.Width / 2;
            rect.Y = center.Y - rect.Height / 2;

            return rect;
        }

        public static Rect MoveLeftTop(Rect rect, Point leftTop)
        {
            rect.Location = leftTop;

            return rect;
        }
        #endregion
        #region coord system transform
        /// <summary>
        /// Converts device pixels to WPF device-independent units through the visual's composition
        /// target; at 150% display scaling, (300,150) becomes (200,100).
        /// PresentationSource.FromVisual returns null for a visual that is not shown, so callers
        /// must pass a displayed window.
        /// </summary>
        public static Point ScreenToWpfCoords(Point point, System.Windows.Media.Visual visual)
        {
            var source = PresentationSource.FromVisual(visual);
            point = source.CompositionTarget.TransformFromDevice.Transform(point);
            return point;
        }
        #endregion
        #region window layout
        // set a window's location - center it around centerScreenCoords and make careful to stay inside the screen holding that point
        public static void SetWindowLocation(Window window, Point centerScreenCoords)
        {
            // The window's size is never changed here; only its top-left is moved to the centered
            // and clamped position.
            Rect windowRectScreenCoords = window.RectInScreenCoords();

            // compute the location of all rects in effect - move with the same offsets
            Rect rectScreenCoords = MoveCenter(windowRectScreenCoords, centerScreenCoords);

            // check if window sits in the screen given by center (layout approach on element), if not try to fit
            System.Drawing.Point dp = new System.Drawing.Point((int)centerScreenCoords.X, (int)centerScreenCoords.Y);
            // The display is picked from the requested center truncated to whole pixels, and
            // Screen.Bounds covers the whole display, taskbar included.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(dp);
            Rect bounds = new Rect(screen.Bounds.X, screen.Bounds.Y, screen.Bounds.Width, screen.Bounds.Height);

            rectScreenCoords = CheckBounds(rectScreenCoords, bounds, 10);

            // Only the top-left corner is converted back, because Left and Top are in WPF units
            // while all the arithmetic above is in pixels.
            Point wpfCoords = ScreenToWpfCoords(rectScreenCoords.TopLeft, window);
            window.Left = wpfCoords.X;
            window.Top = wpfCoords.Y;
        }

        // resize a window to fit the screen it is shown on but preserve aspext ratio (cap it to 90% to make sure it never covers the full screen) and center it on the screen
        public static void ResizeAndCenterWindowInDisplay(Window window)
        {
            // Any exception is swallowed, so this call never fails for its caller.
            try
            {
                double relMargin = 0.90; // window size vs display size - 1.0 would use all available space - when using external monitors they will drop it full sized as well

                Rect windowRect = RectInScreenCoords(window);

                // fit the window to the screen it sits on
                System.Drawing.Point dp = new System.Drawing.Point((int)((windowRect.Left + windowRect.Right) / 2), (int)((windowRect.Top + windowRect.Bottom) / 2));
                // The display chosen is the one containing the window's current center, so a
                // window spanning two displays is fitted to the display under its center.
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(dp);


                Rect bounds = new Rect(screen.Bounds.X, screen.Bounds.Y, screen.Bounds.Width, screen.Bounds.Height);
                // Width / 2 and Height / 2 are integer divisions, so an odd display size drops
                // half a pixel from the center.
                Point boundsCenter = new Point(screen.Bounds.X + screen.Bounds.Width / 2, screen.Bounds.Y + screen.Bounds.Height / 2);

                // change dimensions if needed to fit/dont cover everything
                double widthRatio = windowRect.Width / bounds.Width;
                double heightRatio = windowRect.Height / bounds.Height;
                double aspectRatio = (windowRect.Width / windowRect.Height);
                bool moveCenter = false;

                // Only the dimension that fills more of the display is tested against relMargin;
                // the other follows from the aspect ratio. Example: display 1920x1080, window
                // 1800x900: the width ratio 0.9375 beats the height ratio 0.833 and exceeds 0.90,
                // so the width becomes 1728 and the height 864. Centering at (960,540) then puts
                // the top-left at (96,108).
                if (widthRatio > heightRatio)
                {
                    if (widthRatio > relMargin)
                    {
                        windowRect.Width = relMargin * bounds.Width;
                        windowRect.Height = windowRect.Width / aspectRatio;

                        moveCenter = true;
                    }
                }
                else
                {
                    if (heightRatio > relMargin)
                    {
                        windowRect.Height = relMargin * bounds.Height;
                        windowRect.Width = windowRect.Height * aspectRatio;

                        moveCenter = true;
                    }

                }

                if (moveCenter)
                {
                    // move to center
                    windowRect = MoveCenter(windowRect, boundsCenter);

                    // convert coords systems and write out
                    Point p1 = ScreenToWpfCoords(windowRect.TopLeft, window);
                    // Both corners are converted so that Width and Height are set in WPF units,
                    // scaled the same way as the position.
                    Point p2 = ScreenToWpfCoords(windowRect.BottomRight, window);
                    window.Width = p2.X - p1.X;
                    window.Height = p2.Y - p1.Y;
                    window.Left = p1.X;
                    window.Top = p1.Y;
                }
                else
                {
                    // check if eveything sits on screen, if not - move, cant resize, fits
                    Rect boxRect = CheckBounds(windowRect, bounds, 10);
                    // When no resize is needed, the size stays and the rect is only clamped inside
                    // the display with a 10-pixel margin.
                    Point p1 = ScreenToWpfCoords(boxRect.TopLeft, window);
                    window.Left = p1.X;
                    window.Top = p1.Y;
                }
            }
            catch (Exception) { }
        }
        #endregion
        #region cursor handling
        public static Point GetCursorPosition()
        {
            // Cursor.Position is in screen pixels, the same space as RectInScreenCoords, so these
            // points combine directly with the element helpers.
            System.Drawing.Point point = System.Windows.Forms.Cursor.Position;
            return new Point(point.X, point.Y);
        }

        public static void SetCursorPosition(Point point)
        {
            // Coordinates are truncated to whole pixels.
            System.Windows.Forms.Cursor.Position = new System.Drawing.Point((int)point.X, (int)point.Y);
        }

        public static void SetCursorOnElement(FrameworkElement element)
        {
            // Puts the cursor at the center of the element's screen rect.
            Point center = CenterInScreenCoords(element);
            SetCursorPosition(center);
        }
        #endregion

        #region debug output
        public static void LogRect(this Rect obj, string label = null, [CallerFilePath] string file = null,
        [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            string rect = string.Format("X: {0}, Y: {1}, W: {2}, H: {3}, Center: {4},{5}", obj.X, obj.Y, obj.Width, obj.Height, obj.X + obj.Width / 2, obj.Y + obj.Height / 2);
            string info = label == null ? rect : label + " " + rect;
        }
        #endregion

        // disable resizing the window by double clicking the title
        public static void DisableMaximize(Window window)
        {
            lock (window)
            {
                // The handle is zero until the window's native window exists, so this must run
                // after the window is created, for example from SourceInitialized or later.
                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                int GWL_STYLE = -16;
                int WS_MAXIMIZEBOX = 0x00010000;
                // Reads the current style, clears only the maximize-box bit and writes the result
                // back, so all other style bits stay as they were.
                int style = NativeMethods.GetWindowLongPtr(hwnd, GWL_STYLE);
                NativeMethods.SetWindowLongPtr(hwnd, GWL_STYLE, style &= ~WS_MAXIMIZEBOX);
            }
        }
    }
}
