/*
 * Exercises reading and writing through the static PrintTicketStreamHandler and
 * PrintTicketSchemaItems against the default ticket. A provider is passed to Initialize; reads
 * parse its read stream, and writes go to its write stream. One test uses a provider whose write
 * stream refuses data, to show that the setters then return false instead of throwing.
 */
using System.IO;
using System.Text;
using ObvoVio.Print_Ticket;
using ObvoVio.PrintTicket;
using Xunit;

namespace Tests.ObvoVio
{
    /// <summary>
    /// The stand-alone start reads its settings from a print ticket and OK writes them back; the
    /// ticket handler is static, so these run in one class, one after another.
    /// </summary>
    public class PrintTicketTests
    {
        private static PrintTicketStreamProviderFromString Load()
        {
            // Each test initializes the static handler again with a fresh default ticket, so a
            // change saved by one test does not show up in the next.
            var provider = new PrintTicketStreamProviderFromString(DefaultPrintTicket.Ticket());
            PrintTicketStreamHandler.Initialize(provider);
            return provider;
        }

        [Fact]
        public void AnOptionIsReadChangedAndSavedBackIntoTheTicket()
        {
            var provider = Load();
            Assert.Equal("Portrait", PrintTicketSchemaItems.RetrievePrintTicketSchemaItem("PageOrientation"));

            PrintTicketSchemaItems.SavePrintTicketSchemaItem("PageOrientation", "Landscape");

            Assert.Equal("Landscape", PrintTicketSchemaItems.RetrievePrintTicketSchemaItem("PageOrientation"));
            // The new value reaches the provider's ticket text, not only what the handler reads
            // back.
            Assert.Contains("Landscape", provider.GetPrintTicketString());
        }

        [Fact]
        public void AParameterIsWrittenAndReadBack()
        {
            Load();
            Assert.True(PrintTicketStreamHandler.SetParameterValue("JobData1", "1|0|Settings|3|l|"));
            Assert.Equal("1|0|Settings|3|l|", PrintTicketStreamHandler.GetParametertValue("JobData1"));
        }

        /// <summary>Reads the default ticket and refuses every write.</summary>
        private class ReadOnlyTicket : IPrintTicketStreamProvider
        {
            public Stream GetReadStream() { return new MemoryStream(Encoding.UTF8.GetBytes(DefaultPrintTicket.Ticket())); }
            /// <summary>
            /// A non-writable zero-length MemoryStream throws on any write, which is how the
            /// handler's write failure is produced here.
            /// </summary>
            public Stream GetWriteStream() { return new MemoryStream(new byte[0], false); }
            public void NotifyXmlChanged() { }
        }

        [Fact]
        public void AWriteThatFailsIsReportedAsFailed()
        {
            PrintTicketStreamHandler.Initialize(new ReadOnlyTicket());
            Assert.False(PrintTicketStreamHandler.SetParameterValue("JobData1", "1|0|Settings|3|l|"));
            // Option writes report failure the same way as parameter writes.
            Assert.False(PrintTicketStreamHandler.SetSelectedOptionName("PageOrientation", "Landscape"));
        }

        [Fact]
        public void AFeatureMissingFromTheTicketReadsEmpty()
        {
            Load();
            // A feature absent from the ticket reads as an empty string, not null or an exception.
            Assert.Equal("", PrintTicketSchemaItems.RetrievePrintTicketSchemaItem("NoSuchFeature"));
        }
    }
}
