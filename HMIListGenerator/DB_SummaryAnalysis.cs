/*
 * Reads an optional free-index list and a control file of labelled source files, loads each
 * source's index and name pairs, and writes a semicolon-separated report with one row per index.
 * Each source becomes one usage array and one name array of MAX_INDEX+1 slots, added in the same
 * order as its label and file name, so usage column k lines up with header entry k. The free-index
 * list, when given, comes first; it adds usage flags but only empty names. Each row then shows the
 * agreed name or a conflict marker, followed by a 1 or an empty cell per source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace HMIListGenerator
{
    /// <summary>
    /// Builds a CSV-like table of indices 1..49999, marking which sources use each index.
    /// </summary>
    public static class DB_SummaryAnalysis
    {
        /// <summary>
        /// Upper bound for both the arrays and the report rows. Each array has MAX_INDEX+1 slots,
        /// so an index can be used directly as its slot number.
        /// </summary>
        static int MAX_INDEX = 49999;

        public static void analyse(string freeindexlistname, string controlfilename, string targetfilename)
        {
            var result = new List<List<OldXMLDatabaseelement>>();
            var sourcenames = new List<string>();
            var sourcefilenames = new List<string>();
            var freeindexlists = new List<bool[]>();
            var descriptionlists = new List<string[]>();
            // An empty file name skips the free-index list, leaving only the control-file sources
            // as columns.
            if (freeindexlistname != "")
            {
                Console.WriteLine("get free index list");
                var freeindexlist = new bool[MAX_INDEX + 1];
                for (int i = 0; i < (MAX_INDEX + 1); i++)
                {
                    freeindexlist[i] = false;
                }
                var descriptionlist = new string[MAX_INDEX + 1];
                for (int i = 0; i < (MAX_INDEX + 1); i++)
                {
                    descriptionlist[i] = "";
                }
                using (var freeindexreader = new StreamReader(File.OpenRead(freeindexlistname)))
                {
                    while (!freeindexreader.EndOfStream)
                    {
                        string freeindexline = freeindexreader.ReadLine().Trim();
                        // Empty fields are dropped, so a blank line or one holding only separators
                        // gives no entries and is skipped.
                        var splitted=freeindexline.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
                        if (splitted.Count() > 0)
                        {
                            // An index above MAX_INDEX throws; index 0 is stored as false.
                            var freeindex = Helpers.GetINT(splitted[0], 0);
                            bool hasname = false;
                            // For example "12;Speed" sets slot 12 to true, while a later bare "12"
                            // sets it back to false, since each line overwrites the slot.
                            if ((freeindex > 0) && (splitted.Count() > 1))
                            {
                                hasname = splitted[1].Trim()!="";
                            }
                            // A free-index entry counts as used only if it has a non-empty name
                            // column.
                            freeindexlist[freeindex]=hasname;
                        }
                    }
                }
                sourcefilenames.Add(freeindexlistname);
                descriptionlists.Add(descriptionlist);
                freeindexlists.Add(freeindexlist);
                sourcenames.Add("Freeindexlist");
            }
            using (var reader = new StreamReader(File.OpenRead(controlfilename)))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine().Trim();
                    if (!line.StartsWith("#"))
                    {
                        // Empty fields are removed before counting, so "label||file" still counts
                        // as two columns.
                        var columns=line.Split(new char[] { '|' },StringSplitOptions.RemoveEmptyEntries);
                        // Control lines are "label|file"; other column counts are skipped.
                        if (columns.Count()==2)
                        {
                            Console.WriteLine("parsing " + columns[1]);
                            sourcenames.Add(columns[0]);
                            sourcefilenames.Add(columns[1]);
                            // Sources load here in control-file order, which keeps result aligned
                            // with sourcenames and sourcefilenames after any free-index entry.
                            result.Add(OldXMLTools.GetAllDatabasecontent(columns[1]));
                        }
                    }
                }
            }
            // "Others" heads a column that has no data.
            sourcenames.Add("Others");
            Console.WriteLine("analysing");
            foreach (var sourceindexnamelist in result)
            {
                var freeindexlist = new bool[MAX_INDEX + 1];
                for (int i = 0; i < (MAX_INDEX + 1); i++)
                {
                    freeindexlist[i] = false;
                }
                var descriptionlist = new string[MAX_INDEX + 1];
                for (int i = 0; i < (MAX_INDEX + 1); i++)
                {
                    descriptionlist[i] = "";
                }

                foreach (var sourceindexname in sourceindexnamelist)
                {
                    // Indices that convert to 0 or less are skipped, so slot 0 is never set from a
                    // source.
                    int index = Helpers.GetINT(sourceindexname.index,0);
                    if (index>0)
                    {
                        // Index above MAX_INDEX throws here.
                        freeindexlist[index]=index>0;
                        // A repeated index within one source keeps the name of its last
                        // occurrence.
                        descriptionlist[index] = sourceindexname.name;
                    }
                }
                freeindexlists.Add(freeindexlist);
                descriptionlists.Add(descriptionlist);
            }
            Console.WriteLine("reporting");
            using (var writer = new StreamWriter(File.Create(targetfilename)))
            {
                // Two empty leading cells put each file name above its label in the second header
                // row, past the Index and Name columns.
                writer.Write(";;");
                foreach (var sourcefilename in sourcefilenames)
                {
                    writer.Write(sourcefilename + ";");
                }
                writer.WriteLine();
                writer.Write("Index;Name;");
                foreach (var sourcename in sourcenames)
                {
                    writer.Write(sourcename + ";");
                }
                writer.WriteLine();
                // Starts at 1, so index 0 is never reported.
                for (int index = 1; index < (MAX_INDEX + 1); index++)
                {
                    writer.Write(index.ToString()+";");
                    bool conflict = false;
                    var bad="";
                    var desc="";
                    // The first non-empty name wins; any differing later name marks a conflict,
                    // and only the last conflict is shown.
                    foreach (var descriptionlist in descriptionlists)
                    {
                        var td = descriptionlist[index];
                        // An empty name from an earlier source leaves desc empty, so the next
                        // non-empty name becomes the reference.
                        if (desc == "")
                        {
                            desc = td;
                        }
                        else
                        {
                            if ((td != desc) && (td!=""))
                            {
                                conflict = true;
                                bad = "!!! (<" + td+ "> != <" + desc + ">";
                            }
                        }
                    }
                    writer.Write(conflict ? bad+";" : desc + ";");
                    // Free-index list first if present, then sources in control-file order,
                    // matching the header columns.
                    foreach (var freeindexlist in freeindexlists)
                    {
                        writer.Write(freeindexlist[index] ? "1;" : ";");
                    }
                    writer.WriteLine();
                }
            }

        }


    }
}
