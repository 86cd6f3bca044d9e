/*
 * Wraps the COM request of a printer-extension event: Complete ends it successfully, Cancel ends it
 * with an HRESULT and a log message.
 */
using ObvoVio.PrinterExtension.Lib.Types;
using ComRequest = PrinterExtensionLib.IPrinterExtensionRequest;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    public class PrinterExtensionRequest : IPrinterExtensionRequest
    {
        private readonly ComRequest _request;

        public PrinterExtensionRequest(ComRequest request)
        {
            _request = request;
        }

        public void Complete()
        {
            _request.Complete();
        }

        public void Cancel(int statusHResult, string logMessage)
        {
            _request.Cancel(statusHResult, logMessage);
        }
    }
}
