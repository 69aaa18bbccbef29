/*
 * Loads a tagged text file line by line into a list of five-string entries and answers lookups and
 * consistency checks over it. The constructor keeps the latest index, name, unit and descript_00
 * values and emits an entry each time a descript_US line appears. All values are stored still
 * escaped, as they appear in the file. The find methods scan the list in file order and compare
 * one column by exact string equality. checkXML walks the same list once, applying the checks
 * named in its mode list and writing one report line per failing entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HMIListGenerator
{
    /// <summary>
    /// Simple line-based reader: each field must sit alone on its line with start and end tag.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Each element is a string[5]: index, name, descript_US, unit_00, descript_00.
        /// </summary>
        public ArrayList IndicesAndNames;
        

        public Database(string filename)
        {
            IndicesAndNames = new System.Collections.ArrayList();
            string indexval="";
            string nameval = "";
            string description = "";
            string unit ="";
            // The using covers the whole while loop, so the reader is closed after the last line
            // or when a line throws.
            using (System.IO.StreamReader tr = new System.IO.StreamReader(System.IO.File.OpenRead(filename)))
            while (!tr.EndOfStream)
            {
                // Trimming lets indented tags match StartsWith.
                string line = tr.ReadLine().Trim();
                if (line.StartsWith("<index>"))
                {
                    // Strips "<index>" (7 chars) and "</index>" (8 chars); a shorter line throws.
                    indexval = line.Substring(7);
                    indexval = indexval.Remove(indexval.Length-8);
                }
                if (line.StartsWith("<name>"))
                {
                    // The closing-tag length is cut off without being matched, so the closing tag
                    // must end the line; e.g. "<name>ABC</name>" gives "ABC" after Substring(6)
                    // and Remove(length-7).
                    nameval = line.Substring(6);
                    nameval = nameval.Remove(nameval.Length-7);
                }
                if (line.StartsWith("<descript_00>"))
                {
                    // "<descript_00>" and "</descript_00>" are 13 and 14 characters; values keep
                    // their XML escapes such as &lt;.
                    description = line.Substring(13);
                    description = description.Remove(description.Length - 14);
                }
                if (line.StartsWith("<unit_00>"))
                {
                    // "<unit_00>" is 9 characters and "</unit_00>" is 10.
                    unit = line.Substring(9);
                    unit = unit.Remove(unit.Length - 10);
                }                
                // An entry is stored only on descript_US, using the last values seen for the other
                // fields, so fields after it belong to the next entry.
                if (line.StartsWith("<descript_US>"))
                {
                    string descriptionUS = line.Substring(13);
                    // The US text is stored escaped, which is why findNameByDescriptionWOEscapes
                    // unescapes it before comparing.
                    descriptionUS = descriptionUS.Remove(descriptionUS.Length - 14);
                    // Entry layout: index, name, descript_US, unit_00, descript_00.
                    IndicesAndNames.Add(new string[] { indexval, nameval, descriptionUS, unit, description});
                }
            }
        }

        /// <summary>
        /// Returns the name of the first entry whose index string matches exactly, so "_10.001" and
        /// "10.001" are different keys.
        /// </summary>
        public string find(string index)
        {
            foreach (string[] l in IndicesAndNames) 
            {
                if (l[0] == index)
                {
                    return l[1];
                }
            }
            // Lookups return the first match, or "NOTFOUND".
            return "NOTFOUND";
        }
        /// <summary>
        /// Reverse of find: the first entry with this exact name gives its index.
        /// </summary>
        public string findIndex(string name)
        {
            foreach (string[] l in IndicesAndNames)
            {
                if (l[1] == name)
                {
                    return l[0];
                }
            }
            return "NOTFOUND";
        }
        /// <summary>
        /// Returns the descript_00 column, slot 4, for the first matching index.
        /// </summary>
        public string findDescript00(string index)
        {
            foreach (string[] l in IndicesAndNames)
            {
                if (l[0] == index)
                {
                    return l[4];
                }
            }
            return "NOTFOUND";
        }

        /// <summary>
        /// Returns descript_US, slot 2, for the first matching index.
        /// </summary>
        public string findDescript(string index)
        {
            foreach (string[] l in IndicesAndNames)
            {
                if (l[0] == index)
                {
                    return l[2];
                }
            }
            return "NOTFOUND";
        }
        /// <summary>
        /// Compares against the still-escaped descript_US, so text containing &lt; or &gt; must be
        /// passed escaped to match.
        /// </summary>
        public string findNameByDescription(string description)
        {
            foreach (string[] l in IndicesAndNames)
            {
                if (l[2] == description)
                {
                    return l[1];
                }
            }
            return "NOTFOUND";
        }
        /// <summary>
        /// Compares descript_US after dropping break marks and unescaping &lt; and &gt;; &amp;amp;
        /// stays escaped.
        /// </summary>
        public string findNameByDescriptionWOEscapes(string description)
        {
            string td;
            foreach (string[] l in IndicesAndNames)
            {
                td = l[2];
                // Break marks are removed while still escaped, before &lt; and &gt; become < and
                // >; the argument itself is compared unchanged.
                td = td.Replace("&lt;WBR1&gt;", "");
                td = td.Replace("&lt;WBR&gt;", "");
                td = td.Replace("&lt;BR&gt;", " ");                
                td = td.Replace("&lt;", "<");
                td = td.Replace("&gt;", ">");
                
                if (td == description)
                {
                    return l[1];
                }
            }
            return "NOTFOUND";
        }
        /// <summary>
        /// Matches unit_00, slot 3, exactly; if several entries share a unit, only the first one's
        /// name is returned.
        /// </summary>
        public string findNameByUnit(string unit)
        {
            foreach (string[] l in IndicesAndNames)
            {
                if (l[3] == unit)
                {
                    return l[1];
                }
            }
            return "NOTFOUND";
        }

        /// <summary>
        /// Returns true if any entry fails a selected check; every failure goes to the report and
        /// console.
        /// </summary>
        public Boolean checkXML(String[] checkmodes, String reportfilename)
        {
            //Check for doubles in index, name and/or description
            Boolean hasError = false;
            int previndex=0;
            int prevmulti = -1;     // below any multi, so a first entry with index 0 and multi 0 is in sequence
            List<string> names = new List<string>();
            List<string> descriptions = new List<string>();
            // The report file is created or overwritten on every call, even when no entry fails.
            var reportwriter = new StreamWriter(File.Create(reportfilename));
            // Entries are checked in list order, which is file order; the sequence check relies on
            // this.
            foreach (string[] l in IndicesAndNames)
            {
                var indexstring= l[0];
                var namestring = l[1];
                var descriptstring = l[2];

                //decode index and multi
                var index = 0;
                var multi = 0;
                string result = "";
                Boolean stop = false;
                // index and multi stay 0 when this check is off or fails. A format failure sets
                // stop, so the later checks are skipped for that entry.
                if (checkmodes.Contains("numberformat"))
                {
                    if (indexstring.StartsWith("_"))
                    {
                        // The underscore form needs digits, a dot and exactly three digits, e.g.
                        // "_1234.005"; "_1234.5" fails.
                        var rex = new System.Text.RegularExpressions.Regex(@"^_\d+\.\d\d\d$");
                        if (!rex.IsMatch(indexstring))
                        {
                            result = "Not of format '_xxxx.xxx'";
                            stop = true;
                        }
                        else
                        {
                            Boolean isok = true;
                            // Strips the underscore, e.g. "_1234.005" gives index 1234, multi 5.
                            indexstring = indexstring.Trim(new char[] { '_' });
                            var indexparts = indexstring.Split(new string[] { "." }, StringSplitOptions.None);
                            index = Helpers.GetINT(indexparts[0], ref isok);
                            multi = Helpers.GetINT(indexparts[1], ref isok);
                            if (!isok)
                            {
                                result = "Not of numeric format";
                                stop = true;
                            }
                        }

                    }
                    else
                    {
                        // The plain form is digits only, with multi fixed at 0, so "10" orders
                        // like "_10.000".
                        var rex = new System.Text.RegularExpressions.Regex(@"^\d+$");
                        if (!rex.IsMatch(indexstring))
                        {
                            result = "Not of numeric format";
                            stop = true;
                        }
                        else
                        {
                            Boolean isok = true;
                            index = Helpers.GetINT(indexstring, ref isok);
                            multi = 0;
                            if (!isok)
                            {
                                result = "Not of numeric format";
                                stop = true;
                            }
                        }

                    }
                }

                //maxindex
                if (!stop && checkmodes.Contains("maxindex"))
                {
                    // Without "numberformat", index stays 0 and this and the sequence check pass
                    // trivially.
                    if (index >= 65536)
                    {
                        result = "index too high (>65535)";
                        stop = true;
                    }
                }

                // check sequence
                if (!stop && checkmodes.Contains("sequence"))
                {
                    Boolean isok = true;
                    // Order is by index, then by multi; previous values are updated even when the
                    // check fails.
                    if (index < previndex)
                    {
                        isok = false;
                    }
                    else if (index == previndex)
                    {
                        // A repeated index needs a strictly larger multi: "_10.001" after
                        // "_10.001" fails, while "_11.000" after "_10.002" passes.
                        if (multi <= prevmulti)
                        {
                            isok = false;
                        }
                    }
                    previndex = index;
                    prevmulti = multi;
                    if (!isok)
                    {
                        // A sequence error does not set stop, so the name and description checks
                        // still run.
                        result = "value smaller or same as predecessor";
                    }
                }
                // check double name
                if (!stop && checkmodes.Contains("doublename"))
                {
                    // A duplicate name sets stop, so that entry's description is neither checked
                    // nor added to the seen list.
                    if (names.Contains(namestring))
                    {
                        result = "name\"" + namestring + "\" already there";
                        stop = true;
                    }
                    else
                    {
                        names.Add(namestring);
                    }
                 }
                //check double descriptions
                if (!stop && checkmodes.Contains("doubledescript"))
                {
                    // Descriptions are compared in their escaped file form; a duplicate does not
                    // set stop, though no check follows it.
                    if (descriptions.Contains(descriptstring))
                    {
                        result = "descript_US already there";
                    }
                    else
                    {
                        descriptions.Add(descriptstring);
                    }
                    
                }

                // result holds only the last message set, so when a sequence error and a duplicate
                // name both occur, only the name message is reported.
                if (result != "")
                {
                    // For the underscore form, indexstring has already lost its leading
                    // underscore, so the report shows e.g. "1234.005".
                    reportwriter.WriteLine("wrong index " + indexstring + ": " + result);
                    System.Console.WriteLine("wrong index " + indexstring + ": " + result);
                    hasError = true;
                }
            }
            reportwriter.Close();
            return hasError;

        }
    }
}
