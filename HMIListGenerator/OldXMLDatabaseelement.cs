/*
 * Holds one record of a flat database as public string fields that all start out empty. Next to
 * general fields such as index, name, varname, type, level, flags and the default, minimum and
 * maximum values, it has a _00 group and one group per two-letter suffix, each made of descript,
 * format and unit fields. The descript_ and unit_ prefixes match the source values that
 * Motohawk.localization writes. Fields are read and written directly, with no validation or
 * conversion.
 */
namespace HMIListGenerator
{
    /// <summary>
    /// Every value, index, minimum and maximum included, is a string, so numbers compare and sort
    /// as text unless a caller converts them.
    /// </summary>
    public class OldXMLDatabaseelement
    {
        /// <summary>
        /// Every field starts as an empty string so it can be concatenated or compared without null
        /// checks.
        /// </summary>
        public OldXMLDatabaseelement()
        {
            index = "";
            name = "";
            varname = "";
            source = "";
            type = "";
            level = "";
            flags = "";
            default_ = "";
            minimum = "";
            maximum = "";
            extra = "";
            permit = "";
            GAPCategory = "";
            GAPBlockName = "";
            GAPField = "";
            namespace1 = "";
            namespace2 = "";
            namespace3 = "";
            layout = "";
            descript_00 = "";
            format_00 = "";
            unit_00 = "";
            descript_DE = "";
            format_DE = "";
            unit_DE = "";
            descript_US = "";
            format_US = "";
            unit_US = "";
            descript_JP = "";
            format_JP = "";
            unit_JP = "";
            descript_PT = "";
            format_PT = "";
            unit_PT = "";
            descript_CN = "";
            format_CN = "";
            unit_CN = "";
            descript_RU = "";
            format_RU = "";
            unit_RU = "";
            descript_TR = "";
            format_TR = "";
            unit_TR = "";
            descript_ES = "";
            format_ES = "";
            unit_ES = "";
            descript_KR = "";
            format_KR = "";
            unit_KR = "";
            descript_FR = "";
            format_FR = "";
            unit_FR = "";
            descript_NL = "";
            format_NL = "";
            unit_NL = "";
            descript_IT = "";
            format_IT = "";
            unit_IT = "";
            descript_SE = "";
            format_SE = "";
            unit_SE = "";
            descript_PL = "";
            format_PL = "";
            unit_PL = "";
            comment = "";
        }


        public string index;
        public string name;
        public string varname;
        public string source;
        public string type;
        public string level;
        public string flags;
        /// <summary>
        /// The trailing underscore is needed because default is a C# keyword.
        /// </summary>
        public string default_;
        public string minimum;
        public string maximum;
        public string extra;
        public string permit;
        public string GAPCategory;
        public string GAPBlockName;
        public string GAPField;
        /// <summary>
        /// namespace is a C# keyword too, so these three fields carry a number.
        /// </summary>
        public string namespace1;
        public string namespace2;
        public string namespace3;
        public string layout;
        /// <summary>
        /// Groups follow the order _00, DE, US, JP, PT, CN, RU, TR, ES, KR, FR, NL, IT, SE, PL,
        /// each as descript, format, unit; a new suffix needs three fields here and three matching
        /// assignments in the constructor so that it does not start as null.
        /// </summary>
        public string descript_00;
        public string format_00;
        public string unit_00;
        public string descript_DE;
        public string format_DE;
        public string unit_DE;
        public string descript_US;
        public string format_US;
        public string unit_US;
        public string descript_JP;
        public string format_JP;
        public string unit_JP;
        public string descript_PT;
        public string format_PT;
        public string unit_PT;
        public string descript_CN;
        public string format_CN;
        public string unit_CN;
        public string descript_RU;
        public string format_RU;
        public string unit_RU;
        public string descript_TR;
        public string format_TR;
        public string unit_TR;
        public string descript_ES;
        public string format_ES;
        public string unit_ES;
        public string descript_KR;
        public string format_KR;
        public string unit_KR;
        public string descript_FR;
        public string format_FR;
        public string unit_FR;
        public string descript_NL;
        public string format_NL;
        public string unit_NL;
        public string descript_IT;
        public string format_IT;
        public string unit_IT;
        public string descript_SE;
        public string format_SE;
        public string unit_SE;
        public string descript_PL;
        public string format_PL;
        public string unit_PL;
        /// <summary>
        /// The free-text comment field comes last, after all suffix groups.
        /// </summary>
        public string comment;
    }
}
