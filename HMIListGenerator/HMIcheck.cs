/*
 * Checks a macro source file for repeated index and link values and writes a plain-text report.
 * check reads the file once and keeps the region named by the latest mListhead line. It records
 * every mIndex value and every qualifying mButton link as an HMIIndexelement with that region and
 * its line number. It then runs the doubleindex and linkcheck tests only when their names are in
 * commands, each comparing every record with every other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace HMIListGenerator
{
    /// <summary>
    /// One recorded occurrence: the region current when it was read and its line number, plus
    /// either the index (link left empty) or the link (index left empty).
    /// </summary>
    class HMIIndexelement
    {
        public string regionname;
        public string index;
        public int linenumber;
        public string link;
        public HMIIndexelement(string regionname_, string index_, int linenumber_, string link_)
        {
            regionname = regionname_;
            index = index_;
            linenumber = linenumber_;
            link = link_;
        }
    }

    public static class HMIcheck
    {
        public static Boolean check(string sourcefilename, string targetfilename, List<string> commands)
        {
            string region = "";
            string index = "";
            int linenumber = 0;

            List<HMIIndexelement> indexlist = new List<HMIIndexelement>();
            List<HMIIndexelement> linklist = new List<HMIIndexelement>();
            using (StreamReader sr = new StreamReader(File.OpenRead(sourcefilename)))
            {
                string line;
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine().Trim();
                    // Counts from 1 and includes blank lines, so the reported numbers match the
                    // source file.
                    linenumber++;

                    if(line.StartsWith("mListhead("))
                    {
                        // The text up to the first comma becomes the region for all following
                        // lines until the next mListhead. Before the first one, the region is
                        // empty.
                        Regex r = new Regex("mListhead\\(([^,]*).*$");
                        region = r.Replace(line, "$1").Trim();
                    }
                    else if(line.StartsWith("mIndex("))
                    {
                        Regex r = new Regex("mIndex\\(([^,]*).*$");
                        index = r.Replace(line, "$1").Trim();
                        indexlist.Add(new HMIIndexelement(region, index, linenumber, ""));
                    }
                    else if (line.StartsWith("mButton"))
                    {
                        // The name must end in two digits. The third argument is the link and
                        // everything up to the last ) is the flags. Links of -1 and buttons whose
                        // flags contain kHMI_ButEsc are not recorded.
                        Regex r = new Regex("mButton\\d\\d\\(([^,]*),([^,]*),([^,]*),(.*)\\).*$");
                        var link = r.Replace(line, "$3").Trim();
                        var flag = r.Replace(line, "$4").Trim();
                        if(link != "-1" && ! flag.Contains("kHMI_ButEsc"))
                        {
                            linklist.Add(new HMIIndexelement(region, "", linenumber, link));
                        }
                    }
                }
            }


            var result = new StreamWriter(targetfilename);
            if (commands.Contains("doubleindex"))
            {
                result.WriteLine("TEST \"doubleindex\":");


                var doubleindexes = new List<string>();
                foreach (var element in indexlist)
                {
                    var currentindex = element.index;
                    var currentlinenumber = element.linenumber;
                    bool nextfound = false;
                    foreach (var elementB in indexlist)
                    {
                        if (elementB.index == currentindex)
                        {
                            nextfound = true;
                            if (!doubleindexes.Contains(currentindex) && elementB.linenumber != currentlinenumber)
                            {
                                result.WriteLine("index " + currentindex + " in region " + element.regionname + ", line " + currentlinenumber.ToString() + " and region " + elementB.regionname + ", line " + elementB.linenumber.ToString());
                            }
                        }
                    }
                    if (nextfound)
                    {
                        doubleindexes.Add(currentindex);
                    }
                }
            }



            if (commands.Contains("linkcheck"))
            {

                result.WriteLine();
                result.WriteLine("TEST \"linkcheck\":");
                var doublelinkes = new List<string>();
                foreach (var element in linklist)
                {
                    var currentlink = element.link;
                    var currentlinenumber = element.linenumber;
                    bool nextfound = false;
                    foreach (var elementB in linklist)
                    {
                        if (elementB.link == currentlink)
                        {
                            nextfound = true;
                            if (!doublelinkes.Contains(currentlink) && elementB.linenumber != currentlinenumber)
                            {
                                result.WriteLine("link " + currentlink + " in region " + element.regionname + ", line " + currentlinenumber.ToString() + " and region " + elementB.regionname + ", line " + elementB.linenumber.ToString());
                            }
                        }
                    }
                    if (nextfound)
                    {
                        doublelinkes.Add(currentlink);
                    }
                }
            }
            result.Close();

            // Returns false in every case; the findings go only to the report file.
            return false;
        }
    }
}
