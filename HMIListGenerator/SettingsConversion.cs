/*
 * Builds a line-based conversion script that carries parameter values from an old device
 * description to a new one. It reads the old and new SID files into item lists, indexed by the
 * number that leads each item name. It also loads two command enumerations from the old SID file
 * and pulls types, flags, defaults and bitfield indices from a coder file. makeconversionfile then
 * walks the first sheet of an Excel mapping workbook row by row, turns each row's column-A keyword
 * into script lines, and records every new index a row has handled. Last, it appends copy or add
 * lines for qualifying new parameters no row mentioned; the helpers rely on static fields only
 * makeconversionfile sets.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace HMIListGenerator
{
    /// <summary>
    /// Holds one SID item: the namespace path enclosing it, its name, its Access attribute, and an
    /// index taken from the leading number of the name.
    /// </summary>
    class extracted_SID_info
    {
        /// <summary>
        /// Namespace names from outermost to innermost, joined with dots when script lines are
        /// written.
        /// </summary>
        public List<string> namespaces;
        public string name;
        /// <summary>
        /// Empty when the name does not start with digits followed by whitespace; such items are
        /// matched only when an empty index is searched for.
        /// </summary>
        public string index;
        public string access;

        public extracted_SID_info(List<string> namespaces_, string name_, string access_)
        {
            this.name = name_;
            this.access = access_;

            // The list is copied because the caller keeps pushing and popping its own namespace
            // stack after this item is built; sharing it would change the stored path of every
            // earlier item.
            this.namespaces = new List<string>();
            foreach (var element in namespaces_)
            {
                this.namespaces.Add(element);
            }

            // Example: name "1234 Rated voltage" gives index "1234", while "Rated voltage" or
            // "1234Rated" gives "".
            Regex Leadingindex = new Regex(@"^(\d+)\s+.*$");
            if (Leadingindex.IsMatch(name))
            {
                this.index = Leadingindex.Replace(name, "$1");
            }
            else
            {
                this.index = "";
            }
        }
    };

    /// <summary>
    /// Reads a SID file line by line rather than as XML, so each tag of interest must sit on its
    /// own line with its attributes inline.
    /// </summary>
    class extracted_SID_infos : List<extracted_SID_info>
    {
        public extracted_SID_infos(string filename)
        {
            // Stack of the namespaces currently open; each item receives a snapshot of it.
            List<string> namespaces = new List<string>();

            StreamReader file = new StreamReader(File.OpenRead(filename));
            while (!file.EndOfStream)
            {
                // Lines are trimmed so indentation does not affect the StartsWith and equality
                // tests.
                string line = file.ReadLine().Trim();
                if (line.StartsWith("<Namespace "))
                {
                    /* extract namespace name, ignore others */
                    Regex rule = new Regex(@"^.*Name\s*=\s*""([^""]+)"">$");
                    // The pattern needs the line to end with the closing quote and '>'; without a
                    // match Replace returns the whole line, which is pushed as the name, so a
                    // later closing tag still pops a matching entry.
                    namespaces.Add(rule.Replace(line, "$1"));
                }
                else if (line == "</Namespace>")
                {
                    // Pops the innermost namespace; a closing tag with nothing open makes
                    // RemoveAt(-1) throw ArgumentOutOfRangeException.
                    namespaces.RemoveAt(namespaces.Count() - 1);
                }
                else if (line.StartsWith("<DataItem "))
                {
                    /* extract namespace name and access, ignore others */
                    Regex rule;

                    // The greedy leading .* makes the last attribute ending in Name on the line
                    // win; with no match the whole line becomes the name, and the same holds for
                    // Access.
                    rule = new Regex(@"^.*Name\s*=\s*""([^""]+)"".*>$");
                    string Name = rule.Replace(line, "$1");
                    rule = new Regex(@"^.*Access\s*=\s*""([^""]+)"".*>$");
                    string Access = rule.Replace(line, "$1");
                    // All three item tags are handled alike, each appended in file order with the
                    // current namespace path.
                    this.Add(new extracted_SID_info(namespaces, Name, Access));
                }
                else if (line.StartsWith("<LogicManager "))
                {
                    /* extract namespace name and access, ignore others */
                    Regex rule;

                    rule = new Regex(@"^.*Name\s*=\s*""([^""]+)"".*>$");
                    string Name = rule.Replace(line, "$1");
                    rule = new Regex(@"^.*Access\s*=\s*""([^""]+)"".*>$");
                    string Access = rule.Replace(line, "$1");
                    this.Add(new extracted_SID_info(namespaces, Name, Access));
                }
                else if (line.StartsWith("<StructureItem "))
                {
                    /* extract namespace name and access, ignore others */
                    Regex rule;

                    rule = new Regex(@"^.*Name\s*=\s*""([^""]+)"".*>$");
                    string Name = rule.Replace(line, "$1");
                    rule = new Regex(@"^.*Access\s*=\s*""([^""]+)"".*>$");
                    string Access = rule.Replace(line, "$1");
                    this.Add(new extracted_SID_info(namespaces, Name, Access));
                }

            }
            file.Close();
        }

        /// <summary>
        /// Linear search returning the first item whose index equals the argument, or null; with
        /// duplicate indices later items are never returned.
        /// </summary>
        public extracted_SID_info findSidElement(string index)
        {
            foreach (var element in this)
            {
                if (element.index == index)
                {
                    return (element);
                }
            }
            return (null);
        }
    }

    /// <summary>
    /// One enumeration element: its Name text, its Value text, and that Value passed through
    /// Helpers.GetINT with -1 as second argument.
    /// </summary>
    class extracted_enumeration_element
    {
        public string name;
        public string value;
        public int value_integer;
        public extracted_enumeration_element(string name_, string value_)
        {
            this.name = name_;
            this.value = value_;
            // The text form is kept as well, because findEnumerationElement compares Value
            // strings.
            this.value_integer = Helpers.GetINT(value, -1);
        }
    }
    /// <summary>
    /// Collects the elements of one named enumeration from a SID file; the list stays empty when no
    /// enumeration of that name is found.
    /// </summary>
    class extracted_Enumeration : List<extracted_enumeration_element>
    {
        /* after an enumeration fingerprint is found, find all elements in this enumeration  */
        public extracted_Enumeration(string filename, string enumname)
        {
            StreamReader file = new StreamReader(File.OpenRead(filename));
            /* first, search for the detection fingerprint
             * and start extracting, until </Enumeration> is found
             * otherwise do nothing
             */
            bool have_enumname = false;
            while (!file.EndOfStream)
            {
                string line = file.ReadLine().Trim();

                if (!have_enumname)
                { /* search for Targetstring ... */
                    // Only the first enumeration whose start line begins with this name and its
                    // closing quote is read, because the loop breaks at the first </Enumeration>
                    // after it.
                    if (line.StartsWith("<Enumeration Name=\"" + enumname + "\""))
                    {
                        have_enumname = true;
                    }
                }
                else
                { /* look at elements */
                    if (line == "</Enumeration>")
                    {
                        break;
                    }
                    // Name must come before Value and the tag must be self-closing; other Element
                    // lines inside the block are skipped. Example: <Element Name="Stop"
                    // Value="3"/> adds name Stop with value "3".
                    Regex rule_Element = new Regex(@"^<Element\s+Name\s*=\s*""([^""]*)""\s+Value\s*=\s*""([^""]*)""\s*/>");
                    if (rule_Element.IsMatch(line))
                    {
                        this.Add(new extracted_enumeration_element(rule_Element.Replace(line, "$1"), rule_Element.Replace(line, "$2")));
                    }
                }
            }
            file.Close();
        }

        /// <summary>
        /// Matches the Value text exactly, so "3" and "03" differ; returns the first match or null.
        /// </summary>
        public extracted_enumeration_element findEnumerationElement(string value)
        {

            foreach (var element in this)
            {
                if (element.value == value)
                {
                    return (element);
                }
            }
            return (null);
        }
    }
    /// <summary>
    /// Static converter whose fields are shared process-wide, so only one conversion can run at a
    /// time.
    /// </summary>
    static class SettingsConversion
    {
        /* some helper functions */
        static ISheet worksheet = null;
        /// <summary>
        /// Output script; every draw_* method and row handler writes to it, so it must be open
        /// before any of them runs.
        /// </summary>
        static StreamWriter destination = null;
        /// <summary>
        /// Coder-file TYPE value per index, appended as the last field of copy and add lines.
        /// </summary>
        static Dictionary<String, String> theTypes;
        static extracted_SID_infos OldNamesAndNamespaces;
        static extracted_SID_infos NewNamesAndNamespaces;
        /// <summary>
        /// Enumerations from the old SID file, used to name old analog and logic manager commands
        /// in cmdmap lines.
        /// </summary>
        static extracted_Enumeration OldAnalogmanagerEnums;
        static extracted_Enumeration OldLogicmanagerEnums;
        /// <summary>
        /// Every new index a row has claimed; the closing pass only adds or copies indices missing
        /// from it, and duplicates are harmless since it is only tested with Contains.
        /// </summary>
        static List<string> AllConvertedNewIndices;

        /// <summary>
        /// Reads a cell by 1-based row and column, converting to NPOI's 0-based indices. A missing
        /// row yields the END_OF_EXCEL marker, which stops the main loop, so rows after the first
        /// absent one are never read; a missing cell yields an empty string.
        /// </summary>
        static string ExcelCell(int row, int col)
        {
            IRow r = worksheet.GetRow(row - 1);
            if (r == null)
            {
                return ("END_OF_EXCEL");
            }
            ICell c = r.GetCell(col - 1);
            if (c == null) {
                return ("");
            }
            return (c.ToString());
        }

        /// <summary>
        /// Doubles every dot, e.g. "1.5 Hz" becomes "1..5 Hz", so a single dot in a written path
        /// can only be the separator between namespace names.
        /// </summary>
        static string replaceDotWithDoubledot(string description)
        {
            description = description.Replace(".", "_THISISADOT_");
            description = description.Replace("_THISISADOT_" , "..");
            return (description);
        }

        /// <summary>
        /// Strips escaped line-break markup and unescapes angle brackets before doubling dots. The
        /// WBR removals must precede the generic &amp;lt;/&amp;gt; replacement, or those markers
        /// would turn into &lt;WBR&gt; and remain. Example: "Max.&amp;lt;BR&amp;gt;value" becomes
        /// "Max.. value".
        /// </summary>
        static string replaceEscapesAndDots(string description)
        {
            description = description.Replace("&lt;WBR1&gt;", "");
            description = description.Replace("&lt;WBR&gt;", "");
            description = description.Replace("&lt;BR&gt;", " ");
            description = description.Replace("&lt;", "<");
            description = description.Replace("&gt;", ">");
            description = replaceDotWithDoubledot(description);
            return (description);
        }

        /// <summary>
        /// Maps the IDX field of each INDEX: line to its TYPE field, skipping lines without TYPE;
        /// Dictionary.Add throws if the same index appears twice.
        /// </summary>
        static Dictionary<string, string> TypesFromCoderfile(string coderfile) {
            Dictionary<string, string> output = new Dictionary<string, string>();

            StreamReader file = new StreamReader(File.OpenRead(coderfile));
            while (!file.EndOfStream)
            {
                string line = file.ReadLine().Trim();
                if (line.StartsWith("INDEX:"))
                {
                    string Index = Helpers.extract(line, "IDX");
                    string TypeValue;
                    if ((TypeValue = Helpers.extract(line, "TYPE")) != null)
                    {
                        output.Add(Index, TypeValue);
                    }

                }
            }
            file.Close();
            return (output);
        }


        /// <summary>
        /// Same scan as TypesFromCoderfile but for the FLAGS field, which the closing pass checks
        /// for FLAG_W.
        /// </summary>
        static Dictionary<string, string> FlagsFromCoderfile(string coderfile)
        {
            Dictionary<string, string> output = new Dictionary<string, string>();

            StreamReader file = new StreamReader(File.OpenRead(coderfile));
            while (!file.EndOfStream)
            {
                string line = file.ReadLine().Trim();
                if (line.StartsWith("INDEX:"))
                {
                    string Index = Helpers.extract(line, "IDX");
                    string FlagsValue;
                    if ((FlagsValue = Helpers.extract(line, "FLAGS")) != null)
                    {
                        output.Add(Index, FlagsValue);
                    }

                }
            }
            file.Close();
            return (output);
        }


        /// <summary>
        /// The default for an index sits on the line just before its INDEX: line, so the previous
        /// trimmed line is kept and searched for DEF.
        /// </summary>
        static Dictionary<string, string> DefaultFromCoderfile(string coderfile)
        {
            Dictionary<string, string> output = new Dictionary<string, string>();

            StreamReader file = new StreamReader(File.OpenRead(coderfile));
            string previousLine = "";
            while (!file.EndOfStream)
            {
                string line = file.ReadLine().Trim();
                if (line.StartsWith("INDEX:"))
                {
                    string Index = Helpers.extract(line, "IDX");
                    string DefValue;
                    if ((DefValue = Helpers.extract(previousLine, "DEF")) != null)
                    {
                        output.Add(Index, DefValue);
                    }

                }
                // Updated for every line, so a DEF field is used only when it is on the line
                // immediately before the INDEX: line.
                previousLine = line;
            }
            file.Close();
            return (output);
        }

        /// <summary>
        /// Lists the IDX of every BITFI: line; the closing pass never adds or copies these indices.
        /// </summary>
        static List<string> BitfieldFromCoderfile(string coderfile)
        {
            List<string> output = new List<string>();

            StreamReader file = new StreamReader(File.OpenRead(coderfile));
            while (!file.EndOfStream)
            {
                string line = file.ReadLine().Trim();
                if (line.StartsWith("BITFI:"))
                {
                    string Index = Helpers.extract(line, "IDX");
                    output.Add(Index);
                }
            }

            file.Close();
            return (output);
        }

        /// <summary>
        /// Writes one line such as copy: "A.B" "12 Speed" "C" "34 Speed" 1.0 T_ANALOG, giving
        /// source path and name, target path and name, the factor and the target's type. If either
        /// item is null, nothing is written and both indices are reported on the console.
        /// </summary>
        static void draw_copy_line(extracted_SID_info sidinfo_source, extracted_SID_info sidinfo_target, string A_index, string B_index, string B_factor)
        {
            if ((sidinfo_source != null) && (sidinfo_target != null))
            {
                string wx = "copy: \"";
                bool first = true;
                foreach (var element in sidinfo_source.namespaces)
                {
                    // Namespace names are joined with single dots after their own dots have been
                    // doubled.
                    wx = wx + (first ? "" : ".") + replaceDotWithDoubledot(element);
                    first = false;
                }
                wx = wx + "\" ";
                wx = wx + "\"" + replaceEscapesAndDots(sidinfo_source.name) + "\" ";

                wx = wx + "\"";
                first = true;
                foreach (var element in sidinfo_target.namespaces)
                {
                    wx = wx + (first ? "" : ".") + replaceDotWithDoubledot(element);
                    first = false;
                }
                wx = wx + "\" ";
                wx = wx + "\"" + replaceEscapesAndDots(sidinfo_target.name) + "\" ";
                wx = wx + B_factor + " ";
                String type = "";
                // TryGetValue leaves type null when the index has no type, and appending null adds
                // nothing, so the line then ends with a trailing space.
                theTypes.TryGetValue(B_index , out type);
                wx = wx + type;
                destination.WriteLine(wx);
            }
            else
            {
                System.Console.WriteLine("source index " + A_index + " or target index " + B_index + " does not exist");
            }
        }
 
        /// <summary>
        /// Writes add: "path" "name" "value" type for a new parameter. The target must not be null,
        /// so callers either check it or take it from NewNamesAndNamespaces; the value is written
        /// without escaping.
        /// </summary>
        static void draw_add_line(extracted_SID_info sidinfo_target, string B_index, string B_value) {
            string wx = "add: ";
            wx = wx + "\"";
            bool first = true;
            foreach (var element in sidinfo_target.namespaces)
            {
                wx = wx + (first ? "" : ".") + replaceDotWithDoubledot(element);
                first = false;
            }
            wx = wx + "\" ";
            wx = wx + "\"" + replaceEscapesAndDots(sidinfo_target.name) + "\" ";
            wx = wx + "\"" + B_value + "\" ";
            string type = "";
            theTypes.TryGetValue(B_index , out type);
            wx = wx + type;
            destination.WriteLine(wx);
        }

        /// <summary>
        /// Handles a MAP row: old index in column 8, new index in column 16, factor in column 20.
        /// </summary>
        static void do_MAP(int TextRow)
        {
            string sourceIndex = ExcelCell(TextRow, 8);
            string targetIndex = ExcelCell(TextRow, 16);
            string factor = ExcelCell(TextRow, 20);
            // The target is claimed before the lookups, so even a failed mapping keeps the closing
            // pass from adding this index.
            AllConvertedNewIndices.Add(targetIndex);
            // Factor normalization: empty gives "1.0", "0,25" gives "0.25", and ",5" gives ".5"
            // and then "0.5".
            if (factor == "")
            {
                factor = "1.0";
            }
            else
            {
                factor = factor.Replace(',', '.');
                if (factor.StartsWith("."))
                {
                    factor = "0" + factor;
                }
            }
            extracted_SID_info Field_info = OldNamesAndNamespaces.findSidElement(sourceIndex);
            extracted_SID_info NewField_info = NewNamesAndNamespaces.findSidElement(targetIndex);

            draw_copy_line(Field_info, NewField_info, sourceIndex, targetIndex, factor);
        }


        /// <summary>
        /// Loads every lookup table into the static fields, then opens the first worksheet and
        /// creates the target file. It writes one -SOURCE: line per sourceSpecs entry, one -TARGET:
        /// line per targetSpecs entry, a blank line, the row-driven lines and finally the added
        /// commands section.
        /// </summary>
        public static void makeconversionfile(string excelfilename, string oldsidfilename, string newsidfilename, string coderfile, string targetfilename, string[] sourceSpecs, string[] targetSpecs)
        {
            string infoissues;
            string A_value;

            // Both SID files are read into item lists; the old one also supplies the two command
            // enumerations.
            OldNamesAndNamespaces = new extracted_SID_infos(oldsidfilename);
            NewNamesAndNamespaces = new extracted_SID_infos(newsidfilename);
            OldAnalogmanagerEnums = new extracted_Enumeration(oldsidfilename, "LIST_staAnaloglist1");
            OldLogicmanagerEnums = new extracted_Enumeration(oldsidfilename, "LIST_staLogiclist1");

            AllConvertedNewIndices = new List<string>();

            // From the last coder file we nee gome things:
            theTypes = TypesFromCoderfile(coderfile); // The types of all variables
            Dictionary<String, String> theFlags = FlagsFromCoderfile(coderfile); // The flags of all variables, in order to search for readonly
            Dictionary<String, String> defaultValues = DefaultFromCoderfile(coderfile); // The default values of all variables, in order to add new variables
            List<String> theBitfields = BitfieldFromCoderfile(coderfile); // which fields are bitfields

            HSSFWorkbook hssfworkbook = new HSSFWorkbook(new FileStream(excelfilename, FileMode.Open));
            worksheet = hssfworkbook.GetSheetAt(0);
            // File.Create overwrites an existing target; the try below closes the writer even when
            // a row throws.
            destination = new StreamWriter(File.Create(targetfilename));
            try
            {
            foreach (var parameter in sourceSpecs)
            {
                destination.WriteLine("-SOURCE:" + parameter);

            }
            foreach (var parameter in targetSpecs)
            {
                destination.WriteLine("-TARGET:" + parameter);
            }
            destination.WriteLine("");

            // Rows are read from the first one, including any header row, whose column A simply
            // matches no case.
            int TextRow = 1;
            while (true)
            {
                string firstColumn = ExcelCell(TextRow, 1);
                if (firstColumn == "END_OF_EXCEL" )
                {
                    break;
                }

                // Keywords are compared case-sensitively; rows with any other column-A text,
                // including an empty cell, produce nothing.
                switch (firstColumn)
                {
                    case "MAP":
                        do_MAP(TextRow);
                        break;

                    // Writes a skip_ifnot line for the old item indexed in column 2, with column 7
                    // written raw as the last field, then the normal MAP output of the same row.
                    // If the column-2 item is missing, neither line is written and the target is
                    // not claimed.
                    case "MAP_CASE":
                        {
                            string sourceIndex = ExcelCell(TextRow, 2);
                            string targetIndex = ExcelCell(TextRow, 7);
                            string wx = "skip_ifnot: \"";
                            extracted_SID_info Field_info = OldNamesAndNamespaces.findSidElement(sourceIndex);
                            if (Field_info != null)
                            {
                                bool first = true;
                                foreach (var ns2 in Field_info.namespaces)
                                {
                                    wx = wx + (first ? "" : ".") + replaceDotWithDoubledot(ns2);
                                    first = false;
                                }
                                wx = wx + "\" ";
                                wx = wx + "\"" + replaceEscapesAndDots(Field_info.name) + "\" ";
                                wx = wx + targetIndex;
                                destination.WriteLine(wx);
                                do_MAP(TextRow);
                            }
                            else
                            {
                                System.Console.WriteLine("source index " + sourceIndex + " does not exist");
                            }
                        }
                        break;

                    // Claims the column-16 index and writes an info line ending in the column-2
                    // text; the parameter name is put in front only when the index exists in the
                    // new SID file.
                    case "CHECK":
                        {
                            string targetIndex = ExcelCell(TextRow, 16);
                            AllConvertedNewIndices.Add(targetIndex);
                            string firstTextColumn = ExcelCell(TextRow, 2);
                            extracted_SID_info parameterinfo = NewNamesAndNamespaces.findSidElement(targetIndex);
                            if (parameterinfo != null)
                            {
                                infoissues = "info: ";
                                infoissues = infoissues + "No automatic conversion of parameter <" + replaceEscapesAndDots(parameterinfo.name) + ">.";
                                infoissues = infoissues + firstTextColumn;
                                destination.WriteLine(infoissues);
                            }
                            else
                            {
                                infoissues = "info: ";
                                infoissues = infoissues + firstTextColumn;
                                destination.WriteLine(infoissues);
                            }
                        }
                        break;

                    // Writes an add line with the column-18 value after turning decimal commas
                    // into dots; the index is claimed even when it is not found.
                    case "SET":
                        {
                            string targetIndex = ExcelCell(TextRow, 16);
                            AllConvertedNewIndices.Add(targetIndex);
                            A_value = ExcelCell(TextRow, 18);A_value = A_value.Replace(',', '.');
                            extracted_SID_info parameterinfo = NewNamesAndNamespaces.findSidElement(targetIndex);
                            if (parameterinfo != null)
                            {
                                draw_add_line(parameterinfo, targetIndex, A_value);
                            }
                            else
                            {
                                System.Console.WriteLine("target index " + targetIndex + " does not exist");
                            }
                        }
                        break;

                    // Only claims the index, so the closing pass leaves that parameter alone.
                    case "IGNORE":
                        {
                            string targetIndex = ExcelCell(TextRow, 16);
                            AllConvertedNewIndices.Add(targetIndex);
                        }
                        break;

                    // Copies columns 2, 7 and 8 verbatim into a math line; only column 8 has its
                    // decimal comma turned into a dot.
                    case "math":
                        {
                            string targetVariable = ExcelCell(TextRow, 2);
                            string resultOperand = ExcelCell(TextRow, 7);
                            string parameter = ExcelCell(TextRow, 8);
                            parameter = parameter.Replace(',', '.');
                            string wx = "math: ";
                            wx = wx + targetVariable + " ";
                            wx = wx + resultOperand + " ";
                            wx = wx + parameter;
                            destination.WriteLine(wx);
                        }
                        break;

                    // Writes columns 2 and 8 with the comma-to-dot conversion applied to column 8.
                    case "store":
                        {
                            string oldParameterName = ExcelCell(TextRow, 2);
                            string parameter = ExcelCell(TextRow, 8);
                            parameter = parameter.Replace(',', '.');
                            string wx = "store: ";
                            wx = wx + oldParameterName + " ";
                            wx = wx + parameter;
                            destination.WriteLine(wx);
                        }
                        break;

                    // Same as store but column 8 is written unchanged.
                    case "store*":
                        {
                            string oldParameterName = ExcelCell(TextRow, 2);
                            string parameter = ExcelCell(TextRow, 8);
                            string wx = "store*: ";
                            wx = wx + oldParameterName + " ";
                            wx = wx + parameter;
                            destination.WriteLine(wx);
                        }
                        break;

                    // Resolves column 8 as an old SID index and writes that item's path and name
                    // instead of the raw number; this line has no trailing space.
                    case "store@":
                        {
                            string oldParameterName = ExcelCell(TextRow, 2);
                            string indexstr = ExcelCell(TextRow, 8);
                            string wx = "store@: ";
                            wx = wx + oldParameterName + " ";
                            wx = wx + "\"";
                            extracted_SID_info Field_info = OldNamesAndNamespaces.findSidElement(indexstr);
                            if (Field_info != null)
                            {
                                bool first = true;
                                foreach (var ns2 in Field_info.namespaces)
                                {
                                    wx = wx + (first ? "" : ".") + replaceDotWithDoubledot(ns2);
                                    first = false;
                                }
                                wx = wx + "\" ";
                                wx = wx + "\"" + replaceEscapesAndDots(Field_info.name) + "\"";
                                destination.WriteLine(wx);
                            }
                            else
                            {
                                System.Console.WriteLine("source index " + indexstr + " does not exist");
                            }
                        }
                        break;


                    // Like MAP but writes copy_AM without factor or type; the target is claimed
                    // before the lookups.
                    case "MAP_AM":
                        {
                            string sourceIndex = ExcelCell(TextRow, 8);
                            string targetIndex = ExcelCell(TextRow, 16);
                            extracted_SID_info sourceInfo = OldNamesAndNamespaces.findSidElement(sourceIndex);
                            extracted_SID_info targetInfo = NewNamesAndNamespaces.findSidElement(targetIndex);
                            AllConvertedNewIndices.Add(targetIndex);
                            if ((sourceInfo != null) && (targetInfo != null))
                            {
                                string wx = "copy_AM: \"";
                                bool first = true;
                                foreach (var element in sourceInfo.namespaces)
                                {
                                    wx = wx + (first ? "" : ".") + replaceDotWithDoubledot(element);
                                    first = false;
                                }
                                wx = wx + "\" ";
                                wx = wx + "\"" + replaceEscapesAndDots(sourceInfo.name) + "\" ";

                                wx = wx + "\"";
                                first = true;
                                foreach (var element in targetInfo.namespaces)
                                {
                                    wx = wx + (first ? "" : ".") + replaceDotWithDoubledot(element);
                                    first = false;
                                }
                                wx = wx + "\" ";
                                wx = wx + "\"" + replaceEscapesAndDots(targetInfo.name) + "\" ";
                                destination.WriteLine(wx);
                            }
                            else
                            {
                                System.Console.WriteLine("source index " + sourceIndex + " or target index " + targetIndex + " does not exist");
                            }
                        }
                        break;

                // Columns 8 and 16 hold commands such as "12.3 Some text"; the regex keeps the
                // leading run of digits and dots, so "12.3" is written and the rest dropped. A
                // cell with no leading number yields an empty field.
                case "CMDMAP_LM":
                        string oldCommandLM = ExcelCell(TextRow, 8);
                        string newCommandLM = ExcelCell(TextRow, 16);
                        Regex rule_index_value = new Regex(@"^\s*([\d\.]*)\s*(.*)$");
                        {
                            string wx = "cmdmap_LM: ";
                            wx = wx + rule_index_value.Replace(oldCommandLM, "$1").Trim() + " ";
                            wx = wx + rule_index_value.Replace(newCommandLM, "$1").Trim() + " \"";
                            // The old number is looked up among the values of LIST_staLogiclist1;
                            // the matching element name is written in quotes, or "not used" when
                            // no element has that value.
                            extracted_enumeration_element value_info = OldLogicmanagerEnums.findEnumerationElement(rule_index_value.Replace(oldCommandLM, "$1").Trim());
                            if (value_info != null)
                            {
                                wx = wx + value_info.name;
                            }
                            else
                            {
                                System.Console.WriteLine("Logicsmanager command" + oldCommandLM + " does not exist");
                                wx = wx + "not used";
                            }
                            wx = wx + "\"";
                            destination.WriteLine(wx);
                        }
                        break;

                case "CMDMAP_AM":
                        string oldCommandAM = ExcelCell(TextRow, 8);
                        string newCommandAM = ExcelCell(TextRow, 16);
                        // rule_index_value was declared in the CMDMAP_LM section; switch sections
                        // share one scope, so the name is visible here but must be assigned again,
                        // since that section did not run.
                        rule_index_value = new Regex(@"^\s*([\d\.]*)\s*(.*)$");
                        {
                            string wx = "cmdmap_AM: ";
                            wx = wx + rule_index_value.Replace(oldCommandAM, "$1").Trim() + " ";
                            wx = wx + rule_index_value.Replace(newCommandAM, "$1").Trim() + " \"";
                            // Same as CMDMAP_LM, but the names come from LIST_staAnaloglist1.
                            extracted_enumeration_element value_info = OldAnalogmanagerEnums.findEnumerationElement(rule_index_value.Replace(oldCommandAM, "$1").Trim());
                            if (value_info != null)
                            {
                                wx = wx + value_info.name;
                            }
                            else {
                                System.Console.WriteLine("Analogmanagermanager command" + oldCommandAM + " does not exist");
                                wx = wx + "not used";
                            }
                            wx = wx + "\"";
                            destination.WriteLine(wx);
                        }
                        break;

                    // Writes column 2 as the first quoted field, padded with dummy fields to the
                    // three-field shape of the skip_ifnot line that MAP_CASE writes.
                    case "skip_if":
                        {
                            string indexstr = ExcelCell(TextRow, 2);
                            string wx = "skip_if: \"";
                            wx = wx + indexstr;
                            wx = wx + "\" \"dummy\" ";
                            wx = wx + "dummy";
                            destination.WriteLine(wx);
                        }
                        break;

                    // Same layout as skip_if, with the skip_ifnot keyword.
                    case "skip_ifnot":
                        {
                            string indexstr = ExcelCell(TextRow, 2);
                            string wx = "skip_ifnot: \"";
                            wx = wx + indexstr;
                            wx = wx + "\" \"dummy\" ";
                            wx = wx + "dummy";
                            destination.WriteLine(wx);
                        }
                        break;
                }
                // Advances after every row, whatever its keyword.
                TextRow++;
            }
            // Marks where the lines for unclaimed new parameters begin.
            destination.WriteLine("### added commands");
            foreach (var e in NewNamesAndNamespaces)
            {
                // Only new parameters with an index that no row claimed are considered, and only
                // writable ones (FLAG_W) that are not DeviceOnlyWrite and not bitfields. An index
                // with no flags in the coder file is left out.
                if ((e.index != "") && !AllConvertedNewIndices.Contains(e.index))
                {
                    string flags = "";
                    theFlags.TryGetValue(e.index, out flags);
                    if (flags != null && flags.Contains("FLAG_W") && (e.access != "DeviceOnlyWrite") && ! theBitfields.Contains(e.index))
                    {
                        // Indices are compared across versions: an old item with the same index is
                        // copied with factor 1.0, otherwise the new parameter is added with its
                        // coder default.
                        extracted_SID_info source_info = OldNamesAndNamespaces.findSidElement(e.index);
                        // Always found, because e itself carries this index; the first new item
                        // with that index is returned.
                        extracted_SID_info target_info = NewNamesAndNamespaces.findSidElement(e.index);
                        if (source_info == null)
                        {
                            String type = "";
                            theTypes.TryGetValue(e.index, out type);
                            // Without a DEF line the default is empty, not null.
                            String defaultvalue;
                            if (!defaultValues.TryGetValue(e.index, out defaultvalue)) defaultvalue = "";
                            String newvalue = "";
                            // A missing type leaves type null, which matches no case and takes the
                            // default branch.
                            switch (type)
                            {
                                case "T_INTEGER":
                                    newvalue = defaultvalue;
                                    break;
                                case "T_ENUM_INTEGER":
                                    newvalue = defaultvalue;
                                    break;
                                case "T_ENUM_BOOLEAN":
                                    // Any default other than exactly FALSE, including an empty
                                    // one, becomes "1".
                                    newvalue = (defaultvalue == "FALSE") ? "0" : "1";
                                    break;
                                case "T_STRING":
                                    // Trims quote characters from both ends, so a default written
                                    // as "abc" with quotes becomes abc.
                                    newvalue = defaultvalue.Trim('"');
                                    break;
                                case "T_ANALOG":
                                    // Formatted with the invariant culture, so the decimal
                                    // separator is a dot regardless of system settings.
                                    newvalue = Helpers.GetCoderFloat(defaultvalue, 0).ToString(CultureInfo.InvariantCulture);
                                    break;
                                case "T_ANALOGMAN":
                                    newvalue = defaultvalue.Trim('"');
                                    break;
                                case "T_LOGMAN":
                                    newvalue = defaultvalue.Trim('"');
                                    break;
                                default:
                                    newvalue = defaultvalue;
                                    break;
                            }
                            draw_add_line(target_info, e.index, newvalue);
                        }
                        else
                        {
                            draw_copy_line(source_info, target_info, e.index, e.index, "1.0");
                        }
                    }
                }
            }
            }
            finally
            {
                // Closed in finally so the script written so far is flushed even when a row
                // throws.
                destination.Close();
            }
        }
    }
}
