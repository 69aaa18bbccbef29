using System;

namespace HMIListGenerator
{
	/// <summary>
	/// Holds one parsed macro line. Type lookups go back to Parser.ParseDescriptList through
	/// PosInParseDescriptList, so Parser.init must have run first.
	/// </summary>
	public class ParseResult
	{
		public String    [] Arguments_;
		int     []	ArgumentsAsNumeric_;
		public String	Comment;
		public String	Command;
		public int		PosInParseDescriptList;
		
		public ParseResult(int _PosInParseDescriptList)
		{
			PosInParseDescriptList = _PosInParseDescriptList;  // Querbezug zur Definition der Komponenten
			// Sized to Parser.MAXNOOFARGUMENTS (20); Parse and GetDefault fill every slot from 0
			// to 19.
			Arguments_	= new string[Parser.MAXNOOFARGUMENTS];
			ArgumentsAsNumeric_ = new int[Parser.MAXNOOFARGUMENTS];
			Command     = "";
			Comment		= "";
		}

		public String Arguments(int position) {
			return(Arguments_[position]);
		}
		
		
		public String ArgumentsForListview(int position) {
			// Types come from the definition this line matched, not the first one with its command.
			String ArgTypedescript = Argtypes[position];
			switch(ArgTypedescript) {
				case Parameters.Argtypedescript_index:
					if(ArgumentsAsNumeric(position) == 0) {
						return("0");  // no index defined
					} else {
						// Index arguments display as "number:text", e.g. 3 and "Main" give
						// "3:Main".
						return((ArgumentsAsNumeric_[position]).ToString().Trim()+":"+Arguments_[position]);
					}
				default:
					return(Arguments_[position]);
			}
		}

		public int ArgumentsAsNumeric(int position) {
			return(ArgumentsAsNumeric_[position]);
		}
		
		public void SetArguments(int position, String txt) {
			// Slots with an empty type code fall to default and keep whatever they held, which is
			// null in a new result.
			String ArgTypedescript = Argtypes[position];
			switch(ArgTypedescript) {
				case Parameters.Argtypedescript_bitmap:
					Arguments_[position]    = txt;
					ArgumentsAsNumeric_[position]       = 0;
					break;
				case Parameters.Argtypedescript_index:
					if (txt.Trim() == "0" || txt.Trim() == "0:0") {
						Arguments_[position] = "0";
						ArgumentsAsNumeric_[position]    = 0;
					} else {
						String [] splitted = txt.Split(':');
						// Keeps the part after the first colon when one is present, so "3:Main"
						// stores 3 and "Main"; text without a colon is stored whole, with 0.
						txt = (splitted.GetUpperBound(0) == 0) ? splitted[0].Trim() : splitted[1].Trim();
						Arguments_[position] = txt;
						ArgumentsAsNumeric_[position]    = (splitted.GetUpperBound(0) == 0) ? 0 : Helpers.GetINT(splitted[0].Trim(), 0);
					}
					break;
				// Flags leave the numeric slot untouched; it keeps its previous value, which is 0
				// in a new result.
				case Parameters.Argtypedescript_flags:
					Arguments_[position]    = txt;
					break;
				case Parameters.Argtypedescript_link:
					Arguments_[position]    = txt;
					ArgumentsAsNumeric_[position]    = 0;
					break;
				case Parameters.Argtypedescript_numeric:
					Arguments_[position]    = txt;
					ArgumentsAsNumeric_[position]    = 0;
					break;
				default:
					// Bei diesem Argment wurde anscheinend nichts spezifiziert
					break;
			}

		}
		
		/// <summary>
		/// Always holds 21 entries, because Parser.init pads the list and adds one extra "n" at
		/// index 20.
		/// </summary>
		public String[] Argtypes {
			get { return (Parser.ParseDescriptList[PosInParseDescriptList].Argtypes); }
		}
		public String[] Flaggroups {
			get { return (Parser.ParseDescriptList[PosInParseDescriptList].Flaggroups); }
		}

		public bool IsRegionstart {
			get { return (Parser.ParseDescriptList[PosInParseDescriptList].Regionstart); }
		}
		
		public bool IsRegionend {
			get { return (Parser.ParseDescriptList[PosInParseDescriptList].Regionend); }
		}
		 
		public bool IsBodystart {
			get { return (Parser.ParseDescriptList[PosInParseDescriptList].Bodystart);  }
		}
		 
		public int NoOfHMIWords {
			get { return (Parser.ParseDescriptList[PosInParseDescriptList].DataFromMacroRulesNo);  }
		}
		 
		public int NoOfArguments {
			get { return (Parser.ParseDescriptList[PosInParseDescriptList].NoOfArguments); }
		}
		 
		

	}
}
