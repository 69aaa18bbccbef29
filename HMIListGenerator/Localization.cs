/*
 * Turns the coder file's INDEX: lines into one LocalizationDefinition XML file with an Indexes
 * part and a Translations part. generate first checks every wished language against languagenames,
 * then loads the text database through XMLDatabaseToDictionary, then reads the coder file line by
 * line. It collects both parts in two lists that share one running idx counter, so each data
 * element and its translation element carry the same idx. The lists are written out only after the
 * coder file is read, Indexes before Translations.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace HMIListGenerator
{
    /// <summary>
    /// Localization resources from the XML text database (the new-style sibling of
    /// OldXMLTools.Localization).
    /// </summary>
    static class Localization
    {
        /// <summary>
        /// Language code of Languages.Names to the tag that carries that language's text in a
        /// LocalizationDefinition. A code without a tag is not supported.
        /// </summary>
        public static Dictionary<string, string> languagenames = new Dictionary<string, string>
        {
            { "DE", "de" }, { "US", "en" }, { "JP", "ja" }, { "PT", "pt" }, { "CN", "zh" }, { "RU", "ru" },
            { "TR", "tr" }, { "ES", "es" }, { "KR", "ko" }, { "FR", "fr" }, { "NL", "nl" }, { "IT", "it" },
            { "SE", "sv" }, { "PL", "pl" }, { "SK", "sk" }, { "FI", "fi" }
        };

        /// <summary>
        /// The XML database keyed by the index text; a language the file lacks reads as "". Of
        /// two datasets with the same index the first is kept.
        /// </summary>
        public static Dictionary<string, DatabaseElement> XMLDatabaseToDictionary(string filename)
        {
            Dictionary<string, DatabaseElement> result = new Dictionary<string, DatabaseElement>();
            foreach (DatabaseElement element in XMLCorrect.ParseXMLDatabase(filename))
            {
                // Without this test Add would throw on a second dataset with the same index; with
                // it the later one is dropped without notice.
                if (!result.ContainsKey(element.index))
                    result.Add(element.index, element);
            }
            return result;
        }

        /// <summary>
        /// Writes a LocalizationDefinition for the indices of the INDEX: lines of the coder file,
        /// in file order. English comes from descript_US; wishedlanguages are language codes
        /// separated by ':'. An unsupported code writes nothing.
        /// </summary>
        public static void generate(string coderfilename, string XMLdatabasename, string targetfilename, string wishedlanguages)
        {
            // Split keeps empty parts, so an empty argument or "DE::FR" yields an empty code,
            // which fails the check below.
            string[] langlist = wishedlanguages.Split(new char[] { ':' });
            foreach (string lang in langlist)
            {
                if (!languagenames.ContainsKey(lang))
                {
                    Console.WriteLine("ERROR: language <" + lang + "> not supported");
                    // Returning before any file is opened leaves an existing target file untouched
                    // when a code is unsupported.
                    return;
                }
            }

            Dictionary<string, DatabaseElement> AllTexts = XMLDatabaseToDictionary(XMLdatabasename);
            List<string> data = new List<string>();
            List<string> translist = new List<string>();

            StreamReader file = new StreamReader(File.OpenRead(coderfilename));
            // Starts at -1 so the first increment gives idx 0. The counter runs over the whole
            // file, so an index with a unit takes two idx values, e.g. 0 and 1, and the next index
            // starts at 2.
            int index = -1;
            while (file.EndOfStream == false)
            {
                // Trimmed, so indented INDEX: lines count too.
                string Line = file.ReadLine().Trim();
                if (!Line.StartsWith("INDEX:"))
                    continue;

                // The key is the text form of the parsed index, so it must match the database's
                // index text exactly.
                string id = new Mainlistelement(Line).index.ToString();
                DatabaseElement element = null;
                if (!AllTexts.TryGetValue(id, out element))
                {
                    Console.WriteLine("WARNING: index " + id + " not in the database");
                    // The line is skipped before the counter moves, so a missing index leaves no
                    // gap in the idx values.
                    continue;
                }
                string descript_US = OldXMLTools.RemoveObtanixBreaksAndShorten(element.makeHTML(element.descript[Languages.IndexOf("US")])).Trim();
                string unit = element.makeHTML(element.unit_00).Trim();

                index++;
                data.Add("    <data index=\"" + id + "\">");
                data.Add("      <element idx=\"" + index.ToString() + "\" source=\"descript_\">" + descript_US + "</element>");

                translist.Add("    <element idx=\"" + index.ToString() + "\" index=\"" + id + "\">");
                // An empty English text is written as a single blank, and the language loop below
                // then writes a blank for every language as well, whatever text the database
                // holds.
                translist.Add("      <en>" + (descript_US == "" ? " " : descript_US) + "</en>");
                foreach (string lang in langlist)
                {
                    string text = OldXMLTools.RemoveObtanixBreaksAndShorten(element.makeHTML(element.descript[Languages.IndexOf(lang)])).Trim();
                    translist.Add("      <" + languagenames[lang] + ">" + (descript_US == "" ? " " : text) + "</" + languagenames[lang] + ">");
                }
                translist.Add("    </element>");

                // A unit gets its own element and idx only when it is not empty; its text goes
                // unchanged to English and to every wished language.
                if (unit != "")
                {
                    ++index;
                    data.Add("      <element idx=\"" + index.ToString() + "\" source=\"unit_\">" + unit + "</element>");

                    translist.Add("    <element idx=\"" + index.ToString() + "\" index=\"" + id + "\">");
                    translist.Add("      <en>" + unit + "</en>");
                    foreach (string lang in langlist)
                    {
                        translist.Add("      <" + languagenames[lang] + ">" + unit + "</" + languagenames[lang] + ">");
                    }
                    translist.Add("    </element>");
                }
                // Closed after the optional unit element, so both elements sit inside one data
                // block.
                data.Add("    </data>");
            }
            file.Close();

            // File.Create overwrites an existing target.
            StreamWriter outfile = new StreamWriter(File.Create(targetfilename));
            outfile.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            outfile.WriteLine("<LocalizationDefinition>");
            outfile.WriteLine("  <Indexes>");
            foreach (string str in data)
            {
                outfile.WriteLine(str);
            }
            outfile.WriteLine("  </Indexes>");
            outfile.WriteLine("  <Translations>");
            foreach (string str in translist)
            {
                outfile.WriteLine(str);
            }
            outfile.WriteLine("  </Translations>");
            outfile.WriteLine("</LocalizationDefinition>");
            outfile.Close();
        }
    }
}
