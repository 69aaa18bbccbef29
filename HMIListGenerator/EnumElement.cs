/*
 * Parses one macro line into a DDS link, a repeat count and that many indices, and turns them into
 * a hex record for a loader that ends in a checksum word. The constructor must run first, since
 * LineForLoader only reads the fields it filled.
 */
using System;

namespace HMIListGenerator
{
    class EnumElement
    {
        public int LinkDDS;
        public int Repeat;
        public int[] indices;
        void IRREGULAR(string macroline)
        {
            Console.WriteLine("irregular line <" + macroline + ">");
        }
        /// <summary>
        /// A missing DDSNR or REP key prints the line and leaves that field at 0. With Repeat 0 no
        /// IDX keys are read. The keys read are IDX0 up to IDX(Repeat-1), and a missing one leaves
        /// its slot at 0.
        /// </summary>
        public EnumElement(string macroline)
        {
            string s;
            s = Helpers.extract(macroline, "DDSNR");
            if (s != null)
            {
                LinkDDS = Helpers.GetINT(s, 0);
            }
            else
            {
                IRREGULAR(macroline);
            }
            s = Helpers.extract(macroline, "REP");
            if (s != null)
            {
                Repeat = Helpers.GetINT(s, 0);
            }
            else
            {
                IRREGULAR(macroline);
            }
            indices = new int[Repeat];
            for (int y = 0; y < Repeat; y++)
            {

                s = Helpers.extract(macroline, "IDX" + y.ToString());
                if (s != null)
                {
                    indices[y] = Helpers.GetINT(s, 0);
                }
                else
                {
                    IRREGULAR(macroline);
                }
            }
        }
        public string LineForLoader()
        {
            string s = "";
            int cs = 0;
            // Type HMI-API.doc: ( DJk[2].Typ=16#0100 )
            s += Helpers.Hex16(0x0100, ref cs);
            // Link DDS: ( DJk[1].start_index_in_da=IDX0, repeat formal=PaEnt[IDX0].M, wo M being the number of entries in the array)
            s += Helpers.Hex16(LinkDDS, ref cs);
            s += Helpers.Hex16(Repeat, ref cs);
            for (int i = 0; i < Repeat; i++)
            {
                s += Helpers.Hex16(this.indices[i], ref cs);
            }
            // cs is passed by ref through every Hex16 call above. Negating it and keeping 16 bits
            // gives its two's complement, e.g. cs 0x0105 becomes 0xFEFB, which is appended through
            // the Hex16 overload without cs.
            cs = -cs & 0xffff;
            s += Helpers.Hex16(cs);
            return s;
        }
    }
}
