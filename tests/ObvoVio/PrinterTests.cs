/*
 * Tests the printer-data jobs against a printer described line by line in a temporary file:
 * connecting, name and info, toner and media status, lists, printer search, list settings,
 * accounting and string encryption. xUnit runs the constructor before each test and Dispose after
 * it, so every test starts from the full color description and ends with the library's connection
 * dropped. Tests that need a printer call Connect first; some then rewrite the file or reset the
 * library mid-test to check how readers react.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvoVio;
using ObvoVio.Accounting;
using ObvoVio.DataMaps;
using ObvoVio.PrintSetting;
using ObvoVio.Snmp;
using Xunit;

namespace Tests.ObvoVio
{
    /// <summary>
    /// The printer-data jobs, through SnmpDllCaller and the stand-in printer library
    /// (stubs/ObvoVio-snmp.c), which plays the printer that each test writes to a file. The library
    /// keeps its connection between calls, so these tests run one after another.
    /// </summary>
    public class PrinterTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file with a unique name, which then receives the
        /// printer description.
        /// </summary>
        private readonly string printerFile = Path.GetTempFileName();

        /// <summary>
        /// Toner, media, size, stamp, user, project, department and printer-list entries are
        /// numbered from 0; the tests below expect each list to stop at the first missing number.
        /// </summary>
        private const string ColorPrinter =
            "Printer.Name=Plotter 1\n" +
            "Printer.IpAddress=127.0.0.21\n" +
            "Printer.Description=DORRELOR System K\n" +
            "Printer.Location=Basement\n" +
            "Printer.MacAddress=00:11:22:33:44:55\n" +
            "Dorrelor.IsColor=1\n" +
            "Dorrelor.Toner.0.Name=Cyan\nDorrelor.Toner.0.Level=50\nDorrelor.Toner.0.MaxCapacity=200\n" +
            "Dorrelor.Toner.1.Name=Magenta\nDorrelor.Toner.1.Level=0\n" +
            "Dorrelor.Toner.2.Name=Yellow\nDorrelor.Toner.2.Level=-3\n" +
            "Dorrelor.Toner.3.Name=Black\nDorrelor.Toner.3.Level=-1\n" +
            "Dorrelor.Media.Current.0.MediaName=Bond\nDorrelor.Media.Current.0.Size=36 inches\nDorrelor.Media.Current.0.Capacity=50 m\n" +
            "Dorrelor.Media.Current.1.MediaName=Film\nDorrelor.Media.Current.1.Size=594 mm\n" +
            "Dorrelor.Media.Size.0.Name=A1\nDorrelor.Media.Size.0.ShortExtent=594000\nDorrelor.Media.Size.0.LongExtent=841000\n" +
            "Dorrelor.Media.Size.1.Name=A0\nDorrelor.Media.Size.1.ShortExtent=841000\nDorrelor.Media.Size.1.LongExtent=1189000\n" +
            "Dorrelor.Stamps.0.Name=No Stamp\nDorrelor.Stamps.0.Index=1\n" +
            "Dorrelor.Stamps.1.Name=Confidential\nDorrelor.Stamps.1.Index=4\n" +
            "Dorrelor.User.Anonymous.ColorAllowed=1\nDorrelor.User.Anonymous.MonoAllowed=0\n" +
            "Dorrelor.User.Access=4\nDorrelor.User.Prompt=Who\nDorrelor.User.Default=guest\n" +
            "Dorrelor.UserList.0.Name=alice\nDorrelor.UserList.0.Index=3\nDorrelor.UserList.0.Password=secret\n" +
            "Dorrelor.Project.Access=2\nDorrelor.Project.Prompt=\nDorrelor.Project.Default=\n" +
            "Dorrelor.Department.Access=3\nDorrelor.Department.Prompt=Unit\nDorrelor.Department.Default=Sales\n" +
            "Dorrelor.DepartmentList.0.Name=Sales\nDorrelor.DepartmentList.0.Index=7\n" +
            "Printers.0.Name=Plotter 1\nPrinters.0.IpAddress=127.0.0.21\n" +
            "Printers.1.Name=Plotter 2\nPrinters.1.IpAddress=127.0.0.22\n";

        public PrinterTests()
        {
            // The library finds its printer description through this variable, so it is set before
            // any call into it.
            Environment.SetEnvironmentVariable("OBVOVIO_SNMP_PRINTER", printerFile);
            UsePrinter(ColorPrinter);
        }

        public void Dispose()
        {
            // Drops the library's connection so the next test starts disconnected, then removes
            // the file.
            SnmpDllCaller.Call("Printer.Set.Null");
            File.Delete(printerFile);
        }

        private void UsePrinter(string description)
        {
            File.WriteAllText(printerFile, description);
        }

        private static void Connect()
        {
            string mac = "";
            // Connect passes an empty community string; a return of 0 means connected.
            Assert.Equal(0, SnmpDllCaller.ConnectToPrinter("127.0.0.21", "", ref mac));
        }

        [Fact]
        public void ConnectingToTheRightAddressRefreshesTheMacAddress()
        {
            string mac = "00:00:00:00:00:01";
            // A non-matching address fails with a non-zero code, leaves the caller's MAC
            // untouched, and a new LanvaTra then has no printer name.
            Assert.NotEqual(0, SnmpDllCaller.ConnectToPrinter("127.0.0.99", "public", ref mac));
            Assert.Equal("00:00:00:00:00:01", mac);
            Assert.Equal("", new LanvaTra().PrinterName);

            Assert.Equal(0, SnmpDllCaller.ConnectToPrinter("127.0.0.21", "public", ref mac));
            // Only the matching address replaces the MAC with the one in the printer description.
            Assert.Equal("00:11:22:33:44:55", mac);
        }

        [Fact]
        public void PrinterStatusShowsNameOrAddressAndInfo()
        {
            Connect();
            var printer = new LanvaTra();
            Assert.Equal("Plotter 1", printer.PrinterName);
            string info = printer.PrinterInfo();
            Assert.Contains("Plotter 1", info);
            Assert.Contains("Basement", info);
            // The info contains "public" even though Connect passed an empty community string.
            Assert.Contains("public", info);

            // The same LanvaTra instance is asked again after the file changes, so PrinterName is
            // read anew on each access; with the name blank it falls back to the IP address.
            UsePrinter(ColorPrinter.Replace("Printer.Name=Plotter 1", "Printer.Name="));
            Assert.Equal("127.0.0.21", printer.PrinterName);
        }

        [Fact]
        public void TonerLevelsFollowThePrintersList()
        {
            Connect();
            var toner = new LanvaTra().TonerData;
            // Expected mapping from the data: Cyan at level 50 of capacity 200 reads 25%, Magenta
            // at 0 reads Empty, Yellow at -3 reads OK, and Black at -1 gives empty text.
            Assert.Equal("25%", toner.TonerLevel("C"));
            Assert.Equal("Empty", toner.TonerLevel("M"));
            Assert.Equal("OK", toner.TonerLevel("Y"));
            Assert.Equal("", toner.TonerLevel("K"));

            // A printer that lists only black toner, without a capacity.
            UsePrinter("Printer.IpAddress=127.0.0.21\nDorrelor.Toner.0.Name=Black\nDorrelor.Toner.0.Level=30\n");
            var blackOnly = new LanvaTra().TonerData;
            // Without a capacity the raw level 30 is returned, with no percent sign, and a color
            // the printer does not list reads as empty text.
            Assert.Equal("30", blackOnly.TonerLevel("K"));
            Assert.Equal("", blackOnly.TonerLevel("C"));
        }

        [Fact]
        public void MediaStatusShowsNameSizeAndCapacity()
        {
            Connect();
            var media = new LanvaTra().MediaData;
            Assert.Equal(2, media.MediaCount);
            // "36 inches" is shortened to "36 in" and a capacity is added after a colon; Film has
            // no capacity, so its status has no colon, and an index past MediaCount gives empty
            // text.
            Assert.Equal("Bond 36 in: 50 m", media.MediaStatus(0));
            Assert.Equal("Film 594 mm", media.MediaStatus(1));
            Assert.Equal("", media.MediaStatus(2));
        }

        [Fact]
        public void ListsEndAtTheMissingEntryAndReportOtherErrors()
        {
            Connect();
            var names = new List<string>();
            // The list ends at index 2, the first size with no entry, and that end is not reported
            // as an error.
            Assert.Equal(0, SnmpDllCaller.GetList("Dorrelor.Media.Size", "Name", ref names));
            Assert.Equal(new[] { "A1", "A0" }, names);

            var stamps = new List<IndexedString>();
            Assert.Equal(0, SnmpDllCaller.GetIndexedList("Dorrelor.Stamps", "Name", ref stamps));
            // The indexes come from each entry's Index key, 1 and 4, not from its position.
            Assert.Equal(new[] { 1, 4 }, stamps.Select(x => x.Index));

            SnmpDllCaller.Call("Printer.Set.Null");
            // Without a connection GetList returns non-zero and leaves the list empty, and
            // GetIndexedList returns exactly 1.
            Assert.NotEqual(0, SnmpDllCaller.GetList("Dorrelor.Media.Size", "Name", ref names));
            Assert.Empty(names);
            Assert.Equal(1, SnmpDllCaller.GetIndexedList("Dorrelor.Stamps", "Name", ref stamps));
        }

        [Fact]
        public void ASearchListsThePrintersFound()
        {
            // Printers.Count is expected to fail before any search has run; after
            // SearchForPrinters it reports the two printers described.
            Assert.NotEqual(0, SnmpDllCaller.Call("Printers.Count"));
            Assert.Equal(0, SnmpDllCaller.SearchForPrinters(""));
            int count = 0;
            Assert.Equal(0, SnmpDllCaller.Call("Printers.Count", ref count));
            Assert.Equal(2, count);
            // This GetList overload returns the list directly instead of filling a ref parameter.
            Assert.Equal(new[] { "127.0.0.21", "127.0.0.22" }, SnmpDllCaller.GetList("Printers", "IpAddress"));
        }

        [Fact]
        public void ListSettingsTakeTheirOptionsFromThePrinter()
        {
            Connect();
            var stamp = new StringListSetting("Stamp", "Dorrelor.Stamps");
            // The setting's options are the stamp names read from the printer, in list order.
            Assert.Equal(new[] { "No Stamp", "Confidential" }, stamp.Options);
        }

        [Fact]
        public void AccountingReadsAccessTypesAndValidatesNames()
        {
            Connect();
            AccountingData.Initialize();
            // Empty lists are passed; the access types, prompts and defaults then come from the
            // printer data.
            AccountingData.FetchAccountingStartup(new List<int>(), new List<int>(), new List<int>());
            // From the data, Access 4 maps to Password, 2 to Required and 3 to Dropdown.
            Assert.Equal(AccountingData.AccessType.Password, AccountingData.Users.Access);
            Assert.Equal("Who", AccountingData.Users.Prompt);
            Assert.Equal(AccountingData.AccessType.Required, AccountingData.Projects.Access);
            Assert.Equal(AccountingData.AccessType.Dropdown, AccountingData.Departments.Access);

            Assert.Equal("Sales", AccountingData.Departments.Default);
            // ColorAllowed=1 and MonoAllowed=0 map to true and false.
            Assert.True(AccountingData.AnonymousIsAllowedToUseColor);
            Assert.False(AccountingData.AnonymousIsAllowedToUseMonochrome);

            Assert.Equal(0, AccountingData.Projects.Validate("Any project"));
            // Any non-blank project name passes with 0, while a name of only whitespace returns
            // -1.
            Assert.Equal(-1, AccountingData.Projects.Validate(" "));
            Assert.Equal(0, AccountingData.Departments.FetchNameList());
            // Projects has no list entries in the data, yet fetching its name list still returns
            // 0.
            Assert.Equal(0, AccountingData.Projects.FetchNameList());

            SnmpDllCaller.Call("Printer.Set.Null");
            // After the connection is dropped, fetching names returns a non-zero error.
            Assert.NotEqual(0, AccountingData.Departments.FetchNameList());
        }

        [Fact]
        public void EncryptedStringsReadBackPlain()
        {
            string cypher = EncryptedString.Encrypt("p4ss|word");
            Assert.NotEqual("p4ss|word", cypher);
            // The cypher contains no "|" even though the plain text does.
            Assert.DoesNotContain("|", cypher);
            Assert.Equal("p4ss|word", EncryptedString.Decrypt(cypher));
            // Text that is not a valid cypher decrypts to an empty string instead of throwing.
            Assert.Equal("", EncryptedString.Decrypt("not a cypher"));
        }
    }
}
