/*
 * Wraps a COM printer queue. Its bidi answers reach the COM event only while a handler is attached
 * here: the first handler connects to the queue's event source and the last one removed
 * disconnects.
 */
using System;
using System.Runtime.InteropServices;
using ObvoVio.PrinterExtension.Lib.Types;
using ComPrinterQueue = PrinterExtensionLib.PrinterQueue;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    public class PrinterQueue : IPrinterQueue
    {
        /// <summary>
        /// This is static because it only describes the COM event; each queue passes its own COM
        /// object when it connects.
        /// </summary>
        private static readonly ComAwareEventInfo BidiResponseEvent = new ComAwareEventInfo(typeof(PrinterExtensionLib.IPrinterQueueEvent_Event), "OnBidiResponseReceived");

        private readonly ComPrinterQueue _queue;
        /// <summary>
        /// The handler is built once in the constructor, so connecting and disconnecting pass the
        /// same delegate object.
        /// </summary>
        private readonly PrinterExtensionLib.IPrinterQueueEvent_OnBidiResponseReceivedEventHandler _comHandler;
        private EventHandler<PrinterQueueEventArgs> _onBidiResponseReceived;

        public PrinterQueue(ComPrinterQueue queue)
        {
            _queue = queue;
            _comHandler = BidiResponseReceived;
        }

        public IntPtr Handle
        {
            get { return _queue.Handle; }
        }

        public string Name
        {
            get { return _queue.Name; }
        }

        public void SendBidiQuery(string bidiQuery)
        {
            _queue.SendBidiQuery(bidiQuery);
        }

        public IPrinterPropertyBag GetProperties()
        {
            // Each call wraps a new COM property bag tagged as queue properties.
            return new PrinterPropertyBag(_queue.GetProperties(), PrintPropertyBagType.QueueProperties);
        }

        public event EventHandler<PrinterQueueEventArgs> OnBidiResponseReceived
        {
            add
            {
                // The check comes before adding, so only the first handler connects to COM. For
                // example, a second handler just joins the delegate list.
                if (_onBidiResponseReceived == null)
                    BidiResponseEvent.AddEventHandler(_queue, _comHandler);
                _onBidiResponseReceived += value;
            }
            remove
            {
                // The handler is removed first, so the COM connection is dropped only once the
                // last handler is gone.
                _onBidiResponseReceived -= value;
                if (_onBidiResponseReceived == null)
                    BidiResponseEvent.RemoveEventHandler(_queue, _comHandler);
            }
        }

        private void BidiResponseReceived(string response, int statusHResult)
        {
            // The COM response text and HRESULT are forwarded unchanged, with this wrapper as the
            // sender.
            _onBidiResponseReceived?.Invoke(this, new PrinterQueueEventArgs(response, statusHResult));
        }
    }
}
