/*
 * A busy indicator: a dashed ring that turns while Run is true and stands still otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Milatec.Controls
{
    /// <summary>
    /// The ring is a 60 by 60 Border whose only child is the dashed Ellipse, and the shared
    /// rotation field is what the animation turns.
    /// </summary>
    public class ProgressRing : Border
    {
        /// <summary>
        /// Both the Ellipse and OnRunChanged use this one transform; because the Ellipse's
        /// RenderTransformOrigin is 0.5,0.5, animating its Angle spins the ring about its centre.
        /// </summary>
        private readonly RotateTransform rotation = new RotateTransform();

        public ProgressRing()
        {
            Width = 60;
            Height = 60;
            // StrokeDashArray counts in stroke thicknesses, so with a thickness of 6 the values
            // 2,2 give dashes and gaps 12 units long each.
            Child = new Ellipse
            {
                Stroke = SystemColors.HighlightBrush,
                StrokeThickness = 6,
                StrokeDashArray = new DoubleCollection { 2, 2 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = rotation
            };
        }

        public bool Run
        {
            get { return (bool)GetValue(RunProperty); }
            set { SetValue(RunProperty, value); }
        }

        /// <summary>
        /// The default is false, so a new ring stands still. The callback fires only when the
        /// effective value changes, so setting true twice does not restart the turn.
        /// </summary>
        public static readonly DependencyProperty RunProperty = DependencyProperty.Register(
            nameof(Run), typeof(bool), typeof(ProgressRing), new PropertyMetadata(false, OnRunChanged));

        private static void OnRunChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ring = (ProgressRing)d;
            // True starts a full turn every 1.5 seconds, about 240 degrees per second, repeating
            // forever. Passing null removes the animation, so Angle returns to its base value of
            // 0.
            if ((bool)e.NewValue)
                ring.rotation.BeginAnimation(RotateTransform.AngleProperty,
                    new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1.5)) { RepeatBehavior = RepeatBehavior.Forever });
            else
                ring.rotation.BeginAnimation(RotateTransform.AngleProperty, null);
        }
    }
}
