/*
 * A bidi answer delivered by a printer queue: the response text and its HRESULT.
 */
using System;

namespace ObvoVio.PrinterExtension.Lib.Types
{
    public class PrinterQueueEventArgs : EventArgs
    {
        public PrinterQueueEventArgs(string response, int statusHResult)
        {
            Response = response;
            StatusHResult = statusHResult;
        }

        public string Response { get; private set; }

        public int StatusHResult { get; private set; }
    }
}
