/*
 * Translates between fixed integer data indices and setting names through one private map, built
 * once when the static class is first used. Indices 0 to 50 each have a name. UserPassword,
 * ProjectPassword and DepartmentPassword (11, 14 and 17) are also recorded as encrypted. The
 * public methods only forward to that instance. A failed lookup is reported through the exception
 * handler, and the method then still returns its result, so callers keep running and must check
 * what they get back.
 */
using System.Collections.Generic;

namespace ObvoVio.DataMaps
{
    public static class DataNamesMap
    {
        // --------------------------------------------------------------------------------

        private static readonly InternalDataNamesMap internalDataNamesMap = new InternalDataNamesMap();

        public static int DataIndex(string dataName)
        {
            return internalDataNamesMap.DataIndex(dataName);
        }

        public static string DataName(int dataIndex)
        {
            return internalDataNamesMap.DataName(dataIndex);
        }

        public static bool IsEncrypted(int index)
        {
            return internalDataNamesMap.IsEncrypted(index);
        }

        // --------------------------------------------------------------------------------

        private class InternalDataNamesMap : KeyValueMap<int, string>
        {
            /// <summary>
            /// Indices whose values are flagged as encrypted, filled only by AddEncrypted during
            /// construction; for example IsEncrypted(11) is true and IsEncrypted(12) is false.
            /// </summary>
            readonly List<int> EncryptedList = new List<int>();

            public InternalDataNamesMap()
            {
                // Indices must stay unique: Add drops any earlier entry with the same key, so
                // reusing a number would silently replace the earlier name.
                Add(0, "SettingsMapName");
                Add(1, "IpAddress");
                Add(2, "SnmpCommunity");
                Add(3, "MacAddress");
                Add(4, "PortName");
                Add(5, "Server");

                Add(6, "ConnectionFlags");
                Add(7, "UIFlags");
                Add(8, "UICulture");
                Add(9, "WindowPosition");
                Add(10, "User");
                AddEncrypted(11, "UserPassword"); 
                Add(12, "UserOID");
                Add(13, "Project");
                AddEncrypted(14, "ProjectPassword"); 
                Add(15, "ProjectOID");
                Add(16, "Department");
                AddEncrypted(17, "DepartmentPassword"); 
                Add(18, "DepartmentOID");
                Add(19, "PageSizeOriginalName");
                Add(20, "CurrentPageSize");
                Add(21, "CustomPageSize");
                Add(22, "PageSizeFlags");
                Add(23, "Alignment");
                Add(24, "Collation");
                Add(25, "ColorAdjustments");
                Add(26, "ColorMode");
                Add(27, "Copies");
                Add(28, "ExitTray");
                Add(29, "Folder");
                Add(30, "MediaSource");
                Add(31, "MediaType");
                Add(32, "Mirror");
                Add(33, "Orientation");
                Add(34, "PsPreset");
                Add(35, "Quality");
                Add(36, "RemoveBorder");
                Add(37, "Scaling");
                Add(38, "SecurePrint");
                Add(39, "Separator");
                Add(40, "Stamp");
                Add(41, "PrinterName");
                Add(42, "PrintFile");
                Add(43, "DocumentName");
                Add(44, "JobMachineName");
                Add(45, "JobUserName");
                Add(46, "CreationDate");
                Add(47, "JobId");
                Add(48, "TemplateShared");
                Add(49, "MarginMethod");
                Add(50, "MarginSize");
            }

            public int DataIndex(string dataName)
            {
                int dataIndex = -1;
                if (!this.GetKeyFromValue(ref dataIndex, dataName))
                {
                    // Reporting does not stop the method; dataIndex is still returned afterwards,
                    // so the caller gets a value even for an unknown name.
                    Milatec.Log.MilatecExceptionHandler.Show("DataNamesMap: name not found: " + dataName);
                }

                return dataIndex;
            }

            public string DataName(int dataIndex)
            {
                string dataName = "Unknown";
                if (!this.GetValueFromKey(dataIndex, ref dataName))
                {
                    // As with DataIndex, the miss is only reported and the current dataName is
                    // returned.
                    Milatec.Log.MilatecExceptionHandler.Show("DataNamesMap: index not found: " + dataIndex.ToString());
                }
                return dataName;
            }

            public bool IsEncrypted(int index)
            {
                return EncryptedList.Contains(index);
            }

            /// <summary>
            /// Registers the name like Add and also records the index, so the name lookup and the
            /// encryption flag stay in step.
            /// </summary>
            private void AddEncrypted(int index, string name)
            {
                Add(index, name);
                EncryptedList.Add(index);
            }
        }
    }
}
