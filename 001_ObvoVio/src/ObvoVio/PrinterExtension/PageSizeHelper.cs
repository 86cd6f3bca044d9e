/*
 * Static limit checks and unit conversion for page extents held in microns. Each check orders the
 * pair into short and long on its own copies, so width and height may come in either order;
 * IsOkSize combines IsTooSmall and IsTooBig, and EnforceLimits clamps only pairs that fail it.
 */
using ObvoVio.PrinterExtension.Localize;
using System;
using System.Globalization;

namespace ObvoVio.PrinterExtension {
    internal class PageSizeHelper {

        /// <summary>
        /// These limits are public static and not readonly, so changing one alters every check that
        /// follows.
        /// </summary>
        public static uint ShortExtentMax = 914400; // 36 inches
        public static uint LongExtentMax = 25400000; // Long Roll!!! 1000 inches (25.4 meters)

        public static uint ShortExtentMin = 210000;
        public static uint LongExtentMin = 279400;


        private static void Swap(ref uint A, ref uint B) {
            uint Temp = A;
            A = B;
            B = Temp;
        }

        /// <summary>
        /// Returns true only when it swapped; EnforceLimits uses that to restore the caller's
        /// orientation.
        /// </summary>
        public static bool EnforceOrder( ref uint smaller, ref uint larger ) {
            if( smaller <= larger ) return false;

            Swap( ref smaller, ref larger );

            return true;
        }

        public static bool IsTooBig(uint Xmicrons, uint Ymicrons) {
            EnforceOrder(ref Xmicrons, ref Ymicrons);
            if( Xmicrons > ShortExtentMax ) return true;
            if( Ymicrons > LongExtentMax ) return true;
            return false;
        }

        public static bool IsTooSmall(uint Xmicrons, uint Ymicrons) {
            EnforceOrder(ref Xmicrons, ref Ymicrons);
            if( Xmicrons < ShortExtentMin ) return true;
            if( Ymicrons < LongExtentMin ) return true;
            return false;
        }

        public static bool IsOkSize(uint Xmicrons, uint Ymicrons) {
            if( IsTooSmall(Xmicrons, Ymicrons) ) return false;
            if( IsTooBig(Xmicrons, Ymicrons) ) return false;

            return true;
        }

        /// <summary>
        /// Returns false and changes nothing when the pair is within limits. Example: (300000,
        /// 100000) is swapped to (100000, 300000), the short side rises to ShortExtentMin, and the
        /// final swap yields X=300000, Y=ShortExtentMin.
        /// </summary>
        public static bool EnforceLimits(ref uint Xmicrons, ref uint Ymicrons) {
            if( IsOkSize(Xmicrons, Ymicrons) ) return false;

            var wasOrder = EnforceOrder(ref Xmicrons, ref Ymicrons);

            if( Xmicrons < ShortExtentMin ) Xmicrons = ShortExtentMin;
            if( Xmicrons > ShortExtentMax ) Xmicrons = ShortExtentMax;

            if( Ymicrons < LongExtentMin ) Ymicrons = LongExtentMin;
            if( Ymicrons > LongExtentMax ) Ymicrons = LongExtentMax;

            EnforceOrder(ref Xmicrons, ref Ymicrons);
            
            if (wasOrder) Swap(ref Xmicrons, ref Ymicrons);

            return true;
        }



        /// <summary>
        /// Converts at 1000 microns per millimetre (whole numbers) or 25400 per inch (one optional
        /// decimal), so 215900 gives 216 or 8.5; any other unit returns the raw micron count.
        /// </summary>
        public static String MicronsToString(uint Microns, int StringUnits = -1) {
            double dbl = Microns;
            string str;

            if( StringUnits == (int)PageSizeUnits.Millimeters ) {
                dbl = dbl / 1000.0;
                str = string.Format(CultureManager.NumberFormat, "{0:0.}", dbl);
            }
            else if( StringUnits == (int)PageSizeUnits.Inches ) {
                dbl = dbl / 25400.0;
                str = string.Format(CultureManager.NumberFormat, "{0:0.#}", dbl);
            }
            else {
                str = dbl.ToString();
            }

            str = str.Trim(".".ToCharArray());
            str = str.Trim(",".ToCharArray());
            str = str.Trim();

            return str;
        }

        /// <summary>
        /// Reads ',' and '.' alike as the decimal point, so "8,5" in inches gives 215900. Blank or
        /// unparsable text yields 0, negatives become 0, and values above the uint range are capped
        /// before Convert.ToUInt32 rounds to the nearest integer.
        /// </summary>
        public static uint StringToMicrons(String str, int StringUnits = -1) {
            if( HelperMethods.IsNullOrWhiteSpace(str) ) {
                return 0;
            }

            str = str.Trim();
            str = str.Replace(',', '.');

            double dbl;
            uint ui;
            try {
                dbl = Convert.ToDouble(str, NumberFormatInfo.InvariantInfo);
            }
            catch( Exception ) {
                dbl = 0.0;
            }

            if( StringUnits == (int)PageSizeUnits.Millimeters ) {
                dbl *= 1000.0;
            }
            else if( StringUnits == (int)PageSizeUnits.Inches ) {
                dbl *= 25400.0;
            }

            if( dbl < 0.0 ) {
                dbl = 0.0;
            }

            if( dbl > uint.MaxValue ) dbl = uint.MaxValue - 1;

            try {
                ui = Convert.ToUInt32(dbl);
            }
            catch( Exception ) {
                ui = 0;
            }

            return ui;
        }
    }
}
