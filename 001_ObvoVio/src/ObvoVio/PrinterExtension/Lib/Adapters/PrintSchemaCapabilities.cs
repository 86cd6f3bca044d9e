/*
 * Wraps the COM print capabilities of a ticket: its features, the options of a feature, the option
 * the ticket selects, the copy range, the imageable size and the XML itself.
 */
using System.Collections.Generic;
using System.IO;
using ObvoVio.PrinterExtension.Lib.Types;
using ComPrintSchemaCapabilities = PrinterExtensionLib.IPrintSchemaCapabilities;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    public class PrintSchemaCapabilities : IPrintSchemaCapabilities
    {
        /// <summary>
        /// Every member forwards to this COM object and reads it afresh; nothing is cached.
        /// </summary>
        private readonly ComPrintSchemaCapabilities _capabilities;

        public PrintSchemaCapabilities(ComPrintSchemaCapabilities capabilities)
        {
            _capabilities = capabilities;
        }

        /// <summary>
        /// GetFeatureByKeyName takes a single keyword, while GetFeature takes a name and a
        /// namespace. Both give null when the capabilities have no such feature.
        /// </summary>
        public IPrintSchemaFeature GetFeatureByKeyName(string keyName)
        {
            return PrintSchemaFeature.Create(_capabilities.GetFeatureByKeyName(keyName));
        }

        public IPrintSchemaFeature GetFeature(string featureName)
        {
            return GetFeature(featureName, PrintSchemaConstants.KeywordsNamespaceUri);
        }

        public IPrintSchemaFeature GetFeature(string featureName, string xmlNamespace)
        {
            return PrintSchemaFeature.Create(_capabilities.GetFeature(featureName, xmlNamespace));
        }

        /// <summary>
        /// A missing imageable size comes back as null rather than as a wrapper around null.
        /// </summary>
        public IPrintSchemaPageImageableSize PageImageableSize
        {
            get
            {
                PrinterExtensionLib.IPrintSchemaPageImageableSize size = _capabilities.PageImageableSize;
                return size == null ? null : new PrintSchemaPageImageableSize(size);
            }
        }

        /// <summary>
        /// These two values are the bounds a caller can check before setting a ticket's
        /// JobCopiesAllDocuments.
        /// </summary>
        public uint JobCopiesAllDocumentsMaxValue
        {
            get { return _capabilities.JobCopiesAllDocumentsMaxValue; }
        }

        public uint JobCopiesAllDocumentsMinValue
        {
            get { return _capabilities.JobCopiesAllDocumentsMinValue; }
        }

        /// <summary>
        /// The feature must be a PrintSchemaFeature from these adapters, because its InteropFeature
        /// is what COM receives; any other implementation fails the cast.
        /// </summary>
        public IPrintSchemaOption GetSelectedOptionInPrintTicket(IPrintSchemaFeature feature)
        {
            return PrintSchemaOption.Create(_capabilities.GetSelectedOptionInPrintTicket(((PrintSchemaFeature)feature).InteropFeature));
        }

        /// <summary>
        /// This is an iterator, so the COM GetOptions call happens on the first MoveNext, not when
        /// the method is called. Options are taken by index from 0 to Count - 1.
        /// </summary>
        public IEnumerable<IPrintSchemaOption> GetOptions(IPrintSchemaFeature feature)
        {
            PrinterExtensionLib.IPrintSchemaOptionCollection options = _capabilities.GetOptions(((PrintSchemaFeature)feature).InteropFeature);
            for (uint i = 0; i < options.Count; i++)
                yield return PrintSchemaOption.Create(options.GetAt(i));
        }

        /// <summary>
        /// The read stream holds the XML text as UTF-8, captured at the time of the call; later
        /// changes to the document do not reach it.
        /// </summary>
        public Stream GetReadStream()
        {
            return ComStreams.ReadXml(_capabilities.XmlNode);
        }

        /// <summary>
        /// Nothing reaches the COM document until the returned stream is disposed; then the whole
        /// text is loaded into it at once.
        /// </summary>
        public Stream GetWriteStream()
        {
            return ComStreams.WriteXml(_capabilities.XmlNode);
        }
    }
}
