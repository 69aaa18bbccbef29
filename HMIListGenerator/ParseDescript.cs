using System;

namespace HMIListGenerator
{
	/// <summary>
	/// Diese Klasse besitzt die statischen elemente der Parserdefinition.
	/// </summary>
	public class ParseDescript
	{
		//Start einer Region.
		public bool Regionstart;
		//Ende einer Region.
		public bool Regionend;
		//Hier richtet sich der Einzug für diese Zeile nach dem Regionstart aus.
		public bool	Bodystart;
		//String, der im der Textzeile vorhanden sein muß, um anstelle der gelb
		//markierten Zeile, die rot markierte Zeile zu verwenden.
		public String Exclude;
		//Zu dieser Zeile muß die Indentation beachtet werden, das geschieht in
		//folgender Weise:
		//"":	   		Indent = HANDLE_NOTHING
		//"-":	   		Indent = DEINDENT
		//"+":	   		Indent = INDENT
		//"-begin +end":    Indent = DEINDENT_THIS_LINE_ONLY
		public String	Indentmode;
		//Durch diese Kommandotextzeile wird diese Zeile identifiziert.
		public String Command;
		//Der Kommandotext wird von einem Klammernpaar eingeschlossen, in dem
		//sich eine beliebige Anzahl von Argumenten, durch Komma getrennt,
		//befinden können.
		public int NoOfArguments;
		//Hier findet eine Gerenalisierung der Funktion statt. Dabei wird
		//spezifiziert, welche Aktion bei jedem Argument ausgeführt werden soll.
		// "C" = Macro Command (which must be resolved to an index as well)
		// "i" = index on a list of products (index SETs in ASF)
		// "p" = picture name
		// "f" = Flag
		// "l" = link to next screen
		// "s" = screen name
		// "s" = String
		// "n" = numeric, float value, which must be converted to I/O
		public String[]	Argtypes;
		//Bei der Analyse des Kommandos muß festgestellt werden, welcher der Buttondescripter
		//zu benutzen ist. Dies erfolgt durch die Analyse dieses regular Expressions.
		public String	SearchPattern;
		//In ASF0201 sind manchmal mehrere Datenworte zu einer Funktion verwendet worden.
		public int		DataFromMacroRulesNo;
		//In ASF 0201 sind Gruppen von Flags zusammengefasst worden
		public String[] Flaggroups;
		//Eine Erklärung, wozu ist diese Zeile denn gut ist.
		public String	Explanation;
		
		/// <summary>
		/// Plain field copy. Argtypes and Flaggroups are stored by reference, not copied.
		/// </summary>
		public ParseDescript(
				bool	_Regionstart, 
				bool	_Regionend, 
				bool	_Bodystart, 
				String	_Exclude,
				String	_Indentmode,
				String	_Command, 
				int		_NoOfArguments, 
				String[]	_Argtypes, 
				String	_SearchPattern,
				int		_DataFromMacroRulesNo,
				String[]	_Flaggroups,
				String	_Explanation
				)
		{
			Exclude			= _Exclude;
			Indentmode		= _Indentmode;
			Regionstart		= _Regionstart;
			Regionend		= _Regionend;
			Bodystart		= _Bodystart;
			Command			= _Command;
			NoOfArguments	= _NoOfArguments;
			Argtypes		= _Argtypes;
			SearchPattern	= _SearchPattern;
			 // Counts how many data words one function uses; read back through
			 // ParseResult.NoOfHMIWords.
			 DataFromMacroRulesNo = _DataFromMacroRulesNo;
			 Flaggroups = _Flaggroups;
			 Explanation = _Explanation;
		}
	}
}
