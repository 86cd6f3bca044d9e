/*
 * Exposes a print ticket's read and write streams and a change notification.
 */
using System.IO;

namespace ObvoVio.PrintTicket
{
    public interface IPrintTicketStreamProvider
    {
        Stream GetReadStream();
        Stream GetWriteStream();
        void NotifyXmlChanged();
    }

}
