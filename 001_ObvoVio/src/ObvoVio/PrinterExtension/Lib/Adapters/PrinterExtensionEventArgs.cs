/*
 * Adapts COM printer-extension event arguments and a collection of printer contexts to the app's
 * interfaces. PrinterExtensionEventArgs reads event data straight from the COM object and forwards
 * queue, ticket and property access to a PrinterExtensionContext built over that same object.
 * PrinterQueuesEnumeratedEventArgs walks a COM context collection lazily and wraps each entry as
 * it is enumerated.
 */
using System;
using System.Collections.Generic;
using ObvoVio.PrinterExtension.Lib.Types;
using ComQueue = PrinterExtensionLib.IPrinterQueue;
using ComRequest = PrinterExtensionLib.IPrinterExtensionRequest;
using ComTicket = PrinterExtensionLib.IPrintSchemaTicket;
using ComDriverProperties = PrinterExtensionLib.IPrinterPropertyBag;
using ComUserProperties = PrinterExtensionLib.IPrinterPropertyBag;
using IComContext = ObvoVio.PrinterExtension.Lib.Types.IPrinterExtensionContext;
using ComContext = PrinterExtensionLib.IPrinterExtensionContext;
using ComContexts = PrinterExtensionLib.IPrinterExtensionContextCollection;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    public class PrinterExtensionEventArgs : EventArgs, IPrinterExtensionEventArgs
    {
        protected PrinterExtensionLib.IPrinterExtensionEventArgs _eventArgs;
        protected PrinterExtensionContext _context;

        public PrinterExtensionEventArgs(object eventArgs)
        {
            _eventArgs = (PrinterExtensionLib.IPrinterExtensionEventArgs) eventArgs;
            // The same COM object is cast to both interfaces, so it must support both the
            // event-args and the context interface, or construction throws.
            _context = new PrinterExtensionContext(eventArgs);
        }

        public string BidiNotification
        {
            get { return _eventArgs.BidiNotification; }
        }

        public Guid ReasonId
        {
            get {
                return _eventArgs.ReasonId;
                }
        }

        public IPrinterExtensionRequest Request
        {
            get {
                // Each access wraps the current COM request anew; App completes the request
                // through such a fresh wrapper at exit.
                return new PrinterExtensionRequest(_eventArgs.Request);
                }
        }

        public string SourceApplication
        {
            get {
                return _eventArgs.SourceApplication; }
        }

        public Guid DetailedReasonId
        {
            get {
                return _eventArgs.DetailedReasonId; 
                }
        }

        public bool WindowModal
        {
            // The COM value is an integer; any nonzero value counts as modal.
            get { if (_eventArgs.WindowModal == 0) return false;
                return true;
            }
        }

        public IntPtr WindowParent
        {
            get {
                return _eventArgs.WindowParent; 
                }
        }

        private IPrinterQueue _queue;

        public IPrinterQueue Queue
        {
            set { _queue = value; }
            get {
                if (_queue != null)
                    return _queue;
                // Queue, tickets and property bags all come from the context built over the same
                // COM object, with the context's wrapping and null-on-failure rules.
                return _context.Queue;
                }
        }

        public IPrintSchemaTicket Ticket
        {
            get {
                return _context.Ticket;
                }
        }

        public ComTicket Ticket1
        {
            get {
                return _context.Ticket1;
                }
        }

        public IPrinterPropertyBag DriverProperties
        {
            get {
                return _context.DriverProperties;
                }
        }

        public IPrinterPropertyBag UserProperties
        {
            get {
                return _context.UserProperties; 
                }
        }
    }

    public sealed class PrinterQueuesEnumeratedEventArgs : EventArgs, IEnumerable<IPrinterExtensionContext>
    {
        private ComContexts _contextCollection;

        public IEnumerator<IPrinterExtensionContext> GetEnumerator()
        {
            // Count is read again on every step, and items are fetched by zero-based index, so
            // enumeration yields nothing when Count is 0. Each yielded context is a new wrapper.
            for (var i = (uint) 0; i < _contextCollection.Count; i++)
                yield return new PrinterExtensionContext(_contextCollection.GetAt(i));
        }

        /// <summary>
        /// Internal, so only code in this assembly creates these arguments from a COM collection.
        /// </summary>
        internal PrinterQueuesEnumeratedEventArgs(ComContexts contextCollection)
        {
            _contextCollection = contextCollection;
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both yield the same kind of
        /// wrapper.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
