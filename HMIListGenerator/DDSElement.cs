using System;
using System.Text;

namespace HMIListGenerator
{
    /// <summary>
    /// Parsed form of one DDS macro line; the constructor reads the fields the type needs and
    /// LineForLoader turns them into one hex line.
    /// </summary>
    class DDSElement
    {
        public string type;     // DDSBoolean etc.
        public int LinkDDS;     // DDS6
        public bool DefaultBool;
        public int DefaultInt;  // 0x12345
        private int DefaultIntFractional;
        public float DefaultFloat;
        public string DefaultString;
        public string DefaultAnalogman;
        public string DefaultLogman;
        public int MinInt;
        public int MaxInt;
        private int MinIntFractional;
        private int MaxIntFractional;
        public float MinFloat;
        public float MaxFloat;
        public float Scaling;
        private int Defaulttrans;
        public int[] indices;

        /// <summary>
        /// Reports a line that lacks a field its type needs; parsing goes on and the missing field
        /// keeps its default.
        /// </summary>
        private void IRREGULAR(string macroline)
        {
            Console.WriteLine("irregular line <" + macroline + ">");
        }

        /// <summary>
        /// Every field is read by its tag name, so the order of DEF, MIN, MAX and the rest in the
        /// macro does not matter.
        /// </summary>
        public DDSElement(string macroline)
        {
            // DDS1x2000(5, DDSEnumBool, DEF(TRUE), DIS("5_MODE_OF_OP")          IDX0(3))
            macroline = macroline.Trim();           // not starting or ending with white space
            string s;
            // Without DDSNR the element keeps LinkDDS 0 and is still written out with that link.
            if ((s = Helpers.extract(macroline, "DDSNR")) != null)
            {
                // An unreadable number gives -1 as the link.
                LinkDDS = Helpers.GetINT(s, -1);
            }
            else
            {
                IRREGULAR(macroline);
            }
            // A line without DDSTYPE leaves type null, and LineForLoader then writes only the
            // checksum word.
            if ((s = Helpers.extract(macroline, "DDSTYPE")) != null)
            {
                type = s;
                switch (type)
                {   // "DDSBoolean" but not “DDSEnumBool” but not “DDSInteger” but not “DDSEnumInt” but not “DDSAnalog”
                    case "DDSBoolean":      // uint16 bool
                        if ((s = Helpers.extract(macroline, "DEF")) != null)            // eg. DEF(TRUE)
                            switch (s)
                            {
                                case "TRUE": DefaultBool = true; break;
                                case "FALSE": DefaultBool = false; break;
                                default: IRREGULAR(macroline); break;       // eg. 1.05
                            }
                        else
                            IRREGULAR(macroline);                           // eg. 0.116 missing DEF
                        break;
                    case "DDSEnumBool":     // uint16 enum bool, written like "DEF(TRUE)", but "TRUE" is not considered
                        if ((s = Helpers.extract(macroline, "DEF")) != null)            // eg. DEF(FALSE)
                            switch (s)
                            {
                                case "TRUE": DefaultBool = true; break;
                                case "FALSE": DefaultBool = false; break;
                                default: IRREGULAR(macroline); break;       // eg. 1.05
                            }
                        else
                            IRREGULAR(macroline);                           // eg. 0.128 missing DEF
                        // The array is made before the indices are read, so a missing IDX leaves 0
                        // in its slot and the loader line keeps its length.
                        indices = new int[2];                   // this list is identical for all DDSxBool
                        for (int i = 0; i < 2; i++)             // every item must be available
                        {
                            if ((s = Helpers.extract(macroline, "IDX" + i)) != null)   //  eg IDX2(1028) = "style" FALSE
                                indices[i] = Helpers.GetINT(s, 0);
                            else
                                IRREGULAR(macroline);                   // eg. 1.01, 1.02: missing index
                        }
                        break;
                    case "DDSInteger":      // uint32 int
                        if ((s = Helpers.extract(macroline, "DEF")) != null)        // eg. DEF(200)
                            DefaultInt = Helpers.GetINT(s, 0);
                        else
                            IRREGULAR(macroline);                   // eg. 0.102 OMIT missing DEF
                        if ((s = Helpers.extract(macroline, "MIN")) != null)        // // eg. MIN(-90)
                            MinInt = Helpers.GetINT(s, Int32.MinValue);
                        else
                            IRREGULAR(macroline);                           // eg. 0.102 OMIT missing MIN
                        if ((s = Helpers.extract(macroline, "MAX")) != null)        // eg. MAX(90)
                            MaxInt = Helpers.GetINT(s, Int32.MaxValue);
                        else
                            IRREGULAR(macroline);                           // eg. 0.102 OMIT missing MAX
                        break;
                    case "DDSEnumInt":      // uint32 int
                        if ((s = Helpers.extract(macroline, "DEF")) != null)        // eg. DEF(200)
                            DefaultInt = Helpers.GetINT(s, 0);
                        else
                            IRREGULAR(macroline);                       // eg. 1.13 DISCARD missing DEF
                        if ((s = Helpers.extract(macroline, "MIN")) != null)        // // eg. MIN(-90)
                            MinInt = Helpers.GetINT(s, 0);
                        else
                            IRREGULAR(macroline);                           // eg. 1.13 missing MIN
                        if ((s = Helpers.extract(macroline, "MAX")) != null)        // eg. MAX(90)
                            MaxInt = Helpers.GetINT(s, 0);
                        else
                            IRREGULAR(macroline);                           // eg. % missing MAX
                        if ((s = Helpers.extract(macroline, "DTR")) != null)        // eg. DTR(0)
                            Defaulttrans = Helpers.GetINT(s, 0);
                        else
                            IRREGULAR(macroline);                   // eg. 1.13 missing DTR
                        break;
                    case "DDSAnalog":       // uint32 4 16bit floats in ordinary order (big-endian)
                        if ((s = Helpers.extract(macroline, "DEF")) != null)        // eg. DEF(200)
                            DefaultFloat = Helpers.GetCoderFloat(s, 0);
                        else
                            IRREGULAR(macroline);                       // eg. 0.102 OMIT missing DEF
                        if ((s = Helpers.extract(macroline, "MIN")) != null)        // eg. MIN(-90)
                            MinFloat = Helpers.GetCoderFloat(s, 0);
                        else
                            IRREGULAR(macroline);                           // eg. 0.102 OMIT missing MIN
                        if ((s = Helpers.extract(macroline, "MAX")) != null)        // eg. MAX(90)
                            MaxFloat = Helpers.GetCoderFloat(s, 0);
                        else
                            IRREGULAR(macroline);                           // eg. 0.102 OMIT missing MAX
                        if ((s = Helpers.extract(macroline, "SCALING")) != null)    // eg. SCALING(TRUE)
                            Scaling = Helpers.GetCoderFloat(s, 0);
                        else
                            IRREGULAR(macroline);                               // eg. 0.102 OMIT missing SCALING
                        break;
                    case "DDSTime":         // uint32+uint32
                        int[] v;
                        // The DEF, MIN and MAX pairs are whole part and fraction; only the low 16
                        // bits of the fraction reach the loader line.
                        if ((v = Helpers.extractPairOfInts(macroline, "DEF")) != null)   // eg. DEF(200,500) =  milli,micro  without quote
                        {
                            DefaultInt = v[0];         // eg. 200
                            DefaultIntFractional = v[1];
                        }
                        else
                            IRREGULAR(macroline);
                        if ((v = Helpers.extractPairOfInts(macroline, "MIN")) != null)   // OODL may be -500,400
                        {
                            MinInt = v[0];
                            MinIntFractional = v[1];
                        }
                        else IRREGULAR(macroline);
                        if ((v = Helpers.extractPairOfInts(macroline, "MAX")) != null)   // OODL may be 200,900
                        {
                            MaxInt = v[0];         // eg. 200
                            MaxIntFractional = v[1];
                        }
                        else
                            IRREGULAR(macroline);
                        break;
                    case "DDSString":       // string,  DDSSTRING3(3,DIS("3_TOOL_NO")DEF("t200"))
                        // String-like types use their own default extractor because the quoted
                        // text can hold characters that the tag extractor would misread.
                        if ((s = Helpers.extractStringdefault(macroline)) != null)  // needs special attention
                            DefaultString = s;              // "t200"
                        else
                            IRREGULAR(macroline);    // eg. "1.25  DDSSTRING152..."  missing DEF
                        break;
                    case "DDSAnalogman":
                        if ((s = Helpers.extractStringdefault(macroline)) != null)  // needs special attention
                            DefaultAnalogman = s;
                        else
                            IRREGULAR(macroline);                           // eg. 1.25  DDSSTRING
                        break;
                    case "DDSLogman":
                        if ((s = Helpers.extractStringdefault(macroline)) != null)  // needs special attention
                            DefaultLogman = s;
                        else
                            IRREGULAR(macroline);                           // eg. 1.25  DDSSTRING
                        break;
                    default:
                        IRREGULAR(macroline);    // eg. D.0 and 0.126 is not a DDS.
                        break;
                }
                // Any DDSTYPE ends here, known or not, so the comment-line message below is given
                // only when DDSTYPE is missing.
                return;
            }
            IRREGULAR(macroline);                       // eg. 0.127 = comment
        }

        /// <summary>
        /// Builds one loader line of 16-bit hex words: type code, link, the values for the type,
        /// then a checksum word. Each Hex16 call with ref check also adds its word to the running
        /// sum.
        /// </summary>
        public string LineForLoader()
        {
            byte[] bytearray;
            string s = "";
            int check = 0;
            switch (type)
            {
                case "DDSBoolean":      // uint16 bool
                    s += Helpers.Hex16(0x0200, ref check); s += Helpers.Hex16(LinkDDS, ref check);
                    s += Helpers.Hex16(DefaultBool ? 1 : 0, ref check);
                    break;
                case "DDSEnumBool":      // uint16 enum bool, written like "DEF(TRUE)", but "TRUE" is not considered
                    s += Helpers.Hex16(0x0201, ref check); s += Helpers.Hex16(LinkDDS, ref check);
                    s += Helpers.Hex16(DefaultBool ? 1 : 0, ref check);
                    s += Helpers.Hex16(indices[0], ref check);       // this list is identical for all DDSxBool
                    s += Helpers.Hex16(indices[1], ref check);
                    break;
                case "DDSInteger":      // uint32 int
                    s += Helpers.Hex16(0x0202, ref check); s += Helpers.Hex16(LinkDDS, ref check);
                    // 32-bit values go out high word first; -90 gives FFFF then FFA6.
                    s += Helpers.Hex16((DefaultInt >> 16) & 0xffff, ref check);
                    s += Helpers.Hex16((DefaultInt >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16((MinInt >> 16) & 0xffff, ref check);
                    s += Helpers.Hex16((MinInt >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16((MaxInt >> 16) & 0xffff, ref check);
                    s += Helpers.Hex16((MaxInt >> 0) & 0xffff, ref check);
                    break;
                case "DDSEnumInt":      // uint32 int
                    s += Helpers.Hex16(0x0203, ref check); s += Helpers.Hex16(LinkDDS, ref check);
                    s += Helpers.Hex16((DefaultInt >> 16) & 0xffff, ref check);
                    s += Helpers.Hex16((DefaultInt >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16((MinInt >> 16) & 0xffff, ref check);
                    s += Helpers.Hex16((MinInt >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16((MaxInt >> 16) & 0xffff, ref check);
                    s += Helpers.Hex16((MaxInt >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16(Defaulttrans, ref check);
                    break;
                case "DDSAnalog":       // uint32 4 16bit floats in little_endian
                    s += Helpers.Hex16(0x0204, ref check); s += Helpers.Hex16(LinkDDS, ref check);
                    // BitConverter gives the bytes in machine order, little-endian on usual
                    // hardware, and each pair is then put high byte first, so 1.0f (00 00 80 3F)
                    // is written as 0000 then 803F.
                    bytearray = BitConverter.GetBytes(DefaultFloat);
                    s += Helpers.Hex16((bytearray[0] << 8) + bytearray[1], ref check);
                    s += Helpers.Hex16((bytearray[2] << 8) + bytearray[3], ref check);
                    bytearray = BitConverter.GetBytes(MinFloat);
                    s += Helpers.Hex16((bytearray[0] << 8) + bytearray[1], ref check);
                    s += Helpers.Hex16((bytearray[2] << 8) + bytearray[3], ref check);
                    bytearray = BitConverter.GetBytes(MaxFloat);
                    s += Helpers.Hex16((bytearray[0] << 8) + bytearray[1], ref check);
                    s += Helpers.Hex16((bytearray[2] << 8) + bytearray[3], ref check);
                    bytearray = BitConverter.GetBytes(Scaling);
                    s += Helpers.Hex16((bytearray[0] << 8) + bytearray[1], ref check);
                    s += Helpers.Hex16((bytearray[2] << 8) + bytearray[3], ref check);
                    break;
                case "DDSTime":      // uint32+uint32
                    s += Helpers.Hex16(0x0205, ref check); s += Helpers.Hex16(LinkDDS, ref check);
                    s += Helpers.Hex16((DefaultInt >> 16) & 0xffff, ref check);
                    s += Helpers.Hex16((DefaultInt >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16((DefaultIntFractional >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16((MinInt >> 16) & 0xffff, ref check);
                    s += Helpers.Hex16((MinInt >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16((MinIntFractional >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16((MaxInt >> 16) & 0xffff, ref check);
                    s += Helpers.Hex16((MaxInt >> 0) & 0xffff, ref check);
                    s += Helpers.Hex16((MaxIntFractional >> 0) & 0xffff, ref check);
                    break;
                case "DDSString":       // string,  DDSSTRING3(3,DIS("3_TOOL_NO")DEF("t200"))
                    s += Helpers.Hex16(0x0206, ref check); s += Helpers.Hex16(LinkDDS, ref check);
                    string s1 = DefaultString ?? "";            // a line without DEF gives an empty string
                    // Only 48 characters fit in the string field; longer text is cut.
                    if (s1.Length > 48)                         // maximum length of a string
                        s1 = s1.Substring(0, 48);
                    byte[] barr = Encoding.UTF8.GetBytes(s1);
                    // The 48 bytes are written as 24 words, and the last byte is always zero
                    // below, so at most 47 characters get through.
                    byte[] arr = new byte[50];                  // one more in case of an odd number of characters
                    for (int i = 0; i < 48; i++)                // precaution
                        if (i < s1.Length)
                            arr[i] = barr[i];                   // every character takes one byte only
                        else
                            arr[i] = 0;                         // padded with null
                    arr[47] = 0;                                // last character always a null
                    for (int i = 0; i < 48; i += 2)
                    {
                        int value16;
                        value16 = arr[i];
                        value16 <<= 8;
                        value16 |= arr[i + 1];
                        s += Helpers.Hex16(value16, ref check);
                    }
                    break;
                case "DDSAnalogman":       // string,
                    s += Helpers.Hex16(0x020A, ref check); s += Helpers.Hex16(LinkDDS, ref check);
                    // all default values are "0", also the bytes that a missing or short DEF leaves out
                    string[] items = (DefaultAnalogman ?? "").Split(new string[] { @"\x" }, StringSplitOptions.None);  // split is done at the escape character (like))
                    //write out as 7 16-bit values
                    byte[] b = new byte[14];                 // maximum length of the string: always 14
                    for (int i = 0; i < 14 && i + 1 < items.Length; i++)
                        b[i] = (byte)Helpers.GetINT("0x" + items[i + 1], 0);
                    // 14 bytes become 7 words, high byte first.
                    for (int i = 0; i < 14; i += 2)
                    {
                        int value16;
                        value16 = b[i];
                        value16 <<= 8;
                        value16 |= b[i + 1];
                        s += Helpers.Hex16(value16, ref check);
                    }
                    break;
                case "DDSLogman":       // string,
                    s += Helpers.Hex16(0x0209, ref check); s += Helpers.Hex16(LinkDDS, ref check);
                    // all default values are "0", also the bytes that a missing or short DEF leaves out
                    string[] items2 = (DefaultLogman ?? "").Split(new string[] { @"\x" }, StringSplitOptions.None);  // split is done at the escape character (like))
                    //write out as 7 16-bit values
                    byte[] c = new byte[14];                 // maximum length of the string: always 14
                    for (int i = 0; i < 14 && i + 1 < items2.Length; i++)
                        c[i] = (byte)Helpers.GetINT("0x" + items2[i + 1], 0);
                    for (int i = 0; i < 14; i += 2)
                    {
                        int value16;
                        value16 = c[i];
                        value16 <<= 8;
                        value16 |= c[i + 1];
                        s += Helpers.Hex16(value16, ref check);
                    }
                    break;
                default:
                    break;
            }
            // Two's complement of the word sum, so all words plus the checksum add to 0 modulo
            // 0x10000; a sum of 0x1234 gives 0xEDCC.
            check = (-check) & 0xffff;
            // Written without ref check, so the checksum word does not count in its own sum.
            s += Helpers.Hex16(check);
            return s;
        }
    }
}
