/*
 * Reformats an XML string into indented text by scanning characters rather than parsing.
 * PrettyXmlString starts a new indented line before each opening tag and tracks nesting depth from
 * opening, closing and self-closing tags. It drops newlines, carriage returns and tabs, appends a
 * count footer, then decodes entities through RemoveXmlExcapedCharacters. The Stream overload
 * first reads the whole stream through StreamToString, which rewinds it and closes it.
 * AddXmlExcapedCharacters applies the opposite replacements.
 */
using System;
using System.IO;
using System.Text;

namespace Milatec.Xml
{
    class NamespaceDoc
    {
    }
    public static class MilatecXml
    {
        public static string PrettyXmlString(string InStr, string indent = "\t")
        {
            var Length = InStr.Length;
            // Two padding spaces keep chars[i + 1] in range at the last real character, while the
            // loop still stops at the original length; for "<a/>" (Length 4), the lookahead at i =
            // 3 reads a pad space.
            InStr = InStr + "  ";
            // Capacity is only a guess for the added newlines and indentation; the builder grows
            // if it is exceeded.
            var outLength = Length * 2;
            var oStr = new StringBuilder(outLength);
            var indentCounter = 0;
            var newLinesAdded = 0;
            // True while the latest opening tag has started its own line, so a closing tag that
            // follows stays on that line: "<a>x</a>" becomes "\n<a>x</a>".
            var newLinesInserted = false;
            var chars = InStr.ToCharArray();
            for (var i = 0; i < Length; i++)
            {
                var c = chars[i];
                var c1 = chars[i + 1];
                if (c == '<')
                {
                    if (c1 == '/')
                    {
                        indentCounter--;
                        if (!newLinesInserted)
                        {
                            oStr.Append("\n");
                            ++newLinesAdded;
                            for (int j = 0; j < indentCounter; j++)
                                oStr.Append(indent);
                        }
                        newLinesInserted = false;
                        oStr.Append("</");
                        // Skips the '/' that was already written as part of "</".
                        ++i;
                    }
                    else
                    {
                        oStr.Append("\n");
                        ++newLinesAdded;
                        newLinesInserted = true;
                        for (int j = 0; j < indentCounter; j++)
                            oStr.Append(indent);
                        oStr.Append("<");
                        // Declarations, comments and DOCTYPE have no closing tag.
                        if (c1 != '?' && c1 != '!')
                            ++indentCounter;
                    }
                }
                else if (c == '/' && c1 == '>')
                {
                    // Undoes the increment made at this element's '<', and clears newLinesInserted
                    // so the parent's closing tag gets its own line.
                    --indentCounter;
                    oStr.Append("/>");
                    ++i;

                    newLinesInserted = false;
                }
                else if (c != '\n' && c != '\r' && c != '\t')
                    oStr.Append(c);
            }



            // The footer is added only when at least one line break was emitted, and reports the
            // input length before padding.
            if (newLinesAdded > 0)
                oStr.AppendFormat("\n<Line Count: {0}, Character Count: {1}------------------/>", newLinesAdded, Length);

            // Decoding comes after the scan, so an escaped "&lt;" in text is never taken for a
            // tag.
            return RemoveXmlExcapedCharacters(oStr.ToString());
        }
        public static string StreamToString(Stream ReadStream)
        {
            if (ReadStream == null) return "";

            // Rewinds first because the caller may already have written or read the stream.
            ReadStream.Seek(0L, SeekOrigin.Begin);  // important !!
            StreamReader Reader = new StreamReader(ReadStream, true);
            string ReadText = Reader.ReadToEnd();
            // Closes the caller's stream, so it cannot be read again afterwards.
            ReadStream.Close();


            return ReadText;
        }
        public static string PrettyXmlString(Stream ReadStream)
        {
            if (ReadStream == null)
                return "";

            return PrettyXmlString(StreamToString(ReadStream));
        }

        /// <summary>
        /// This is required method by an XML String
        /// </summary>
        /// <param name="xmlstring"></param>
        /// <returns></returns>
        public static string RemoveXmlExcapedCharacters(string xmlstring)
        {
            xmlstring = xmlstring.Replace("&lt;", "<");
            xmlstring = xmlstring.Replace("&gt;", ">");
            xmlstring = xmlstring.Replace("&quot;", "\"");
            xmlstring = xmlstring.Replace("&apos;", "'");
            // Last, so that "&amp;lt;" becomes "&lt;" and not "<".
            xmlstring = xmlstring.Replace("&amp;", "&");
            return xmlstring;
        }

        /// <summary>
        /// This method should never be necessary since .NET wraps these characters automatically while parsing input
        /// </summary>
        /// <param name="xmlstring"></param>
        /// <returns></returns>
        public static string AddXmlExcapedCharacters(string xmlstring)
        {
            // Ampersands are escaped first so that the entities added below are not escaped again.
            xmlstring = xmlstring.Replace("&", "&amp;");
            xmlstring = xmlstring.Replace("<", "&lt;");
            xmlstring = xmlstring.Replace(">", "&gt;");
            xmlstring = xmlstring.Replace("\"", "&quot;");
            xmlstring = xmlstring.Replace("'", "&apos;");
            return xmlstring;
        }
    }
}
