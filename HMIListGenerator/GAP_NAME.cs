/*
 * Holds one block's index, type, position, default, range and group, and renders them through
 * asString as an XML Block element with fixed rategroup and documentation-style children, one IN
 * input field and one output field named after the type.
 */
using System;

namespace HMIListGenerator
{
    class GAP_NAME
    {
        private int index;
        private string type;
        public int x;
        public int y;
        private string defaultt;
        private string min;
        private string max;
        public string group;

        /// <summary>
        /// Stores the arguments as given; no value is checked or converted.
        /// </summary>
        public GAP_NAME(int index_, string type_, int x_, int y_,string defaultt_, string min_,string max_, string group_)
        {
            index = index_;
            type = type_;
            x = x_;
            y = y_;
            defaultt = defaultt_;
            min = min_;
            max = max_;
            group = group_;

        }


        public string asString()
        {
            string ret = "";
            ret = ret + "    <Block Category=\"" + this.group + "\" Blockname=\"NO_"+this.index.ToString()+"_T\" Type=\""+type+"\" x1=\""+x+"\" y1=\""+y+"\" Shape=\"Special\">\n";
            ret = ret + "      <Rategroup>160</Rategroup>\n";
            ret = ret + "      <DocumentationStyle>1</DocumentationStyle>\n";
            // Only type B_NAME leaves out the range: default 10, min 0 and max 100 give Value "*10
            // (0,100)" for other types but "*10" for B_NAME.
            if (type == "B_NAME")
            {
                ret = ret + "      <InputField Name=\"IN\" Value=\"*" + defaultt + "\" />\n";
            }
            else
            {
                ret = ret + "      <InputField Name=\"IN\" Value=\"*" + defaultt + " (" + min + "," + max + ")\" />\n";

            }

            ret = ret + "      <OutputField Name=\""+type+"\" IsReferenced=\"true\">\n";
            ret = ret + "        <OutputTextState />\n";
            ret = ret + "      </OutputField>\n";
            ret = ret + "    </Block>\n";

            return ret;
        }










    }
}
