/*
 * Wraps a COM printer-extension context behind the app's own interfaces. Each property getter
 * reads the COM object afresh and builds a new adapter on every access, so repeated reads give
 * distinct wrapper objects. Ticket1 instead hands out the raw COM ticket.
 */
using System;
using ObvoVio.PrinterExtension.Lib.Types;
using ComDriverProperties = PrinterExtensionLib.IPrinterPropertyBag;
using ComPrinterQueue = PrinterExtensionLib.IPrinterQueue;
using ComPrintSchemaTicket = PrinterExtensionLib.IPrintSchemaTicket;
using ComUserProperties = PrinterExtensionLib.IPrinterPropertyBag;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    public class PrinterExtensionContext : IPrinterExtensionContext
    {
        private PrinterExtensionLib.IPrinterExtensionContext _context;

        public PrinterExtensionContext(object comContext)
        {
            // The cast throws InvalidCastException when the object does not support the COM
            // context interface.
            _context = (PrinterExtensionLib.IPrinterExtensionContext) comContext;
        }

        /// <summary>
        /// Private, so every context always wraps a COM object.
        /// </summary>
        private PrinterExtensionContext()
        {
        }

        public IPrinterQueue Queue
        {
            get { return new PrinterQueue(_context.PrinterQueue); }
        }

        public IPrintSchemaTicket Ticket
        {
            get { return new PrintSchemaTicket(_context.PrintSchemaTicket); }
        }

        public ComPrintSchemaTicket Ticket1
        {
            get { return _context.PrintSchemaTicket; }
        }

        public IPrinterPropertyBag DriverProperties
        {
            get
            {
                // Any failure while reading driver properties yields null here, whereas
                // UserProperties lets exceptions reach the caller.
                try
                {
                    return new PrinterPropertyBag(_context.DriverProperties, PrintPropertyBagType.DriverProperties);
                }
                catch (Exception) {
                    return null; }
            }
        }

        public IPrinterPropertyBag UserProperties
        {
            get {
                return new PrinterPropertyBag(_context.UserProperties, PrintPropertyBagType.UserProperties);
            }
        }
    }
}
