/*
 * Holds one process-wide template mode, Normal by default, exposed as two boolean properties.
 */
using System.Windows.Media;

namespace ObvoVio.DataMaps
{
    public static class TemplateMode
    {
        public static bool IsNormal
        {
            get { return (Mode == TemplateModes.Normal); }
            // Assigning false does nothing; to leave Normal, set IsShow to true, and the reverse.
            set { if (value) { Mode = TemplateModes.Normal; } }
        }

        public static bool IsShow
        {
            get { return (Mode == TemplateModes.Show); }
            set { if (value) { Mode = TemplateModes.Show;} }
        }

        private static TemplateModes Mode
        {
            get;
            set;
        } = TemplateModes.Normal;

        private enum TemplateModes
        {
            Normal,
            Show,
        };

        public static readonly SolidColorBrush TemplateNormalBrush = new SolidColorBrush(Color.FromRgb(0x00, 0x60, 0x96));
    }
}
