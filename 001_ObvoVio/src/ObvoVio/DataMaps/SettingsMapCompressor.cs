using System;
using System.Linq;
using System.Windows;
using System.Text;

namespace ObvoVio.DataMaps
{
    public static class SettingsMapCompressor
    {
        // --------------------------------------------------------------------------------
        
        private static string AddDelimiterDoublingToValueTokens(string str)
        {
            // Doubling occurences of '|' delimiter in token value text

            str = str.Replace("|", "||");
            return str;
        }

        private static string RemoveDelimiterDoublingFromValueTokens(ref string[] tokens, ref int index)
        {
            // Halving occurences of '||' string in token value text back to single '|' delimiters.
            // Each consecutive set of two discrete tokens separated by an empty token represents a
            // single value string that was captured by the split function when it saw '||' in the string.
            // Since multiple consecutive tokens may be separated by '||' in the input string,
            // loop and concatenate all tokens that are separated by an empty token

            int count = tokens.Length;
            if (index >= count)
            {
                return "";
            }

            string valueString = tokens[index];
            while (true)
            {
                if ((index + 2) >= count)
                {
                    break;
                }
                if (!String.IsNullOrWhiteSpace(tokens[index + 1]))
                {
                    break;
                }

                valueString += "|" + tokens[index + 2];
                index += 2;
            }
            
            return valueString;
        }

        private static readonly SettingsCompressionMap CompressionMap = new SettingsCompressionMap();

        public static string CompressedString(string plainString)
        {
            string compressedString = "";

            if (CompressionMap.GetKeyFromValue(ref compressedString, plainString))
            {
                return compressedString;
            }

            return plainString;
        }

        public static string PlainString(string compressedString)
        {
            string plainString = "";

            if (CompressionMap.GetValueFromKey(compressedString, ref plainString))
            {
                return plainString;
            }

            return compressedString;
        }

        // --------------------------------------------------------------------------------

        private static UInt32 HashString(string text = "", UInt32 previousHash = 23)
        {
            UInt32 hash = previousHash;
            var bytes = System.Text.Encoding.UTF8.GetBytes(text);
            foreach (var b in bytes)
            {
                hash = hash * 31 + b;
            }

            return hash;
        }

        public static bool RetrieveFromString(string settingMapAsString, SettingsMap settingsMap)
        {
            // The returned settingMapAsString string is generated with the SaveToString() method below
            // Format: {hash}|{Name}|{index}|{compressed values}|{index}|{compressed values}|...

            settingsMap.Clear();
            settingsMap.StoredHash = "";

            try
            {
                // split on '|' character but treat '||' as a single '|'

                var tokens = settingMapAsString.Split('|');

                int count = tokens.GetLength(0);
                if (count == 0)
                {
                    return false;
                }

                int index = 0;
                settingsMap.StoredHash = tokens[index++];
                var calculatedHash = HashString();

                // iterate in pairs of {index} to {json value}

                while ((index + 1) < count)
                {
                    var dataToken = tokens[index++];
                    int dataIndex = 0;
                    try
                    {
                        dataIndex = Convert.ToInt32(dataToken);
                    }
                    catch (Exception)
                    {
                    }

                    var dataValue = RemoveDelimiterDoublingFromValueTokens(ref tokens, ref index);
                    index++;

                    // expand the text string back to a full length string if it was compressed

                    if (CompressionMap.KeyExists(dataValue))
                    {
                        // avoid trying to access tokens out of range at the end of the string
                        if ((index < count) && dataValue.Equals(tokens[index]))
                        {
                            index++;
                        }
                        else
                        {
                            // can't find matching stream until it gets expanded

                            dataValue = PlainString(dataValue);
                        }
                    }


                    // generate the hash value as the map stream is read

                    calculatedHash = HashString(dataToken, calculatedHash);
                    calculatedHash = HashString(dataValue, calculatedHash);

                    if (dataIndex >= 0)
                    {
                        settingsMap.Add(dataIndex, dataValue);
                    }
                }

                var hashString = calculatedHash.ToString();
                if (!hashString.Equals(settingsMap.StoredHash))
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        // --------------------------------------------------------------------------------

        public static bool SaveToString(SettingsMap settingsMap, ref string settingMapAsString)
        {
            // Format: {hash}|{Name}|{index}|{compressed values}|{index}|{compressed values}|...
            // e.g.:   128167|Template|0|LaserThin11x17||2 0 1|2 0 1|3|LaserThin11x17||4|a3feda60f921||5|600||6|Normal||8|0|||9||2 0 1|2 0 1|10|<IpAddress>105</IpAddress><DateModified>636410120888330032</DateModified>|||

            settingMapAsString = "";

            if (String.IsNullOrWhiteSpace(settingsMap.Name))
            {
                return false;
            }

            var templateName = settingsMap.Name.Trim();
            if (templateName.Length > 100)
            {
                templateName = templateName.Substring(0, 100);
            }

            settingsMap.Name = templateName;

            UInt32 hash = HashString();

            int minIndex = Int32.MaxValue;
            int maxIndex = Int32.MinValue;

            var sb = new StringBuilder();


            // Find the max and min indicies in the stream

            foreach (var data in settingsMap)
            {
                if (data.Key > maxIndex)
                {
                    maxIndex = data.Key;
                }
                if (data.Key < minIndex)
                {
                    minIndex = data.Key;
                }
            }

            // Ensure the loop below starts at a minimum index of zero and not a negative number

            if (minIndex < 0)
            {
                minIndex = 0;
            }



            for (int index = minIndex; index <= maxIndex; index++)
            {
                foreach (var data in settingsMap)
                {
                    if (data.Key != index)
                    {
                        continue;
                    }

                    // NOTE:
                    // Name property is never compressed.  Test showed (minimally) better compression with split then compress than compress then split,
                    // but a hit to performance saving.  Template names should be short, so no need to compress name.

                    // suffix and compress all tokens with a '|' delimiter

                    var token = data.Key.ToString().Trim();
                    hash = HashString(token, hash);
                    sb.Append(token + "|");

                    token = data.Value.Trim();
                    hash = HashString(token, hash);

                    if (CompressionMap.KeyExists(token))
                    {
                        sb.Append(AddDelimiterDoublingToValueTokens(token) + "|");
                        sb.Append(AddDelimiterDoublingToValueTokens(token) + "|");
                    }
                    else
                    {
                        token = CompressedString(token);
                        sb.Append(AddDelimiterDoublingToValueTokens(token) + "|");
                    }
                }
            }

            settingMapAsString = hash.ToString() + "|" + sb.ToString();
            return true;
        }
    }
}
