/*
 * Converts point records in two steps. make_HMI_CSV loads records through OldXMLTools, keeps the
 * readable, non-underscore records of the supported types, and writes one semicolon-separated row
 * per record. Each row holds a table name, escaped texts, cleaned numbers, a decimal scale factor
 * and R/W/E/M flags. make_Module reads such a CSV back by column position, collects the group
 * names, and writes an XML module file. In that file each group fills sheets of at most 24 points
 * on a six-by-four grid, with a name block under each writeable point whose limits allow one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
namespace HMIListGenerator
{
    static class CreateHMI_Points
    {
        /// <summary>
        /// Turns a comma-separated list of point names into a colon-separated list of their indexes
        /// by a linear search of theDatabase, with both sides trimmed. The first matching record
        /// wins, and an unknown name gives "???". Example: "On, Off" with On at index 12 and no Off
        /// gives "12:???". Split always yields at least one part, so an empty line is looked up as
        /// one empty name.
        /// </summary>
        static string _getAlternatives(string line, List<OldXMLDatabaseelement> theDatabase)
        {
			string result = "";
			string[] parts = line.Split(',');
			foreach (string part in parts)
			{
                string resultpart = "???";
                foreach (OldXMLDatabaseelement old in theDatabase)
				{
					if (old.name.Trim() == part.Trim())
					{
						resultpart = old.index;
						break;
					}
				}
                // Every part adds a leading colon, and that first colon is cut off once below, so
                // colons only sit between entries.
                result += ":" + resultpart;
			}
			if (result.Length > 0)
			{
				result = result.Substring(1);
			}
			return result;
        }
        /// <summary>
        /// The header row comes from descripts, and each data row has 22 fields, each ending in
        /// ';'.
        /// </summary>
        public static void make_HMI_CSV(string sourcefilename, string targetfilename)
		{
            List<OldXMLDatabaseelement> OldDatabase = OldXMLTools.GetAllDatabasecontent(sourcefilename);
            StreamWriter target = new StreamWriter(File.Create(targetfilename));
            foreach (string bit in descripts)
            {
                target.Write(bit + ";");
			}
            target.WriteLine();
			foreach (OldXMLDatabaseelement oldRecord in OldDatabase)
			{
                string index = oldRecord.index;
                // The nested checks skip records whose index starts with '_', that lack the R
                // flag, whose source is "NIL", or whose type is Analog, Logic or Complex; only the
                // rest produce a row.
                if (!index.StartsWith("_"))
                {
                    if (oldRecord.flags.Contains("R"))
                    {
                        if (oldRecord.source != "NIL")
                        {
                            if (oldRecord.type != "Analog")
                            {
                                if (oldRecord.type != "Logic")
                                {
                                    if (oldRecord.type != "Complex")
                                    {
										// machine1tags and machine2tags stay empty for every row
										// and fill the last two columns.
										string tablerefs = "";
										string machine1tags = "";
										string machine2tags = "";
										// fix is 10 raised to the number of decimals in the US
										// display format. "0" gives 1, "0.0" gives 10, "0.00"
										// gives 100, and five decimals give 100000. An empty
										// format, or one with a point but none of these endings,
										// leaves 0.
										double fix = 0.0;
										if (oldRecord.format_US != "")
										{
											if (!oldRecord.format_US.Contains("."))
											{
												fix = 1.0;
											}
											else
											{
                                                // ".00" does not end with ".0" because its last two
                                                // characters are "00", so each ending matches only
                                                // its own decimal count and the order of these tests
                                                // does not matter.
                                                if (oldRecord.format_US.EndsWith(".0"))
												{
													fix = 10.0;
												}
                                                else if (oldRecord.format_US.EndsWith(".00"))
												{
													fix = 100.0;
												}
                                                else if (oldRecord.format_US.EndsWith(".000"))
												{
													fix = 1000.0;
												}
                                                else if (oldRecord.format_US.EndsWith(".0000"))
												{
													fix = 10000.0;
												}
                                                else if (oldRecord.format_US.EndsWith(".00000"))
												{
													fix = 100000.0;
												}
											}
										}
                                        string tablename ;
                                        // Multi and Group go to HMI_ENUM_DB and also get tablerefs
                                        // from their extra text. The listed scalar, text and
                                        // button types go to HMI_PT_DB, and both spellings of
                                        // BitFields go to HMI_BITFIELD. Any other type is written
                                        // as "???" followed by the type.
                                        switch (oldRecord.type)
                                        {
                                        case "Multi" :
                                            tablename = "HMI_ENUM_DB";
                                            tablerefs = _getAlternatives(oldRecord.extra, OldDatabase);
                                            break;
                                        case "Group" :
                                            tablename = "HMI_ENUM_DB";
											tablerefs = _getAlternatives(oldRecord.extra, OldDatabase);
                                            break;
                                        case "Uchar" :
                                            tablename = "HMI_PT_DB";
                                            break;
										case "Ushort":
											tablename = "HMI_PT_DB";
											break;
										case "Ulong":
											tablename = "HMI_PT_DB";
											break;
										case "Short":
											tablename = "HMI_PT_DB";
											break;
                                        case "Cosphi":
                                            tablename = "HMI_PT_DB";
                                            break;
                                        case "Hex":
                                            tablename = "HMI_PT_DB";
                                            break;
                                        case "Long":
                                            tablename = "HMI_PT_DB";
                                            break;
                                        case "Text":
                                            tablename = "HMI_PT_DB";
                                            break;
                                        case "State":
                                            tablename = "HMI_PT_DB";
                                            break;
                                        case "Logman":
                                            tablename = "HMI_PT_DB";
                                            break;
                                        case "Pushbutton":
                                            tablename = "HMI_PT_DB";
                                            break;
                                        case "BitFields":
                                            tablename = "HMI_BITFIELD";
                                            break;
                                        case "Bitfields":
                                            tablename = "HMI_BITFIELD";
                                            break;
                                        default:
                                            tablename = "???" + oldRecord.type;
                                            break;
                                        }
                                        // Column order must match the positional reads in
                                        // make_Module: the second field is the table name, read
                                        // there as type, and fix lands in the int_format column.
                                        // Each flag becomes 1 or 0, and the R column is always 1
                                        // here because records without R were skipped above.
                                        target.WriteLine(
                                            index + ";" +
											tablename + ";" +
                                            OldXMLTools.HandleHTMLEscapes(oldRecord.name) + ";" +
                                            OldXMLTools.HandleHTMLEscapes(oldRecord.descript_00) + ";" +
                                            OldXMLTools.HandleHTMLEscapes(oldRecord.namespace1) + ";" +
                                            OldXMLTools.HandleHTMLEscapes(oldRecord.namespace2) + ";" +
                                            OldXMLTools.HandleHTMLEscapes(oldRecord.namespace3) + ";" +
                                            OldXMLTools.HandleHTMLEscapes(oldRecord.GAPCategory) + ";" +
                                            OldXMLTools.HandleHTMLEscapes(oldRecord.GAPBlockName) + ";" +
                                            OldXMLTools.HandleHTMLEscapes(oldRecord.GAPField) + ";" +
                                            normalizeIntString(oldRecord.minimum) + ";" +
                                            normalizeIntString(oldRecord.maximum) + ";" +
                                            normalizeIntString(oldRecord.default_) + ";" +
                                            fix.ToString() + ";" + 
                                            normalizeIntString(oldRecord.level) + ";" +
                                            (oldRecord.flags.Contains("R") ? "1" : "0") + ";" + 
                                            (oldRecord.flags.Contains("W") ? "1" : "0") + ";" + 
                                            (oldRecord.flags.Contains("E") ? "1" : "0") + ";" + 
                                            (oldRecord.flags.Contains("M") ? "1" : "0") + ";" + 
                                            tablerefs + ";" + 
                                            machine1tags + ";" +
                                            machine2tags + ";" 
                                            );
                                    }
                                }
                            }
                        }
                    }
                }
			}
			target.Close();
        }

		/// <summary>
		/// Reads a CSV in the layout make_HMI_CSV writes and writes the XML module to
		/// targetfilename. Parsing is positional: a line with fewer than 22 fields throws
		/// IndexOutOfRangeException. Index, level and every enum entry go through int.Parse, so a
		/// "???" entry in the enum column throws FormatException.
		/// </summary>
		public static void make_Module(string sourcefilename, string targetfilename)
		{
            // e is used only for its makeHTML conversion of the text columns.
            DatabaseElement e = new DatabaseElement("", "", "", "", "", "", new string[] { "00", "DE", "US", "JP", "PT", "CN", "RU", "TR", "ES", "KR", "FR", "NL", "IT", "SE", "PL", "SK", "FI", "S1", "S2" });
            List<GAP_HMI_PT_DB> listOfAllPoints = new List<GAP_HMI_PT_DB>();
            using (StreamReader source = new StreamReader(File.OpenRead(sourcefilename)))
            {
			// Discards the header row.
			source.ReadLine();
			while (!source.EndOfStream)
			{
				string line = source.ReadLine().Trim();
                string[] bits = line.Split(';');
                int bitidx = 0;
                string index = bits[bitidx++];
                string type = bits[bitidx++];
                string name = e.makeHTML(bits[bitidx++]);
                string descript = e.makeHTML(bits[bitidx++]);
                string namespace1 = e.makeHTML(bits[bitidx++]);
                string namespace2 = e.makeHTML(bits[bitidx++]);
                string namespace3 = e.makeHTML(bits[bitidx++]);
                string GAPCategory = e.makeHTML(bits[bitidx++]);
                string GAPBlockName = e.makeHTML(bits[bitidx++]);
                string GAPField = e.makeHTML(bits[bitidx++]);
                string min = bits[bitidx++];
                string max = bits[bitidx++];
                string def = bits[bitidx++];
                string intFormat = bits[bitidx++];
                string level = bits[bitidx++];
                bool readable = (bits[bitidx++] == "1");
                bool wrReq = (bits[bitidx++] == "1");
                bool events = (bits[bitidx++] == "1");
                bool memsave = (bits[bitidx++] == "1");
                // The enum column holds colon-separated point indexes, and empty entries from
                // doubled colons are dropped.
                string[] enumPairs = bits[bitidx++].Split(":".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
                List<int> enums = new List<int>();
                foreach (string pair in enumPairs)
                {
                    enums.Add(int.Parse(pair));
                }

                // This column and the group column after it are the machine tag columns in a file
                // from make_HMI_CSV, which are written empty there, so such points get the group
                // "Misc".
                string[] namespaces = bits[bitidx++].Split(":".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
                List<string> namespaceList = new List<string>();
				foreach (string xnamespace in namespaces)
				{
					namespaceList.Add(xnamespace.Trim());
				}

                string tgroup = bits[bitidx++];
                if (tgroup == "")
                {
                    tgroup = "Misc";
                }

                // Groups are upper-cased here, so "Misc" becomes "MISC" and groups that differ
                // only in case end up on the same sheets. intFormat is passed both parsed as a
                // double and as the raw string.
                listOfAllPoints.Add(new GAP_HMI_PT_DB(int.Parse(index), GAPCategory, namespace1, descript, type, 0, 0, 0, int.Parse(level), memsave, events, double.Parse(intFormat), enums, namespaceList, tgroup.ToUpper(), wrReq, def, min, max, intFormat, name));  
			}
            }

            // Collects group names in order of first appearance; sheets are written group by group
            // in this order, and points keep their file order within a group.
            List<string> distinctGroups = new List<string>();
            foreach (GAP_HMI_PT_DB elem in listOfAllPoints)
            {
                Boolean alreadyEncountered = false;
                foreach(string distinctgroup in distinctGroups)
                {
                    if (distinctgroup == elem.group)
                    {
                        alreadyEncountered = true;
                        break;
                    }
                }

                if (!alreadyEncountered)
                {
                    distinctGroups.Add(elem.group);
                }
            }
            using (StreamWriter target = new StreamWriter(File.Create(targetfilename)))
            {
            target.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            target.WriteLine("<GAP3ModFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"GAP3ModFile.xsd\">");
            target.WriteLine("  <TemplateFilename>PGX 1.05.Template</TemplateFilename>");
            target.WriteLine("  <TemplateBuildDate>05/24/17 14:15:46</TemplateBuildDate>");
            target.WriteLine("  <CoverSheetSize>B/A3</CoverSheetSize>");
            target.WriteLine("  <PasswordHash>0</PasswordHash>");
            target.WriteLine("  <CdrTimestamp>636330416484231244</CdrTimestamp>");
            // sheetnumber counts sheets per group; the first sheet has the plain group as Category,
            // later ones append 1, 2, ... to keep categories distinct.
            int sheetnumber = 0;
            // newBlock means the next point of the group must open a sheet, and blockOpen means a
            // full sheet is still open and must be closed before that point. Both are set when a
            // sheet reaches 24 points, so a sheet is only closed once another point needs room or
            // the group ends, and no empty sheet is written.
            bool newBlock = true;
            bool blockOpen = false;
            foreach (string groupElement in distinctGroups)
            {
                int place = 0;
                sheetnumber = 0;
                // Scans the whole point list once per group, so each point is written exactly
                // once, under its own group.
                foreach (GAP_HMI_PT_DB elem in listOfAllPoints)
                {
                    if (elem.group == groupElement)
                    {
                        if (blockOpen)
                        {
                            target.WriteLine("  </Sheet>");
                            blockOpen = false;
                        }
                        if (newBlock)
                        {
                            target.WriteLine("  <Sheet AllowView=\"\" Category=\"" + groupElement + (sheetnumber == 0 ? "" : sheetnumber.ToString()) + "\" Description=\"" + groupElement + "\" SheetSize=\"B/A3\">");
                            sheetnumber++;
                            place = 0;
                            newBlock = false;
                        }
                        // Six columns 500 apart starting at x 300, and rows 500 apart starting at
                        // y 210. Example: place 7 gives x 300 + 1*500 = 800 and y 210 + 1*500 =
                        // 710; place 23, the last on a sheet, gives x 2800 and y 1710.
                        elem.x = 300 + (place % 6) * 500;
                        elem.y = 210 + (place / 6) * 500;

                        // Only writeable points get a name block, placed 250 below the point at
                        // the same x and written before the point itself.
                        if (elem.writeable)
                        {
                            string defaultValue = "";
                            string blockType = "";
                            string blockMin = "";
                            string blockMax = "";
                            // For enum points, max holds the count of alternatives. A count of 2
                            // gives a boolean block whose default is FALSE only for "0". Any other
                            // count gives an integer block from 0 to max-1; for example, max "5"
                            // gives 0 to 4.
                            if (elem.type == "HMI_ENUM_DB")
                            {
                                if (elem.max == "2") // Logic value
                                {
                                    blockType = "B_NAME";
                                    defaultValue = (elem.defaultt == "0" ? "FALSE" : "TRUE");
                                }
                                else // Anything larger is a Scrollbox
                                {
                                    blockType = "I_NAME";
                                    defaultValue = elem.defaultt;
                                    blockMin = "0";
                                    blockMax = (int.Parse(elem.max) - 1).ToString();
                                }
                            }
                            else
                            {
                                // blockType stays empty here, so no name block is written.
                                if (elem.int_format == "0") // Text, group, etc where no limits applies
                                {
                                    if (elem.name.StartsWith("Logman_"))
                                    {
                                    }
                                }
                                else if (elem.int_format == "1") // integer
                                {
                                    // int_format "1", which is the factor for a format with no
                                    // decimals, gives an integer block whose default and limits
                                    // are cleaned by normalizeIntString.
                                    blockType = "I_NAME";
                                    defaultValue = normalizeIntString(elem.defaultt);
                                    blockMin = normalizeIntString(elem.min);
                                    blockMax = normalizeIntString(elem.max);
                                }
                                else 
                                {
                                    // Any other int_format is a power-of-ten factor, and the
                                    // stored values are divided by it. Example: int_format "100"
                                    // with min "0", max "5000" and default "1500" gives 0, 50 and
                                    // 15. If min is not below max, the block is dropped.
                                    blockType = "A_NAME";

                                    // nfi makes the written numbers use '.' as decimal separator
                                    // whatever the current culture, while Double.Parse below still
                                    // reads with the current culture.
                                    NumberFormatInfo nfi = new NumberFormatInfo();
                                    nfi.NumberDecimalSeparator = ".";


                                    double factor = Double.Parse(elem.int_format);
                                    double defaultBlockValue = Double.Parse(elem.defaultt) / factor;
                                    double defMinBlockValue = Double.Parse(elem.min) / factor;
                                    double defMaxBlockValue = Double.Parse(elem.max) / factor;

                                    if (defMinBlockValue >= defMaxBlockValue)
                                    {
                                        blockType = "";
                                    }

                                    defaultValue = defaultBlockValue.ToString(nfi);
                                    blockMin = defMinBlockValue.ToString(nfi);
                                    blockMax = defMaxBlockValue.ToString(nfi);
                                }
                            }
                            if (blockType != "")
                            {
                                GAP_NAME nameBlock = new GAP_NAME(elem.index, blockType, elem.x, elem.y + 250,defaultValue,blockMin,blockMax,elem.group);
                                target.Write(nameBlock.asString());
                                // Records on the point that a name block was written for it.
                                elem.hasNameblock = true;
                            }
                        }

                        // The 24th point on a sheet marks the sheet full, so the group's next
                        // point closes it and opens a new one with the next sheet number.
                        target.Write(elem.asString());
                        ++place;
                        if (place >= 24)
                        {
                            blockOpen = true;
                            newBlock = true;
                            place = 0;
                        }
                    }
                }
                // Closes the group's last sheet: either it holds points and newBlock is false, or
                // it filled exactly 24 and is still flagged open. Every group has at least one
                // point, so one of these holds.
                if ((!newBlock) || blockOpen)
                {
                    target.WriteLine("  </Sheet>");
                }
                // Reset so the next group always starts a fresh sheet with sheetnumber back at 0.
                blockOpen = false;
                newBlock = true;
            }
            if ((!newBlock) || blockOpen)
            {
                target.WriteLine("  </Sheet>");
            }
            target.WriteLine("</GAP3ModFile>");
            }
		}

        /// <summary>
        /// Parses a decimal integer string, dropping a "0x" prefix first, and returns it in
        /// canonical form: "007" gives "7" and "0x25" gives "25". Input that does not parse, such
        /// as "1.5" or "abc", comes back unchanged, except that an empty string becomes "0".
        /// </summary>
        private static string normalizeIntString(string number)
        {
            int value = 0;
            try
            {
                if (number.StartsWith("0x")) // note, the "number" has a hex form but is a decimal number! This is a hack to handle that!
                {
                    value = System.Convert.ToInt32(number.Substring(2), 10);
                }
                else
                {
                    value = System.Convert.ToInt32(number, 10);
                }
            }
            catch (Exception)
            {
                if (number == "")
                {
                    number = "0";
                }
                return (number);
            }
            return (value.ToString());
        }


        /// <summary>
        /// Header names for the CSV written by make_HMI_CSV, each followed by ';'. make_Module
        /// skips the header and reads by position, so these names are never checked when reading.
        /// </summary>
        private static string[] descripts = new string[] {
            "index",                  //   int index -- keep for compatibility with old point.xml
            "type",                   //   enumType 
            "name",                   //   string name of the point.
            "descript",               //   string descript 
            "namespace1",             //   string with 1. level 
            "namespace2",             //   string with 2. level 
            "namespace3",             //   string with 3. level 
            "GAPCategory",            //   string with the GAPCategory - used for construction of setup programs
            "GAPBlockName",           //   string with the GAPBlockName - used for construction of setup programs
            "GAPField",               //   string with the GAPField - used for construction of setup programs
            "minimum",                //   string with min value in decimal repr.
            "maximum",                //   string with max value in decimal repr.
            "default",                //   string with default in representation acc. to the int_format
            "int_format", //   int  how the default value shall be interpreted for graphical display 
                          //   instead of decimal shown by the GAP3 tool.
            "level",                  //   level -1: engineer, 0: operator 1 (240V), 1: operator 1, 2: operator 3, 3 and above lower levels
            "R",                      //   bool : Read request.
            "W",                      //   bool : Write request.
            "E",                      //   bool : Event request.
            "M",                      //   bool : Memsave request.
            "enum:",                  //   list of index correlated to other points that are used for enumeration for this point (text index)
            "!namespace:",            //   list of index correlated to other points that are used for namespaces for this point (text index)
            "!group"                  //   group for the point
        };
    }
}
