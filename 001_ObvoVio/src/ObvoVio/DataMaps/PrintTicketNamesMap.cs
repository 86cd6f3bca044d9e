/*
 * Maps print-ticket group numbers to names and builds entry names as "JobData" plus a number;
 * "Template" resolves to 2, so PrintTicketName("Template") returns "JobData2".
 */
namespace ObvoVio.DataMaps
{
    public class PrintTicketNamesMap : KeyValueMap<int, string>
    {
        // --------------------------------------------------------------------------------

        public PrintTicketNamesMap()
        {
            Add(1, "Settings");
            Add(2, "Template");
        }

        // --------------------------------------------------------------------------------

        public string PrintTicketName(string dataName)
        {
            return "JobData" + DataIndex(dataName).ToString();
        }

        public string PrintTicketName(int dataIndex)
        {
            return "JobData" + dataIndex.ToString();
        }

        public int DataIndex(string dataName)
        {
            int dataIndex = 0;
            if (!this.GetKeyFromValue(ref dataIndex, dataName))
            {
                // After reporting, the method still returns dataIndex rather than stopping.
                Milatec.Log.MilatecExceptionHandler.Show("PrintTicketNamesMap: name not found: " + dataName);
            }

            return dataIndex;
        }
    }
}
