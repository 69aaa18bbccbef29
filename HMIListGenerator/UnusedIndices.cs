/*
 * Checks every named index in a database against three sources and writes one status row per
 * index. Find first builds a used-in-HMI set from kIdx tokens and bit-group macros in a code file.
 * It adds the analog, logic, alarm-event and bit-field points of a point list to that set. It then
 * rereads the point list to build a GAP set from main index entries and their namespaces, and to
 * extend the HMI set through enum alternatives. A texts file, matched by description or unit,
 * forms the third set, and the report only tests membership in sets that are complete by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
namespace HMIListGenerator
{
    public static class UnusedIndices
    {
		/// <summary>
		/// args[0] is not read here; args[1..5] are code file, name database, point list, texts
		/// file and report file, and fewer than six arguments throw.
		/// </summary>
		public static Boolean Find(string[] args)
		{
			// The code file feeds the +HMI set, the point list feeds both the +HMI and +GAP sets,
			// and the texts file feeds +TKT; the report and a companion not-found file are created
			// only at the end.
			string ExtraCodefilename = args[1];
			string Databasefilename = args[2];
            string Pointlistfilename = args[3];
            string TextsFilename = args[4];
            string TargetFilename = args[5];

            // This one Database instance serves every lookup below: index to name, description or
            // unit to name, and the final list of index and name pairs.
            Database myNamesAndIds = new Database(Databasefilename);

            List<string> ExtraCode = new List<string>();
            // Each trimmed code line adds used names to ExtraCode, and later code only tests
            // membership in it, so duplicate entries do no harm.
            System.IO.StreamReader ReadCode = new System.IO.StreamReader(File.OpenRead(ExtraCodefilename));
            while(!ReadCode.EndOfStream)
			{
				string line = ReadCode.ReadLine().Trim();
                // Every kIdx token up to a comma or space counts as used; the bit-group macros are
                // only checked on lines without any kIdx token.
                Regex reg = new Regex("kIdx[^, ]*");
                if (reg.IsMatch(line))
                {
                    // A line can name several indices, e.g. mIf_EqualGlobal( kIdxA , kIdxB ) adds
                    // both kIdxA and kIdxB, because each token stops at the next space or comma.
                    foreach(Match m in reg.Matches(line))
                    {
                        ExtraCode.Add(m.Value);
                    }
                }
                else
                {
                    reg = new Regex("^.*mIf_EqualBitGroup\\((.*),(.*),(.*)\\)(.*)$");
                    if (reg.IsMatch(line))
                    {
                        // Group 1 is greedy, so with more than three commas inside the parentheses
                        // it swallows the extra leading arguments.
                        string idx = reg.Replace(line,"$1");
                        // For mIf_EqualBitGroup( Pump , 3 , 1 ) the whole line is replaced by the
                        // first argument " Pump ", which is then trimmed and prefixed to give
                        // kIdxPump.
                        ExtraCode.Add("kIdx" + idx.Trim());
                    }
                    reg = new Regex("^.*mIf_EqualBitGroupLocal\\((.*),(.*),(.*)\\)(.*)$");
                    if (reg.IsMatch(line))
                    {
                        string idx = reg.Replace(line,"$1");
                        ExtraCode.Add("kIdx" + idx.Trim());
                    }
                    reg = new Regex("^.*mIf_NotEqualBitGroup\\((.*),(.*),(.*)\\)(.*)$");
                    if (reg.IsMatch(line))
                    {
                        string idx = reg.Replace(line,"$1");
                        ExtraCode.Add("kIdx" + idx.Trim());
                    }
                    reg = new Regex("^.*mIf_NotEqualBitGroupLocal\\((.*),(.*),(.*)\\)(.*)$");
                    if (reg.IsMatch(line))
                    {
                        string idx = reg.Replace(line,"$1");
                        ExtraCode.Add("kIdx" + idx.Trim());
                    }
                    reg = new Regex("^.*mOrIf_EqualBitGroup\\((.*),(.*),(.*)\\)(.*)$");
                    if (reg.IsMatch(line))
                    {
                        string idx = reg.Replace(line,"$1");
                        ExtraCode.Add("kIdx" + idx.Trim());
                    }
                    reg = new Regex("^.*mAndIf_EqualBitGroup\\((.*),(.*),(.*)\\)(.*)$");
                    if (reg.IsMatch(line))
                    {
                        string idx = reg.Replace(line,"$1");
                        ExtraCode.Add("kIdx" + idx.Trim());
                    }
                }
			}
			ReadCode.Close();

			// This first pass over the point list adds the names of analog, logic, alarm-event and
			// bit-field points to the HMI set, so those points count as +HMI even without a code
			// reference.
			System.IO.StreamReader sr = new System.IO.StreamReader(File.OpenRead(Pointlistfilename));
			List<string> ids = new List<string>();
			using (sr)
			while (!sr.EndOfStream)
			{
				string line = sr.ReadLine().Trim();
				if (line.StartsWith("ANALI:"))
				{
					string idx = Helpers.extract(line, "IDX").Trim();
					// idx comes from Trim(), which cannot return null, so a null from extract
					// would throw before this check.
					if (idx != null)
					{
                        // Index 0 is skipped for analog and logic lists but not for alarm events
                        // or bit fields.
                        if (idx != "0")
                        {
                            string name = myNamesAndIds.find(idx).Trim();
                            if (name != "NOTFOUND")
                            {
                                ExtraCode.Add("kIdx" + name);
                            }
                        }
					}
				}
				if (line.StartsWith("LOGLI:"))
				{
					string idx = Helpers.extract(line, "IDX").Trim();
					if (idx != null)
					{
                        if (idx != "0")
                        {
                            string name = myNamesAndIds.find(idx).Trim();
                            if (name != "NOTFOUND")
                            {
                                ExtraCode.Add("kIdx" + name);
                            }
                        }
					}
				}
				if (line.StartsWith("ALARMEVENT:"))
				{
					string idx = Helpers.extract(line, "IDX").Trim();
					if (idx != null)
					{
                        string name = myNamesAndIds.find(idx).Trim();
                        if (name != "NOTFOUND")
                        {
                            ExtraCode.Add("kIdx" + name);
                        }
					}
				}
                if (line.StartsWith("BITFI:"))
				{
					string idx = Helpers.extract(line, "IDX").Trim();
					if (idx != null)
					{
                        string name = myNamesAndIds.find(idx).Trim();
                        if (name != "NOTFOUND")
                        {
                            ExtraCode.Add("kIdx" + name);
                        }
					}
				}
			}

			// The point list file is read a second time, now for index, DDS and enum records.
			ArrayList mainelements = new ArrayList();
			ArrayList ddselements = new ArrayList();
			ArrayList enumelements = new ArrayList();
			{
				System.IO.StreamReader srx = new System.IO.StreamReader(File.OpenRead(Pointlistfilename));
				int total = 0;
				while (!srx.EndOfStream)
				{
					string line = srx.ReadLine().Trim();
					if (line.StartsWith("INDEX:"))
					{
                        // Each INDEX, DDS or ENUM line is parsed by its own element constructor;
                        // the lists stay separate because the enum step below links a main element
                        // to DDS or ENUM records through LinkDDS.
                        mainelements.Add(new Mainlistelement(line));
						total++;
					}
					if (line.StartsWith("DDS:"))
					{
						ddselements.Add(new DDSElement(line));
						total++;
					}
                    if (line.StartsWith("ENUM:"))
                    {
                        enumelements.Add(new EnumElement(line));
                        total++;
                    }
				}
				srx.Close();
				// Every main element's looked-up name goes into ids, the GAP set, whether or not
				// the element is an enum.
				foreach (Mainlistelement element in mainelements)
				{
					string idx = element.index.ToString();
					string idc = myNamesAndIds.find(idx);
					ids.Add("kIdx" + idc);
					// Enum points already used in code mark their alternatives as used too:
					// booleans via the matching DDS record, integers via the matching ENUM record.
					if(element.type == DS_Types.T_ENUM_INTEGER || element.type == DS_Types.T_ENUM_BOOLEAN)
					{
                        if (idc != "NOTFOUND")
                        {
                            // ExtraCode is tested while this loop also adds to it, so a linked
                            // alternative that is itself an enum point gets expanded only if it
                            // comes later in mainelements.
                            if (ExtraCode.Contains("kIdx" + idc))
                            {
                                if (element.type == DS_Types.T_ENUM_BOOLEAN)
                                {
                                    // Every DDS record with the same LinkDDS is used, not just the
                                    // first, and each index in its list is turned into a name;
                                    // indices without a name are skipped.
                                    int indexValue= element.LinkDDS;
                                    foreach (DDSElement ddselement in ddselements)
                                    {
                                        if (indexValue == ddselement.LinkDDS)
                                        {
                                            foreach(int idx2 in ddselement.indices)
                                            {
                                                string idc2 = myNamesAndIds.find(idx2.ToString());
                                                if (idc2 != "NOTFOUND")
                                                {
                                                    ExtraCode.Add("kIdx" + idc2);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    int indexValue = element.LinkDDS;
                                    foreach (EnumElement enumelement in enumelements)
                                    {
                                        if (indexValue == enumelement.LinkDDS)
                                        {
                                            foreach (int idx2 in enumelement.indices)
                                            {
                                                string idc2 = myNamesAndIds.find(idx2.ToString());
                                                if (idc2 != "NOTFOUND")
                                                {
                                                    ExtraCode.Add("kIdx" + idc2);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
					}
				}

                // Namespace entries of main elements are looked up as indices, and the names found
                // also count as present in GAP.
                foreach(Mainlistelement element in mainelements )
				{
					foreach (string namespaceelement in element.namespaces)
					{
                        string idc = myNamesAndIds.find(namespaceelement);
                        if (idc != "NOTFOUND")
                        {
                            ids.Add("kIdx" + idc);
                        }
					}
				}

			    // Lines of the texts file give the +TKT status; each line resolves to at most one
			    // name, except in the :: case, which can yield several.
			    string[] lines = File.ReadAllLines(TextsFilename);

                List<string> TextsFound = new List<string>();
                List<string> TextsNotFound = new List<string>();
                foreach (string line in lines)
				{
                    string workline = line;
                    // A line starting with two or more digits and a space is matched by the text
                    // after the number first.
                    Regex reg = new Regex("^\\d{2,} (.*)$");
                    // For example, "12 Motor speed" is first looked up as "Motor speed"; if that
                    // fails, the full line, number included, goes through the later checks, while
                    // "1 Motor" never matches this pattern.
                    if (reg.IsMatch(workline))
                    {
                        string textRemainder =  reg.Replace(workline,"$1");
                        string name = myNamesAndIds.findNameByDescriptionWOEscapes(textRemainder);
                        if (name != "NOTFOUND")
                        {
                            TextsFound.Add("kIdx" + name);
                            continue;
                        } 
                    }

                    // Lines holding "::" are split and each piece is matched on its own; unmatched
                    // pieces are not reported as not found.
                    string arraydelim = "::";
                    // Once a line contains ::, processing of it ends here even if no piece
                    // matched, so neither the whole-line description lookup nor the unit lookup is
                    // tried for it.
                    if (workline.Contains(arraydelim))
                    {
                        Regex reg2 = new Regex(arraydelim);
                        string[] pieces = reg2.Split(workline);
						foreach (string piece in pieces)
						{
							string name = myNamesAndIds.findNameByDescriptionWOEscapes(piece);
							if (name != "NOTFOUND")
							{
								TextsFound.Add("kIdx" + name);
							}
						}

                        continue;
                    }

                    string name0 = myNamesAndIds.findNameByDescriptionWOEscapes(workline);
                    if (name0 != "NOTFOUND")
                    {
                        TextsFound.Add("kIdx" + name0);
                        continue;
                    }
					// Lines not matching any description are tried as units before being reported
					// as not found.
					name0 = myNamesAndIds.findNameByUnit(workline);
					if (name0 == "NOTFOUND")
					{
                        // The original, untrimmed line text is what goes into the not-found file.
                        TextsNotFound.Add(line);
                        continue;
					}
					TextsFound.Add("kIdx" + name0);
				}

                // The not-found list is written to the report path with .TextsNotFound.txt
                // appended, e.g. report.csv gives report.csv.TextsNotFound.txt, and the file is
                // written even when the list is empty.
                File.WriteAllLines(TargetFilename + ".TextsNotFound.txt",TextsNotFound.ToArray());

                StreamWriter w = new StreamWriter(File.Create(TargetFilename));
                // Each following row holds the status, the index and the name separated by " ; ",
                // e.g. '+HMI+GAP-TKT ; 12 ; Pump.
                w.WriteLine("Status ; Index ; name");
                foreach (string[] elem in myNamesAndIds.IndicesAndNames)
                {
                    // Indices starting with '_' are left out, as in the CSV export.
                    if (!elem[0].StartsWith("_"))
                    {
                        string name = "kIdx" + elem[1].Trim();
						// All three tests compare the exact kIdx-prefixed name with case-sensitive
						// string equality, so a name differing only in letter case counts as
						// absent.
						string InHMI = (ExtraCode.Contains(name) ? "+HMI" : "-HMI");
						string inGAP = (ids.Contains(name) ? "+GAP" : "-GAP");
						string inTEX = (TextsFound.Contains(name) ? "+TKT" : "-TKT");
                        string rem = " ; " + elem[0] + " ; " + elem[1];
                        // The leading apostrophe keeps spreadsheet programs from reading the
                        // status such as "+HMI-GAP+TKT" as a formula.
                        w.WriteLine("'" + InHMI + inGAP + inTEX + rem );
                    }
                }
                w.Close();
                // Always returns false regardless of what was found.
                return (false);
            }
        }
    }
}
