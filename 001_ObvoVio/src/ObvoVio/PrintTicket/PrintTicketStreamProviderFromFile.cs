/*
 * Holds a print ticket in memory. It is loaded from a fixed local XML file, or from the built-in
 * default ticket if that file cannot be opened or read. Callers read and rewrite the ticket
 * through one shared stream, which both interface accessors rewind to the start. Changes reach
 * disk only when SaveToFile runs, which creates the folder if needed and overwrites the file.
 * Dispose releases the stream, after which the text reads as empty.
 */
using System;
using System.IO;
using System.Text;

namespace ObvoVio.PrintTicket
{
    internal class PrintTicketStreamProviderFromFile : IPrintTicketStreamProvider, IDisposable
    {
        private const string _Folder = "C:/BelsaVia";
        private const string _filepath = "C:/BelsaVia/LocalPrintTicket.xml";
        public PerpetualMemoryStream PrintTicketStream;

        private static void CreateFolder()
        {
            // CreateDirectory does nothing if the folder already exists, so it can run before
            // every save.
            Directory.CreateDirectory(_Folder);
        }

        public PrintTicketStreamProviderFromFile()
        {
            try
            {
                Stream fileStream = new FileStream(_filepath, FileMode.Open, FileAccess.Read);
                long length = fileStream.Length;
                this.PrintTicketStream = new PerpetualMemoryStream((int)(length * 2L));
                fileStream.CopyTo(this.PrintTicketStream);
                fileStream.Close();
                // Returning here skips the default. Any exception while opening or copying the
                // file falls through to the default ticket below.
                return;
            }
            catch (Exception ex)
            {
            }
            try
            {
                Stream defaultStream = new MemoryStream(Encoding.UTF8.GetBytes(DefaultPrintTicket.Ticket()));
                long length = defaultStream.Length;
                // Uses the same doubling as the file path, so a 3,000-byte default reserves 6,000
                // bytes.
                this.PrintTicketStream = new PerpetualMemoryStream((int)(length * 2L));
                defaultStream.CopyTo(this.PrintTicketStream);
                defaultStream.Close();
            }
            catch (Exception ex)
            {
            }
        }

        public void SaveToFile()
        {
            try
            {
                PrintTicketStreamProviderFromFile.CreateFolder();
                // The folder is created first because FileStream does not create missing
                // directories. FileMode.Create truncates any existing file.
                using (FileStream fileStream = new FileStream(_filepath, FileMode.Create, FileAccess.Write))
                {
                    // CopyTo starts at the current position, so the stream is rewound to write the
                    // whole ticket.
                    this.PrintTicketStream.Seek(0L, SeekOrigin.Begin);
                    this.PrintTicketStream.CopyTo(fileStream);
                    fileStream.Flush();
                }
            }
            catch (Exception ex)
            {
                Milatec.Log.MilatecExceptionHandler.Show(ex);
            }
        }

        Stream IPrintTicketStreamProvider.GetReadStream()
        {
            this.PrintTicketStream.Seek(0L, SeekOrigin.Begin);
            return this.PrintTicketStream;
        }

        Stream IPrintTicketStreamProvider.GetWriteStream()
        {
            this.PrintTicketStream.Seek(0L, SeekOrigin.Begin);
            return this.PrintTicketStream;
        }

        /// <summary>
        /// Nothing is written to disk here. Edits stay in memory until SaveToFile is called.
        /// </summary>
        void IPrintTicketStreamProvider.NotifyXmlChanged()
        {
        }

        public string GetPrintTicketString()
        {
            if (this.PrintTicketStream == null)
                return "";
            this.PrintTicketStream.Seek(0L, SeekOrigin.Begin);
            return new StreamReader(this.PrintTicketStream).ReadToEnd();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || this.PrintTicketStream == null)
                return;
            this.PrintTicketStream.Dispose();
            this.PrintTicketStream = null;
        }
    }
}
