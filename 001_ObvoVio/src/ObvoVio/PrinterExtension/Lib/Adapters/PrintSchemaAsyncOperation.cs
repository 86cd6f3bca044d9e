/*
 * Wraps a COM validate or commit operation. It listens to the operation's Completed event from the
 * start, so a handler attached before Start always hears the result, with the returned ticket
 * wrapped.
 */
using System;
using System.Runtime.InteropServices;
using ObvoVio.PrinterExtension.Lib.Types;
using ComAsyncOperation = PrinterExtensionLib.PrintSchemaAsyncOperation;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    public class PrintSchemaAsyncOperation : IPrintSchemaAsyncOperation
    {
        private readonly ComAsyncOperation _operation;

        public event EventHandler<PrintSchemaAsyncOperationEventArgs> Completed;

        public PrintSchemaAsyncOperation(ComAsyncOperation operation)
        {
            _operation = operation;
            new ComAwareEventInfo(typeof(PrinterExtensionLib.IPrintSchemaAsyncOperationEvent_Event), "Completed")
                .AddEventHandler(_operation, new PrinterExtensionLib.IPrintSchemaAsyncOperationEvent_CompletedEventHandler(OperationCompleted));
        }

        public void Start()
        {
            _operation.Start();
        }

        public void Cancel()
        {
            _operation.Cancel();
        }

        private void OperationCompleted(PrinterExtensionLib.IPrintSchemaTicket ticket, int statusHResult)
        {
            Completed?.Invoke(this, new PrintSchemaAsyncOperationEventArgs(statusHResult, ticket == null ? null : new PrintSchemaTicket(ticket)));
        }
    }
}
