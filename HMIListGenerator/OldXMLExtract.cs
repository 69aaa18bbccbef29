/*
 * Holds three strings, index, extra and type, all set by its constructor.
 */
namespace HMIListGenerator
{
	public class OldXMLExtract
	{
        public OldXMLExtract(string _index, string _extra, string _type)
		{
			index = _index;
			extra = _extra;
            type = _type;
		}
		public string index;
        public string extra;
        public string type;
    }
}
