/*
 * Wraps a COM print schema option. InteropOption keeps the COM object, so a caller can reach the
 * more specific option interfaces, such as a page media size option's extent.
 */
using ObvoVio.PrinterExtension.Lib.Types;
using ComPrintSchemaOption = PrinterExtensionLib.IPrintSchemaOption;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    public class PrintSchemaOption : IPrintSchemaOption
    {
        public ComPrintSchemaOption InteropOption { get; private set; }

        public PrintSchemaOption(ComPrintSchemaOption option)
        {
            InteropOption = option;
        }

        internal static PrintSchemaOption Create(ComPrintSchemaOption option)
        {
            return option == null ? null : new PrintSchemaOption(option);
        }

        public string Name
        {
            get { return InteropOption.Name; }
        }

        public string XmlNamespace
        {
            get { return InteropOption.NamespaceUri; }
        }

        public string DisplayName
        {
            get { return InteropOption.DisplayName; }
        }

        public bool Selected
        {
            get { return InteropOption.Selected != 0; }
        }

        public PrintSchemaConstrainedSetting Constrained
        {
            get { return (PrintSchemaConstrainedSetting)InteropOption.Constrained; }
        }
    }
}
