/*
 * Provides conversion helpers shared across the program. They parse integers and coded floats from
 * text, pull arguments out of macro lines with regular expressions, format integers as fixed-width
 * uppercase hex while adding them to a running checksum, step an XPath iterator to a named node
 * and find a run of set bits. Parse failures are turned into a supplied default, zero or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Text.RegularExpressions;

namespace HMIListGenerator
{
    public static class Helpers
    {
        public static bool ParseFail = false;
        /// <summary>
        /// Example: 0x1F gives 31 and abc gives Default.
        /// </summary>
        public static int GetINT(string TheString, int Default)
        {
            bool Result = true;
            int iResult = GetINT(TheString, ref Result);
            return Result ?  iResult : Default;
        }



        public static int GetINT(string TheString, ref bool ok)
        {


            ok = true;
            try
            {
                // Padding with two spaces keeps Substring valid for short or null input. Only a
                // lowercase 0x prefix selects hex. Null ends in the catch with ok false and 0.
                if ((TheString + "  ").Substring(0, 2) == "0x")
                {
                    return int.Parse(TheString.Remove(0, 2), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    return int.Parse(TheString);
                }
            }
            catch (Exception)
            {
                ok = false;
                return 0;
            }
        }

        public static float GetCoderFloat(string val, float deflt)
        {
            float v = 1.1F;
            // Formats 1.1 in the current culture and takes its second character, so the decimal
            // separator matches what float.Parse expects.
            string decimalpoint = v.ToString().Substring(1, 1);
            if (val.StartsWith("RC_"))
            {
                val = val.Substring(3); // "RC_11_1" --> "11_1"
                val = val.Replace("_", decimalpoint);
            }
            else if (val.StartsWith("RCminus_"))
            {
                val = val.Substring(8); // "RCminus_11_1" --> "11_1"
                val = val.Replace("_", decimalpoint);
                val = "-" + val;
            }
            else
            {
                // Both . and , become the separator, so 1.5 and 1,5 both parse as 1.5 in any
                // culture.
                val = val.Replace(".", decimalpoint);
                val = val.Replace(",", decimalpoint);
            }
            try
            {
                v = float.Parse(val);
            }
            catch (Exception)
            {
                v = deflt;
            }
            return v;
        }

        public static string extract(string macroline, string elementname)
        {
            // The greedy ^.* picks the last elementname( on the line, and the capture stops at the
            // first ). Example: mIndex( 12, x) gives 12, x.
            Regex r = new Regex("^.*" + elementname + @"\(\s*([^)]+).*$");
            var m = r.Match(macroline);
            if (m.Success)
            {
                return m.Groups[1].Value.Trim();
            }
            else
            {
                return null;
            }
        }

        public static int[] extractPairOfInts(string macroline, string elementname)
        {
            var r = new Regex("^.*" + elementname + @"\(\s*([^)]+).*$");
            var m = r.Match(macroline);
            if (m.Success)
            {
                string numbers = m.Groups[1].Value.Trim();
                string[] integers = numbers.Split(',');
                // Needs exactly two parts, each read by GetINT with default 0. Example:
                // pos(3,0x10) gives [3, 16]. A space before 0x hides the prefix, so that part
                // reads as 0.
                if(integers.Count() == 2)
                {
                    int v1 = Helpers.GetINT(integers[0],0);
                    if(!Helpers.ParseFail)
                    {
                        int v2 = Helpers.GetINT(integers[1],0);
                        if(!Helpers.ParseFail)
                        {
                            return new int[] {v1, v2};
                        }
                    }
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        public static string extractString(string macroline, string elementname, string precede)
        {
            string s;
            // The name must follow whitespace or a comma, and the quoted argument may contain no
            // quote characters.
            Regex r1 = new Regex("^.*[\\s,]" + elementname + "\\(\"([^\"]*)\"\\).*$");
            if (r1.IsMatch(macroline))
            {
                s = r1.Replace(macroline, "$1");
                if (precede != "")
                {
                    if (s.StartsWith(precede))
                    {
                        s = s.Substring(precede.Length);
                    }
                }
            }
            else
            {
                s = null;
            }
            return s;
        }

        public static string extractStringdefault(string macroline)
        {
            string s;
            // The greedy capture runs to the last ") on the line, so the default text may contain
            // quotes.
            Regex r1 = new Regex("^.*DEF\\(\"(.*)\"\\).*$");
            if (r1.IsMatch(macroline))
            {
                s = r1.Replace(macroline, "$1");
            }
            else
            {
                s = null;
            }
            return s;
        }


        public static string Hex16(int val, ref int checksum)
        {
            // Negative input is wrapped, so -1 gives FFFF, and the checksum adds the wrapped
            // value. Only the last four digits are kept: 70000 is 0x11170, so it gives 1170, yet
            // the checksum still adds all 70000.
            if (val < 0)
            {
                val = val + 65536;
            }
            checksum = checksum + val;
            string s = "0000" + String.Format("{0:x}", val);
            s = s.ToUpper();
            s = s.Remove(0, s.Length - 4);
            return s;
        }

        public static string Hex16(int val)
        {
            int checksum = 0;
            return Hex16(val, ref checksum);
        }


        public static string Hex8(int val, ref int checksum)
        {

            // The 8-bit form of the same rule: -1 gives FF, and 300 gives 2C.
            if (val < 0)
            {
                val = val + 256;
            }
            checksum = checksum + val;
            string s = "00" + String.Format("{0:x}", val);
            s = s.ToUpper();
            s = s.Remove(0, s.Length - 2);
            return s;
        }
        

        public static string Hex8(int val)
        {
            int checksum = 0;
            return Hex8(val, ref checksum);
        }

        public static string ToNextElement(string Search, XPathNodeIterator Iter)
        {
            string name, value;

            // Moves at least once, so the node the iterator starts on is never matched.
            do
            {
                Iter.MoveNext();
                name = Iter.Current.Name;
                value = Iter.Current.Value;
            } while (name != Search);
            return value.Trim();
        }

        // returns value
        public static string ToNextElement(string Search, XPathNodeIterator Iter, int MaxIterations)
        {
            string name, value;
            int iterCount = 0;

            // At most MaxIterations+1 nodes have their name checked; the next move returns null.
            // With MaxIterations 0, only one node is tried.
            do
            {
                Iter.MoveNext();
                name = Iter.Current.Name;
                value = Iter.Current.Value;
                iterCount++;
                if (iterCount > MaxIterations + 1)
                {
                    return null;
                }
            } while (name != Search);
            return value.Trim();
        }



        // for a HMI_BITFIELD the length and the start value of the bitgroup are calculated. a....a0000 <- v --> v*16 and LEN=4
        // for a HMI_ENUM the length and shift value of the bitgroup are calculated a000....a000 <-v, LEN= z --> v * 2^z, SHIFT=z
        // number=a, length=v, shift=z
        // the return value is [start, length]
        public static int[] getBitgroupinfo(int number)
        {
            // Scans from bit 0 and reports only the lowest run of set bits. Example: 112 (binary
            // 1110000) gives start 4 and length 3. An input of 0 leaves both at 0.
            int[] result = new int[2];
            int start = -1;
            int length = 0;
            for (int i = 0; i < 32; i++)
            {
                if ((number & 1) == 1)
                {
                    if (start < 0)
                    {
                        start = i;
                    }
                    length++;
                }
                else
                {
                    if (start >= 0)
                    {
                        result[0] = start;
                        result[1] = length;
                        break;
                    }
                }
                number = number / 2;
            }
            return result;
        }
    }
}
