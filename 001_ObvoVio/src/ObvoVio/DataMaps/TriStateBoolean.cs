/*
 * Stores a three-way flag as an int (0 unknown, 1 false, 2 true), so it can be saved in an integer
 * settings slot through the explicit int cast and read back with Set(int).
 */
namespace ObvoVio.DataMaps
{
    public class TriStateBoolean
    {
        private const int unknownValue = 0;
        private const int falseValue = 1;
        private const int trueValue = 2;

        private int Value = unknownValue;
        
        public bool IsFalse
        {
            get { return (Value == falseValue); }
        }

        public bool IsTrue
        {
            get { return (Value == trueValue); }
        }

        public bool IsUnknown
        {
            get { return (Value != falseValue && Value != trueValue); }
        }

        public static explicit operator int(TriStateBoolean x)
        {
            return x.Value;
        }

        public void Set(bool? b)
        {
            Value = (b) == null ? unknownValue : ((bool)(b) ? 2 : 1);
        }

        public void Set(int i)
        {
            // Values other than 1 or 2, for example 5 or -1, become unknown rather than being
            // kept.
            Value = (i == trueValue) ? trueValue : ((i == falseValue) ? falseValue : unknownValue);
        }

        public override string ToString()
        {
            if (Value == falseValue)
            {
                return "False";
            }

            if (Value == trueValue)
            {
                return "True";
            }

            return "Unknown";
        }
    }
}
