/*
 * Reduces the preprocessor directives of a C-style source file to those that survive conditional
 * compilation, and writes them to a target file one per line, indented by nesting depth. parse
 * first joins backslash-continued lines and keeps only lines starting with '#'. It then turns the
 * predefinitions and every #if…, #else, #endif and object-like #define into a list of
 * preproelement subclasses, each recording its nesting depth. Next it repeatedly takes the first
 * remaining #if and evaluates it with an ExpressionParser built from the defines before it. Only
 * the chosen branch is spliced back, one level shallower. Once no #if is left, every define value
 * is expanded and condensed against all surviving defines, and the list is written out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace HMIListGenerator
{
    /// <summary>
    /// Base of the parsed directive list; the defaults do nothing, so each subclass overrides only
    /// what applies to it.
    /// </summary>
    class preproelement     // one element of a macro
    {
        /// <summary>
        /// Returns the output text of the element, prefixed by one space per nesting level.
        /// </summary>
        public virtual string info() { return ""; }
        public virtual void replace(ExpressionParser parser) { }
        public virtual void decrementNesting() { }
    }

    class define_ : preproelement
    {
        /// <summary>
        /// Number of enclosing #if blocks not yet resolved; it shrinks by one each time an
        /// enclosing block is resolved.
        /// </summary>
        public int nesting;         // only detected in predefinitions
        public string name;
        public string value;
        public define_(string line, int nesting_)
        {
            nesting = nesting_;
            {            // remove potential comment at the last position
                int index = line.IndexOf("/*");
                if (index >= 0) line = line.Remove(index).Trim();
            }
            // A define without a value, e.g. "#define DEBUG", gets an empty string as its value.
            Regex re = new Regex(@"^#define\s+(\S+)\s*$");
            if (re.IsMatch(line))  // sets stagenpressure to 0
            {
                name = re.Replace(line, @"$1");
                value = "";
            }
            else
            {
                // "#define LIMIT 10 * 2" gives name "LIMIT" and value "10 * 2": everything after
                // the first whitespace run following the name belongs to the value.
                re = new Regex(@"^#define\s+(\S+)\s+(.*)$");
                name = re.Replace(line, @"$1");
                value = re.Replace(line, @"$2");
            }
        }
        public override string info() { return new string(' ', nesting) + "#define " + name + " " + value; }
        public override void replace(ExpressionParser parser) { value = parser.replace(value); }
        public override void decrementNesting() { nesting--; }
    }

    /// <summary>
    /// Holds any directive starting with "#if", including #ifdef and #ifndef; value keeps the whole
    /// directive text, so the evaluator also sees the keyword.
    /// </summary>
    class if_ : preproelement
    {
        public int nesting;
        public string value;
        public if_(string line, int nesting_)
        {
            nesting = nesting_;
            value = line;
        }
        public override string info() { return new string(' ', nesting) + value; }
        public override void replace(ExpressionParser parser) { value = parser.replace(value); }
        public override void decrementNesting() { nesting--; }
    }

    /// <summary>
    /// else_ and endif_ carry the nesting of their own #if, which is how getElseAndEndifPosition
    /// pairs them with it.
    /// </summary>
    class else_ : preproelement
    {
        public int nesting;
        public else_(int nesting_)
        {
            nesting = nesting_;
        }
        public override string info() { return new string(' ', nesting) + @"#else"; }
        public override void replace(ExpressionParser parser) { }
        public override void decrementNesting() { nesting--; }
    }

    class endif_ : preproelement
    {
        public int nesting;
        public endif_(int nesting_)
        {
            nesting = nesting_;
        }
        public override string info() { return new string(' ', nesting) + @"#endif"; }
        public override void replace(ExpressionParser parser) { }
        public override void decrementNesting() { nesting--; }
    }

    // definesparser utilities
    static class definesParser
    {
        /// <summary>
        /// Collects the name/value pairs of every define placed before the first #if and reports
        /// that #if's index. IfPosition is left untouched when the list holds no #if, so callers
        /// preset it to -1.
        /// </summary>
        private static Dictionary<string, string> getDefinesAndPosition(List<preproelement> preprolist, ref int IfPosition)
        {
            Dictionary<string, string> definesdictionary = new Dictionary<string, string>();
            for (int i = 0; i < preprolist.Count(); i++)
            {
                preproelement preproentry = preprolist[i];
                bool isLastdefine = false;
                // Matching on the full type name means only these exact classes are recognised.
                switch (preproentry.GetType().ToString())
                {
                    case "HMIListGenerator.define_":
                        // The first definition wins; a later duplicate is only reported and its
                        // value ignored.
                        if (definesdictionary.ContainsKey(((define_)preproentry).name))
                        {
                            Console.WriteLine(@"**WARNING: <#define " + ((define_)preproentry).name + "> is double");
                        }
                        else
                            definesdictionary.Add(((define_)preproentry).name, ((define_)preproentry).value);
                        break;
                    case "HMIListGenerator.if_":
                        IfPosition = i;
                        isLastdefine = true;
                        break;
                }
                // Defines below the first #if are not collected yet, since resolving that #if may
                // still remove them.
                if (isLastdefine) break;
            }
            return definesdictionary;
        }

        /// <summary>
        /// Scans forward from the #if at IfPosition for the #else and #endif of the same nesting;
        /// deeper ones belong to inner blocks and are skipped. A matching #endif must follow, or
        /// the scan runs past the end of the list.
        /// </summary>
        public static void getElseAndEndifPosition(List<preproelement> preprolist, int IfPosition, ref int ElsePosition, ref int EndifPosition)
        {
            ElsePosition = -1;
            EndifPosition = -1;
            int c = IfPosition;     // should be at the #if
            int Nesting = ((if_)preprolist[c]).nesting;
            bool found = false;
            while (!found)
            {
                c++;
                preproelement preproentry = preprolist[c];
                switch (preproentry.GetType().ToString())
                {
                    case "HMIListGenerator.else_":
                        if (((else_)preproentry).nesting == Nesting) ElsePosition = c;
                        break;
                    case "HMIListGenerator.endif_":
                        if (((endif_)preproentry).nesting == Nesting) found = true;
                        break;
                }
            }
            EndifPosition = c;
        }

        /// <summary>
        /// predefinitions is a comma-separated list of name:value pairs such as "A:1,B:0"; each
        /// becomes a define at nesting 0, placed ahead of all directives from the file.
        /// </summary>
        public static void parse(string predefinitions, string sourcefilename, string targetfilename)
        {
            // read an entire text file to a list of strings
            StreamReader readfile = new StreamReader(File.OpenRead(sourcefilename));
            List<string> readmultilines = new List<string>();       // all lines wuth <\> will be concatenated
            string multilines = "";     // contatenates the lines
            string readfromdisk;
            while (!readfile.EndOfStream)
            {
                readfromdisk = readfile.ReadLine();
                // A line ending in "\" loses that character and the next line is appended
                // directly, so "#define X 1 \" followed by "+2" yields "#define X 1 +2".
                if (multilines != "") multilines += readfromdisk; else multilines = readfromdisk;
                if (multilines.EndsWith(@"\"))
                    multilines = multilines.Remove(multilines.Length - 1);
                else
                {
                    readmultilines.Add(multilines);
                    multilines = "";
                }
            }
            readfile.Close();
            // first collect all processor lines
            List<string> sourcelist = new List<string>();
            foreach (string arg in readmultilines)
            {
                string a = arg.Trim();       // remove surrounding white space
                // Only directive lines are kept; ordinary code is discarded here.
                if (a.StartsWith(@"#"))
                {
                    int Position = a.IndexOf(@"//");
                    if (Position >= 0) a = a.Remove(Position);      // remove any comment
                    sourcelist.Add(a.Trim());
                }
            }

            int nesting = 0;
            List<preproelement> preprolist = new List<preproelement>();
            foreach (string s in predefinitions.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] param = s.Split(new Char[] { ':' });
                // "A:" becomes "#define A" after Trim, i.e. a define with an empty value.
                preprolist.Add(new define_(("#define " + param[0] + " " + param[1]).Trim(), nesting));
            }
            foreach (string a in sourcelist)
            {
                // nesting counts the open #if blocks: the #if takes the depth outside its block,
                // and the counter rises for its contents.
                if (a.StartsWith(@"#if")) { preprolist.Add(new if_(a, nesting)); nesting++; }
                else if (a.StartsWith(@"#define"))
                {          // get all defines for replacement, but ignore macros
                    // Function-like macros, whose name is directly followed by "(" as in "#define
                    // MAX(a,b) ...", are left out of the list.
                    Regex re = new Regex(@"#define\s+\S+\(.*$");
                    if (!re.IsMatch(a))
                        preprolist.Add(new define_(a, nesting));
                }
                else if (a == @"#else") { preprolist.Add(new else_(nesting - 1)); }
                else if (a == @"#endif") { nesting--; preprolist.Add(new endif_(nesting)); }
            }

            int loops = 0;
            int IfPosition;
            while (true)
            {
                // At most 50 #if blocks are resolved; any left after that are written out
                // unevaluated.
                if (loops++ < 50) IfPosition = -1;     // endless loop prevention (restraint)
                else break;
                Dictionary<string, string> definesdictionary = getDefinesAndPosition(preprolist, ref IfPosition);
                if (IfPosition < 0) break;      // no "#if" found: we're done
                if_ ifitem = (if_)preprolist[IfPosition];
                ExpressionParser exp_ = new ExpressionParser(definesdictionary);
                if (!ifitem.value.StartsWith("#ifdef") && !ifitem.value.StartsWith("#ifndef"))
                    ifitem.value = exp_.replace(ifitem.value);      // replace all macros; #ifdef and #ifndef test the name itself
                int ElsePosition = -1, EndifPosition = -1;
                // ElsePosition stays -1 when the block has no #else at its own level.
                getElseAndEndifPosition(preprolist, IfPosition, ref ElsePosition, ref EndifPosition);
                bool ProcessorResult;
                ProcessorResult = exp_.evaluate(ifitem.value);
                List<preproelement> interimlist = new List<preproelement>();
                // The new list is prefix, chosen branch, suffix; the #if, #else and #endif lines
                // and the branch not taken are dropped.
                for (int a = 0; a < IfPosition; a++)                  // all old items up to #if remain unmodified
                {
                    interimlist.Add(preprolist[a]);
                }
                if (ProcessorResult)                        // process the if branch
                {
                    // Without an #else, the true branch runs up to the #endif.
                    for (int a = IfPosition + 1; a < (ElsePosition >= 0 ? ElsePosition : EndifPosition); a++)
                    {       // add these items with reduced nesting
                        preproelement element = preprolist[a];
                        // Lowering the nesting of everything in the kept branch, inner directives
                        // included, keeps inner #if/#else/#endif levels equal to each other and
                        // reduces their printed indentation.
                        element.decrementNesting();
                        interimlist.Add(element);
                    }
                }
                else if (ElsePosition >= 0)
                    for (int a = ElsePosition + 1; a < EndifPosition; a++)          // process the else branch
                    {       // add these items with reduced nesting
                        preproelement element = preprolist[a];
                        element.decrementNesting();
                        interimlist.Add(element);
                    }
                for (int a = EndifPosition + 1; a < preprolist.Count(); a++)          // all after #endif
                {
                    interimlist.Add(preprolist[a]);
                }
                preprolist = interimlist;
            }

            // the last pass for replacements
            int LastIfPosition = -1;
            // With every #if resolved, this dictionary holds all surviving defines; if the 50-pass
            // limit was reached, it stops at the first remaining #if.
            Dictionary<string, string> finaldefinesdictionary = getDefinesAndPosition(preprolist, ref LastIfPosition);
            ExpressionParser entireParser = new ExpressionParser(finaldefinesdictionary);
            StreamWriter finalFile = new StreamWriter(File.Create(targetfilename));
            foreach (preproelement element in preprolist)
            {
                define_ defineElement = element as define_;
                if (defineElement != null)
                {
                    // Each define value is expanded with the final dictionary and then condensed;
                    // #if lines keep whatever text they already have.
                    defineElement.value = entireParser.replace(defineElement.value);
                    defineElement.value = entireParser.condense(defineElement.value);
                }
                finalFile.WriteLine(element.info());
            }
            finalFile.Close();
        }
    }
}
