using System;

namespace HMIListGenerator
{
	class Parameters
	{
		
		
		/// <summary>
		/// Single-letter codes compared against the entries of ParseDescript.Argtypes; each type
		/// code appears in comma-separated form in the XML Argtypes element.
		/// </summary>
		public const String Argtypedescript_index       = "i"; //Index to Emtpy-Set
		public const String Argtypedescript_bitmap      = "p"; //Persistent features
		public const String Argtypedescript_numeric     = "n"; //numeric value
		public const String Argtypedescript_flags       = "f"; //Bitfleld
		public const String Argtypedescript_link        = "l"; //Link
		public const String Argtypedescript_command     = "C"; //Macro Command
		
		
	// Buttontypen, in denen die Argumente definiert sind.
		
		public const String Buttontypedescript_button    = "B";
		/// <summary>
		/// Button type codes; nothing in these files reads them.
		/// </summary>
		public const String Buttontypedescript_screen    = "S";
	}
}
