/*
 * Loads line-parser definitions from an XML file into a static fixed-size table and then matches
 * text lines against them. init must run first, because Parse, GetDefault and the lookups all read
 * ParseDescriptList up to NoOfParsers. Each /parserlist/element becomes one ParseDescript, in file
 * order. Parse tries the definitions in that order and returns a ParseResult holding the index of
 * the first one that fits. ParseResult reads its argument types and flags back from the table
 * through that index.
 */
using System;

using System.Xml.XPath;
using NPOI.HSSF;

namespace HMIListGenerator
{
	public static class Parser
	{
		//Maximale anzahl der Parser.
		public const int     MAXSIZEOFPARSELIST = 500;
		/// <summary>
		/// Sizes the argument arrays of every ParseResult; each definition's argument-type array
		/// has one more slot than this.
		/// </summary>
		public const int     MAXNOOFARGUMENTS = 20;
		//Aktuelle Anzahl der Parser.
		public static int    NoOfParsers;
		//Die Parser an sich.
		public static ParseDescript [] ParseDescriptList = new ParseDescript[MAXSIZEOFPARSELIST];
		
		//Initialisiert die Parser.
		public static void init(String filename)
		{
			XPathDocument doc = new XPathDocument(filename);
			XPathNavigator nav = doc.CreateNavigator();
			// Resetting the count makes a second init overwrite the table from the start; stale
			// entries above the new count are ignored because every lookup stops at NoOfParsers.
			NoOfParsers = 0;

			// Get the nodes.
			XPathNodeIterator itr = nav.Select("/parserlist/element");
			while (itr.MoveNext())
			{
				XPathNodeIterator ChildrenIterator =  itr.Current.SelectDescendants(XPathNodeType.All, false);
				
				// The first descendant's value is taken as the command text, so the command must
				// come first inside each element.
				ChildrenIterator.MoveNext();
				String Command = ChildrenIterator.Current.Value;

				
				// The remaining fields are read from the same iterator in this fixed order.
				String NoOfArgumentsxml = Helpers.ToNextElement("NoOfArguments", ChildrenIterator);
				String Regionstart = Helpers.ToNextElement("Regionstart", ChildrenIterator);
				String Regionend = Helpers.ToNextElement("Regionend", ChildrenIterator);
				String Bodystart = Helpers.ToNextElement("Bodystart", ChildrenIterator);

				String Argtypes = Helpers.ToNextElement("Argtypes", ChildrenIterator);
				String SearchPattern = Helpers.ToNextElement("SearchPattern", ChildrenIterator);				
				String Exclude = Helpers.ToNextElement("Exclude", ChildrenIterator);				
				String Indentmode = Helpers.ToNextElement("Indent", ChildrenIterator);				
				String DatafromMacroRulesNo = Helpers.ToNextElement("DataFromMacroRulesNo", ChildrenIterator);				
				String Flaggroups = Helpers.ToNextElement("Flaggroups", ChildrenIterator);				
				String Explanation = Helpers.ToNextElement("Explanation", ChildrenIterator);				


				String[] Stringdelimiter = new String[1]; Stringdelimiter[0] = ",";
				
				// Splits the comma list and trims each entry, so "i, p" gives {"i","p"}.
				String[] argv = Argtypes.Split(Stringdelimiter, StringSplitOptions.None);
				for (int i = 0; i <= argv.GetUpperBound(0); i++) {
					argv[i] = argv[i].Trim();
				}
				
				// Make sure that the Arguments_ array contains at least 20 entries. Fill up with empty string.
				Array.Resize(ref argv, 21);
				for (int i = 0; i < MAXNOOFARGUMENTS; i++) {
					if (argv[i] == null) {
						argv[i] = "";
					}
				}
				argv[MAXNOOFARGUMENTS] = Parameters.Argtypedescript_numeric;
				
				String[] Grpsargv = Flaggroups.Split(Stringdelimiter, StringSplitOptions.None);
				for (int i = 0; i <= Grpsargv.GetUpperBound(0); i++) {
					Grpsargv[i] = Grpsargv[i].Trim();
				}

				// The flags are true only when their text is exactly "1"; numbers fall back to 0
				// through GetINT.
				ParseDescriptList[NoOfParsers] =
					new ParseDescript(
						Regionstart == "1",
						Regionend == "1",
						Bodystart == "1",
						Exclude,
						Indentmode,
						Command,
						Helpers.GetINT(NoOfArgumentsxml, 0),
						argv,
						SearchPattern,
						Helpers.GetINT(DatafromMacroRulesNo,0),
						Grpsargv,
						Explanation
					);
				NoOfParsers++;
			}
		}

		//Liefert die Position des gefragten Comamnds in der Globalen Liste
		//ParseDescriptList
		public static int GetPosInParseDescriptList(String command)
		{
			// Linear search for an exact command match; the first one wins and -1 means none.
			for (int i = 0; i < NoOfParsers; i++) {
				if (command == ParseDescriptList[i].Command) {
					return(i);
				};
			}
			return(-1);		
		}		
			
		//Diese Funktion liefert den angefragten ParseDescriptor.
		public static ParseDescript GetParseDescript(String command)
		{
			int position = GetPosInParseDescriptList(command);
			if (position < 0) {
				return(null);
			} else {
				return(ParseDescriptList[position]);
			}
		}
		
		
		/// <summary>
		/// Returns null for an unknown command.
		/// </summary>
		public static String[] GetArgtypes(String command)
		{
			int position = GetPosInParseDescriptList(command);
			return(GetArgtypes(position));
		}
		
		private static String[] GetArgtypes(int PosInParseDescriptList)
		{
			if (PosInParseDescriptList < 0) {
				return(null);
			}
			return(ParseDescriptList[PosInParseDescriptList].Argtypes);
		}
		
		public static String[] GetFlaggroup(String command)
		{
			int position = GetPosInParseDescriptList(command);
			return(GetFlaggroup(position));
		}

		private static String[] GetFlaggroup(int PosInParseDescriptList)
		{
			if (PosInParseDescriptList < 0) {
				return(null);
			}
			return(ParseDescriptList[PosInParseDescriptList].Flaggroups);
		}

		//Die statische Funktion liefert den zu einem bestimmten Namen gehörenden
		//Parser.
		public static ParseResult Parse(String str)
		{
			for (int i = 0; i < NoOfParsers; i++) {
				String s = str.Trim();
				String t = ParseDescriptList[i].Command;
				if (s.StartsWith(t)) {
					String comment = "";
					// Everything from the first "//" is treated as comment, so "Btn(1,2) // go"
					// leaves "Btn(1,2)" and the comment "go".
					int comment_start = s.IndexOf("//");
					if(comment_start >= 0) {
						comment = s.Substring(comment_start);
						s = s.Substring(0, comment_start).Trim();
					}
					
					String[] splitted = new String[1];
					bool AgreesWithCommandPattern = false;  // if true, then the current pattern has been found as being the right
										// pattern (between multiple parsers all starting witht the same command
					ParseResult results;
					int i2;
					switch (ParseDescriptList[i].NoOfArguments) {
						case 0:
							// Without arguments the stripped line must equal the command exactly;
							// a longer line that only starts with it falls through to the next
							// definition.
							AgreesWithCommandPattern = (s == t);
							break;
						case 1:
							s = s.Substring(t.Length);
							// A "(" must follow the command directly, otherwise the next
							// definition with the same prefix is tried.
							if(s.Length < 2 || s.Substring(0, 1) != "(") {
								continue; // try next pattern
							};
							// Schneide die Schließende Klammer ab und trenne nach parametern auf.
							s = s.Substring(1);
							// The last character is dropped as the closing parenthesis.
							s = s.Remove(s.Length-1);		
							// A single argument is kept whole, commas included.
							splitted[0] = s;
							AgreesWithCommandPattern = true;
							break;
						default:
							s = s.Substring(t.Length);
							if(s.Length < 2 || s.Substring(0, 1) != "(") {
								continue; // try next pattern
							};
							// Schneide die Schließende Klammer ab und trenne nach parametern auf.
							s = s.Substring(1);
							s = s.Remove(s.Length-1);		
							// "Btn(a, b)" gives {"a"," b"}; a count other than NoOfArguments moves
							// on to the next definition.
							splitted = s.Split(',');
							if(splitted.GetLength(0) != ParseDescriptList[i].NoOfArguments) {
								continue; // try next pattern
							}
							AgreesWithCommandPattern = true;
							break;
					}	
					
					if (AgreesWithCommandPattern) {
						results = new ParseResult(i);
						results.Command = ParseDescriptList[i].Command;
						// Slots beyond the argument count get "", so SetArguments resets them
						// according to their type.
						for (i2 = 0; i2 < Parser.MAXNOOFARGUMENTS; i2++) {
							if (i2 < ParseDescriptList[i].NoOfArguments) {
								results.SetArguments(i2, splitted[i2].Trim());
							} else {
								results.SetArguments(i2, "");
							}
						}
						
						// Strips the leading "//" and surrounding blanks.
						if(comment.StartsWith("//")) {
							comment = comment.Remove(0,2).Trim();
						}
						results.Comment = comment;
						return(results);
					};
				};
			};
			// Null when no definition fits, including when none are loaded.
			return(null);
		}
		
		public static ParseResult GetDefault()
		{
			ParseResult results;
			int i;
			// Builds an argument-less result from the first definition, so at least one must be
			// loaded.
			results = new ParseResult(0);
			results.Command = ParseDescriptList[0].Command;
			for (i = 0; i < Parser.MAXNOOFARGUMENTS; i++) {
				results.SetArguments(i, "");
			}
			
			results.Comment = "";
			return(results);
		}
	}
}
