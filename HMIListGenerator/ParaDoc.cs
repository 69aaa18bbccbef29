/*
 * Builds one legacy Excel workbook (NPOI HSSF) per target file, listing a device's parameters,
 * analog and logic inputs, alarms, events and state group names, with texts in the language taken
 * from each target file name. generate first reads the gap file to fill the shared static main,
 * DDS and enum lists, then scans the CDR file for group names inside the given state block. For
 * each target it re-reads the gap file, looks every index up in the localized text dictionary and
 * turns each record into a list of cell strings. The static helpers format names, ranges, defaults
 * and enumerations, putOnExcel lays rows onto a sheet, and WriteToFile saves the workbook that
 * InitializeWorkbook created for that target. All of this state is static and rebuilt on each
 * generate call, so two calls running at once would share it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;

namespace HMIListGenerator
{
    /// <summary>
    /// All state lives in static fields that generate refills; the other private helpers either
    /// format strings without side effects or work on the shared workbook (InitializeWorkbook,
    /// WriteToFile, putOnExcel).
    /// </summary>
    public static class ParaDoc
    {
        /// <summary>
        /// Workbook for the target file being built now; InitializeWorkbook replaces it and
        /// WriteToFile saves it, so sheets must be created after the first and before the second.
        /// </summary>
        static private NPOI.HSSF.UserModel.HSSFWorkbook hssfworkbook;
        /// <summary>
        /// Localized texts keyed by index string, loaded from the XML database at the start of
        /// generate; each entry's descript is indexed by language position, and position 0 fills
        /// the text_00 columns.
        /// </summary>
        static private Dictionary<string, DatabaseElement> AllTexts;
        /// <summary>
        /// Records from the first pass over the gap file: INDEX lines become main list elements,
        /// DDS lines DDS elements and ENUM lines enum elements; parameter rows join them on
        /// LinkDDS.
        /// </summary>
        static private ArrayList Mainlist = null, DDSlist = null, ENUMlist = null;

        /// <summary>
        /// Creates a new empty workbook with document and summary property sets; called once per
        /// target file so each output starts without the previous target's sheets.
        /// </summary>
        static private void InitializeWorkbook()
        {
            // Replacing the field drops the previous target's workbook, which WriteToFile has
            // already saved by then.
            hssfworkbook = new NPOI.HSSF.UserModel.HSSFWorkbook();

            ///create a entry of DocumentSummaryInformation
            NPOI.HPSF.DocumentSummaryInformation dsi = NPOI.HPSF.PropertySetFactory.CreateDocumentSummaryInformation();
            // Company and subject are fixed metadata written into the saved file's property sets.
            dsi.Company = "Obtanix";
            hssfworkbook.DocumentSummaryInformation = dsi;

            ///create a entry of SummaryInformation
            NPOI.HPSF.SummaryInformation si = NPOI.HPSF.PropertySetFactory.CreateSummaryInformation();
            si.Subject = "automatic documentation generation";
            hssfworkbook.SummaryInformation = si;
        }

        /// <summary>
        /// Saves the current workbook to the given path; FileMode.Create overwrites a file that
        /// already exists there.
        /// </summary>
        static private void WriteToFile(string filename)
        {
            //Write the stream data of workbook to the given file
            FileStream file = new FileStream(filename, FileMode.Create);
            // Write streams the whole workbook, so every sheet must be filled before this call.
            hssfworkbook.Write(file);
            file.Close();
        }

        /// <summary>
        /// Strips break markup from a database text: both WBR tags are dropped and BR becomes a
        /// space, so "Gen&lt;BR&gt;Breaker" becomes "Gen Breaker".
        /// </summary>
        static private string replaceObtanixBreaks(string description)
        {
            description = description.Replace("<WBR1>", "");
            description = description.Replace("<WBR>", "");
            description = description.Replace("<BR>", " ");
            return description;
        }

        /// <summary>
        /// Drops a leading group number made of two digits, a dot and two digits, plus any
        /// whitespace after it: "01.02 Speed" gives "Speed", while "1.2 Speed" has the wrong digit
        /// count and comes back unchanged.
        /// </summary>
        static private string removeManagerNumber(string fullname)
        {
            Regex regex = new Regex(@"^\d\d\.\d\d\s*(.*)$");
            if (regex.IsMatch(fullname))
            {
                // The pattern spans the whole string, so Replace leaves only the captured rest of
                // the text.
                return regex.Replace(fullname, "$1");
            }
            else
            {
                return fullname;
            }
        }

        /// <summary>
        /// Pads both sides of a dotted group number to at least two digits, so "3.5" becomes
        /// "03.05" and "12.345" stays "12.345"; a value without a dot comes back trimmed but
        /// otherwise unchanged.
        /// </summary>
        static private string extendManagernumber(string number)
        {
            // Trimming first matters because the pattern is anchored at the end, and trailing
            // spaces would stop it from matching.
            number = number.Trim();
            Regex regex = new Regex(@"(\d*)\.(\d*)$");
            if (regex.IsMatch(number))
            {
                // Each Replace swaps the matched dotted number for one of its groups, leaving only
                // that group when the string is nothing but the number.
                string major = regex.Replace(number, "$1");
                string minor = regex.Replace(number, "$2");

                // Zeros are added on the left until there are two digits; longer parts are kept as
                // they are, and an empty part becomes "00".
                while (major.Length < 2)
                    major = '0' + major;
                while (minor.Length < 2)
                    minor = '0' + minor;

                return major + '.' + minor;
            }
            else
            {
                return number;
            }
        }

        /// <summary>
        /// Returns the value cells for one parameter row. Mode 1 yields two cells, the setting
        /// range and the default; any other mode yields four, minimum, maximum, default and unit,
        /// copied as given. The caller relies on these counts to keep its columns aligned with the
        /// sheet header.
        /// </summary>
        static private List<string> MinMaxDefaultUnit(List<string> enumstrings, string min, string max, string dfault, string unit, int mode)
        {
            List<string> returnList = new List<string>();

            switch (mode)
            {
                case 1:
                    //Setting range
                    if (enumstrings != null)
                    {
                        // With enumerations the range cell lists every option followed by its
                        // number, so Off and On give "Off;0_**_On;1".
                        returnList.Add(Enumstring(enumstrings, "_**_", true));
                    }
                    else if (min != "" && max != "")
                    {
                        // Min "0", max "100" and unit "V" give "0 to 100 V"; if either bound is
                        // empty, the range cell is left empty.
                        returnList.Add(min + " to " + max + " " + unit);
                    }
                    else
                    {
                        returnList.Add("");
                    }

                    //Default
                    if (dfault != "")
                    {
                        // The unit is appended to a non-empty default, so "5" and "V" give "5 V",
                        // while an empty unit leaves a trailing space.
                        returnList.Add(dfault + " " + unit);
                    }
                    else
                    {
                        returnList.Add("");
                    }

                    //Unit - not available
                    break;

                // The min/max layout passes the values through without joining or checking them,
                // so empty strings stay empty cells.
                default:
                    //minimum
                    returnList.Add(min);

                    //maximum
                    returnList.Add(max);

                    //default
                    returnList.Add(dfault);

                    //unit
                    returnList.Add(unit);
                    break;
            }
            return returnList;
        }

        /// <summary>
        /// Joins enumeration texts with the separator, placed only between items; with addNumber
        /// each text is followed by a semicolon and its zero-based position. ["Off","On"] with ", "
        /// and no numbers gives "Off, On", and an empty list gives an empty string.
        /// </summary>
        static private string Enumstring(List<string> enumstrings, string separator, bool addNumber)
        {
            string EnumString = "";
            int i = 0;
            foreach (string s in enumstrings)
            {
                // Testing the built string rather than the counter means that if the first text is
                // empty, no separator is added before the second one.
                if (EnumString != "")
                    EnumString += separator;

                EnumString += s;
                if (addNumber)
                    EnumString += ";" + i.ToString();

                i++;
            }
            return EnumString;
        }

        /// <summary>
        /// Text for the customer setting cell: the enumeration options joined with the given
        /// separator when a list is passed, otherwise the supplied text, which callers leave empty
        /// for most types.
        /// </summary>
        static private string CustomerSetting(List<string> enumstrings, string text)
        {
            string setting = "";
            if (enumstrings != null)
                setting = ParaDoc.Enumstring(enumstrings, "_**_box1 ", false);
            else
                setting = text;

            return setting;
        }

        /// <summary>
        /// Writes a header row, then one row per line, starting at row 1 and column 1, so the
        /// sheet's first row and first column stay empty. Each line's strings fill consecutive
        /// cells, so a line shorter or longer than the header ends early or runs past it.
        /// </summary>
        static private void putOnExcel(List<List<string>> lines, List<string> header, NPOI.SS.UserModel.ISheet sheet)
        {
            int lineindex = 1;
            NPOI.SS.UserModel.IRow row1 = sheet.CreateRow(lineindex);

            int columnindex = 1;
            foreach (string s in header)
            {
                // The post-increment writes to the current column and then moves on to the next
                // one.
                row1.CreateCell(columnindex++).SetCellValue(s);
            }

            foreach (List<string> line in lines)
            {
                lineindex++;
                row1 = sheet.CreateRow(lineindex);
                columnindex = 1;
                foreach (string s in line)
                {
                    row1.CreateCell(columnindex++).SetCellValue(s);
                }
            }
        }

        /// <summary>
        /// Produces one workbook per target file and returns true once all are written. The gap
        /// file is read in full first, then the CDR file. Mode 1 selects the setting-range layout
        /// of the parameter sheet, and any other value selects the min/max layout. Errors while
        /// reading, parsing or writing are not caught and leave the method as exceptions.
        /// </summary>
        static public bool generate(string CDRStateblock, string gapfilename, string databasename, string CDRFilename, List<string> targetfiles, int mode)
        {
            // The text dictionary and the three lists are rebuilt on every call, replacing
            // whatever an earlier call left behind.
            AllTexts = Localization.XMLDatabaseToDictionary(databasename);
            Mainlist = new ArrayList();
            DDSlist = new ArrayList();
            ENUMlist = new ArrayList();
            // First pass: the three prefixes differ in their first character, so a line matches at
            // most one of them, and lines with none are ignored.
            StreamReader file = new System.IO.StreamReader(System.IO.File.OpenRead(gapfilename));
            while (file.EndOfStream == false)
            {
                // Lines are trimmed, so leading whitespace does not hide a prefix.
                string Line = file.ReadLine().Trim();

                if (Line.StartsWith("INDEX:"))
                    Mainlist.Add(new Mainlistelement(Line));
                if (Line.StartsWith("DDS:"))
                    DDSlist.Add(new DDSElement(Line));
                if (Line.StartsWith("ENUM:"))
                    ENUMlist.Add(new EnumElement(Line));
            }
            file.Close();

            // Group names come from the CDR file's state block and are kept in file order.
            List<string> GroupNames = new List<string>();
            //now read the CDR file and extract the namespaces.
            file = new StreamReader(File.OpenRead(CDRFilename));
            while (file.EndOfStream == false)
            {
                string Line = file.ReadLine().Trim();
                // On a line equal to the state block name, everything up to the first END_REPEAT
                // is skipped. The lines up to the second END_REPEAT that start with a quote, hash
                // and colon are then collected. Every matching block in the file adds its names.
                if (Line == CDRStateblock)
                {
                    // These loops call ReadLine without checking for end of stream, so the block
                    // must be followed by two END_REPEAT lines.
                    while (Line != "END_REPEAT")
                    {
                        Line = file.ReadLine().Trim();
                    }
                    // Resetting Line lets the second loop start, even though the first loop has
                    // just stopped on END_REPEAT.
                    Line = "";
                    while (Line != "END_REPEAT")
                    {
                        Line = file.ReadLine().Trim();
                        if (Line.StartsWith("\"#:"))
                        {
                            // Quotes, hash, colon and spaces are trimmed in that order, so the
                            // line "#:12" in quotes yields 12.
                            Line = Line.Trim('"').Trim('#').Trim(':').Trim();
                            GroupNames.Add(Line);
                        }
                    }
                }
            }
            file.Close();

            // Each target name must end in a language code, taken as the last two characters of
            // the name without extension, so list_de.xls gives de.
            foreach (string fname in targetfiles)
            {
                string cname = Path.GetFileNameWithoutExtension(fname);
                string Lang = cname.Substring(cname.Length - 2);

                // The code's position in Languages selects the descript entry for every text in
                // this workbook; a name whose code is not found is skipped, and no file is written
                // for it.
                int index = Languages.IndexOf(Lang);
                if (index >= 0)
                {
                    // Each target gets a fresh workbook, and the sheets are created in this fixed
                    // order, which is also their tab order in the saved file.
                    InitializeWorkbook();

                    NPOI.SS.UserModel.ISheet flagssheet = hssfworkbook.CreateSheet("Flags");
                    NPOI.SS.UserModel.ISheet parametersheet = hssfworkbook.CreateSheet("Parameter");
                    NPOI.SS.UserModel.ISheet alarmsheet = hssfworkbook.CreateSheet("Alarmlist");
                    NPOI.SS.UserModel.ISheet eventsheet = hssfworkbook.CreateSheet("Eventlist");
                    NPOI.SS.UserModel.ISheet logicsheet = hssfworkbook.CreateSheet("Logicmanager");
                    NPOI.SS.UserModel.ISheet analogsheet = hssfworkbook.CreateSheet("Analogmanager");
                    NPOI.SS.UserModel.ISheet statesheet = hssfworkbook.CreateSheet("States");

                    List<List<string>> aoutlines = new List<List<string>>();
                    List<List<string>> loutlines = new List<List<string>>();
                    List<List<string>> alarmoutlines = new List<List<string>>();
                    List<List<string>> eventoutlines = new List<List<string>>();

                    // Second pass over the gap file for the input, alarm and event sheets; it
                    // repeats for each target because the texts depend on the language index.
                    using (file = new StreamReader(File.OpenRead(gapfilename)))
                    while (file.EndOfStream == false)
                    {
                        string Line = file.ReadLine().Trim();

                        if (Line.StartsWith("ANALI:"))
                        {
                            // Lines whose IDX is 0 are left out of the analog and logic input
                            // sheets.
                            string index_string = Helpers.extract(Line, "IDX").Trim();
                            if (index_string != "0")
                            {
                                List<string> l = new List<string>();
                                // Each row holds the padded group number, the index, the full
                                // localized text, and that text without its leading group number.
                                l.Add(extendManagernumber(Helpers.extract(Line, "GRP").Trim()));
                                l.Add(index_string);
                                DatabaseElement g = null;
                                // An index missing from the database gets an empty text, here and
                                // in the other lookups below.
                                AllTexts.TryGetValue(index_string, out g);
                                // descript is read at the language position, so a dictionary entry
                                // has to hold a text at that position.
                                string fullname = g == null ? "" : replaceObtanixBreaks(g.descript[index]);
                                l.Add(fullname);
                                l.Add(removeManagerNumber(fullname));
                                aoutlines.Add(l);
                            }
                        }
                        if (Line.StartsWith("LOGLI:"))
                        {
                            string index_string = Helpers.extract(Line, "IDX").Trim();
                            if (index_string != "0")
                            {
                                List<string> l = new List<string>();
                                l.Add(extendManagernumber(Helpers.extract(Line, "GRP").Trim()));
                                l.Add(index_string);
                                DatabaseElement g = null;
                                AllTexts.TryGetValue(index_string, out g);
                                string fullname = g == null ? "" : replaceObtanixBreaks(g.descript[index]);
                                l.Add(fullname);
                                l.Add(removeManagerNumber(fullname));
                                loutlines.Add(l);
                            }
                        }
                        // Every alarm/event line is listed, index 0 included. An ALARM field equal
                        // to TRUE sends it to the alarm sheet, and anything else sends it to the
                        // event sheet.
                        if (Line.StartsWith("ALARMEVENT:"))
                        {
                            string index_string = Helpers.extract(Line, "IDX").Trim();
                            bool isALARM = Helpers.extract(Line, "ALARM").Trim() == "TRUE";

                            List<string> l = new List<string>();
                            l.Add(index_string);
                            DatabaseElement g = null;
                            AllTexts.TryGetValue(index_string, out g);
                            l.Add(g == null ? "" : replaceObtanixBreaks(g.descript[index]));
                            // The third cell always holds the position 0 text, which matches the
                            // text_00 header.
                            l.Add(g == null ? "" : replaceObtanixBreaks(g.descript[0]));
                            if (isALARM)
                                alarmoutlines.Add(l);
                            else
                                eventoutlines.Add(l);
                        }
                    }

                    // One row per CDR group name, looked up by name in the same dictionary, with
                    // the localized text and the position 0 text.
                    List<List<string>> aoutlinesStates = new List<List<string>>();
                    foreach (string s in GroupNames)
                    {
                        List<string> l = new List<string>();
                        l.Add(s);
                        DatabaseElement g = null;
                        AllTexts.TryGetValue(s, out g);
                        l.Add(g == null ? "" : replaceObtanixBreaks(g.descript[index]));
                        l.Add(g == null ? "" : replaceObtanixBreaks(g.descript[0]));
                        aoutlinesStates.Add(l);
                    }

                    // A main list element yields a parameter row only if it has a DDS link other
                    // than -1, is writeable, and a DDS element with the same link exists; the
                    // first such DDS element is used.
                    List<List<string>> outlines = new List<List<string>>();
                    foreach (Mainlistelement element in Mainlist)
                    {
                        int ddslink = element.LinkDDS;
                        if (ddslink != -1)
                        {
                            if (element.Writeable())
                            {
                                //find DDS Element
                                DDSElement DDSElement = null;
                                foreach (DDSElement ele in DDSlist)
                                {
                                    if (ele.LinkDDS == ddslink)
                                    {
                                        DDSElement = ele;
                                        break;
                                    }
                                }

                                if (DDSElement != null)
                                {
                                    //find EnumElement (if available).
                                    EnumElement EnumElement = null;
                                    // An enum element is looked for only when the DDS type is
                                    // DDSEnumInt, and again the first one with the same link is
                                    // taken.
                                    if (DDSElement.type == "DDSEnumInt")
                                    {
                                        foreach (EnumElement ele in ENUMlist)
                                        {
                                            if (ele.LinkDDS == ddslink)
                                            {
                                                EnumElement = ele;
                                                break;
                                            }
                                        }
                                    }

                                    //build list of parameters
                                    List<string> l = new List<string>();
                                    // Each namespace key is looked up as a text index; an unknown
                                    // key prints a warning to the console and its raw key goes
                                    // into the cell instead.
                                    foreach (string key in element.namespaces)
                                    {
                                        DatabaseElement n = null;
                                        AllTexts.TryGetValue(key, out n);
                                        if (n == null)
                                        {
                                            Console.WriteLine("Warning: index " + element.index.ToString() + " has an incorrect namespace.");
                                            l.Add(key);
                                        }
                                        else
                                        {
                                            l.Add(replaceObtanixBreaks(n.descript[index]));
                                        }
                                    }
                                    // Pads the namespace cells to eight, so the index column lines
                                    // up with the header.
                                    for (int x = element.namespaces.Count(); x < 8; x++)
                                    {
                                        l.Add("");
                                    }

                                    // The index is kept as a string because it serves as the
                                    // dictionary key, the Index cell and the input to the last
                                    // column.
                                    string index_string = element.index.ToString();
                                    l.Add(index_string);
                                    DatabaseElement e = null;
                                    AllTexts.TryGetValue(index_string, out e);

                                    //localized rest
                                    l.Add(e == null ? "" : replaceObtanixBreaks(e.descript[index]));
                                    // Option texts come from the enum element's indices when one
                                    // was found. A boolean enumeration without one takes its two
                                    // texts from the first two DDS indices, in that order, so the
                                    // DDS element must have at least two indices. Otherwise the
                                    // list stays empty.
                                    List<string> enumstrings = new List<string>();
                                    if (EnumElement != null)
                                    {
                                        foreach (int ee in EnumElement.indices)
                                        {
                                            DatabaseElement enumt = null;
                                            AllTexts.TryGetValue(ee.ToString(), out enumt);
                                            enumstrings.Add(enumt == null ? "" : replaceObtanixBreaks(enumt.descript[index]));
                                        }
                                    }
                                    else if (element.type == DS_Types.T_ENUM_BOOLEAN)
                                    {
                                        DatabaseElement enumt = null;
                                        AllTexts.TryGetValue(DDSElement.indices[0].ToString(), out enumt);
                                        enumstrings.Add(enumt == null ? "" : replaceObtanixBreaks(enumt.descript[index]));

                                        AllTexts.TryGetValue(DDSElement.indices[1].ToString(), out enumt);
                                        enumstrings.Add(enumt == null ? "" : replaceObtanixBreaks(enumt.descript[index]));
                                    }

                                    // The Enumerations column is written only in the mode 0
                                    // layout, as plain text joined by commas.
                                    if (mode == 0)
                                    {
                                        l.Add(Enumstring(enumstrings, ", ", false));
                                    }
                                    // The unit comes from the unit_00 field of the parameter's
                                    // text entry, whatever the selected language.
                                    string unit = e == null ? "" : e.unit_00;
                                    // Each case first adds the Scaling cell, then the value cells
                                    // from MinMaxDefaultUnit, and in mode 1 the customer setting.
                                    switch (element.type)
                                    {
                                        case DS_Types.T_BOOLEAN:
                                            l.Add("");
                                            // Booleans have a range of 0 to 1, and their default
                                            // is 1 or 0 depending on DefaultBool.
                                            l.AddRange(MinMaxDefaultUnit(null, "0", "1", DDSElement.DefaultBool ? "1" : "0", unit, mode));
                                            if (mode == 1) l.Add(CustomerSetting(null, ""));
                                            break;
                                        case DS_Types.T_ENUM_BOOLEAN:
                                            l.Add("");
                                            l.AddRange(MinMaxDefaultUnit(enumstrings, "0", "1", DDSElement.DefaultBool ? "1" : "0", unit, mode));
                                            if (mode == 1) l.Add(CustomerSetting(enumstrings, ""));
                                            break;
                                        case DS_Types.T_INTEGER:
                                            // Integers always show a scaling of 1 and use the DDS
                                            // minimum, maximum and default.
                                            l.Add("1");

                                            l.AddRange(MinMaxDefaultUnit(null, DDSElement.MinInt.ToString(), DDSElement.MaxInt.ToString(), DDSElement.DefaultInt.ToString(), unit, mode));
                                            if (mode == 1) l.Add(CustomerSetting(null, ""));
                                            break;
                                        case DS_Types.T_ENUM_INTEGER:
                                            l.Add("");
                                            // Enum integers use 0 as the lower bound; in mode 1
                                            // their option list replaces the range text.
                                            l.AddRange(MinMaxDefaultUnit(enumstrings, "0", DDSElement.MaxInt.ToString(), DDSElement.DefaultInt.ToString(), unit, mode));
                                            if (mode == 1) l.Add(CustomerSetting(enumstrings, ""));
                                            break;
                                        case DS_Types.T_ANALOG:
                                            // The factor is written in invariant culture and also
                                            // sets how many decimals min, max and default get.
                                            float factor = DDSElement.Scaling;

                                            l.Add(factor.ToString(CultureInfo.InvariantCulture));

                                            // 10 gives one decimal, so 12.5 prints as 12.5, and
                                            // 1000 gives three; any factor other than 1, 10, 100,
                                            // 1000 or 10000 falls back to no decimals.
                                            string format = factor == 1 ? "F0" : factor == 10 ? "F1" : factor == 100 ? "F2" : factor == 1000 ? "F3" : factor == 10000 ? "F4" : "F0";
                                            l.AddRange(MinMaxDefaultUnit(null, DDSElement.MinFloat.ToString(format, CultureInfo.InvariantCulture.NumberFormat), DDSElement.MaxFloat.ToString(format, CultureInfo.InvariantCulture.NumberFormat), DDSElement.DefaultFloat.ToString(format, CultureInfo.InvariantCulture.NumberFormat), unit, mode));
                                            if (mode == 1) l.Add(CustomerSetting(null, ""));
                                            break;
                                        case DS_Types.T_TIME:
                                            l.Add("");
                                            l.AddRange(MinMaxDefaultUnit(null, "", "", "", unit, mode));
                                            if (mode == 1) l.Add(CustomerSetting(null, ""));
                                            break;
                                        case DS_Types.T_STRING:
                                            l.Add("");
                                            l.AddRange(MinMaxDefaultUnit(null, "", "", DDSElement.DefaultString, unit, mode));
                                            if (mode == 1) l.Add(CustomerSetting(null, ""));
                                            break;
                                        case DS_Types.T_TEXT:
                                            l.Add("");
                                            l.AddRange(MinMaxDefaultUnit(null, "", "", "", unit, mode));
                                            if (mode == 1) l.Add(CustomerSetting(null, ""));
                                            break;
                                        case DS_Types.T_LOGMAN:
                                            l.Add("");

                                            String DefaultLogman = DDSElement.DefaultLogman ?? "";   // a line without DEF gives no words
                                            String[] hexvalues = DefaultLogman.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

                                            String hexstring = "";
                                            String old = "";
                                            // The default is a backslash-separated list of hex
                                            // bytes taken in pairs, low byte first, with x
                                            // characters removed before parsing. \x34\x12\x78\x56
                                            // becomes 0x1234,0x5678, and an odd final byte is
                                            // dropped.
                                            foreach (String hexchar in hexvalues)
                                            {
                                                if (old == "")
                                                {
                                                    old = hexchar.Replace("x", "");
                                                }
                                                else
                                                {
                                                    string neu = hexchar.Replace("x", "");
                                                    // Convert.ToInt32 in base 16 throws a
                                                    // FormatException on a piece that is not hex once
                                                    // its x is removed.
                                                    int highbyte = Convert.ToInt32(neu, 16);
                                                    int lowbyte = Convert.ToInt32(old, 16);
                                                    // 0x12 as high byte and 0x34 as low byte give 4660,
                                                    // which X4 prints as 1234.
                                                    int ierg = highbyte * 256 + lowbyte;
                                                    hexstring += "0x" + ierg.ToString("X4") + ",";
                                                    old = "";
                                                }
                                            }
                                            l.AddRange(MinMaxDefaultUnit(null, "", "", hexstring, unit, mode));
                                            if (mode == 1)
                                                l.Add(CustomerSetting(null, new LogicManager(DefaultLogman).ReadableValue()));
                                            break;
                                        case DS_Types.T_ANALOGMAN:
                                            l.Add("");
                                            String DefaultAnalogman = DDSElement.DefaultAnalogman ?? "";   // a line without DEF gives no words
                                            String[] hexvalues2 = DefaultAnalogman.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

                                            String hexstring2 = "";
                                            String old2 = "";
                                            // This pairs bytes the same way as the logic manager
                                            // default, but here the customer setting cell stays
                                            // empty.
                                            foreach (String hexchar in hexvalues2)
                                            {
                                                if (old2 == "")
                                                {
                                                    old2 = hexchar.Replace("x", "");
                                                }
                                                else
                                                {
                                                    string neu = hexchar.Replace("x", "");
                                                    int highbyte = Convert.ToInt32(neu, 16);
                                                    int lowbyte = Convert.ToInt32(old2, 16);
                                                    int ierg = highbyte * 256 + lowbyte;
                                                    hexstring2 += "0x" + ierg.ToString("X4") + ",";
                                                    old2 = "";
                                                }
                                            }
                                            l.AddRange(MinMaxDefaultUnit(null, "", "", hexstring2, unit, mode));
                                            if (mode == 1)
                                                l.Add(CustomerSetting(null, ""));
                                            break;
                                    }

                                    // Mode 1 writes one combined data type label. Other modes
                                    // write a size such as int16 or uint32 plus a type name, and
                                    // clear the size for text, time and manager types.
                                    switch (mode)
                                    {
                                        case 1:
                                            string DataSize = "";
                                            if (element.type == DS_Types.T_STRING)
                                            {
                                                DataSize = "Text";
                                            }
                                            else if (element.type == DS_Types.T_TEXT)
                                            {
                                                DataSize = "Text";
                                            }
                                            else if (element.type == DS_Types.T_TIME)
                                            {
                                                DataSize = "Time";
                                            }
                                            else if (element.type == DS_Types.T_LOGMAN)
                                            {
                                                DataSize = "Logman";
                                            }
                                            else if (element.type == DS_Types.T_ANALOGMAN)
                                            {
                                                DataSize = "Analogman";
                                            }
                                            else if (element.Long())
                                            {
                                                if (element.Unsigned())
                                                {
                                                    DataSize = "UNSIGNED 32";
                                                }
                                                else
                                                {
                                                    DataSize = "SIGNED 32";
                                                }
                                            }
                                            else
                                            {
                                                if (element.Unsigned())
                                                {
                                                    DataSize = "UNSIGNED 16";
                                                }
                                                else
                                                {
                                                    DataSize = "INTEGER 16";
                                                }
                                            }
                                            l.Add(DataSize);
                                            break;
                                        default:
                                            string dlen_smallcaps = "";
                                            if (element.Long())
                                            {
                                                if (element.Unsigned())
                                                {
                                                    dlen_smallcaps = "uint32";
                                                }
                                                else
                                                {
                                                    dlen_smallcaps = "int32";
                                                }
                                            }
                                            else
                                            {
                                                if (element.Unsigned())
                                                {
                                                    dlen_smallcaps = "uint16";
                                                }
                                                else
                                                {
                                                    dlen_smallcaps = "int16";
                                                }
                                            }

                                            string dtype = "";
                                            switch (element.type)
                                            {
                                                case DS_Types.T_BOOLEAN:
                                                    dtype = "enumeration";
                                                    break;
                                                case DS_Types.T_ENUM_BOOLEAN:
                                                    dtype = "enumeration";
                                                    break;
                                                case DS_Types.T_INTEGER:
                                                    dtype = "numeric";
                                                    break;
                                                case DS_Types.T_ENUM_INTEGER:
                                                    dtype = "enumeration";
                                                    break;
                                                case DS_Types.T_ANALOG:
                                                    dtype = "numeric";
                                                    break;
                                                case DS_Types.T_TIME:
                                                    // Time and text take their type name from the
                                                    // element itself rather than from a fixed word.
                                                    dtype = element.Typename();
                                                    dlen_smallcaps = "";
                                                    break;
                                                case DS_Types.T_STRING:
                                                    dtype = "string";
                                                    dlen_smallcaps = "";
                                                    break;
                                                case DS_Types.T_TEXT:
                                                    dtype = element.Typename();
                                                    dlen_smallcaps = "";
                                                    break;
                                                case DS_Types.T_LOGMAN:
                                                    dtype = "Logicmanager";
                                                    dlen_smallcaps = "";
                                                    break;
                                                case DS_Types.T_ANALOGMAN:
                                                    dtype = "Analogmanager";
                                                    dlen_smallcaps = "";
                                                    break;
                                            }
                                            l.Add(dlen_smallcaps);
                                            l.Add(dtype);
                                            break;
                                    }

                                    l.Add(element.levelR.ToString());
                                    l.Add(element.levelW.ToString());
                                    // The read and write code levels come first, then the index
                                    // plus 8192 (2000h) in four hex digits: index 100 gives 8292,
                                    // which is written 2064h.
                                    l.Add((Helpers.GetINT(index_string, 0) + 8192).ToString("X4") + "h");

                                    outlines.Add(l);
                                }
                            }
                        }
                    }
                    // Sheets are filled only after every row is built; each header list must match
                    // the cell order of the rows passed with it.
                    putOnExcel(aoutlines, new List<string> { "<Analog input>", "<index>", "<text>", "<text shortened>" }, analogsheet);
                    putOnExcel(loutlines, new List<string> { "<Logic input>", "<index>", "<text>", "<text shortened>" }, logicsheet);
                    putOnExcel(alarmoutlines, new List<string> { "<index>", "<text>", "<text_00>" }, alarmsheet);
                    putOnExcel(eventoutlines, new List<string> { "<index>", "<text>", "<text_00>" }, eventsheet);
                    putOnExcel(aoutlinesStates, new List<string> { "<index>", "<text>", "<text_00>" }, statesheet);
                    // The mode 1 header has 18 columns; the 21-column layout matches rows built
                    // with mode 0, which include the Enumerations cell.
                    switch (mode)
                    {
                        case 1:
                            putOnExcel(outlines, new List<string> { 
                                "<Namespace1>",
                                "<Namespace2>",
                                "<Namespace3>",
                                "<Namespace4>",
                                "<Namespace5>",
                                "<Namespace6>",
                                "<Namespace7>",
                                "<Namespace8>",
                                "<Par. ID>",
                                "<Parameter>",
                                "Scaling",
                                "<Setting range>",
                                "<Default value>",
                                "<Customer setting>",
                                "<Data type>",
                                "<Codelevel Read>",
                                "<Codelevel>",
                                "<Par. ID + 2000h>"
                            }, parametersheet);
                            break;
                        default:
                            putOnExcel(outlines, new List<string> { 
                                "<Namespace1>",
                                "<Namespace2>",
                                "<Namespace3>",
                                "<Namespace4>",
                                "<Namespace5>",
                                "<Namespace6>",
                                "<Namespace7>",
                                "<Namespace8>",
                                "<Index>",
                                "<Text>",
                                "<Enumerations>",
                                "Scaling",
                                "<Minimum>",
                                "<Maximum>",
                                "<Default>",
                                "<Unit>",
                                "<Data size>",
                                "<Data type>",
                                "<Codelevel Read>",
                                "<Codelevel Write>",
                                "<Par. ID + 2000h>"
                            }, parametersheet);
                            break;
                    }

                    // The workbook is saved under the target file name itself, replacing any file
                    // already there.
                    WriteToFile(fname);
                }
            }
            // Reached only when every target was processed without an exception, whether or not
            // any of them matched a language.
            return true;
        }
    }
}
