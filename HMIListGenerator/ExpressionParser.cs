/*
 * Decides C-preprocessor style conditions against a table of name:value defines. evaluate settles
 * #ifdef and #ifndef by looking a name up; for #if it calls condense, which first substitutes
 * defined names through replace and then rewrites the text with regular expressions until ideally
 * only 0 or 1 is left. All methods share the PreproRules table built by one of three constructors,
 * and the order of that table decides the order in which replace substitutes names. Nothing is
 * parsed into a tree; every reduction is a string rewrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace HMIListGenerator
{
    class ExpressionParser
    {
        /// <summary>
        /// Maps each define name to its replacement text. replace walks it in order, so a value it
        /// substitutes is seen only by rules that come after its own.
        /// </summary>
        private Dictionary<String, String> PreproRules;
        
        public ExpressionParser(string[] defines)
        {
            // Vorsicht, PreproRules muss absteigend sortiert sein!
            List<string> lines = new List<string>(defines);
            // Sort followed by Reverse gives descending culture-aware order, in which a name comes
            // before any shorter name that is its prefix, e.g. AB_X before AB.
            lines.Sort();
            lines.Reverse();
            
            PreproRules = new Dictionary<string, string>();
            foreach (string x in lines)
            {
                // The part before the first ':' is the name and the part after it the value; text
                // after a second ':' is dropped. An entry without ':' throws
                // IndexOutOfRangeException, and a repeated name throws ArgumentException from
                // Dictionary.Add.
                string[] s = x.Split(':');
                PreproRules.Add(s[0], s[1]);
            }
        }

        /// <summary>
        /// Unlike the array overload, entries are added in the order given, so the caller decides
        /// the rule order.
        /// </summary>
        public ExpressionParser(List<string> defines)
        {
            PreproRules = new Dictionary<string, string>();
            foreach (string x in defines)
            {
                string[] s = x.Split(':');
                PreproRules.Add(s[0], s[1]);
            }
        }

        public ExpressionParser(Dictionary<String, String> PreproRules_)
        {
            // Keeps the caller's dictionary itself, not a copy, so later changes to it are seen by
            // this parser.
            PreproRules = PreproRules_;
        }

        /// <summary>
        /// True only when the name is a key of the table; the value is not looked at, so a name
        /// defined with empty text still counts as defined.
        /// </summary>
        public bool exist(String argument)
        {
            String s;
            return (PreproRules.TryGetValue(argument, out s));
        }

        public string condense(String argument)
        {
            argument = replace(argument);
            Regex r;
            // The passes below run in a fixed order, 30 times over, so a result made by a later
            // pass can be taken up by an earlier one in the next round. Each pass repeats until
            // its pattern stops matching, and the greedy leading group makes each step rewrite the
            // rightmost match. Input needing more rounds, or holding text no pass knows, such as
            // an undefined name, comes back only partly reduced.
            for (int y = 0; y < 30; y++)
            {
                {
                    // Hex literals become decimal first so every later pattern only needs \d+;
                    // e.g. 0x1F becomes 31.
                    r = new Regex("^(.*)0x([\\dA-Fa-f]+)(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string s = r.Replace(argument, "$1");
                        string x = r.Replace(argument, "$3");
                        int p = int.Parse(r.Replace(argument, "$2"), System.Globalization.NumberStyles.HexNumber);
                        argument = s + p.ToString() + x;
                    }
                }
                {
                    // The comparison rules need a non-digit on both sides of the operand pair,
                    // which is why evaluate wraps the expression in parentheses; e.g. (3 == 3)
                    // becomes (1) and (3 == 4) becomes (0).
                    r = new Regex("^(.*\\D)(\\d+)\\s*==\\s*(\\d+)(\\D.*)$");
                    while (r.IsMatch(argument))
                    {
                        string x = r.Replace(argument, "$2");
                        string xx = r.Replace(argument, "$3");
                        {
                            int q = int.Parse(x);
                            int qq = int.Parse(xx);
                            if (q == qq)
                            {
                                argument = r.Replace(argument, "$1") + "1" + r.Replace(argument, "$4");
                            }
                            else
                            {
                                argument = r.Replace(argument, "$1") + "0" + r.Replace(argument, "$4");
                            }
                        }
                    }
                }
                {
                    r = new Regex("^(.*\\D)(\\d+)\\s*!=\\s*(\\d+)(\\D.*)$");
                    while (r.IsMatch(argument))
                    {
                        string x = r.Replace(argument, "$2");
                        string xx = r.Replace(argument, "$3");
                        {
                            int q = int.Parse(x);
                            int qq = int.Parse(xx);
                            if (q != qq)
                            {
                                argument = r.Replace(argument, "$1") + "1" + r.Replace(argument, "$4");
                            }
                            else
                            {
                                argument = r.Replace(argument, "$1") + "0" + r.Replace(argument, "$4");
                            }
                        }
                    }
                }
                {
                    // & and | are computed on the integers and written back in decimal, e.g. (6 &
                    // 3) becomes (2); & runs before | in each round.
                    r = new Regex("^(.*\\D)(\\d+)\\s*&\\s*(\\d+)(\\D.*)$");
                    while (r.IsMatch(argument))
                    {
                        string s = r.Replace(argument, "$1");
                        string x = r.Replace(argument, "$2");
                        string xx = r.Replace(argument, "$3");
                        string y_ = r.Replace(argument, "$4");
                        {
                            int q = int.Parse(x);
                            int qq = int.Parse(xx);
                            argument = s + (q & qq).ToString() + y_;
                        }
                    }
                }
                {
                    r = new Regex("^(.*\\D)(\\d+)\\s*\\|\\s*(\\d+)(\\D.*)$");
                    while (r.IsMatch(argument))
                    {
                        string s = r.Replace(argument, "$1");
                        string x = r.Replace(argument, "$2");
                        string xx = r.Replace(argument, "$3");
                        string y_ = r.Replace(argument, "$4");
                        {
                            int q = int.Parse(x);
                            int qq = int.Parse(xx);
                            argument = s + (q | qq).ToString() + y_;
                        }
                    }
                }
                {
                    // The condition is compared as text with "0", so any other digit string
                    // selects the second operand; e.g. (1 ? 5 : 7) becomes (5), later 5, which is
                    // not a truth value.
                    r = new Regex("^(.*\\D)(\\d+)\\s*\\?\\s*(\\d+)\\s*:\\s*(\\d+)(\\D.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string x = r.Replace(argument, "$2");
                        string y_ = r.Replace(argument, "$3");
                        string z = r.Replace(argument, "$4");
                        string yy = r.Replace(argument, "$5");
                        if (x == "0")
                        {
                            argument = xx + z + yy;
                        }
                        else
                        {
                            argument = xx + y_ + yy;
                        }
                    }
                }
                {
                    // This pass and the next delete one whitespace character beside a number per
                    // step, so operators end up next to their operands, e.g. 1 && 0 becomes 1&&0.
                    r = new Regex("^(.*\\D)(\\d+)\\s(\\D.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string x = r.Replace(argument, "$2");
                        string yy = r.Replace(argument, "$3");
                        argument = xx + x + yy;
                    }
                }
                {
                    r = new Regex("^(.*\\D)\\s(\\d+)(\\D.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string x = r.Replace(argument, "$2");
                        string yy = r.Replace(argument, "$3");
                        argument = xx + x + yy;
                    }
                }
                {
                    // Removes parentheses around a single number together with whitespace after
                    // the closing one, e.g. (1) becomes 1; only then do the || and && rules see
                    // bare 0 and 1.
                    r = new Regex("^(.*)\\s*\\(\\s*(\\d+)\\s*\\)\\s*(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string yy = r.Replace(argument, "$3");
                        argument = xx + r.Replace(argument, "$2") + yy;
                    }
                }
                {
                    // The || and && rules accept only the literals 0 and 1. Operands such as 2 or 10
                    // are never reduced and end in the warning given by evaluate. An || waits while
                    // an operand of it is also an operand of &&, so && binds first as in C.
                    r = new Regex("^(.*)\\s*(?<!\\d|&&\\s*)0\\s*\\|\\|\\s*0(?!\\d|\\s*&&)\\s*(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string yy = r.Replace(argument, "$2");
                        argument = xx + "0" + yy;
                    }
                }
                {
                    r = new Regex("^(.*)\\s*(?<!\\d|&&\\s*)0\\s*\\|\\|\\s*1(?!\\d|\\s*&&)\\s*(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string yy = r.Replace(argument, "$2");
                        argument = xx + "1" + yy;
                    }
                }
                {
                    r = new Regex("^(.*)\\s*(?<!\\d|&&\\s*)1\\s*\\|\\|\\s*0(?!\\d|\\s*&&)\\s*(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string yy = r.Replace(argument, "$2");
                        argument = xx + "1" + yy;
                    }
                }
                {
                    r = new Regex("^(.*)\\s*(?<!\\d|&&\\s*)1\\s*\\|\\|\\s*1(?!\\d|\\s*&&)\\s*(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string yy = r.Replace(argument, "$2");
                        argument = xx + "1" + yy;
                    }
                }
                {
                    // The lookarounds stop a digit of a longer number from being taken as an
                    // operand, so in 10&&1 the 0 of 10 is not reduced.
                    r = new Regex("^(.*)\\s*(?<!\\d)0\\s*&&\\s*0(?!\\d)\\s*(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string yy = r.Replace(argument, "$2");
                        argument = xx + "0" + yy;
                    }
                }
                {
                    r = new Regex("^(.*)\\s*(?<!\\d)0\\s*&&\\s*1(?!\\d)\\s*(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string yy = r.Replace(argument, "$2");
                        argument = xx + "0" + yy;
                    }
                }
                {
                    r = new Regex("^(.*)\\s*(?<!\\d)1\\s*&&\\s*0(?!\\d)\\s*(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string yy = r.Replace(argument, "$2");
                        argument = xx + "0" + yy;
                    }
                }
                {
                    r = new Regex("^(.*)\\s*(?<!\\d)1\\s*&&\\s*1(?!\\d)\\s*(.*)$");
                    while (r.IsMatch(argument))
                    {
                        string xx = r.Replace(argument, "$1");
                        string yy = r.Replace(argument, "$2");
                        argument = xx + "1" + yy;
                    }
                }
            }
            return argument;
        }

        /// <summary>
        /// Returns true for any line that is none of the three directives, and also when an #if
        /// expression cannot be reduced to 0 or 1, after printing a warning.
        /// </summary>
        public bool evaluate(String content)
        {
            bool flag = true;
            // #ifdef and #ifndef are tested before #if because both of them also start with #if.
            if (content.StartsWith("#ifdef"))
            {
                // Replace removes every occurrence of the directive text, not only the leading
                // one, and Trim drops the whitespace around the name.
                string s = content.Replace("#ifdef", "").Trim();
                string sv;
                if (!PreproRules.TryGetValue(s, out sv))
                {
                    flag = false;
                }
            }
            else if (content.StartsWith("#ifndef"))
            {
                string s = content.Replace("#ifndef", "").Trim();
                string sv;
                if (PreproRules.TryGetValue(s, out sv))
                {
                    flag = false;
                }
            }
            else if (content.StartsWith("#if"))
            {
                string s = content.Replace("#if", "").Trim();
                s = OldXMLTools.HandleHTMLEscapes(s);
                // The parentheses give the condense patterns a non-digit at both ends; e.g. #if 2
                // == 2 becomes (2 == 2), then (1), then 1.
                s = "(" + s + ")";
                s = condense(s);
                if (s == "0")
                {
                    flag = false;
                }
                else if (s == "1")
                {
                    flag = true;
                }
                else
                {
                    Console.WriteLine("** WARNING: Could not evaluate expression <" + content + ">");
                }
            }
            return flag;
        }

        /// <summary>
        /// Applies each rule in table order. If the whole argument equals a name, that value is
        /// returned at once and later rules are skipped. Otherwise the name is replaced wherever it
        /// stands as a whole word, at the start, at the end or inside, bounded by characters other
        /// than letters, digits and underscore; e.g. with A:5, (A==B) becomes (5==B).
        /// </summary>
        public string replace(String argument)
        {
            foreach (KeyValuePair<String, String> one in PreproRules)
            {
                // in ganzzahligen Ausdrücken leere Strings vermeiden
                if (one.Key == argument)
                {
                    return (one.Value);
                }
                Regex r;
                // The name is put into the pattern unescaped, so any regex syntax characters in it
                // act as pattern syntax.
                r = new Regex("^" + one.Key + "([^A-Za-z\\d_]+.*)$");
                while (r.IsMatch(argument))
                {
                    argument = (one.Value + r.Replace(argument, "$1"));
                }
                r = new Regex("^(.*[^A-Za-z\\d_]+)" + one.Key + "$");
                while (r.IsMatch(argument))
                {
                    argument = (r.Replace(argument, "$1") + one.Value);
                }
                r = new Regex("^(.*[^A-Za-z\\d_]+)" + one.Key + "([^A-Za-z\\d_]+.*)$");
                while (r.IsMatch(argument))
                {
                    string s = r.Replace(argument, "$1");
                    string x = r.Replace(argument, "$2");
                    argument = (s + one.Value + x);
                }
            }
            return argument;
        }
    }
}
