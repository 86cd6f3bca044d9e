/*
 * Wraps the COM page imageable size of the print capabilities, in microns.
 */
using ObvoVio.PrinterExtension.Lib.Types;
using ComPageImageableSize = PrinterExtensionLib.IPrintSchemaPageImageableSize;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    /// <summary>
    /// Each property reads the COM object on every access. All values are unsigned microns, so
    /// 25400 is one inch.
    /// </summary>
    public class PrintSchemaPageImageableSize : IPrintSchemaPageImageableSize
    {
        private readonly ComPageImageableSize _size;

        public PrintSchemaPageImageableSize(ComPageImageableSize size)
        {
            _size = size;
        }

        public string Name
        {
            get { return _size.Name; }
        }

        public string XmlNamespace
        {
            get { return _size.NamespaceUri; }
        }

        /// <summary>
        /// Extent, imageable size and origin each come as a height and width pair, read from the
        /// COM object independently, so two reads can straddle a change in the capabilities.
        /// </summary>
        public uint ExtentHeightInMicrons
        {
            get { return _size.ExtentHeightInMicrons; }
        }

        public uint ExtentWidthInMicrons
        {
            get { return _size.ExtentWidthInMicrons; }
        }

        public uint ImageableSizeHeightInMicrons
        {
            get { return _size.ImageableSizeHeightInMicrons; }
        }

        public uint ImageableSizeWidthInMicrons
        {
            get { return _size.ImageableSizeWidthInMicrons; }
        }

        public uint OriginHeightInMicrons
        {
            get { return _size.OriginHeightInMicrons; }
        }

        public uint OriginWidthInMicrons
        {
            get { return _size.OriginWidthInMicrons; }
        }
    }
}
