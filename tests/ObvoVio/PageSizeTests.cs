/*
 * Checks page-size lookups in a PageSizeList by exact name and by extents, how SetEqual carries
 * over the display name, how PageSizeHelper converts microns to and from millimeter or inch text,
 * and how it clamps sizes to the printer limits. Each test builds a new list from Sizes, so no
 * test sees another's changes.
 */
using ObvoVio.PrinterExtension;
using Xunit;

namespace Tests.ObvoVio
{
    public class PageSizeTests
    {
        /// <summary>
        /// A3 is listed long side first, so a lookup by size has to match either order of the two
        /// extents.
        /// </summary>
        private static PageSizeList Sizes()
        {
            return new PageSizeList
            {
                new PageSize("A4", 210000, 297000),
                new PageSize("Letter", 215900, 279400),
                new PageSize("A3", 420000, 297000)
            };
        }

        [Fact]
        public void LookupByNameIsExact()
        {
            Assert.Equal(215900u, Sizes().PageSizeFromName("Letter").ShortExtentMicrons);
            // The name lookup is case-sensitive: "letter" does not find "Letter", and a blank name
            // finds nothing.
            Assert.Null(Sizes().PageSizeFromName("letter"));
            Assert.Null(Sizes().PageSizeFromName(" "));
        }

        [Fact]
        public void ASizeTakenFromTheListKeepsItsDisplayName()
        {
            var current = new PageSize("A3", 297000, 420000, PageSources.Unknown, "A3 (297 x 420 mm)");
            // SetEqual replaces the display name along with the size, so the current size shows
            // the list entry's label rather than its own.
            current.SetEqual(new PageSize("Letter", 215900, 279400, PageSources.Unknown, "Letter (8.5 x 11 in)"));
            Assert.Equal("Letter (8.5 x 11 in)", current.DisplayName);
        }

        [Fact]
        public void LookupBySizeAcceptsEitherOrderWithinTheTolerance()
        {
            // Extents 297150 x 209900 against A4's 210000 x 297000 in swapped order differ by 150
            // and 100, both within the tolerance of 200.
            Assert.Equal("A4", Sizes().PageSizeFromSize(new PageSize("", 297150, 209900), 200).Name);
            Assert.Equal("A3", Sizes().PageSizeFromSize(new PageSize("", 297000, 420000), 0).Name);
            // 297300 misses A4's long extent by 300, which is beyond the tolerance of 200, so no
            // size matches.
            Assert.Null(Sizes().PageSizeFromSize(new PageSize("", 210000, 297300), 200));
        }

        [Fact]
        public void MicronsConvertToAndFromMillimetersAndInches()
        {
            Assert.Equal("210", PageSizeHelper.MicronsToString(210000, (int)PageSizeUnits.Millimeters));
            Assert.Equal("8.5", PageSizeHelper.MicronsToString(215900, (int)PageSizeUnits.Inches));
            // A comma is accepted as the decimal sign: 8.5 inches times 25400 microns per inch
            // gives 215900.
            Assert.Equal(215900u, PageSizeHelper.StringToMicrons("8,5", (int)PageSizeUnits.Inches));
            Assert.Equal(297000u, PageSizeHelper.StringToMicrons("297", (int)PageSizeUnits.Millimeters));
            // Text that does not parse yields 0 rather than an exception.
            Assert.Equal(0u, PageSizeHelper.StringToMicrons("abc", (int)PageSizeUnits.Millimeters));
        }

        [Fact]
        public void SizesAreKeptInsideThePrinterLimits()
        {
            // Both values start outside the limits, too small on the short side and too large on
            // the long side; the test expects true once both have been clamped to the nearest
            // limit.
            uint x = 100000, y = 30000000;
            Assert.True(PageSizeHelper.EnforceLimits(ref x, ref y));
            Assert.Equal(PageSizeHelper.ShortExtentMin, x);
            Assert.Equal(PageSizeHelper.LongExtentMax, y);
        }
    }
}
