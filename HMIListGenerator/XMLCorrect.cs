/*
 * Reads an older database export line by line to collect entries whose extra text names a linked
 * element. It then loads a newer XML database, completes short numeric descriptions with the
 * linked element's text, and writes the result to a third file. Old entries are matched to new
 * elements by index, and the linked element is found by name in the new data. Which language
 * descriptions are parsed depends on a scan of the new file's first lines. All corrections change
 * the parsed element list in place before it is serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Security;
using System.Security.Policy;
using System.IO;
using System.Text.RegularExpressions;

namespace HMIListGenerator
{
    public static class XMLCorrect
    {
        /// <summary>
        /// Paths come from args[1] (old file), args[2] (new file) and args[3] (output), so the
        /// array needs at least four entries; args[0] is not read.
        /// </summary>
        public static bool Make_XMLTextcorrect(string[] args)
        {
            Console.WriteLine("make corrections of a XML file by concatenation of texts");

            Regex r;

            string database_old = args[1];
            string database_new = args[2];
            string database_out = args[3];

            List<OldXMLExtract> extract = new List<OldXMLExtract>();
            List<DatabaseElement> array_database = null;

            // index and type keep their last seen values across lines, so each extra line is
            // paired with the index and type that appeared above it in the old file.
            string index = "";
            string type = "";
            string extra = "";

            StreamReader streamin = new StreamReader(File.OpenRead(database_old));
            string filesText;
            // The old file is read as plain text, not parsed as XML, so each tag must sit alone on
            // its trimmed line for the anchored patterns to match.
            while (!streamin.EndOfStream)
            {
                filesText = streamin.ReadLine().Trim();

                if (filesText.StartsWith("<index>"))
                {
                    r = new Regex("^<index>(\\S*)</index>$");
                    if (r.IsMatch(filesText))
                    {
                        index = r.Replace(filesText, "$1");
                    }
                    continue;
                }
                if (filesText.StartsWith("<type>"))
                {
                    r = new Regex("^<type>(\\S*)</type>$");
                    if (r.IsMatch(filesText))
                    {
                        type = r.Replace(filesText, "$1");
                    }
                    continue;
                }
                if (filesText.StartsWith("<extra>"))
                {
                    r = new Regex("^<extra>(.*)</extra>$");
                    if (r.IsMatch(filesText))
                    {
                        extra = r.Replace(filesText, "$1");
                        if (extra != "")
                        {
                            // Only non-empty extras of these four types become candidates; extras
                            // of other types are dropped.
                            if (type == "Alarm" || type == "Logic" || type == "Analog" || type == "Logman")
                            {
                                extract.Add(new OldXMLExtract(index, extra, type));
                            }
                        }
                    }
                    continue;
                }
            }
            streamin.Close();

            // parse file
            array_database = ParseXMLDatabase(database_new);

            foreach (DatabaseElement data in array_database)
            {
                // Every path through a match ends in break, so for each element only the first old
                // entry with the same index is considered.
                foreach (OldXMLExtract old in extract)
                {
                    if (old.index == data.index)
                    {
                        string link_name = old.extra;

                        // Extras not starting with kIdx are not treated as links; the text after
                        // those four characters is the name looked up, for example "kIdxPump1"
                        // gives "Pump1".
                        if (!link_name.StartsWith("kIdx"))
                        {
                            break;
                        }

                        link_name = link_name.Substring(4);

                        DatabaseElement refer = null;
                        // The first element in list order with that name is used as the link
                        // target.
                        foreach (DatabaseElement similar in array_database)
                        {
                            if (similar.name == link_name)
                            {
                                refer = similar;
                                break;
                            }
                        }
                        if (refer == null)
                        {
                            break;
                        }
                        bool correct = false;
                        // Each language is checked on its own: "12.34" or "12.34 LM:" becomes
                        // "12.34 Pump" when the linked text for that language is "Pump"; empty and
                        // all other texts stay unchanged.
                        for (int langid = 0; langid < data.descript.Count(); langid++)
                        {
                            string dat = data.descript[langid];
                            if (dat == "")
                            {
                                continue;
                            }

                            r = new Regex("^\\d\\d\\.\\d\\d$");
                            if (r.IsMatch(dat))
                            {
                                // Elements are corrected in list order, so a linked element that
                                // appears earlier may already carry its own appended text, and
                                // that longer text is what gets copied here.
                                data.descript[langid] = data.descript[langid] + " " + refer.descript[langid];
                                correct = true;
                                continue;
                            }
                            r = new Regex("^\\d\\d\\.\\d\\d LM:$");
                            if (r.IsMatch(dat))
                            {
                                data.descript[langid] = data.descript[langid] + " " + refer.descript[langid];
                                correct = true;
                                continue;
                            }
                        }

                        // The note is only added when at least one language description was
                        // extended.
                        if (!correct)
                        {
                            break;
                        }

                        string commentrefer = "Note: Text is same as in index " + refer.index;
                        // Checking for the existing note keeps a rerun over an already corrected
                        // file from adding the same line twice.
                        if (data.comment.Contains(commentrefer))
                        {
                            break;
                        }

                        data.comment = data.comment + "\n" + commentrefer;
                        break;
                    }
                }
            }

            // write file

            StreamWriter streamout = new StreamWriter(File.Create(database_out));

            // The XML header and root element are written literally; each element's own markup
            // comes from asString.
            streamout.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            streamout.Write("<mainlist xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"DatabaseSchema.xsd\">\r\n");

            foreach (DatabaseElement data in array_database)
            {
                streamout.Write(data.asString(null));
            }

            streamout.Write("</mainlist>\r\n");
            
            streamout.Close();
            
            // Returns false after the output is written, on every path shown.
            return false;
        }

        /// <summary>
        /// Reports languages that have a description tag within the first 100 trimmed lines only; a
        /// language whose first tag appears later is not reported. Results follow the order of
        /// Languages.Names, and with_00 decides whether index 0 is tested too.
        /// </summary>
        public static List<string> getAllDatabaseLanguages(string filename, bool with_00)
        {
            List<string> ret = new List<string>();
            List<string> liste = new List<string>();
            StreamReader streamin = new StreamReader(File.OpenRead(filename));
            for (int i = 0; i < 100; i++)
            {
                if (!streamin.EndOfStream)
                {
                    liste.Add(streamin.ReadLine().Trim());
                }
            }
            streamin.Close();

            for (int langid = (with_00 ? 0 : 1); langid < Languages.Names.Length; langid++)
            {
                string findText = "<descript_" + Languages.Names[langid] + ">";
                foreach (string text in liste)
                {
                    if (text.StartsWith(findText))
                    {
                        ret.Add(Languages.Names[langid]);
                        break;
                    }
                }
            }

            return ret;
        }

        public static List<DatabaseElement> ParseXMLDatabase(string filename)
        {
            List<DatabaseElement> ret = new List<DatabaseElement>();

            // Index 0 is excluded here because descript_00 is read for every dataset regardless.
            List<string> languages = getAllDatabaseLanguages(filename, false);

            XPathDocument xmldoc;

            // A parse error reaches the caller.
            using (XmlTextReader reader = new XmlTextReader(filename))
            {
                // DTD content is skipped and no external resources are resolved while the document
                // is loaded.
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                xmldoc = new XPathDocument(reader);
            }

            XPathNavigator xmlnav = xmldoc.CreateNavigator();

            XPathNodeIterator dataset = xmlnav.Select("/mainlist/dataset");

            while (dataset.MoveNext())
            {
                XPathNavigator item = dataset.Current;

                // The value of the first descendant node is taken as the index. The following
                // lookups all receive this same iterator, so the order of calls below is the order
                // in which elements are sought.
                XPathNodeIterator matchItem = item.SelectDescendants(XPathNodeType.All, false);
                matchItem.MoveNext();
                string index = matchItem.Current.Value;
                string name = Helpers.ToNextElement("name", matchItem, 1);
                string layout = Helpers.ToNextElement("layout", matchItem, 1);
                string[] descript = new string[Languages.Names.Length];
                descript[0] = Helpers.ToNextElement("descript_00", matchItem, 2);
                string format = Helpers.ToNextElement("format_00", matchItem, 1);
                string unit = Helpers.ToNextElement("unit_00", matchItem, 1);
                for (int langid = 1; langid < Languages.Names.Length; langid++)
                {
                    if (languages.Contains(Languages.Names[langid]))
                    {
                        descript[langid] = Helpers.ToNextElement("descript_" + Languages.Names[langid], matchItem, 1);
                    }
                    else
                    {
                        // Languages missing from the header scan get an empty description and
                        // cause no lookup on the iterator.
                        descript[langid] = "";
                    }
                }
                string comment = Helpers.ToNextElement("comment", matchItem, 1);

                // One element is added per dataset node, in document order, which is also the
                // order the correction loop and the writer use.
                ret.Add(new DatabaseElement(index, name, layout, comment, format, unit, descript));
            }

            return ret;
        }
    }
}
