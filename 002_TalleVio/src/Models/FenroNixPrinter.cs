/*
 * Plain data holder pairing a printer's address text with its model name.
 */
using GalaSoft.MvvmLight;

namespace TalleVio.Models
{
    public class FenroNixPrinter : ViewModelBase
    {
        public string PrinterIpAddress { get; set; }
        public string PrinterModel { get; set;}
    }

}
