/*
 * Turns a print ticket string into one in-memory stream that callers of the provider interface
 * both read and rewrite, and can turn it back into text. Both accessors return the same object
 * rewound to the start, so reads see earlier writes. Dispose releases the stream.
 */
using System;
using System.IO;
using System.Text;

namespace ObvoVio.PrintTicket
{
    internal class PrintTicketStreamProviderFromString : IPrintTicketStreamProvider, IDisposable
    {
        public PerpetualMemoryStream PrintTicketStream;

        public PrintTicketStreamProviderFromString(string printTicketString)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(printTicketString);
                Stream stream = new MemoryStream(bytes);
                long length = stream.Length;
                // The capacity is twice the UTF-8 byte count, so a 100-byte ticket reserves 200
                // bytes and leaves room for a longer rewrite.
                this.PrintTicketStream = new PerpetualMemoryStream((int)(length * 2L));
                stream.CopyTo(this.PrintTicketStream);
                stream.Close();
            }
            catch (Exception ex)
            {
            }
        }

        Stream IPrintTicketStreamProvider.GetReadStream()
        {
            this.PrintTicketStream.Seek(0L, SeekOrigin.Begin);
            return this.PrintTicketStream;
        }

        Stream IPrintTicketStreamProvider.GetWriteStream()
        {
            // This is the same object that GetReadStream returns, so writes overwrite the ticket's
            // bytes from the start onward.
            this.PrintTicketStream.Seek(0L, SeekOrigin.Begin);
            return this.PrintTicketStream;
        }

        void IPrintTicketStreamProvider.NotifyXmlChanged()
        {
        }

        public string GetPrintTicketString()
        {
            if (this.PrintTicketStream == null)
                return "";
            this.PrintTicketStream.Seek(0L, SeekOrigin.Begin);
            // The reader is not disposed, because disposing a StreamReader also closes the stream
            // it wraps.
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
            // With the field cleared, a second Dispose does nothing and GetPrintTicketString
            // returns an empty string.
            this.PrintTicketStream = null;
        }
    }
}
