/*
 * Holds the printer connection settings and copies them to and from a SettingsMap by data name.
 * Address, community, MAC address, server and port are stored as separate strings. The SNMP state
 * and three booleans are packed into numbered slots of the single ConnectionFlags entry.
 * Retrieving always finishes with MakeValid, so a blank community becomes "public", while saving
 * writes the fields as they are. Whether the printer is remote is not stored and is derived from
 * Server on every read.
 */
using System.Text;
using ObvoVio.PrinterExtension;

namespace ObvoVio.DataMaps
{
    public class PrinterConnection_SettingsCollection : ISettingsCollection
    {
        // --------------------------------------------------------------------------------

        public string IpAddress = "";
        public string SnmpCommunity = "";
        public string MacAddress = "";
        public string Server = "";                      // IStream.Stat().pwcsName
        public string PortName = "";                    // IPrinterDriverContext->GetPrinterPort()

        /// <summary>
        /// Slot layout within ConnectionFlags: 0 holds SnmpIsEnabled as an int, 1 IsPrintToFile, 2
        /// ClientSideRendering and 3 JobMachineIsRemote. Retrieve and save must use the same slots.
        /// </summary>
        private readonly string ConnectionFlags_DataName = "ConnectionFlags";
        /// <summary>
        /// Starts as unknown and changes only when a ConnectionFlags slot 0 value is found on
        /// retrieve.
        /// </summary>
        public TriStateBoolean SnmpIsEnabled = new TriStateBoolean();
        public bool IsPrintToFile = false;
        // No isRemotePrinter - it's never retrieved from storage (either object or cache), has to be
        // calculated everytime the JobData is retrieved.
        public bool ClientSideRendering = false;
        public bool JobMachineIsRemote = false;

        /// <summary>
        /// True whenever Server has non-whitespace text: "" or " " gives false, and any host name
        /// gives true.
        /// </summary>
        public bool IsRemotePrinter
        {
            get
            {
                if (HelperMethods.IsNullOrWhiteSpace(Server))
                {
                    return false;
                }
                return true;
            }
        }

        // --------------------------------------------------------------------------------

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Connection Settings: ");
            sb.AppendFormat("\n\t{0}: {1}", "IpAddress", IpAddress);
            sb.AppendFormat("\n\t{0}: {1}", "SnmpCommunity", SnmpCommunity);
            sb.AppendFormat("\n\t{0}: {1}", "MacAddress", MacAddress);
            sb.AppendFormat("\n\t{0}: {1}", "Server", Server);
            sb.AppendFormat("\n\t{0}: {1}", "PortName", PortName);
            sb.AppendFormat("\n\t{0}: {1}", "SnmpIsEnabled", SnmpIsEnabled.ToString());
            sb.AppendFormat("\n\t{0}: {1}", "IsPrintToFile", IsPrintToFile);
            sb.AppendFormat("\n\t{0}: {1}", "IsRemotePrinter", IsRemotePrinter);
            sb.AppendFormat("\n\t{0}: {1}", "ClientSideRendering", ClientSideRendering);
            sb.AppendFormat("\n\t{0}: {1}", "JobMachineIsRemote", JobMachineIsRemote);

            return sb.ToString();
        }

        // --------------------------------------------------------------------------------

        public void RetrieveFromSettingsMap(SettingsMap settingsMap)
        {
            // The strings are assigned without a success check, so they take whatever GetString
            // returns for names that are missing.
            IpAddress = settingsMap.GetString("IpAddress");
            SnmpCommunity = settingsMap.GetString("SnmpCommunity");
            MacAddress = settingsMap.GetString("MacAddress");
            Server = settingsMap.GetString("Server");
            PortName = settingsMap.GetString("PortName");

            int Value;
            // Flags are overwritten only when the getter reports success, so a missing slot keeps
            // the field's current value. Set(int) maps a stored 2 to true, 1 to false and anything
            // else to unknown.
            if (settingsMap.GetInt(ConnectionFlags_DataName, 0, out Value)) { SnmpIsEnabled.Set(Value); }

            bool BoolValue;
            if (settingsMap.GetBool(ConnectionFlags_DataName, 1, out BoolValue)) { IsPrintToFile = BoolValue; }
            if (settingsMap.GetBool(ConnectionFlags_DataName, 2, out BoolValue)) { ClientSideRendering = BoolValue; }
            if (settingsMap.GetBool(ConnectionFlags_DataName, 3, out BoolValue)) { JobMachineIsRemote = BoolValue; }

            MakeValid();
        }

        /// <summary>
        /// Writes every field unconditionally and does not call MakeValid, so a blank community is
        /// saved blank.
        /// </summary>
        public void SaveToSettingsMap(SettingsMap settingsMap)
        {
            settingsMap.SetString("IpAddress", IpAddress);
            settingsMap.SetString("SnmpCommunity", SnmpCommunity);
            settingsMap.SetString("MacAddress", MacAddress);
            settingsMap.SetString("Server", Server);
            settingsMap.SetString("PortName", PortName);

            // SnmpIsEnabled is not a Bool, it is a 3 value integer
            settingsMap.SetInt(ConnectionFlags_DataName, 0, (int)SnmpIsEnabled);

            settingsMap.SetBool(ConnectionFlags_DataName, 1, IsPrintToFile);
            settingsMap.SetBool(ConnectionFlags_DataName, 2, ClientSideRendering);
            settingsMap.SetBool(ConnectionFlags_DataName, 3, JobMachineIsRemote);
        }

        // --------------------------------------------------------------------------------

        public void MakeValid()
        {
            if (HelperMethods.IsNullOrWhiteSpace(SnmpCommunity))
            {
                SnmpCommunity = "public";
            }
        }
    }
}
