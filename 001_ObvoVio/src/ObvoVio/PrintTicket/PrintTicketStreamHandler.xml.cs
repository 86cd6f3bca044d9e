/*
 * Reads and edits a print ticket kept as XML behind an IPrintTicketStreamProvider, which
 * Initialize stores in a static property. Every getter and setter reloads the whole document
 * through GetRootElement and lets PrintTicketSchemaElementHandler find or change the element.
 * Setters write the full document back with SaveRootElement, which then calls NotifyXmlChanged;
 * the NOCHANGE variants write without that notification. Read failures become a null root, so
 * callers get "", false, null or a "No PrintTicket" message instead of an exception. The
 * DevmodeSnapshot text is decoded from base64 into a DEVMODE structure, and SchemaItemsToString
 * lists ticket and DEVMODE values side by side.
 */
#pragma warning disable IDE0010 // Add missing cases to switch statement
namespace ObvoVio.PrintTicket
{
    using ObvoVio.Devmode;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Media;
    using System.Xml.Linq;

    public static class PrintTicketStreamHandler
    {
        public static void Initialize(IPrintTicketStreamProvider printTicketStreamProvider)
        {
            PrintTicketStreamProvider = printTicketStreamProvider;
        }

        /// <summary>
        /// Null until Initialize runs; while it is null, reads return their empty result and saves
        /// return false.
        /// </summary>
        public static IPrintTicketStreamProvider? PrintTicketStreamProvider { get; private set; } = null;

        /// <summary>XML text of entire print schema Printticket, for debugging or printing to file
        /// May be multiple lines and contain XML tags </summary>
        public static string PrintTicketStringNoDevmode
        {
            get
            {
                XElement? rootElement = GetRootElement();
                if (rootElement == null)
                {
                    return "No PrintTicket";
                }
                // Find the DevmodeSnapshot element and replace its contents, to file
                XElement? dss = PrintTicketSchemaElementHandler.GetElement(rootElement, "DevmodeSnapshot", null, true);
                if (dss != null)
                {
                    dss.Value = "Devmode SnapShot binary data has been removed from here to conserve space";
                }
                return rootElement.ToString();
            }
        }

        /// <summary>devmode structure between base64 pairs</summary>
        private static string DevModeString
        {
            get
            {
                XElement? rootElement = GetRootElement();
                if (rootElement == null)
                {
                    return "";
                }
                XElement? element = PrintTicketSchemaElementHandler.GetElement(rootElement, "DevmodeSnapshot", null, true);
                if (element == null)
                {
                    return "";
                }
                return element.Value;
            }
            set
            {
                XElement? rootElement = GetRootElement();
                if (rootElement == null)
                {
                    return;
                }
                XElement? element = PrintTicketSchemaElementHandler.GetElement(rootElement, "DevmodeSnapshot", null, true);
                if (element == null)
                {
                    return;
                }
                // Only the snapshot text changes, but the whole document is written back and
                // listeners are notified.
                element.Value = value;
                SaveRootElement(ref rootElement);
            }
        }

        /// <summary>Devmode structure object created from xml</summary>
        public static DEVMODE? DevMode
        {
            get
            {
                string devModeString = DevModeString;
                if (string.IsNullOrWhiteSpace(devModeString))
                {
                    return null;
                }

                // Text that is not valid base64 makes FromBase64String throw FormatException, and
                // this getter does not catch it.
                byte[] buffer = System.Convert.FromBase64String(devModeString);
                // The bytes are copied into unmanaged memory because Marshal.PtrToStructure reads
                // from a pointer; the memory is freed once the structure has been copied out.
                IntPtr ptrStruct = Marshal.AllocHGlobal(buffer.Length);
                Marshal.Copy(buffer, 0, ptrStruct, buffer.Length);
                DEVMODE? devmode = (DEVMODE?)Marshal.PtrToStructure(ptrStruct, typeof(DEVMODE));
                Marshal.FreeHGlobal(ptrStruct);
                return devmode;
            }
        }

        /// <summary>Format out the Devmode structure</summary>
        public static string DevModeToString()
        {
            DEVMODE? devmode = DevMode;
            if (devmode == null)
            {
                return "Devmode is not available";
            }

            return devmode.ToString();
        }

        /// <summary>Format a single element as actual SI units</summary>
        private static string Size(string microns)
        {
            // Ticket sizes arrive as strings in microns; an empty string means the parameter was
            // absent.
            if (string.IsNullOrEmpty(microns))
            {
                return "missing";
            }
            int mms;
            try
            {
                mms = System.Convert.ToInt32(microns);
            }
            catch
            {
                // Non-numeric text is shown as given, in quotes and followed by microns.
                return "\"" + microns + "microns\"";
            }

            return DEVMODE.SizeString(mms);
        }

        /// <summary>Format the Devmode element, tenths of mm</summary>
        private static string Size(Int16 tenthsOfmm)
        {
            // DEVMODE stores tenths of a millimetre, and one tenth is 100 microns, so 2159 becomes
            // 215900. The cast to UInt16 reads a negative value as its unsigned bit pattern, so -1
            // becomes 65535 before scaling.
            int mms = ((UInt16)tenthsOfmm) * 100;
            return DEVMODE.SizeString(mms);
        }

        public static string SchemaItemsToString()
        {
            XElement? rootElement = GetRootElement();
            if (rootElement == null)
            {
                return "No PrintTicket";
            }

            StringBuilder sb = new StringBuilder();

            // Get Printticket values
            string printticketCopies = GetParametertValue("JobCopiesAllDocuments");
            string printticketCollateKeyName = GetSelectedOptionName("DocumentCollate");
            string printticketColorKeyName = GetSelectedOptionName("PageOutputColor");
            string printticketOrientationKeyName = GetSelectedOptionName("PageOrientation");
            string printticketMediaKeyName = GetSelectedOptionName("PageMediaSize");
            string printticketMediaOptionNamespace = GetSelectedOptionNamespace("PageMediaSize");

            string printticketWidthConfig = GetParametertValue ("MediaSizeWidth");
            string printticketHeightConfig = GetParametertValue("MediaSizeHeight");
            string printticketWidthBase = GetParametertValue("PageMediaSizePSWidth");
            string printticketHeightBase = GetParametertValue("PageMediaSizePSHeight");
            string printticketWidthOffset = GetParametertValue("PageMediaSizePSWidthOffset");
            string printticketHeightOffset = GetParametertValue("PageMediaSizePSHeightOffset");
            string printticketOrientationBase = GetParametertValue("PageMediaSizePSOrientation");

            // Get dervived values
            // DEVMODE values are signed short in tenths of a mm
            // Printticket values are unsigned string in microns
            // Get Devmode values
            DEVMODE? devmode = DevMode;

            sb.AppendFormat($"PrintTicket Schema Items:");
            if (devmode == null)
            {
                sb.Append("  No devmode available");
            }
            else
            {
                sb.Append("  (\"dm...\" items are from devmode)");
            }

            sb.AppendFormat($"\n\tCopies:");
            sb.AppendFormat("\n\t\tJobCopiesAllDocuments: {0}", printticketCopies);
            if (devmode != null) { sb.AppendFormat("\n\t\tdmCopies: {0}", devmode.dmCopies.ToString()); }

            sb.AppendFormat($"\n\tCollation:");
            sb.AppendFormat("\n\t\tDocumentCollate: {0}", printticketCollateKeyName);
            // Any positive dmCollate is reported as true.
            if (devmode != null) { sb.AppendFormat("\n\t\tdmCollate: {0}  {1}", devmode.dmCollate.ToString(), ((devmode.dmCollate > 0)?"true":"false")); }

            sb.AppendFormat($"\n\tColor:");
            sb.AppendFormat("\n\t\tPageOutputColor: {0}", printticketColorKeyName);
            // dmColor 2 is labelled Color, 1 Monochrome, and any other code ???.
            if (devmode != null) { sb.AppendFormat("\n\t\tdmColor: {0}  {1}", devmode.dmColor.ToString(), (devmode.dmColor == 2 ? "Color" : (devmode.dmColor == 1 ? "Monochrome" : "???"))); }

            sb.AppendFormat($"\n\tMedia Size");
            sb.AppendFormat("\n\t\tPageMediaSize: \"{0}:{1}\"", printticketMediaOptionNamespace, printticketMediaKeyName);
            if (devmode != null) 
            { 
                sb.AppendFormat("\n\t\tdmFormName: \"{0}\"", devmode.dmFormName);
                sb.AppendFormat("\n\t\tdmPaperSize: {0}", devmode.dmPaperSize.ToString()); 
            }

            sb.AppendFormat($"\n\tOrientation:");
            sb.AppendFormat("\n\t\tPageOrientation: {0}", printticketOrientationKeyName);
            if (devmode != null) 
            {
                string portrait = (devmode.dmOrientation == 1) ? "Portrait" : ((devmode.dmOrientation == 2) ? "Landscape" : "???");
                sb.AppendFormat("\n\t\tdmOrientation: {0}  {1}", devmode.dmOrientation, portrait); 
            }
            // This line sits outside the devmode check, so PageMediaSizePSOrientation is listed
            // even when no DEVMODE is available.
            sb.AppendFormat($"\n\t\tPageMediaSizePSOrientation: " + (string.IsNullOrWhiteSpace(printticketOrientationBase) ? "missing" : printticketOrientationBase));

            sb.AppendFormat($"\n\tWidth:");
            // Every width and height value goes through Size, so ticket microns and DEVMODE tenths
            // of a millimetre are shown in the same unit.
            sb.AppendFormat("\n\t\tMediaSizeWidth: {0}", Size(printticketWidthConfig));
            if (devmode != null) { sb.AppendFormat("\n\t\tdmPaperWidth: {0}", Size(devmode.dmPaperWidth)); }
            sb.AppendFormat("\n\t\tPageMediaSizePSWidth: {0}", Size(printticketWidthBase));
            sb.AppendFormat("\n\t\tPageMediaSizePSWidthOffset: {0}", Size(printticketWidthOffset));

            sb.AppendFormat($"\n\tHeight:");
            sb.AppendFormat("\n\t\tMediaSizeHeight: {0}", Size(printticketHeightConfig));
            if (devmode != null) { sb.AppendFormat("\n\t\tdmPaperLength: {0}", Size(devmode.dmPaperLength)); }
            sb.AppendFormat("\n\t\tPageMediaSizePSHeight: {0}", Size(printticketHeightBase));
            sb.AppendFormat("\n\t\tPageMediaSizePSHeightOffset: {0}", Size(printticketHeightOffset));

            return sb.ToString();
        }

        /// <summary>
        /// Any exception, whether from the provider, the stream or malformed XML, is caught and
        /// yields null; the read stream is disposed as soon as the document is loaded.
        /// </summary>
        private static XElement? GetRootElement()
        {
            XElement? rootElement = null;
            try
            {
                if (PrintTicketStreamProvider == null)
                {
                    return null;
                }
                using (Stream readPrintTicketStream = PrintTicketStreamProvider.GetReadStream())
                {
                    rootElement = XElement.Load(readPrintTicketStream);
                }
            }
            catch(Exception e)
            {
                // Do nothing
            }
            return rootElement;
        }

        /// <summary>Returns false when the ticket could not be written.</summary>
        public static bool SaveRootElement(ref XElement? rootElement)
        {
            if (rootElement == null)
            {
                return false;
            }
            try
            {
                if (PrintTicketStreamProvider == null)
                {
                    return false;
                }
                // NotifyXmlChanged runs only after the write stream has been disposed without
                // error.
                using (Stream writePrintTicketStream = PrintTicketStreamProvider.GetWriteStream())
                {
                    rootElement.Save(writePrintTicketStream);
                }
                PrintTicketStreamProvider.NotifyXmlChanged();
                return true;
            }
            catch(Exception e)
            {
                // An exception while writing or notifying is turned into false.
                return false;
            }
        }

        /// <summary>Returns false when the ticket could not be written.</summary>
        public static bool SaveRootElementNOCHANGE(ref XElement? rootElement)
        {
            if (rootElement == null)
            {
                return false;
            }
            try
            {
                if (PrintTicketStreamProvider == null)
                {
                    return false;
                }
                // Writes in the same way as SaveRootElement but skips NotifyXmlChanged, so
                // listeners are not told that the ticket changed.
                using (Stream writePrintTicketStream = PrintTicketStreamProvider.GetWriteStream())
                {
                    rootElement.Save(writePrintTicketStream);
                }
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }


        #region ParameterInit

        /// <summary>Get one "ParameterInit" value from the MS namespace only.
        /// Used for common values like Copies, height, and width </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        public static string GetParametertValue(string parameterName)
        {
            XElement? rootElement = GetRootElement();
            if (rootElement == null)
            {
                return "";
            }

            // Returns an empty string when the ticket cannot be read.
            return PrintTicketSchemaElementHandler.GetParametertValue(rootElement, parameterName);
        }

        /// <summary>Set one "ParameterInit" value from the MS namespace only.
        /// Used for common values like Copies, height, and width </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        public static bool SetParameterValue(string parameterName, object value)
        {
            XElement? rootElement = GetRootElement();
            if (rootElement == null)
            {
                return false;
            }

            // The document is saved only when the handler reports that the parameter was set, and
            // a failed save also returns false.
            bool success = PrintTicketSchemaElementHandler.SetParameterInitValue(rootElement, parameterName, value);
            if (success)
            {
                success = SaveRootElement(ref rootElement);
            }

            return success;
        }
        #endregion

        #region Options

        /// <summary>Get the Schema defined feature selected option keyname
        /// There are about 190 schema options</summary>
        public static string GetSelectedOptionName(string featureName)
        {
            // Each option read reloads the ticket, so it reflects the last saved document.
            XElement? rootElement = GetRootElement();
            if (rootElement == null)
            {
                return "";
            }
            return PrintTicketSchemaElementHandler.GetOptionName(rootElement, featureName);
        }

        /// <summary>
        /// The namespace is shown in front of the media size name in SchemaItemsToString.
        /// </summary>
        public static string GetSelectedOptionNamespace(string featureName)
        {
            XElement? rootElement = GetRootElement();
            if (rootElement == null)
            {
                 return "";
            }

            return PrintTicketSchemaElementHandler.GetOptionNamespace(rootElement, featureName);
        }

        /// <summary>Changes the schema defined selected option keyname</summary>
        public static bool SetSelectedOptionName(string featureName, string newOptionName, string prefix = "psk")
        {
            XElement? rootElement = GetRootElement();
            if (rootElement == null)
            {
                return false;
            }
            // The ticket is saved only when the handler reports success, so a failed change leaves
            // the stored document untouched.
            bool success = PrintTicketSchemaElementHandler.SetOptionName(rootElement, featureName, newOptionName, prefix);
            if (success)
            {
                success = SaveRootElement(ref rootElement);
            }
            return success;
        }

        public static bool SetSelectedOptionNameNOCHANGE(string featureName, string newOptionName, string prefix = "psk")
        {
            XElement? rootElement = GetRootElement();
            if (rootElement == null)
            {
                return false;
            }
            bool success = PrintTicketSchemaElementHandler.SetOptionName(rootElement, featureName, newOptionName, prefix);
            if (success)
            {
                // Saves without notifying listeners.
                success = SaveRootElementNOCHANGE(ref rootElement);
            }
            return success;
        }

        #endregion

        /// <summary>
        /// Sorts the ParameterInit elements
        /// Probably not needed but maybe driver is sensitive to the order of elements
        /// </summary>
        public static void SortInitElements()
        {
            // Any exception ends the sort silently; nothing is saved unless every step before
            // SaveRootElement succeeds.
            try
            {
                XElement? rootElement = GetRootElement();
                if (rootElement == null)
                {
                    return;
                }

                List<XElement> initElements = new List<XElement>();
                foreach (XElement element in rootElement.Elements())
                {
                    // Only direct children of the root are checked. The name is compared as text,
                    // which includes any namespace in braces, so only its ending matters.
                    if (element.Name.ToString().EndsWith("ParameterInit"))
                    {
                        XAttribute? nameAttribute = element.Attribute("name");
                        if ((nameAttribute != null) && (nameAttribute.Value.StartsWith("ns000")))
                        {
                            initElements.Add(element);
                        }
                    }
                }

                // Elements are collected first and removed afterwards, so the tree does not change
                // while Elements() is being enumerated.
                foreach (XElement element in initElements)
                {
                    element.Remove();
                }

                XElementComparer XElementComparer = new XElementComparer();
                initElements.Sort(XElementComparer);
                foreach (XElement element in initElements)
                {
                    // Add appends, so the sorted parameters end up after every other child of the
                    // root.
                    rootElement.Add(element);
                }

                SaveRootElement(ref rootElement);
            }
            catch (Exception e)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Orders elements by their name attribute: first by the text prefix, then by a trailing
        /// number compared as a number, so x9 comes before x10, which plain string order would
        /// reverse.
        /// </summary>
        private class XElementComparer : IComparer<XElement>
        {
            /// <summary>breaks a string such as "abc234" into "abc" and 234</summary>
            /// <param name="str"></param>
            /// <param name="prefix"></param>
            /// <param name="finalInteger"></param>
            private void SplitString(string str, out string prefix, out int finalInteger)
            {
                // Example: "abc234" gives "abc" and 234, "abc" gives "abc" and -1, and a name made
                // only of digits gives an empty prefix.
                char[] chararray = str.ToCharArray();
                List<char> prefixList = new List<char>();
                List<char> digitList = new List<char>();
                int length = str.Length;
                int i = length - 1;
                // copy in the digits
                while (i >= 0)
                {
                    if (Char.IsDigit(chararray[i]))
                    {
                        digitList.Insert(0, chararray[i]);
                        i--;
                    }
                    else
                    {
                        break;
                    }
                }

                // Everything left of the trailing digits goes into the prefix, including earlier
                // digits, so "a1b2" gives "a1b" and 2.
                while (i >= 0)
                {
                    {
                        prefixList.Insert(0, chararray[i]);
                        i--;
                    }
                }

                char[] prefixChars = new char[prefixList.Count];
                for (i = 0; i < prefixList.Count; ++i)
                {
                    prefixChars[i] = prefixList[i];
                }
                prefix = new string(prefixChars);

                char[] digitChars = new char[digitList.Count];
                for (i = 0; i < digitList.Count; ++i)
                {
                    digitChars[i] = digitList[i];
                }
                string digitstr = new string(digitChars);

                try
                {
                    // With no digits, or digits too large for an int, Convert throws, and the
                    // number becomes -1.
                    finalInteger = Convert.ToInt32(digitstr);
                }
                catch
                {
                    finalInteger = -1;
                }
            }

            public int Compare(XElement? ElementX, XElement? ElementY)
            {
                string? StringX = null;
                string? StringY = null;

                XAttribute? attrX = (ElementX != null)?ElementX.Attribute("name"):null;
                XAttribute? attrY = (ElementY != null) ? ElementY.Attribute("name") : null;

                if (attrX != null) { StringX = attrX.Value; }
                if (attrY != null) { StringY = attrY.Value; }

                // A missing element or name attribute sorts before any named one.
                if (StringX == null)
                {
                    if (StringY == null)
                    {
                        return 0;
                    }
                    else
                    { 
                        return -1; 
                    }
                }
                else
                {
                    if (StringY == null)
                    {
                        return 1;
                    }
                }

                int IntX;
                SplitString(StringX, out StringX, out IntX);
                int IntY;
                SplitString(StringY, out StringY, out IntY);

                // string.CompareTo uses the current culture rather than ordinal order.
                int p = StringX.CompareTo(StringY);
                if (p == 0)
                {
                    if (IntX == IntY)
                    {
                        p = 0;
                    }
                    else
                    {
                        // Numbers are compared only when the prefixes are equal.
                        p = (IntX > IntY) ? 1 : -1;
                    }
                }
                return p;
            }
        }
    }
}
#pragma warning restore IDE0010 // Add missing cases to switch statement
