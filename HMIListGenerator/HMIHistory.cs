/*
 * Rewrites the mHistory lines of a text file so that each region records the chain of link names
 * that leads to it. Load scans the file once. It collects every mListhead region into AllRegions,
 * and every mLink line or navigation rect tied to an mButton target into AllLinks. Crawl then
 * walks those links depth-first from a start region and fills each RegionInfo's four history
 * slots. Save copies the file and replaces each mHistory line with the computed one. The static
 * lists are never cleared, so Load must run before Crawl and Save, and a second Load adds to the
 * earlier data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace HMIListGenerator
{
    public static class HMIHistory
    {
        /// <summary>
        /// Links found by Load, each tagged with its source region (the latest mListhead) and its
        /// target; Crawl follows them in this order.
        /// </summary>
        static List<LinkInfo> AllLinks = new List<LinkInfo>();
        static List<RegionInfo> AllRegions = new List<RegionInfo>();
        /// <summary>
        /// Names of the regions on the current Crawl branch; a name is added before recursing and
        /// removed after, so a region on the branch is skipped but can still be reached from a
        /// sibling branch.
        /// </summary>
        static List<string> CrawlPath = new List<string>();

        public static void Load(string HMIFile_name)
        {
            System.IO.StreamReader HMIFile = new System.IO.StreamReader(System.IO.File.OpenRead(HMIFile_name));
            // Set by each mListhead line; links read before the first one get an empty source
            // name.
            string actualregionname = "";
            string targetregionname = "";
            // Latest mHistory values, copied into every link read after them; they are not reset
            // at a new mListhead.
            string[] actualHistory = new string[] { "0", "0", "0", "0" };
            // Targets of mButtonNN lines, indexed by NN (0 to 20); slots keep their value across
            // regions until a later mButton line with the same number overwrites them, and the
            // empty string marks a button with no target.
            string[] actualbuttons = new string[21];

            using (HMIFile)
            while (!HMIFile.EndOfStream)
            {
                string line = HMIFile.ReadLine();
                string ltrim = line.Trim();
                if (ltrim.StartsWith("mLink("))
                {
                    Regex r = new Regex(@"^mLink\(\s*([^\s,]*)\s*,\s*([^\s,]*)\s*\).*$");
                    if (r.IsMatch(ltrim))
                    {
                        string linkname = r.Replace(ltrim, "$1").Trim();
                        // The first character of the second argument is dropped, so "mLink( L1 ,
                        // xR2 )" gives target "R2".
                        targetregionname = r.Replace(ltrim, "$2").Substring(1);
                        // A fresh array per link, so later mHistory lines that overwrite
                        // actualHistory do not change links already stored.
                        string[] historyCopy = new string[] { actualHistory[0], actualHistory[1], actualHistory[2], actualHistory[3] };

                        AllLinks.Add(new LinkInfo(historyCopy, actualregionname, targetregionname, linkname));
                    }
                }
                else if (ltrim.StartsWith("mButton"))
                {
                    // Two-digit button number, then four comma-separated arguments; the fourth is
                    // the target and the fifth the flag.
                    Regex r = new Regex(@"^mButton(\d\d)\(([^,]*),([^,]*),([^,]*),([^,]*)\s*\).*$");
                    if (r.IsMatch(ltrim))
                    {
                        targetregionname = r.Replace(ltrim, "$4").Trim();
                        string flag = r.Replace(ltrim, "$5");
                        int actualbutton = Helpers.GetINT(r.Replace(ltrim, "$1"), -1);
                        // Stored without its first character, as for mLink; cleared below when the
                        // raw target is -1 or the flag is kHMI_ButEsc.
                        actualbuttons[actualbutton] = targetregionname.Substring(1);
                        if ((targetregionname.Trim() == "-1") || (flag.Trim() == "kHMI_ButEsc"))
                        {
                            actualbuttons[actualbutton] = "";
                        }
                    }
                }
                else if (ltrim.StartsWith("mRect( kHMI_NavBut"))
                {
                    // Only the digit right after each kHMI_NavBut and the last argument (the link
                    // name) are used; the other digits and arguments are matched but ignored.
                    Regex r = new Regex(@"^\s*mRect\(\s*kHMI_NavBut(\d)X(\d)\s*,\s*kHMI_NavBut(\d)Y(\d)\s*,([^,]*),([^,]*),([^,]*),([^,]*)\s*\).*$");
                    if (r.IsMatch(ltrim))
                    {
                        string linkname = r.Replace(ltrim, "$8").Trim();
                        int x = Helpers.GetINT(r.Replace(ltrim, "$1"), -1);
                        int y = Helpers.GetINT(r.Replace(ltrim, "$3"), -1);
                        string[] historyCopy = new string[] { actualHistory[0], actualHistory[1], actualHistory[2], actualHistory[3] };
                        // x 1 uses button y directly and x 5 uses button y + 4, e.g.
                        // kHMI_NavBut5X.., kHMI_NavBut2Y.. links through button 06; any other x
                        // adds no link.
                        if (x == 1)
                        {
                            if (actualbuttons[y] != "")
                            {
                                AllLinks.Add(new LinkInfo(historyCopy, actualregionname, actualbuttons[y], linkname));
                            }
                        }
                        else if ((x == 5) && (actualbuttons[y + 4] != ""))
                        {
                            AllLinks.Add(new LinkInfo(historyCopy, actualregionname, actualbuttons[y + 4], linkname));
                        }
                    }
                }
                else if (ltrim.StartsWith("mListhead("))
                {
                    Regex r = new Regex(@"^mListhead\(([^,]*),.*$");
                    if (r.IsMatch(ltrim))
                    {
                        // Starts a new region; every later link is tagged with this name until the
                        // next mListhead.
                        actualregionname = r.Replace(ltrim, "$1").Trim();
                        AllRegions.Add(new RegionInfo(actualregionname));
                    }
                }
                else if (ltrim.StartsWith("mHistory("))
                {
                    Regex r = new Regex(@"^mHistory\(([^,]*),([^,]*),([^,]*),([^,]*)\s*\).*$");
                    if (r.IsMatch(ltrim))
                    { 
                        actualHistory[0] = r.Replace(ltrim, "$1").Trim();
                        actualHistory[1] = r.Replace(ltrim, "$2").Trim();
                        actualHistory[2] = r.Replace(ltrim, "$3").Trim();
                        actualHistory[3] = r.Replace(ltrim, "$4").Trim();
                    }
                }
            }

            return ;
        }


        /// <summary>
        /// Linear search returning the first region with this name, or -1; if two regions share a
        /// name, the later one is never found.
        /// </summary>
        private static int AllRegions_indexOf(String regionname)
        {
            for (int i = 0; i < AllRegions.Count(); i++)
            {
                if (AllRegions[i].actualregionname == regionname)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Indexes of every link leaving this region, in file order.
        /// </summary>
        private static List<int> AllLinks_indexOf(String regionname) 
        {
            List<int> idxes = new List<int>();
            for (int i = 0; i < AllLinks.Count(); i++)
            {
                if (AllLinks[i].actualregionname == regionname)
                {
                    idxes.Add(i);
                }
            }
            return idxes;
        }

        /// <summary>
        /// This walks depth-first from regionname and writes its back-path. Each later visit
        /// overwrites the path, so the last path reached wins. A link back to a screen that is
        /// already on the current path is not followed, so a cycle of links ends there.
        /// </summary>
        public static void Crawl(string prevhistory1, string prevhistory2, string prevhistory3, string prevhistory4, string prevregionheader, string prevlink, string regionname)
        {

            int idx = AllRegions_indexOf(regionname);
            // Unknown targets and regions already on the current branch end the walk here.
            if ((idx >= 0) && !CrawlPath.Contains(regionname))
            {
                // The history fills from slot 4 downward, and the new header goes into the highest
                // slot that is still "0"; e.g. a parent with h4 = A and the rest "0", given header
                // B, yields h4 = A, h3 = B.
                if (prevhistory4 == "0")
                {
                    AllRegions[idx].actualHistory4 = prevregionheader;
                    AllRegions[idx].actualHistory3 = "0";
                    AllRegions[idx].actualHistory2 = "0";
                    AllRegions[idx].actualHistory1 = "0";
                }
                else if (prevhistory3 == "0")
                {
                    AllRegions[idx].actualHistory4 = prevhistory4;
                    AllRegions[idx].actualHistory3 = prevregionheader;
                    AllRegions[idx].actualHistory2 = "0";
                    AllRegions[idx].actualHistory1 = "0";
                }
                else if (prevhistory2 == "0")
                {
                    AllRegions[idx].actualHistory4 = prevhistory4;
                    AllRegions[idx].actualHistory3 = prevhistory3;
                    AllRegions[idx].actualHistory2 = prevregionheader;
                    AllRegions[idx].actualHistory1 = "0";
                }
                else if (prevhistory1 == "0")
                {
                    AllRegions[idx].actualHistory4 = prevhistory4;
                    AllRegions[idx].actualHistory3 = prevhistory3;
                    AllRegions[idx].actualHistory2 = prevhistory2;
                    AllRegions[idx].actualHistory1 = prevregionheader;
                }
                else
                {
                    // All four slots are full: each entry moves one slot toward 4, the old h4
                    // drops out and the header enters h1, so (h1..h4) = (D,C,B,A) with header E
                    // becomes (E,D,C,B).
                    AllRegions[idx].actualHistory4 = prevhistory3;
                    AllRegions[idx].actualHistory3 = prevhistory2;
                    AllRegions[idx].actualHistory2 = prevhistory1;
                    AllRegions[idx].actualHistory1 = prevregionheader;
                }

                List<int> idxes = AllLinks_indexOf(regionname);

                CrawlPath.Add(regionname);
                foreach (int link in idxes) 
                {
                  // The child gets this region's new history; the prevlink this call received
                  // becomes the child's header and the followed link's name becomes its prevlink,
                  // so each history entry is the link name used one step earlier.
                  Crawl(AllRegions[idx].actualHistory1, AllRegions[idx].actualHistory2, AllRegions[idx].actualHistory3, AllRegions[idx].actualHistory4,
                    prevlink, AllLinks[link].linkname, AllLinks[link].targetregionname);
                }
                // Removed only after all children, so other branches may pass through this region
                // again; the Contains check above keeps the name listed once, so this drops its
                // only entry.
                CrawlPath.Remove(regionname);
            }
        }

        public static void Save(string sourcefile, string targetfile)
        {
            System.IO.StreamWriter targetfiler = new System.IO.StreamWriter(System.IO.File.Create(targetfile));

            System.IO.StreamReader sourcefiler = new System.IO.StreamReader(System.IO.File.OpenRead(sourcefile));
            // Latest mListhead name, used to match each mHistory line to its region.
            string actualregionname = "";
            using (targetfiler)
            using (sourcefiler)
            while (!sourcefiler.EndOfStream)
            {
                string line = sourcefiler.ReadLine();
                string ltrim = line.Trim();
                bool writerow = true;
                if (ltrim.StartsWith("mListhead("))
                {
                    Regex r = new Regex(@"^mListhead\(([^,]*),.*$");
                    if (r.IsMatch(ltrim))
                    {
                        actualregionname = r.Replace(ltrim, "$1").Trim();
                    }
                }
                else if (ltrim.StartsWith("mHistory("))
                {
                    Regex r = new Regex(@"^mHistory\(([^,]*),([^,]*),([^,]*),([^,]*)\s*\).*$");
                    if (r.IsMatch(ltrim))
                    {
                        // First region with that name; it holds whatever Crawl last wrote, or "0"
                        // in all slots if Crawl never reached it.
                        int idx = AllRegions_indexOf(actualregionname);
                        // The replacement is written without the original indentation; other
                        // lines, including mHistory lines the pattern rejects, are copied
                        // unchanged.
                        targetfiler.WriteLine("mHistory( " + AllRegions[idx].actualHistory1 + " , " + AllRegions[idx].actualHistory2 + " , "
                            + AllRegions[idx].actualHistory3 + " , " + AllRegions[idx].actualHistory4 + " ) // path history");
                        writerow = false;
                    }
                }
                if (writerow == true)
                {
                    targetfiler.WriteLine(line);
                }
            }

            return ;
        }
    }
}
