/*
 * Describes one paper size as a name, a display name, a source tag and two extents in microns,
 * with the short extent meant to be no larger than the long one. The constructors and SetEqual put
 * the extents into that order through PageSizeHelper, which also supplies the limit checks and the
 * micron-to-text conversion used by the display members. The extent fields are public, so the
 * order holds only after one of these members has run.
 */
using ObvoVio.PrinterExtension.Localize;
using System;

namespace ObvoVio.PrinterExtension {

    public class PageSize : IFormattable {
        public String Name { get; set; } = "";
        public uint ShortExtentMicrons;
        public uint LongExtentMicrons;
        public PageSources Source = PageSources.Unknown;
        public String DisplayName { get; set; } = "";


        public PageSize(PageSize ps) {
            Name = ps.Name;
            ShortExtentMicrons = ps.ShortExtentMicrons;
            LongExtentMicrons = ps.LongExtentMicrons;
            Source = ps.Source;
            DisplayName = ps.DisplayName;
            EnforceOrder();
        }

        /// <summary>
        /// Negative extents are clamped to 0 before the cast to uint, so (name, -5, 300000) stores
        /// 0 and 300000; the two extents may be passed in either order.
        /// </summary>
        public PageSize(String name = "", int microns1 = 0, int microns2 = 0, PageSources source = PageSources.Unknown, String displayName = "") {
            Name = name;
            ShortExtentMicrons = (uint)Math.Max( 0, microns1 );
            LongExtentMicrons = (uint)Math.Max( 0, microns2 );
            Source = source;
            DisplayName = displayName;
            EnforceOrder();
        }


        public void SetEqual(PageSize ps) {
            Name = ps.Name;
            ShortExtentMicrons = ps.ShortExtentMicrons;
            LongExtentMicrons = ps.LongExtentMicrons;
            Source = ps.Source;
            DisplayName = ps.DisplayName;
            EnforceOrder();
        }


        public void EnforceOrder() {
            PageSizeHelper.EnforceOrder(ref ShortExtentMicrons, ref LongExtentMicrons);
        }


        /// <summary>
        /// Clamps the extents into PageSizeHelper's range but keeps the fields' current
        /// orientation, even when ShortExtentMicrons holds the larger value.
        /// </summary>
        public void EnforceLimits() {
            PageSizeHelper.EnforceLimits(ref ShortExtentMicrons, ref LongExtentMicrons);
        }


        #region IsOkSize/Equivalent

        public bool IsOkSize() {
            return PageSizeHelper.IsOkSize(ShortExtentMicrons, LongExtentMicrons);
        }


        /// <summary>
        /// Reorders both this instance and ps, then compares each axis on its own, subtracting the
        /// smaller value from the larger so the unsigned difference cannot wrap. Example:
        /// 215900x279400 against 216000x279400 differs by 100 on the short side, so Tolerance 200
        /// gives true and 50 gives false.
        /// </summary>
        public bool IsSameSize( PageSize ps, uint Tolerance ) {

            EnforceOrder();
            ps.EnforceOrder();

            if( LongExtentMicrons > ps.LongExtentMicrons ) {
                if( LongExtentMicrons - ps.LongExtentMicrons > Tolerance ) return false;
            }
            else {
                if( ps.LongExtentMicrons - LongExtentMicrons > Tolerance ) return false;
            }

            if( ShortExtentMicrons > ps.ShortExtentMicrons ) {
                if( ShortExtentMicrons - ps.ShortExtentMicrons > Tolerance ) return false;
            }
            else {
                if( ps.ShortExtentMicrons - ShortExtentMicrons > Tolerance ) return false;
            }

            return true;
        }

        #endregion //IsOkSize/Equivalent


        #region DisplaySize/ToString/ToInt

        /// <summary>
        /// Reorders the fields first, so calling it can change the instance; the numbers come from
        /// MicronsToString and the unit suffix is looked up through CultureManager.
        /// </summary>
        public String DisplaySize(bool showInches) {
            EnforceOrder();

            int displayUnits = (showInches ? (int)PageSizeUnits.Inches : (int)PageSizeUnits.Millimeters);

            String str = PageSizeHelper.MicronsToString(ShortExtentMicrons, displayUnits) +
                " x " + PageSizeHelper.MicronsToString(LongExtentMicrons, displayUnits);

            if (displayUnits == (int)PageSizeUnits.Inches)
            {
                str = str + " " + CultureManager.Get(StringIds.MeasurementUnits_Inches_Short_Name);
            }
            if (displayUnits == (int)PageSizeUnits.Millimeters)
            {
                str = str + " " + CultureManager.Get(StringIds.MeasurementUnits_Millimeters_Short_Name);
            }

            return str;
        }

        /// <summary>
        /// Unlike DisplaySize, these two properties neither reorder the fields nor append a unit
        /// name.
        /// </summary>
        public String DisplaySizeIn {
            get {
                return PageSizeHelper.MicronsToString(ShortExtentMicrons, (int)PageSizeUnits.Inches) +
                            " x " + PageSizeHelper.MicronsToString(LongExtentMicrons, (int)PageSizeUnits.Inches);
            }
        }
        public String DisplaySizeMm {
            get {
                return PageSizeHelper.MicronsToString(ShortExtentMicrons, (int)PageSizeUnits.Millimeters) +
                             " x " + PageSizeHelper.MicronsToString(LongExtentMicrons, (int)PageSizeUnits.Millimeters);
            }
        }

        /// <summary>
        /// Shows raw micron values (unit -1 means no conversion), then the source and the quoted
        /// display name.
        /// </summary>
        public override String ToString() {
            String str = Name.Trim();
            if( str.Length > 0 ) str += " ";

            return str + PageSizeHelper.MicronsToString(ShortExtentMicrons, -1) +
                " x " + PageSizeHelper.MicronsToString(LongExtentMicrons, -1) +
                    "  Source: " + Source.ToString() +
                    "  DisplayName: \"" + DisplayName + "\"";
        }

        /// <summary>
        /// Ignores both the format string and the provider.
        /// </summary>
        public string ToString(string str, IFormatProvider fp) {

            return ToString();
        }

        #endregion //DisplaySize/ToString/ToInt

    }
}
