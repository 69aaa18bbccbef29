/*
 * Holds the settings of one HMI parameter block and renders them as a Block XML fragment through
 * asString. The constructor stores every value. Other code then sets hasNameblock before asString
 * runs, because asString reads it for the VAR field. asString branches on the type string. Integer
 * blocks add INT_FORMAT and FLAG_MAP. Enumeration blocks add an RPT repeat group with one MSG_
 * field per entry. Bitfield blocks replace H_MSG, VAR and FLAG_EDS with a fixed set of repeated
 * bit fields. Every block gets the NMSPACE_ fields, the security fields and the _REF output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;

namespace HMIListGenerator
{
    /// <summary>
    /// One HMI parameter block; type selects among integer (HMI_PT_DB), enumeration (HMI_ENUM_DB)
    /// and bitfield (HMI_BITFIELD) layouts.
    /// </summary>
    class GAP_HMI_PT_DB
    {

        /// <summary>
        /// Used in the Blockname attribute and the ORDER field, so index 12 gives Blockname NO_12
        /// and ORDER 12.
        /// </summary>
        public int index;
        public string category;
        private string namespaceindex;
        /// <summary>
        /// Placed inside the Description element between literal quote characters, and not escaped
        /// here.
        /// </summary>
        private string descript;
        public string type;
        /// <summary>
        /// Block position, written as the x1 and y1 attributes.
        /// </summary>
        public int x;
        public int y;
        /// <summary>
        /// Written unchanged as RD_SEC and WR_SEC for every block type.
        /// </summary>
        private int r_sec;
        private int w_sec;
        /// <summary>
        /// map only reaches the output for HMI_PT_DB, and eds only for non-bitfield types.
        /// </summary>
        private bool map;
        private bool eds;
        private double format;
        /// <summary>
        /// Read only for HMI_ENUM_DB, so other types can pass any list here. namespaces, in
        /// contrast, is read for every type.
        /// </summary>
        private List<int> enumeration;
        private List<string> namespaces;
        public string group;
        public bool writeable;
        public string defaultt;
        public string min;
        public string max;
        public string int_format;
        public string name;
        public bool hasNameblock;

        /// <summary>
        /// The two lists are stored by reference, so later changes to them by the caller show up in
        /// asString output.
        /// </summary>
        public GAP_HMI_PT_DB(int index_, string category_, string namespaceindex_, string descript_, string type_, int x_, int y_, int r_sec_, int w_sec_, bool map_, bool eds_, double format_,List<int> enumeration_, List<string> namespaces_, string group_, bool writeable_, string defaultt_,string min_,string max_, string int_format_, string name_)
        {
            index = index_;
            category = category_;
            namespaceindex = namespaceindex_;
            descript = descript_;
            type = type_;
            x = x_;
            y = y_;
            r_sec = r_sec_;
            w_sec = w_sec_;
            map = map_;
            eds = eds_;
            format = format_;
            enumeration = enumeration_;
            namespaces = namespaces_;
            group = group_;
            writeable = writeable_;
            defaultt = defaultt_;
            min = min_;
            max = max_;
            int_format = int_format_;
            name = name_;

            // Starts false; set externally when a matching name block exists so VAR can reference
            // it.
            hasNameblock = false;

        }




        /// <summary>
        /// Builds the block XML by hand; group and namespaces are escaped here, the description
        /// comes escaped from the caller.
        /// </summary>
        public string asString()
        {
            // These are exact, case-sensitive comparisons. A type matching none of the three gets
            // the non-bitfield fields but no INT_FORMAT, FLAG_MAP or MSG_ fields.
            bool isintformat = (this.type == "HMI_PT_DB");
            bool isenumformat = (this.type == "HMI_ENUM_DB");
            bool isbitfield = (this.type == "HMI_BITFIELD");
            // The output is built by concatenation with fixed indentation: the Block at four
            // spaces, its children at six, and their contents at eight. Each line ends with a
            // newline.
            string ret="";
            // For example, group "A&B", index 3 and type HMI_PT_DB give Category="A&amp;B"
            // Blockname="NO_3" Type="HMI_PT_DB". The type string itself is not escaped.
            ret = ret+"    <Block Category=\""+SecurityElement.Escape(this.group)+"\" Blockname=\"NO_"+this.index.ToString()+"\" Type=\""+this.type+"\" x1=\""+x+"\" y1=\""+y+"\" Shape=\"Generic\">\n";
            if (isbitfield)
            {
                // Only bitfield blocks carry a Rategroup element.
                ret = ret + "      <Rategroup>160</Rategroup>\n";

            }
            // descript "Speed" produces <Description>"Speed"</Description>.
            ret = ret + "      <Description>\"" + this.descript + "\"</Description>\n";

            ret = ret + "      <IsDeadCodeSink />\n";

            ret = ret + "      <DocumentationStyle>1</DocumentationStyle>\n";

            // RepeatCount must equal the number of NMSPACE_ fields written below, each numbered
            // from 1.
            ret = ret + "      <RepeatGroup Name=\"RPTnmspace\" RepeatCount=\"" + this.namespaces.Count + "\" />\n";


            if (isenumformat)
            {
                // For enumerations, RPT count must match the MSG_ fields emitted later.
                ret = ret + "      <RepeatGroup Name=\"RPT\" RepeatCount=\"" + this.enumeration.Count() + "\" />\n";
            }


            if (isbitfield)
            {
                ret = ret + "      <RepeatGroup Name=\"RPTFIELD\" RepeatCount=\"2\" />\n";
                // Bitfields write ORDER here; other types write it after the namespace fields.
                ret = ret + "      <InputField Name=\"ORDER\" Value=\"" + index + "\" />\n";

            }
            

            if (!isbitfield)
            {
                // Non-bitfield blocks always get an empty H_MSG field.
                ret = ret + "      <InputField Name=\"H_MSG\" Value=\"\" />\n";
            }


            ret = ret + "      <InputField Name=\"RD_SEC\" Value=\"" + r_sec + "\" />\n";
            ret = ret + "      <InputField Name=\"WR_SEC\" Value=\"" + w_sec + "\" />\n";



            if (isbitfield)
            {
                // Bitfields write a fixed FLAG_W of FALSE where other types write VAR.
                ret = ret + "      <InputField Name=\"FLAG_W\" Value=\"FALSE\" />\n";
            }
            
            if (!isbitfield)
            {
                // References the name block's input, e.g. group "G", index 7 gives "G.NO_7_T.IN";
                // empty when no name block exists.
                ret = ret + "      <InputField Name=\"VAR\" Value=\"" + (hasNameblock? SecurityElement.Escape(this.group) + ".NO_" + index.ToString() + "_T.IN" : "") + "\" />\n";
            }





            // count starts at 1 and is post-incremented. Namespaces "a" and "b" therefore get
            // RepeatNumber1 values 1 and 2, matching RPTnmspace's count of 2.
            int count = 1;
            foreach (string ns in namespaces)
            { 
                
                // The surrounding quotes are already written as &quot; because they sit inside an
                // attribute; only ns goes through escaping. For example, ns "x<y" gives
                // Value="&quot;#: x&lt;y&quot;".
                ret = ret + "      <InputField Name=\"NMSPACE_\" Value=\"&quot;#: " + SecurityElement.Escape(ns) + "&quot;\">\n";
                ret = ret + "        <Hide />\n";
                ret = ret + "        <RepeatLevel>1</RepeatLevel>\n";
                ret = ret + "        <RepeatNumber1>" + (count++) + "</RepeatNumber1>\n";
                ret = ret + "      </InputField>\n";
            }
            
            
            if (!isbitfield)
            {

                ret = ret + "      <InputField Name=\"ORDER\" Value=\"" + index + "\" />\n";




                if (isintformat)
                {
                    // format is a double, written with '.' whatever the machine culture.
                    ret = ret + "      <InputField Name=\"INT_FORMAT\" Value=\"" + format.ToString(CultureInfo.InvariantCulture) + "\" />\n";
                    // FLAG_MAP is hidden and appears only for HMI_PT_DB blocks.
                    ret = ret + "      <InputField Name=\"FLAG_MAP\" Value=\"" + (map ? "TRUE" : "FALSE") + "\">\n";
                    ret = ret + "        <Hide />\n";
                    ret = ret + "      </InputField>\n";
                }



                // Written for every non-bitfield type, including enumerations and unrecognised
                // types.
                ret = ret + "      <InputField Name=\"FLAG_EDS\" Value=\"" + (eds ? "TRUE" : "FALSE") + "\">\n";
                ret = ret + "        <Hide />\n";
                ret = ret + "      </InputField>\n";

                // Reset so MSG_ numbering restarts at 1 independent of the namespace fields.
                count = 1;
                if (isenumformat)
                {
                    foreach (int enumm in enumeration)
                    {
                         
                        // Entries are written as their integer text and, unlike NMSPACE_, are not
                        // hidden. For example, enumeration [4, 9] gives "#: 4" with repeat number
                        // 1 and "#: 9" with repeat number 2.
                        ret = ret + "      <InputField Name=\"MSG_\" Value=\"&quot;#: " + enumm.ToString() + "&quot;\">\n";
               
                        ret = ret + "        <RepeatLevel>1</RepeatLevel>\n";
                        ret = ret + "        <RepeatNumber1>" + count + "</RepeatNumber1>\n";
                        ret = ret + "      </InputField>\n";
            
                        count++;

                    }
                }




            }

            if (isbitfield)
            {
                // Bitfields get one fixed repeat entry at 16 bits; RPTFIELD is declared as 2 but
                // only entry 1 is written.
                ret = ret + "      <InputField Name=\"SIZE\" Value=\"&quot;16&quot;\">\n";
                ret = ret + "        <Hide />\n";
                ret = ret + "      </InputField>\n";



                // Every repeated bit field uses repeat number 1. IVAR_ and GROUP_ stay visible,
                // while BVAR_, BITPOS_, NUMBITS_ and ENUM_ are hidden; the values are empty or
                // fixed.
                ret = ret + "      <InputField Name=\"IVAR_\" Value=\"\">\n";
                ret = ret + "        <RepeatLevel>1</RepeatLevel>\n";
                ret = ret + "        <RepeatNumber1>1</RepeatNumber1>\n";
                ret = ret + "      </InputField>\n";

                ret = ret + "      <InputField Name=\"BVAR_\" Value=\"\">\n";
                ret = ret + "        <Hide />\n";
                ret = ret + "        <RepeatLevel>1</RepeatLevel>\n";
                ret = ret + "        <RepeatNumber1>1</RepeatNumber1>\n";
                ret = ret + "      </InputField>\n";

                ret = ret + "      <InputField Name=\"GROUP_\" Value=\"\">\n";
                ret = ret + "        <RepeatLevel>1</RepeatLevel>\n";
                ret = ret + "        <RepeatNumber1>1</RepeatNumber1>\n";
                ret = ret + "      </InputField>\n";

                ret = ret + "      <InputField Name=\"BITPOS_\" Value=\"0\">\n";
                ret = ret + "        <Hide />\n";
                ret = ret + "        <RepeatLevel>1</RepeatLevel>\n";
                ret = ret + "        <RepeatNumber1>1</RepeatNumber1>\n";
                ret = ret + "      </InputField>\n";

                ret = ret + "      <InputField Name=\"NUMBITS_\" Value=\"8\">\n";
                ret = ret + "        <Hide />\n";
                ret = ret + "        <RepeatLevel>1</RepeatLevel>\n";
                ret = ret + "        <RepeatNumber1>1</RepeatNumber1>\n";
                ret = ret + "      </InputField>\n";


                ret = ret + "      <InputField Name=\"ENUM_\" Value=\"\">\n";
                ret = ret + "        <Hide />\n";
                ret = ret + "        <RepeatLevel>1</RepeatLevel>\n";
                ret = ret + "        <RepeatNumber1>1</RepeatNumber1>\n";
                ret = ret + "      </InputField>\n";


            }





            // Every block type ends with an unreferenced _REF output.
            ret = ret + "      <OutputField Name=\"_REF\" IsReferenced=\"false\">\n";
            ret = ret + "        <OutputTextState />\n";
            ret = ret + "      </OutputField>\n";

            if (isbitfield)
            {

                // Bitfield blocks add a second output named after their type.
                ret = ret + "      <OutputField Name=\"HMI_BITFIELD\" IsReferenced=\"false\">\n";
                ret = ret + "      <OutputTextState />\n";
                ret = ret + "      </OutputField>\n";
            }





            ret = ret + "    </Block>\n";




            // Returns only this Block element, ending in a newline, for the caller to join with
            // other blocks.
            return ret;


        }
    }
}
