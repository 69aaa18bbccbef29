/*
 * Field describes NoOfBits bits starting at BitPos within a named group, and keeps its alternative
 * texts in the order add is called.
 */
namespace HMIListGenerator
{
    public class Field
    {
        public System.Collections.ArrayList Alternatives;
        public int NoOfBits;
        public int BitPos;
        public string group;

        public Field(int _NoOfBits, int _BitPos, string _group)
        {
            NoOfBits = _NoOfBits;
            BitPos = _BitPos;
            group = _group;
            Alternatives = new System.Collections.ArrayList();
        }
 
        public void add(string AlternativeText)
        {
            Alternatives.Add(AlternativeText);
        }
 
    }
}
