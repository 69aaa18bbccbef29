/*
 * Plain holder for one Mainlistelement, DDSElement, EnumElement and DatabaseElement plus a
 * bitfield index and element list; the constructor sets every reference to null and BitfieldIndex
 * to the empty string.
 */
using System.Collections.Generic;

namespace HMIListGenerator
{
    class completeTextInfo
    {
        public Mainlistelement Mainlistele;
        public DDSElement DDSEle;
        public EnumElement EnumEle;
        public DatabaseElement Databaseset;
        public string BitfieldIndex;
        public List<DatabaseElement> BitfieldElements;

        public completeTextInfo()
        {
            Mainlistele = null;
            DDSEle = null;
            EnumEle = null;
            Databaseset = null;
            BitfieldIndex = "";
            BitfieldElements = null;
        }

    }
}
