/*
 * Wraps a COM print schema feature: its names, its selected option (read and set), its selection
 * type, its options by name and whether it is shown in the UI.
 */
using ObvoVio.PrinterExtension.Lib.Types;
using ComPrintSchemaFeature = PrinterExtensionLib.IPrintSchemaFeature;

namespace ObvoVio.PrinterExtension.Lib.Adapters
{
    public class PrintSchemaFeature : IPrintSchemaFeature
    {
        internal readonly ComPrintSchemaFeature InteropFeature;

        public PrintSchemaFeature(ComPrintSchemaFeature feature)
        {
            InteropFeature = feature;
        }

        /// <summary>
        /// A lookup that finds no feature gives null, not a wrapper around null.
        /// </summary>
        internal static PrintSchemaFeature Create(ComPrintSchemaFeature feature)
        {
            return feature == null ? null : new PrintSchemaFeature(feature);
        }

        public string Name
        {
            get { return InteropFeature.Name; }
        }

        public string XmlNamespace
        {
            get { return InteropFeature.NamespaceUri; }
        }

        public string DisplayName
        {
            get { return InteropFeature.DisplayName; }
        }

        public IPrintSchemaOption SelectedOption
        {
            get { return PrintSchemaOption.Create(InteropFeature.SelectedOption); }
            set { InteropFeature.SelectedOption = ((PrintSchemaOption)value).InteropOption; }
        }

        public PrintSchemaSelectionType SelectionType
        {
            get { return (PrintSchemaSelectionType)InteropFeature.SelectionType; }
        }

        public IPrintSchemaOption GetOption(string optionName)
        {
            return GetOption(optionName, PrintSchemaConstants.KeywordsNamespaceUri);
        }

        public IPrintSchemaOption GetOption(string optionName, string xmlNamespace)
        {
            return PrintSchemaOption.Create(InteropFeature.GetOption(optionName, xmlNamespace));
        }

        public bool DisplayUI
        {
            get { return InteropFeature.DisplayUI != 0; }
        }
    }
}
