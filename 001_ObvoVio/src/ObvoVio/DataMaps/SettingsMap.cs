/*
 * Keeps integer-keyed string settings in a list that acts as a map: Add drops any pair with the
 * same key before appending, and lookups return the first match from a linear scan. Callers use
 * setting names, which DataNamesMap turns into keys; keys it flags as encrypted go through
 * EncryptedString on Set and are decrypted on Get, so the list holds encrypted text. Key 0 holds
 * Name, so a new map already has one entry. Values may be semicolon separated integer lists
 * addressed by position, and static helpers compare two maps over their combined key range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObvoVio.DataMaps
{
   // Contains the EncryptedString properties.
   // Encrypt some strings to try to prevent nefarious users from using them.
   public class SettingsMap : List<KeyValuePair<int, string>>
   {
      /// <summary>
      /// Carried along by GetCopy and printed by ToString and Compare, but never consulted when
      /// deciding whether settings match.
      /// </summary>
      public string StoredHash { get; set; } = "";

      public SettingsMap()
      {
         // Because Name lives under key 0, it counts like any other setting: Clear removes it, and
         // the comparison helpers compare names unless key 0 is ignored.
         this.Name = "Settings";
      }

      public string Name
      {
         get { string name; this.Get(0, out name); return name; }
         set { this.Set(0, value); }
      }


      // Methods

      private void Set(int key, string setting)
      {
         // Set is the only path that encrypts; a null setting removes the key, and any other value
         // replaces it through Add, which moves the pair to the end of the list.
         if (key < 0)
            return;


         // Writing the same plaintext that an encrypted key already holds returns early, leaving
         // the stored encrypted text as it is.
         if ((setting != null) && DataNamesMap.IsEncrypted(key))
         {
            string currentSetting;
            if (Get(key, out currentSetting) && setting.Equals(currentSetting))
               return;

            setting = EncryptedString.Encrypt(setting);
         }

         if (setting == null)
         {
            this.Remove(key);
         }
         else
         {
            this.Add(key, setting);
         }

      }
      /// <summary>
      /// Returns the first pair with the key, decrypted for encrypted keys and as a new string
      /// instance otherwise. A missing or negative key gives false with an empty string.
      /// </summary>
      private bool Get(int key, out string setting)
      {
         setting = "";

         if (key < 0)
            return false;

         foreach (KeyValuePair<int, string> settingPair in this)
         {
            if (settingPair.Key.Equals(key))
            {
               if (DataNamesMap.IsEncrypted(key))
               {
                  setting = EncryptedString.Decrypt(settingPair.Value);
               }
               else
               {
                  setting = string.Copy(settingPair.Value);
               }
               return true;
            }
         }
         return false;
      }

      public void Remove(int key)
      {
         foreach (KeyValuePair<int, string> settingPair in this)
         {
            if (settingPair.Key.Equals(key))
            {
               // Returning right after the removal matters: continuing the foreach over a changed
               // list would make the enumerator throw InvalidOperationException.
               this.Remove(settingPair);
               return;
            }
         }
      }


      // Override the Add property so that we can copy the string argument, and avoid aliasing.
      public void Add(int key, string value)
      {
         // Removing first keeps one pair per key. The value is stored as given, with no
         // encryption, and string.Copy throws ArgumentNullException on null, so callers must pass
         // a non-null value.
         this.Remove(key);
         base.Add(new KeyValuePair<int, string>(key, string.Copy(value)));
      }


      /// <summary>
      /// Hides List.Add for pairs so that calls with a KeyValuePair, as in MergeFrom, also replace
      /// an existing key instead of adding a second pair.
      /// </summary>
      protected void Add(KeyValuePair<int, string> kvp)
      {
         this.Add(kvp.Key, kvp.Value);
      }

      /// <summary>
      /// Copies stored values as they are, so encrypted entries stay encrypted and are not passed
      /// through Set again; the default name is replaced when the source holds key 0.
      /// </summary>
      public SettingsMap GetCopy()
      {
         SettingsMap sm = new SettingsMap() { StoredHash = this.StoredHash };

         foreach(var kvp in this)
         {
            sm.Add(kvp.Key, kvp.Value);   // Copies the string
         }

         return sm;
      }



      /// <summary>
      /// Pairs from mergeFromMap win over existing ones with the same key, keys only in this map
      /// are kept, and values move across in stored form.
      /// </summary>
      public void MergeFrom(SettingsMap mergeFromMap)
      {
         foreach (KeyValuePair<int, string> mergedMapPair in mergeFromMap)
         {
            this.Add(mergedMapPair);  // Overwrite any older setting with this one.
         }
      }

      /// <summary>
      /// Lists entries in ascending key order by walking every integer from the lowest to the
      /// highest key and scanning the list for each one.
      /// </summary>
      public override string ToString()
      {
         int maxKey = Int32.MinValue;
         int minKey = Int32.MaxValue;

         foreach (var kvp in this)
         {
            if(kvp.Key > maxKey)
            {
               maxKey = kvp.Key;
            }

            if(kvp.Key < minKey)
            {
               minKey = kvp.Key;
            }
         }

         StringBuilder sb = new StringBuilder();

         sb.Append("\"" + this.Name + "\",  Hash: " + this.StoredHash);

         // With no entries the bounds never move, leaving minKey at Int32.MaxValue above maxKey,
         // so only the header is returned.
         if (minKey > maxKey)
            return sb.ToString(); // An empty map.

         for (int k=minKey; k<=maxKey; k++)
         {
            foreach (var kvp in this)
            {
               if (kvp.Key == k)
               {
                  sb.Append("\n\t");
                  sb.Append(k.ToString());
                  sb.Append(": ");
                  sb.Append(DataNamesMap.DataName(kvp.Key));
                  sb.Append(": ");
                  sb.Append("\"" + kvp.Value + "\"");

                  string compressedValue = SettingsMapCompressor.CompressedString(kvp.Value);
                  if (!string.Equals(kvp.Value, compressedValue))
                  {
                     sb.Append("  stored as \"" + compressedValue + "\"");
                  }

                  if (DataNamesMap.IsEncrypted(kvp.Key))
                  {
                     sb.Append("  decrypts to \"" + EncryptedString.Decrypt(compressedValue) + "\"");
                  }
               }
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// An entry holding an empty string still counts as present.
      /// </summary>
      public bool IsPresent(string dataName)
      {
         string stringValue;
         return GetString(dataName, out stringValue);
      }

      public void SetString(string dataName, string value)
      {
         // Unknown names resolve to a negative index and are ignored without notice.
         int dataIndex = DataNamesMap.DataIndex(dataName);
         if(dataIndex >= 0)
            Set(dataIndex, value);
      }

      public bool GetString(string dataName, out string value)
      {
         value = "";

         int dataIndex = DataNamesMap.DataIndex(dataName);
         if (dataIndex < 0)
            return false;

         return Get(dataIndex, out value);
      }

      public string GetString(string dataName)
      {
         string stringValue;
         GetString(dataName, out stringValue);
         return stringValue;
      }

      public void SetInt(string dataName, int index, int value)
      {
         int dataIndex = DataNamesMap.DataIndex(dataName);
         if (dataIndex < 0)
            return;

         // Read, change and write back: a missing setting reads as an empty string, which parses
         // to the single slot 0. Example: on an absent setting, SetInt at index 2 with 5 stores
         // "0;0;5"; then index 1 with 9 stores "0;9;5". Writing back through Set encrypts again
         // for encrypted keys.
         string existingSetting;
         Get(dataIndex, out existingSetting);
         SetIntegerInStringList(ref existingSetting, index, value);

         Set(dataIndex, existingSetting);
      }

      /// <summary>
      /// The return value reports whether the whole setting exists, not whether the index is inside
      /// its list; an index past the end still returns true with value 0.
      /// </summary>
      public bool GetInt(string dataName, int index, out int value)
      {
         value = 0;
         bool present = GetString(dataName, out string stringValue);

         if (present)
         {
            value = GetIntegerFromStringList(stringValue, index);
         }

         return present;
      }

      public int GetInt(string dataName, int index)
      {
         int value;
         GetInt(dataName, index, out value);
         return value;
      }

      public void SetBool(string dataName, int index, bool value)
      {
         SetInt(dataName, index, value ? 1 : 0);
      }

      public bool GetBool(string dataName, int index)
      {
         // Any positive integer reads as true; zero, negatives, missing entries and unparsable
         // text read as false.
         return GetInt(dataName, index) > 0 ? true : false;
      }

      public bool GetBool(string dataName, int index, out bool value)
      {
         bool present = GetInt(dataName, index, out int intValue);
         value = intValue > 0 ? true : false;
         return present;
      }

      // The string list is a semicolon separated list of integers.
      // The index determines which integer the list to get (or the list is appended).

      // If the specified index isn't in the list, return 0.
      // String needs to be initialized.
      private static int GetIntegerFromStringList(string stringList, int index)
      {
         // Example: "3;7" at index 1 gives 7 and at index 2 gives 0; an empty string splits into
         // one empty item that fails to parse and gives 0, and a negative index throws inside the
         // try and also gives 0.
         string[] stringArray = stringList.Split(';');

         int value = 0;
         if (index >= stringArray.Length)
            return value;

         try
         {
            value = Convert.ToInt32(stringArray.GetValue(index));
         }
         catch
         {
            value = 0;
         }

         return value;
      }

      // If the specified index isn't in the list, the list is appended with as many 0s as needed.
      // String needs to be initialized.
      private static void SetIntegerInStringList(ref string stringList, int index, int integer)
      {
         // Parsing and rewriting normalize the whole list: any item that is not a number becomes
         // 0, so "x;5" set at index 1 to 9 comes back as "0;9".
         int[] settings = StringListToIntegers(stringList);
         int settingsLength = settings.GetLength(0);

         if (index < settingsLength)
         {
            settings[index] = integer;
            stringList = IntegersToStringList(settings);
            return;
         }

         // Past the end the array grows to index + 1 slots, with old values copied and the gap
         // filled with zeros. Example: "4" with index 3 and value 8 gives "4;0;0;8".
         int[] newSettings = new int[index + 1];
         int i = 0;         
         for(; i<settingsLength; i++)
         {
            newSettings[i] = settings[i];
         }   

         for(; i<index; i++)
         {
            newSettings[i] = 0;
         }

         newSettings[index] = integer;

         stringList = IntegersToStringList(newSettings);
      }

      private static int[] StringListToIntegers(string setting)
      {
         string[] stringArray = setting.Split(';');

         int maxSettings = stringArray.Length;

         int[] integerArray = new int[maxSettings];
         for (int i = 0; i < maxSettings; i++)
         {
            try
            {
               integerArray[i] = Convert.ToInt32(stringArray.GetValue(i));
            }
            catch
            {
               integerArray[i] = 0;
            }
         }
         return integerArray;
      }


      /// <summary>
      /// Joins with semicolons and no trailing separator, so an empty array gives an empty string.
      /// </summary>
      private static string IntegersToStringList(int[] integers)
      {
         StringBuilder sb = new StringBuilder();
         int maxSettings = integers.GetLength(0);
         for (int i = 0; i < maxSettings; i++)
         {
            if (i != 0)
               sb.Append(";");
            sb.Append(integers[i].ToString());
         }

         return sb.ToString();
      }

      /// <summary>
      /// Example: A {1:"x", 2:"y"} and B {1:"x"} with equal names differ, because key 2 is only in
      /// A, but they match when IgnoreKeys is {2}.
      /// </summary>
      public static bool HaveSameSettings(SettingsMap settingsMapA, SettingsMap settingsMapB, int[] IgnoreKeys = null)
      {
         // Treat nulls as equal.
         if ((settingsMapA == null) && (settingsMapB == null))
            return true;

         // Treat one null and one not-null as different.
         if ((settingsMapA == null) || (settingsMapB == null))
            return false;

         if (IgnoreKeys == null)
         {
            IgnoreKeys = new int[0];
         }

         // Find the range of key indexes in either map.
         int maxKey = Int32.MinValue;
         int minKey = Int32.MaxValue;

         foreach (var kvp in settingsMapA)
         {
            if (kvp.Key > maxKey)
            {
               maxKey = kvp.Key;
            }

            if (kvp.Key < minKey)
            {
               minKey = kvp.Key;
            }
         }

         foreach (var kvp in settingsMapB)
         {
            if (kvp.Key > maxKey)
            {
               maxKey = kvp.Key;
            }

            if (kvp.Key < minKey)
            {
               minKey = kvp.Key;
            }
         }

         // Compare all settings within the range of keys except the ignored ones.
         for (int i = minKey; i <= maxKey; i++)
         {
            // Keys missing from both maps are skipped; a key in only one map, or with different
            // plaintext from Get, makes the maps differ. Two empty maps leave minKey above maxKey,
            // so the loop is skipped and the result is true.
            if (!IgnoreKeys.Contains(i))
            {
               bool aValueFound = settingsMapA.Get(i, out string aValue);
               bool bValueFound = settingsMapB.Get(i, out string bValue);

               if(aValueFound || bValueFound)
               {
                  if ((aValueFound == false) || (bValueFound == false) || (aValue.Equals(bValue) == false))
                     return false;  // Different!
               }
            }
         }

         return true;  // Settings are the same
      }

      /// <summary>
      /// Checks that every non-ignored key stored in A exists in B with the same plaintext value;
      /// keys only in B are allowed, so equal maps count as subsets. An empty A is a subset of any
      /// non-null B, but a null on either side gives false.
      /// </summary>
      public static bool IsSubsetOf(SettingsMap settingsMapA, SettingsMap settingsMapB, int[] IgnoreKeys)
      {
         // Treat nulls as unacceptable.
         if ((settingsMapA == null) || (settingsMapB == null))
            return false;

         if (IgnoreKeys == null)
         {
            IgnoreKeys = new int[0];
         }

         // Find the range of key index in theA map.
         int maxKey = Int32.MinValue;
         int minKey = Int32.MaxValue;

         foreach (var kvp in settingsMapA)
         {
            if (kvp.Key > maxKey)
            {
               maxKey = kvp.Key;
            }

            if (kvp.Key < minKey)
            {
               minKey = kvp.Key;
            }
         }

         // Compare all mapA settings within the range of keys except the ignored ones.
         for (int i = minKey; i <= maxKey; i++)
         {
            if (!IgnoreKeys.Contains(i))
            {
               bool aValueFound = settingsMapA.Get(i, out string aValue);
               if(aValueFound)
               {
                  bool bValueFound = settingsMapB.Get(i, out string bValue);
                  if (bValueFound)
                  {
                     if (aValue.Equals(bValue) == false)
                        return false;  // Not the same.
                  }
                  else
                  {
                     return false;  // The mapB setting is not there.
                  }
               }
            }
         }

         return true;  // Subset  Allowing for the same.
      }

      /// <summary>
      /// Builds a text report rather than a result value: keys are sorted into differing, A-only,
      /// B-only and same, and each group except the same one is listed with decrypted values from
      /// Get.
      /// </summary>
      public static string Compare(SettingsMap settingsMapA, SettingsMap settingsMapB)
      {

         if ((settingsMapA == null) || (settingsMapB == null))
         {
            return "Error: Input SettingsMap is null";
         }

         // Find the range of key indexes in either map.
         int maxKey = Int32.MinValue;
         int minKey = Int32.MaxValue;

         foreach (var kvp in settingsMapA)
         {
            if (kvp.Key > maxKey)
            {
               maxKey = kvp.Key;
            }

            if (kvp.Key < minKey)
            {
               minKey = kvp.Key;
            }
         }

         foreach (var kvp in settingsMapB)
         {
            if (kvp.Key > maxKey)
            {
               maxKey = kvp.Key;
            }

            if (kvp.Key < minKey)
            {
               minKey = kvp.Key;
            }
         }

         // Prepare result lists
         List<int> same = new List<int>();
         List<int> different = new List<int>();
         List<int> aOnly = new List<int>();
         List<int> bOnly = new List<int>();

         // Compare all settings within the range of keys.
         for (int i = minKey; i <= maxKey; i++)
         {
            // Get the values.
            bool aValueFound = settingsMapA.Get(i, out string aValue);
            bool bValueFound = settingsMapB.Get(i, out string bValue);

            // sort the results
            if (aValueFound && !bValueFound)
            {
               aOnly.Add(i);
            }
            else if (bValueFound && !aValueFound)
            {
               bOnly.Add(i);
            }
            else if (aValueFound && bValueFound)
            {
               if (aValue.Equals(bValue))
               {
                  same.Add(i);
               }
               else
               {
                  different.Add(i);
               }
            }
         }
         StringBuilder sb = new StringBuilder();

         sb.Append("Compare SettingsMaps:");
         sb.Append("\nA: \"" + settingsMapA.Name + "\",  Hash: " + settingsMapA.StoredHash );
         sb.Append("\nB: \"" + settingsMapB.Name + "\",  Hash: " + settingsMapB.StoredHash );

         if (minKey > maxKey)
            return sb.ToString(); // Empty maps.

         // Show only the different ones:
         sb.Append("\n\tDifferences: " + different.Count.ToString());
         foreach (int i in different)
         {
            settingsMapA.Get(i, out string aValue);
            settingsMapB.Get(i, out string bValue);
            sb.Append("\n\t\t");
            sb.Append(i.ToString());
            sb.Append(": ");
            sb.Append(DataNamesMap.DataName(i));
            sb.Append(": A: ");
            sb.Append("\"" + aValue + "\"");
            sb.Append("  !=  B: ");
            sb.Append("\"" + bValue + "\"");
         }


         // Show only a not in b:
         sb.Append("\n\tOnly in A: " + aOnly.Count.ToString());
         foreach (int i in aOnly)
         {
            settingsMapA.Get(i, out string aValue);
            sb.Append("\n\t\t");
            sb.Append(i.ToString());
            sb.Append(": ");
            sb.Append(DataNamesMap.DataName(i));
            sb.Append(": A: ");
            sb.Append("\"" + aValue + "\"");
         }


         // Show only b not in a:
         sb.Append("\n\tOnly in B: " + bOnly.Count.ToString());
         foreach (int i in bOnly)
         {
            settingsMapB.Get(i, out string bValue);
            sb.Append("\n\t\t");
            sb.Append(i.ToString());
            sb.Append(": ");
            sb.Append(DataNamesMap.DataName(i));
            sb.Append(": B: ");
            sb.Append("\"" + bValue + "\"");
         }

         // Show only the same ones
         sb.Append("\n\tSame in both: " + same.Count.ToString());
         return sb.ToString();
      }


   }
}
