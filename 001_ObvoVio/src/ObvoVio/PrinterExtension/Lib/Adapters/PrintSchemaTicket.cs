/*
 * Wraps a COM print ticket: features are looked up by keyword name or by name and namespace (the
 * keywords namespace when none is given), validate and commit come back as operations, and the
 * ticket's XML is read and replaced through streams.
 */
using System.IO;
using ObvoVio.PrinterExtension.Lib.Types;
using ComPrintSchemaTicket = PrinterExtensionLib.IPrintSchemaTicket;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    public class PrintSchemaTicket : IPrintSchemaTicket
    {
        /// <summary>
        /// This field is internal so that CommitAsync can pass another ticket's raw COM object back
        /// to COM.
        /// </summary>
        internal readonly ComPrintSchemaTicket InteropTicket;

        public PrintSchemaTicket(ComPrintSchemaTicket ticket)
        {
            InteropTicket = ticket;
        }

        /// <summary>
        /// The lookups give null when the ticket has no such feature. The single-argument
        /// GetFeature uses the keywords namespace.
        /// </summary>
        public IPrintSchemaFeature GetFeatureByKeyName(string featureName)
        {
            return PrintSchemaFeature.Create(InteropTicket.GetFeatureByKeyName(featureName));
        }

        public IPrintSchemaFeature GetFeature(string featureName)
        {
            return GetFeature(featureName, PrintSchemaConstants.KeywordsNamespaceUri);
        }

        public IPrintSchemaFeature GetFeature(string featureName, string xmlNamespace)
        {
            return PrintSchemaFeature.Create(InteropTicket.GetFeature(featureName, xmlNamespace));
        }

        /// <summary>
        /// The returned wrapper is already subscribed to Completed. The caller attaches its handler
        /// and then calls Start.
        /// </summary>
        public IPrintSchemaAsyncOperation ValidateAsync()
        {
            InteropTicket.ValidateAsync(out PrinterExtensionLib.PrintSchemaAsyncOperation operation);
            return new PrintSchemaAsyncOperation(operation);
        }

        public IPrintSchemaAsyncOperation CommitAsync(IPrintSchemaTicket printTicketCommit)
        {
            // The ticket to commit must be a PrintSchemaTicket from these adapters; any other
            // implementation fails the cast.
            InteropTicket.CommitAsync(((PrintSchemaTicket)printTicketCommit).InteropTicket, out PrinterExtensionLib.PrintSchemaAsyncOperation operation);
            return new PrintSchemaAsyncOperation(operation);
        }

        public void NotifyXmlChanged()
        {
            InteropTicket.NotifyXmlChanged();
        }

        /// <summary>
        /// Each call wraps a fresh COM capabilities object, so repeated calls give separate
        /// wrappers.
        /// </summary>
        public IPrintSchemaCapabilities GetCapabilities()
        {
            return new PrintSchemaCapabilities(InteropTicket.GetCapabilities());
        }

        public uint JobCopiesAllDocuments
        {
            get { return InteropTicket.JobCopiesAllDocuments; }
            // The setter writes straight to the COM ticket, with no check against the
            // capabilities' copy range.
            set { InteropTicket.JobCopiesAllDocuments = value; }
        }

        public Stream GetReadStream()
        {
            return ComStreams.ReadXml(InteropTicket.XmlNode);
        }

        /// <summary>
        /// The bytes written are decoded with byte-order-mark detection (UTF-8 if there is none)
        /// and loaded into the ticket's XML only when the stream is disposed.
        /// </summary>
        public Stream GetWriteStream()
        {
            return ComStreams.WriteXml(InteropTicket.XmlNode);
        }
    }
}
