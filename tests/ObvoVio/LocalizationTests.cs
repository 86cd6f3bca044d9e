/*
 * Checks that CultureManager has English text for every string id and that choosing a culture with
 * no strings of its own switches the culture back to "en" and returns English text.
 */
using ObvoVio.PrinterExtension.Localize;
using Xunit;

namespace Tests.ObvoVio
{
    public class LocalizationTests
    {
        [Fact]
        public void EveryStringIdHasAnEnglishText()
        {
            CultureManager.Culture = "en";
            Assert.Equal("Copies", CultureManager.Get(StringIds.Tile_Copies_Header));
            // The id's value is the failure message, so a failing run names the id that has no
            // text.
            foreach (StringIds.StringId id in StringIds.StringIdList)
                Assert.False(string.IsNullOrEmpty(CultureManager.Get(id)), id.Value);
        }

        [Fact]
        public void ACultureWithoutStringsFallsBackToEnglish()
        {
            CultureManager.Culture = "de-AT";
            Assert.Equal("en", CultureManager.Culture);
            Assert.Equal("Page Size", CultureManager.Get(StringIds.Tile_PageSize_Header));
        }
    }
}
