/*
 * Checks that StringNumericComparer orders names by the values of the numbers inside them rather
 * than character by character, so "Draft 9" sorts before "Draft 10".
 */
using System.Collections.Generic;
using System.Globalization;
using Xunit;

namespace Tests.ObvoVio
{
    /// <summary>
    /// Template lists are sorted by name with this comparer (UserTemplateList.SortListByName).
    /// </summary>
    public class TemplateTests
    {
        [Fact]
        public void TemplateNamesSortByTheirNumbers()
        {
            IComparer<string> comparer = new Milatec.Sort.StringNumericComparer(CultureInfo.GetCultureInfo("en"));
            var names = new List<string> { "Draft 10", "Draft 9", "Draft 2", "A" };
            names.Sort(comparer);
            Assert.Equal(new[] { "A", "Draft 2", "Draft 9", "Draft 10" }, names);
            // Decimal parts compare by value too: 1.25 is less than 1.3, even though 25 is greater
            // than 3.
            Assert.True(comparer.Compare("Scale 0.5 to 1.25", "Scale 0.5 to 1.3") < 0);
        }
    }
}
