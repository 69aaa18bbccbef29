/*
 * Two plain data holders that only store what their constructors receive: a block name, a repeat
 * count kept as text and a namespace list, and a block type and name with five state strings.
 */
using System.Collections.Generic;

namespace HMIListGenerator
{
    public class correction
    {
        public string Blockname;
        public string RepeatCount;
        public List<string> namespaces;

        public correction(string Blockname_, string RepeatCount_, List<string> namespaces_)
        {
            Blockname = Blockname_;
            RepeatCount = RepeatCount_;
            namespaces = namespaces_;

        }
    }
    
    public class correctionFlags
    {
        public string Blocktype;
        public string Blockname;
        public string stateR;
        public string stateW;
        public string stateMAP;
        public string stateEDS;
        public string stateCOSPH;
        public correctionFlags(string Blocktype_, string Blockname_, string[] flags)
        {
            Blocktype = Blocktype_;
            Blockname = Blockname_;
            // flags needs at least five elements, taken in order as R, W, MAP, EDS and COSPH; any
            // further elements are ignored.
            stateR = flags[0];
            stateW = flags[1];
            stateMAP = flags[2];
            stateEDS = flags[3];
            stateCOSPH = flags[4];
        }

    }
}
