/*
 * Parses one data-point macro line into fields and serializes them for a loader. The constructor
 * pulls keyed values with Helpers.extract and flag names by substring match, then fills every
 * field. LineForLoader then emits the fields as six hexadecimal words, the last one a checksum.
 * The query methods read only the flags and type fields that the constructor set.
 */
namespace HMIListGenerator
{
    /// <summary>
    /// Data point types; -databaseMain writes 0x300 + the number, and T_LOGMAN and T_ANALOGMAN
    /// match the DDS type codes 0x209 and 0x20A.
    /// </summary>
    enum DS_Types { T_BOOLEAN, T_ENUM_BOOLEAN, T_INTEGER, T_ENUM_INTEGER, T_ANALOG, T_TIME, T_STRING, T_TEXT, T_LOGMAN = 9, T_ANALOGMAN = 10 }

    /// <summary>
    /// One instance per macro line; every field is set in the constructor, and nothing below
    /// changes them.
    /// </summary>
    class Mainlistelement
    {
        //Flags
        const int FLAG_R = 0x0001;
        /// <summary>
        /// Bit masks ORed into flags; each flag name found in the macro line sets its bit, so
        /// "FLAG_R FLAG_W" yields 0x0003.
        /// </summary>
        const int FLAG_W = 0x0002;
        const int FLAG_COSPHI = 0x0004;
        const int FLAG_M = 0x0008;
        const int FLAG_E = 0x0010;
        const int FLAG_UNSIGNED = 0x0020;
        const int FLAG_LONG = 0x0040;
        const int FLAG_BYTE = 0x0080;

        public int index;
        public DS_Types type;
        public int levelR;
        public int levelW;
        public int flags;
        public int LinkDDS;
        public string[] namespaces;

        void IRREGULAR(string macroline)
        {
            System.Console.WriteLine("irregular line <" + macroline + ">");
        }

        /// <summary>
        /// Missing IDX, TYPE, LEVELR or LEVELW keys only print a warning, and the field keeps its
        /// default (0, or T_BOOLEAN for type).
        /// </summary>
        public Mainlistelement(string macroline)
        {
            // Trimming first keeps leading or trailing whitespace out of the extracted values and
            // the warning text.
            macroline = macroline.Trim();

            string value;

            if ((value = Helpers.extract(macroline, "IDX")) != null)
            {
                index = Helpers.GetINT(value, 0);
            }
            else
            {
                IRREGULAR(macroline);
            }

            if ((value = Helpers.extract(macroline, "TYPE")) != null)
            {
                switch (value)
                {
                    case "T_BOOLEAN":
                        type = DS_Types.T_BOOLEAN;
                        break;
                    case "T_ENUM_BOOLEAN":
                        type = DS_Types.T_ENUM_BOOLEAN;
                        break;
                    case "T_INTEGER":
                        type = DS_Types.T_INTEGER;
                        break;
                    case "T_ENUM_INTEGER":
                        type = DS_Types.T_ENUM_INTEGER;
                        break;
                    case "T_ANALOG":
                        type = DS_Types.T_ANALOG;
                        break;
                    case "T_TIME":
                        type = DS_Types.T_TIME;
                        break;
                    case "T_STRING":
                        type = DS_Types.T_STRING;
                        break;
                    case "T_TEXT":
                        type = DS_Types.T_TEXT;
                        break;
                    case "T_LOGMAN":
                        type = DS_Types.T_LOGMAN;
                        break;
                    case "T_ANALOGMAN":
                        type = DS_Types.T_ANALOGMAN;
                        break;
                    // An unknown type name is reported but not rejected, so type stays T_BOOLEAN.
                    default:
                        System.Console.WriteLine("unknown type <" + value + ">");
                        break;
                }
            }
            else
            {
                IRREGULAR(macroline);
            }

            if ((value = Helpers.extract(macroline, "LEVELR")) != null)
            {
                levelR = Helpers.GetINT(value, -1);
            }
            else
            {
                IRREGULAR(macroline);
            }
            if ((value = Helpers.extract(macroline, "LEVELW")) != null)
            {
                levelW = Helpers.GetINT(value, -1);
            }
            else
            {
                IRREGULAR(macroline);
            }

            // Each flag is a plain substring search anywhere in the line, not tied to a key. The
            // order of the tests does not matter.
            flags = 0;
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("FLAG_R");
            if (re.IsMatch(macroline))
            {
                flags |= FLAG_R;
            }
            re = new System.Text.RegularExpressions.Regex("FLAG_W");
            if (re.IsMatch(macroline))
            {
                flags |= FLAG_W;
            }
            re = new System.Text.RegularExpressions.Regex("FLAG_M");
            if (re.IsMatch(macroline))
            {
                flags |= FLAG_M;
            }
            re = new System.Text.RegularExpressions.Regex("FLAG_E");
            if (re.IsMatch(macroline))
            {
                flags |= FLAG_E;
            }
            re = new System.Text.RegularExpressions.Regex("FLAG_UNSIGNED");
            if (re.IsMatch(macroline))
            {
                flags |= FLAG_UNSIGNED;
            }
            re = new System.Text.RegularExpressions.Regex("FLAG_LONG");
            if (re.IsMatch(macroline))
            {
                flags |= FLAG_LONG;
            }
            re = new System.Text.RegularExpressions.Regex("FLAG_BYTE");
            if (re.IsMatch(macroline))
            {
                flags |= FLAG_BYTE;
            }
            re = new System.Text.RegularExpressions.Regex("FLAG_COSPHI");
            if (re.IsMatch(macroline))
            {
                flags |= FLAG_COSPHI;
            }
            if ((value = Helpers.extract(macroline, "DDSNR")) != null)
            {
                LinkDDS = Helpers.GetINT(value, -1);
            }
            else
            {
                // A line without DDSNR gets -1 here.
                LinkDDS = -1;
            }
            if ((value = Helpers.extract(macroline, "NMSPREP")) != null)
            {
                // NMSPREP gives the namespace count; NMSPACE1..NMSPACEn are stored at positions
                // 0..n-1. A count of 0 gives an empty array, and a negative count makes the array
                // allocation throw.
                int count = Helpers.GetINT(value, 0);
                namespaces = new string[count];
                for (int i = 1; i <= count; i++)
                {
                    namespaces[i - 1] = Helpers.extractString(macroline, "NMSPACE" + i.ToString(), "#: ");
                }
            }
            else
            {
                // An empty array rather than null, so callers can iterate namespaces without a
                // null check.
                namespaces = new string[0];
            }

        }

        public string LineForLoader()
        {
            string s = "";
            int chksum = 0;
            // Word order is type code, index, DDS link, packed levels, flags, then checksum; with
            // 0x300 added, T_ANALOG (4) is written as 0x304.
            s += Helpers.Hex16(0x300 + (int)type, ref chksum);
            s += Helpers.Hex16(index, ref chksum);
            s += Helpers.Hex16(LinkDDS, ref chksum);
            // levelR goes into the high byte and levelW into the low byte, e.g. 2 and 3 give
            // 0x0203. This holds only while levelW stays within 0..255, because the value is added
            // rather than masked.
            s += Helpers.Hex16((levelR << 8) + (levelW), ref chksum);
            s += Helpers.Hex16(flags, ref chksum);
            // The accumulated chksum is negated and cut to 16 bits, e.g. 0x1234 becomes 0xEDCC.
            // This word is written without the ref argument, so it is not added back into the sum.
            chksum = (-chksum) & 0xffff;
            s += Helpers.Hex16(chksum);
            return s;
        }

        public bool Writeable()
        {
            return ((flags & FLAG_W) != 0);
        }

        public bool Unsigned()
        {
            return ((flags & FLAG_UNSIGNED) != 0);
        }

        public bool Long()
        {
            return ((flags & FLAG_LONG) != 0);
        }

        public bool Cosphi()
        {
            return ((flags & FLAG_COSPHI) != 0);
        }

        /// <summary>
        /// Only R, W, M and E are listed; UNSIGNED, LONG, BYTE and COSPHI never appear in this
        /// string.
        /// </summary>
        public string Flagstring()
        {
            string s = "";
            if ((flags & FLAG_R) != 0) s += "R";
            if ((flags & FLAG_W) != 0) s += "W";
            if ((flags & FLAG_M) != 0) s += "M";
            if ((flags & FLAG_E) != 0) s += "E";
            return s;
        }

        public string Typename()
        {
            switch (type)
            {
                case DS_Types.T_BOOLEAN: return "Bool";
                case DS_Types.T_ENUM_BOOLEAN: return "Enum Bool";
                case DS_Types.T_INTEGER: return "Integer";
                case DS_Types.T_ENUM_INTEGER: return "Enum";
                case DS_Types.T_ANALOG: return "Analog";
                case DS_Types.T_TIME: return "Time";
                case DS_Types.T_STRING: return "String";
                case DS_Types.T_TEXT: return "Text";
                case DS_Types.T_LOGMAN: return "Logman";
                case DS_Types.T_ANALOGMAN: return "Analogman";
                // Reached for values outside the named members, such as 8, which the enum skips
                // between T_TEXT and T_LOGMAN.
                default: return "???";
            }
        }
    }
}
