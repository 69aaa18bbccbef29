/*
 * Bitfield keeps Field objects in the order add is called, in the untyped Fields list, together
 * with an integer order value.
 */
using System.Collections;

namespace HMIListGenerator
{
    public class Bitfield
    {
        public ArrayList Fields;
        public int order;

        public Bitfield(int _order)
        {
            order = _order; 
            Fields = new ArrayList();
        }

        public void add(Field _Field)
        {
            Fields.Add(_Field);
        }
    }
}
