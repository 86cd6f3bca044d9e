/*
 * The outcome of a validate or commit operation: the HRESULT the print system reported and the
 * ticket it handed back.
 */
using System;

namespace ObvoVio.PrinterExtension.Lib.Types
{
    public class PrintSchemaAsyncOperationEventArgs : EventArgs
    {
        public PrintSchemaAsyncOperationEventArgs(int statusHResult, IPrintSchemaTicket ticket)
        {
            StatusHResult = statusHResult;
            Ticket = ticket;
        }

        public int StatusHResult { get; private set; }

        public IPrintSchemaTicket Ticket { get; private set; }
    }
}
