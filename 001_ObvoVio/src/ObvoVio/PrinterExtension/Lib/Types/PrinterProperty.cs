/*
 * One named property of a printer property bag, read and written through the bag in each of its
 * value types.
 */
namespace ObvoVio.PrinterExtension.Lib.Types
{
    public class PrinterProperty
    {
        private readonly IPrinterPropertyBag _bag;
        private readonly string _name;

        public PrinterProperty(IPrinterPropertyBag bag, string name)
        {
            _bag = bag;
            _name = name;
        }

        public bool Bool
        {
            get { return _bag.GetBool(_name); }
            set { _bag.SetBool(_name, value); }
        }

        public int Int
        {
            get { return _bag.GetInt(_name); }
            set { _bag.SetInt(_name, value); }
        }

        public string String
        {
            get { return _bag.GetString(_name); }
            set { _bag.SetString(_name, value); }
        }

        public byte[] Bytes
        {
            get { return _bag.GetBytes(_name); }
            set { _bag.SetBytes(_name, value); }
        }
    }
}
