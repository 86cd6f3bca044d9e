/*
 * Orders strings so that numbers inside them compare by value rather than character by character,
 * so that "file9" comes before "file10". StringTokenProvider trims a string and splits it into
 * alternating text and number tokens, using the culture's decimal separator to decide which
 * characters belong to a number. Compare pulls tokens from both strings in step and passes each
 * pair to StringTokenComparer, returning the first non-zero result. That comparer places a missing
 * token before a number and a number before text. It compares text with the culture, and compares
 * numbers by sign, then integer length, then digits. Test and TestCulture build a text report
 * showing how sample strings are split, before and after sorting them.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using System.Collections;

namespace Milatec.Sort
{
    /// <summary>
    /// Compare is implemented explicitly, so it is reached only through IComparer&lt;string&gt;,
    /// for example when an instance is passed to List.Sort.
    /// </summary>
    public sealed class StringNumericComparer : IComparer<string>
    {
        private readonly CultureInfo Culture;
        /// <summary>
        /// Only the first character of the culture's separator is used, because tokenizing
        /// classifies one character at a time.
        /// </summary>
        private readonly Char DecimalSeparator;
        /// <summary>
        /// Built once and shared by every Compare call; it derives its own culture and separator
        /// from the same culture.
        /// </summary>
        private readonly IComparer<StringToken> TokenComparer;

        public StringNumericComparer(CultureInfo cultureInfo)
        {
            // A null culture falls back to the invariant culture, so text comparison and separator
            // lookup always have a culture to use.
            if (cultureInfo == null)
                cultureInfo = CultureInfo.InvariantCulture;

            Culture = cultureInfo;
            DecimalSeparator = CultureDecimalSeparator(Culture);
            TokenComparer = new StringTokenComparer(Culture);
        }

        /// <summary>
        /// Returns the first character of NumberDecimalSeparator. Any exception, such as from a
        /// null culture or an empty separator string, gives '.' instead.
        /// </summary>
        private static Char CultureDecimalSeparator(CultureInfo cultureinfo)
        {
            try
            {
                return cultureinfo.NumberFormat.NumberDecimalSeparator.ToCharArray()[0];
            }
            catch
            {
                return '.';
            }
        }

        /// <summary>
        /// Builds fresh token providers on every call, so no scanning state carries over between
        /// comparisons. When one string runs out of tokens first, its side gets a null token, which
        /// sorts before any token; "d" therefore comes before "d 23.14". Null, empty and
        /// all-whitespace strings yield no tokens and compare equal to each other.
        /// </summary>
        int IComparer<string>.Compare(string a, string b)
        {
            var tpA = new StringTokenProvider(a, DecimalSeparator);
            var tpB = new StringTokenProvider(b, DecimalSeparator);
            bool tpaReturn = tpA.MoveNext();
            bool tpbReturn = tpB.MoveNext();
            while (tpaReturn || tpbReturn)
            {
                StringToken tokenA = (tpaReturn) ? tpA.Token : null;
                StringToken tokenB = (tpbReturn) ? tpB.Token : null;
                int r = TokenComparer.Compare(tokenA, tokenB);
                if (r != 0)
                {
                    return r;
                }
                // Both providers advance each round, even one that is already finished; its
                // MoveNext keeps returning false with a null Token.
                tpaReturn = tpA.MoveNext();
                tpbReturn = tpB.MoveNext();
            }
            return 0;
        }

        /// <summary>
        /// Runs TestCulture with the German culture name and returns its report.
        /// </summary>
        public static string Test()
        {
            return TestCulture("de-de");
        }

        /// <summary>
        /// Returns a multi-line report instead of throwing: each sample string with its token
        /// split, then the same list after sorting with this comparer. Any exception is appended to
        /// the report text.
        /// </summary>
        public static string TestCulture(string cultureString)
        {
            var sb = new StringBuilder();
            sb.Append("StringNumericComparer.Test()");
            try
            {
                var strings = new List<string>()
                {
                    "  004  007 008008", " -.03   0.04  -0.05", "hello", "d 23.1422  ",
                    "12hell0", "x.53", "d -23.242", "d 23.242", "101.05.95.35",
                    "101.05.95.70", "101.05. 95.1", "  90  24 17 -", "d -23.14",
                    "d 23.14", "d -23.1411"
                };
                CultureInfo ci = null;
                try
                {
                    ci = new CultureInfo(cultureString);
                }
                catch (Exception ex)
                {
                    sb.Append("\n CultureInfo error.\n" + ex.ToString());
                }
                // If the culture name was rejected, ci is still null here, and
                // CultureDecimalSeparator falls back to '.'.
                Char ds = CultureDecimalSeparator(ci);

                sb.Append("\nCulture: " + ci.Name + ", DecimalSeparator: '" + ds.ToString() + "'");
                int i = 1;
                foreach (string str in strings)
                {
                    // The provider's ToString enumerates a separate copy of itself, so each line
                    // shows the full token list, with text quoted and numbers bare.
                    sb.Append("\n" + i.ToString() + ": " + new StringTokenProvider(str, ds).ToString());
                    i++;
                }

                // List.Sort calls Compare through the interface. The sort is not stable, so
                // strings that compare equal may end up in either order.
                strings.Sort(new StringNumericComparer(ci));


                sb.Append("\n----");
                i = 1;
                foreach (string str in strings)
                {
                    sb.Append("\n" + i.ToString() + ": " + new StringTokenProvider(str, ds).ToString());
                    i++;
                }

            }
            catch (Exception ex)
            {
                sb.Append("\n" + ex.ToString());
            }
            return sb.ToString();
        }


        #region private classes

        /// <summary>
        /// One scanned token: a run of text or a run of number characters. IsString and IsNumber
        /// are two views of one flag, so setting either one fixes the other, and a new token counts
        /// as a number until IsString is set.
        /// </summary>
        private class StringToken
        {
            public bool IsString { get; set; } = false;
            public bool IsNumber
            {
                get
                {
                    return !IsString;
                }
                set
                {
                    IsString = !value;
                }
            }
            /// <summary>
            /// Text tokens are wrapped in double quotes so the test report shows each token's kind;
            /// numbers print as they are.
            /// </summary>
            public override string ToString()
            {
                if (IsString)
                {
                    return "\"" + Str + "\"";
                }
                return Str;
            }
            public string Str { get; set; } = "";
        }

        private class StringTokenComparer : IComparer<StringToken>
        {
            private readonly CultureInfo Culture;
            private readonly Char DecimalSeparator;
            /// <summary>
            /// Stripped from the front of a number before it is split, so "-007.5" becomes "7.5"
            /// and "0.04" becomes ".04". The sign is checked separately in CompareNumbers.
            /// </summary>
            private static readonly Char[] NumberTrimChars = new Char[] { '-', '0', ' ' };
            public StringTokenComparer(CultureInfo culture)
            {
                Culture = culture;
                // Derived from the same culture as the outer comparer, so it matches the separator
                // the token providers were built with.
                DecimalSeparator = CultureDecimalSeparator(Culture);
            }

            /// <summary>
            /// Order is null (end of string) first, then numbers, then text. Text against text is
            /// compared trimmed, with the culture and CompareOptions.StringSort; number against
            /// number goes to CompareNumbers.
            /// </summary>
            int IComparer<StringToken>.Compare(StringToken x, StringToken y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                else if (x.IsString)
                {
                    if (y == null)
                    {
                        return 1;
                    }
                    else if (y.IsString)
                    {
                        // Trimming makes surrounding whitespace irrelevant, so the tokens "d " and
                        // "d" compare equal.
                        return String.Compare(x.Str.Trim(),
                            y.Str.Trim(), Culture, CompareOptions.StringSort);
                    }
                    return 1;
                }
                if (y == null)
                    return 1;
                if (y.IsString)
                    return -1;
                return CompareNumbers(x.Str, y.Str);
            }

            /// <summary>
            /// Splits a number token at the first decimal separator after trimming. A token without
            /// a separator gets an empty fraction, and "5." gives integer "5" with an empty
            /// fraction.
            /// </summary>
            private void GetNumberParts(string s, out string integer, out string fraction)
            {
                var str = s.TrimStart(NumberTrimChars);

                var i = str.IndexOf(DecimalSeparator);
                if (i < 0)
                {
                    integer = str;
                    fraction = String.Empty;
                }
                else
                {
                    integer = str.Substring(0, i);
                    try
                    {
                        fraction = str.Substring(i + 1);
                    }
                    catch
                    {
                        fraction = String.Empty;
                    }
                }
            }

            private int CompareNumbers(string x, string y)
            {
                int r;

                // A token counts as negative if it contains '-' anywhere. A negative number sorts
                // before any non-negative one whatever the magnitude, so "-0" comes before "0".
                var negx = x.IndexOf('-') >= 0;
                var negy = y.IndexOf('-') >= 0;

                if (negx && !negy)
                {
                    r = -1;
                }
                else if (negy && !negx)
                {
                    r = 1;
                }
                else
                {
                    string xInt, xFrac, yInt, yFrac;
                    GetNumberParts(x, out xInt, out xFrac);
                    GetNumberParts(y, out yInt, out yFrac);
                    // Leading zeros are gone, so a longer integer part means a larger magnitude:
                    // "123" against "45" gives 1 without looking at the digits, and ".04" with
                    // integer "" is below "1".
                    int lx = xInt.Length;
                    int ly = yInt.Length;
                    if (lx > ly)
                    {
                        r = 1;
                    }
                    else if (ly > lx)
                    {
                        r = -1;
                    }
                    else
                    {
                        // Integer parts of equal length compare digit by digit. On a tie, the
                        // fractions compare ordinally from their first digit, so "1.5" against
                        // "1.25" compares "5" with "25" and gives 1.
                        r = String.CompareOrdinal(xInt, yInt);
                        if (r == 0)
                        {
                            r = String.CompareOrdinal(xFrac, yFrac);
                        }
                        if (r == 0)
                        {
                            lx = xFrac.Length;
                            ly = yFrac.Length;
                            if (lx > ly)
                            {
                                r = 1;
                            }
                            else if (ly > lx)
                            {
                                r = -1;
                            }
                        }
                    }
                }
                if (r != 0)
                {
                    // When both numbers are negative, the magnitude order is reversed: "-5"
                    // against "-12" gives -1 on magnitude, which becomes 1, so -12 sorts first.
                    if ((negx) && (negy))
                    {
                        r = (r > 0) ? -1 : 1;
                    }
                }
                return r;
            }
        }

        /// <summary>
        /// Collects the characters of the token being built and records whether they are text, a
        /// number or nothing yet. StringTokenProvider.MoveNext uses that kind to find where a token
        /// ends.
        /// </summary>
        private class CharacterAccumulator
        {
            public String Buffer = "";

            private enum AccumulateType
            {
                Empty = 0,
                String = 1,
                Number = 2
            }

            private AccumulateType accumulateType;

            /// <summary>
            /// Setting either flag to false makes the accumulator Empty, whatever kind it held
            /// before.
            /// </summary>
            public bool HasString
            {
                get
                {
                    return accumulateType == AccumulateType.String;
                }
                set
                {
                    accumulateType = value ? AccumulateType.String : AccumulateType.Empty;
                }
            }

            public bool HasNumber
            {
                get
                {
                    return accumulateType == AccumulateType.Number;
                }
                set
                {
                    accumulateType = value ? AccumulateType.Number : AccumulateType.Empty;
                }
            }

            public void Reset()
            {
                Buffer = "";
                accumulateType = AccumulateType.Empty;
            }

            /// <summary>
            /// Each add sets the kind from the character just added.
            /// </summary>
            public void AddNumberCharacter(char c)
            {
                Buffer += c.ToString();
                accumulateType = AccumulateType.Number;
            }

            public void AddStringCharacter(char c)
            {
                Buffer += c.ToString();
                accumulateType = AccumulateType.String;
            }

            /// <summary>
            /// Setting a length of zero or less clears both the buffer and the kind. A positive
            /// length truncates the buffer but keeps its kind. A length longer than the buffer
            /// makes Substring throw; the exception is caught and the buffer stays as it was.
            /// </summary>
            public int Length
            {
                get
                {
                    return Buffer.Length;
                }
                set
                {
                    if (value <= 0)
                    {
                        Reset();
                        return;
                    }

                    try
                    {
                        Buffer = Buffer.Substring(0, value);
                    }
                    catch { };
                }
            }
        };

        /// <summary>
        /// Splits one trimmed string into tokens on demand. Each MoveNext scans forward from Index
        /// and stops as soon as the character kind switches, keeping the switching character in the
        /// accumulator as the start of the next token.
        /// </summary>
        private class StringTokenProvider : IEnumerable<StringToken>
        {
            private readonly int Count;
            private readonly Char DecimalSeparator;
            /// <summary>
            /// Position of the next character to classify; IsNumber may move it back to an earlier
            /// separator.
            /// </summary>
            private int Index;
            private readonly CharacterAccumulator Accumulator = new CharacterAccumulator();
            /// <summary>
            /// Index of the separator already accepted in the current number, or -1 when there is
            /// none.
            /// </summary>
            private int LastDecimalSeparatorIndex = -1;
            /// <summary>
            /// Once this is set, nothing in the class clears it, so every later separator in the
            /// string is read as text.
            /// </summary>
            private bool NumberListDetected = false;

            public char[] Characters { get; private set; }
            public StringToken Token { get; private set; }
            public StringTokenProvider(string s, Char decimalSeparator)
            {
                DecimalSeparator = decimalSeparator;
                if (s == null)
                {
                    Characters = "".ToCharArray();
                    Count = 0;
                }
                else
                {
                    // Surrounding whitespace is removed, so index 0 is the first visible
                    // character; the leading-minus rule in IsNumber checks for that position.
                    Characters = s.Trim().ToCharArray();
                    Count = Characters.Length;
                }
            }
            public override string ToString()
            {
                try
                {
                    var sb = new StringBuilder();
                    sb.Append('"');
                    sb.Append(new String(Characters));
                    sb.Append("\" => ");
                    foreach (var token in this)
                    {
                        sb.Append('|');
                        sb.Append(token.ToString());
                    }
                    sb.Append('|');
                    return sb.ToString();
                }
                catch
                {
                    return "Error in StringTokenProvider.ToString()";
                }
            }

            /// <summary>
            /// Decides whether the character at Index belongs to a number. A digit always does. A
            /// '-' does at the start when a digit or separator follows, or after whitespace when a
            /// digit, or a separator and then a digit, follows. A separator does when a digit
            /// follows or precedes it. This check can change Index and the accumulator, so it must
            /// run once for each position, before that character is added.
            /// </summary>
            private bool IsNumber()
            {
                try
                {
                    if ((Index < 0) || (Index >= Count))
                    {
                        return false;
                    }

                    var c = Characters[Index];
                    if (Char.IsDigit(c))
                    {
                        return true;
                    }

                    if (c == '-')
                    {
                        if (Index == 0)
                        {
                            if (Index + 1 < Count)
                            {
                                if (Char.IsDigit(Characters[Index + 1])
                                    || (Characters[Index + 1] == DecimalSeparator))
                                {
                                    return true;
                                }
                            }
                        }
                        else if (Char.IsWhiteSpace(Characters[Index - 1]))
                        {
                            if ((Index + 1 < Count) && Char.IsDigit(Characters[Index + 1]))
                            {
                                return true;
                            }
                            if ((Index + 2 < Count)
                                && (Characters[Index + 1] == DecimalSeparator)
                                && Char.IsDigit(Characters[Index + 2])
                                )
                            {
                                return true;
                            }
                        }
                    }
                    else if (c == DecimalSeparator)
                    {
                        if (NumberListDetected)
                            return false;

                        if (LastDecimalSeparatorIndex >= 0)
                        {
                            NumberListDetected = true;
                            var l = Index - LastDecimalSeparatorIndex;
                            Accumulator.Length -= l;
                            Index = LastDecimalSeparatorIndex;
                            return false;
                        }
                        // A separator that starts a number is accepted when a digit follows it, so
                        // "x.53" gives the text "x" and the number ".53".
                        if (Index + 1 < Count)
                        {
                            if (Char.IsDigit(Characters[Index + 1]))
                            {
                                LastDecimalSeparatorIndex = Index;
                                return true;
                            }
                        }
                        // A separator with no digit after it still joins the number when a digit
                        // precedes it, so "5.x" gives "5." and "x".
                        if (Index > 0)
                        {
                            if (Char.IsDigit(Characters[Index - 1]))
                            {
                                LastDecimalSeparatorIndex = Index;
                                return true;
                            }
                        }
                    }
                }
                catch
                {

                }
                // Any exception raised during these checks is swallowed, and the character is
                // treated as text.
                return false;
            }

            /// <summary>
            /// Rewinds to the start of the string with an empty accumulator; the enumerator's Reset
            /// calls this.
            /// </summary>
            private void Reset()
            {
                Accumulator.Reset();
                Index = 0;
            }

            /// <summary>
            /// Returns true with Token set to the next token, or false with Token null once the
            /// string is used up. A token is emitted only when the kind switches, so the final
            /// token comes from the accumulator after the loop. For example, "d -23.14" gives the
            /// text "d " and then the number "-23.14".
            /// </summary>
            public bool MoveNext()
            {
                while (Index < Count)
                {
                    var isNumber = IsNumber();
                    if (isNumber)
                    {
                        // The character at Index already starts the new token before the method
                        // returns, so the next call resumes after it.
                        if (Accumulator.HasString)
                        {
                            Token = new StringToken { IsString = true, Str = Accumulator.Buffer };
                            Accumulator.Reset();
                            Accumulator.AddNumberCharacter(Characters[Index]);
                            Index++;
                            return true;
                        }
                        else
                        {
                            Accumulator.AddNumberCharacter(Characters[Index]);
                            Index++;
                        }
                    }
                    else
                    {
                        if (Accumulator.HasNumber)
                        {
                            Token = new StringToken { IsNumber = true, Str = Accumulator.Buffer };
                            Accumulator.Reset();
                            // The number has ended, so a later separator belongs to the next one.
                            LastDecimalSeparatorIndex = -1;
                            Accumulator.AddStringCharacter(Characters[Index]);
                            Index++;
                            return true;
                        }
                        else
                        {
                            Accumulator.AddStringCharacter(Characters[Index]);
                            Index++;
                        }
                    }
                }

                // After the last character, whatever remains is emitted as the final token. The
                // accumulator is then empty, so the following call returns false.
                if (Accumulator.HasNumber)
                {
                    Token = new StringToken { IsNumber = true, Str = Accumulator.Buffer };
                    Accumulator.Reset();
                    return true;
                }

                if (Accumulator.HasString)
                {
                    Token = new StringToken { IsString = true, Str = Accumulator.Buffer };
                    Accumulator.Reset();
                    return true;
                }

                Token = null;
                return false;
            }

            public IEnumerator<StringToken> GetEnumerator()
            {
                return new StringTokenEnumerator(this);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new StringTokenEnumerator(this);
            }

            /// <summary>
            /// Works on a new provider built from this provider's characters and separator, so
            /// foreach and ToString start from the beginning and leave the owning provider's Index
            /// and Token as they were.
            /// </summary>
            private class StringTokenEnumerator : IEnumerator<StringToken>
            {
                private readonly StringTokenProvider tempStringTokenProvider;
                public StringTokenEnumerator(StringTokenProvider baseStringTokenProvider)
                {
                    tempStringTokenProvider = new StringTokenProvider(
                        new String(baseStringTokenProvider.Characters),
                        baseStringTokenProvider.DecimalSeparator);
                }
                /// <summary>
                /// Null before the first MoveNext and after the last one.
                /// </summary>
                public StringToken Current
                {
                    get
                    {
                        return tempStringTokenProvider.Token;
                    }
                }
                object IEnumerator.Current
                {
                    get
                    {
                        return tempStringTokenProvider.Token;
                    }
                }
                public bool MoveNext()
                {
                    return tempStringTokenProvider.MoveNext();
                }
                public void Reset()
                {
                    tempStringTokenProvider.Reset();
                }

                #region IDisposable Support

                private bool _disposed;
                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                /// <summary>
                /// Only records that disposal happened; later calls return early.
                /// </summary>
                protected virtual void Dispose(bool disposing)
                {
                    if (_disposed)
                    {
                        return;
                    }

                    _disposed = true;
                }

                #endregion
            }
        }
        #endregion

    }

}
