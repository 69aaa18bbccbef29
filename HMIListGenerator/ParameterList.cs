/*
 * Reads the coder file into lists of INDEX:, DDS: and ENUM: records, then writes one
 * comma-separated line per INDEX: record to the target file. For each parameter it takes the name,
 * first-language description and unit from the text database entry with the same index, and the
 * default, range and scaling from the DDS record with the same LinkDDS. A line has eleven fields:
 * index, name, flags, "Para", type word, write level, default, minimum, maximum, quoted
 * description and scaling. All lists are local to generate, so separate calls share no state.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace HMIListGenerator
{
    /// <summary>
    /// Has no fields, so everything a call needs is read again from the two input files on each
    /// call.
    /// </summary>
    internal static class ParameterList
    {
        /// <summary>
        /// Writes one comma-separated line per parameter. Text parameters are always left out. If
        /// ReadableAndWriteable is false, only writeable parameters are written.
        /// </summary>
        static public void generate(string CoderFile, string databaseFile, string target_name, bool ReadableAndWriteable)
        {
            // The database is searched linearly by index text. An index that is not found leaves
            // the name, description and unit empty.
            List<DatabaseElement> database = XMLCorrect.ParseXMLDatabase(databaseFile);

            // Mainlist keeps the coder file order, and that order is the order of the output
            // lines. DDSlist is only searched by LinkDDS further down.
            ArrayList Mainlist = new ArrayList();
            ArrayList DDSlist = new ArrayList();
            ArrayList ENUMlist = new ArrayList();

            StreamReader file = new System.IO.StreamReader(System.IO.File.OpenRead(CoderFile));
            // Counts the records that were read. The count is not used afterwards.
            int t = 0;
            while (file.EndOfStream == false)
            {
                // Leading blanks are trimmed before the prefix tests, so indented records are
                // still found. A line is tested against all three prefixes in turn.
                string line = file.ReadLine().Trim();
                if (line.StartsWith("INDEX:"))
                {
                    Mainlist.Add(new Mainlistelement(line));
                    t++;
                }

                if (line.StartsWith("DDS:"))
                {
                    DDSlist.Add(new DDSElement(line));
                    t++;
                }

                if (line.StartsWith("ENUM:"))
                {
                    ENUMlist.Add(new EnumElement(line));
                    t++;
                }
            }
            // Reading is finished here. The target is then created with File.Create, which
            // overwrites an existing file, and the using statement flushes and closes it after the
            // last parameter.
            file.Close();

            //write line by line till finish.
            using (StreamWriter PlainFile = new System.IO.StreamWriter(System.IO.File.Create(target_name)))
            foreach (Mainlistelement me in Mainlist)
            {
                // The write filter runs before any lookup. The text type filter runs only after
                // the database and DDS lookups are done.
                if (ReadableAndWriteable || me.Writeable())
                {
                    int linkDDS = me.LinkDDS;
                    // IDX is compared with the database index as its ToString text, so index 100
                    // matches only an entry whose index string is exactly "100".
                    int IDX = me.index;

                    string inset = "";
                    string unit_0 = "";
                    string description = "";
                    string name = "";
                    //find databasefile element
                    foreach (DatabaseElement de in database)
                    {
                        // The first entry with a matching index wins, and any later duplicates are
                        // ignored.
                        if (de.index.Equals(IDX.ToString()))
                        {
                            // Only position 0 of descript is used, so the list always holds the
                            // text of the first language, whatever the database contains for the
                            // others.
                            description = de.descript[0];
                            inset = de.format_00;
                            unit_0 = de.unit_00;
                            name = de.name;
                            break;
                        }
                    }

                    //find DDS Element
                    DDSElement DDSElement = null;
                    // If no DDS entry matches, DDSElement stays null. The default and range are
                    // then left empty, and the scaling falls back to 1.
                    foreach (DDSElement ele in DDSlist)
                    {
                        // As with the database, the first DDS record with an equal LinkDDS is
                        // taken.
                        if (ele.LinkDDS == linkDDS)
                        {
                            DDSElement = ele;
                            break;
                        }
                    }

                    if (me.type != DS_Types.T_TEXT)
                    {
                        // The index is followed by a comma and a space. Every other field ends
                        // with a comma only.
                        PlainFile.Write(me.index.ToString() + ", ");
                        // The name is written as it stands. Unlike the description, it is not
                        // quoted.
                        PlainFile.Write(name + ",");
                        PlainFile.Write(me.Flagstring() + ",");
                        PlainFile.Write("Para,");

                        switch (me.type)
                        {
                            // Boolean, enum boolean and enum integer parameters all share the type
                            // word "Multi".
                            case DS_Types.T_BOOLEAN:
                                PlainFile.Write("Multi,");
                                break;
                            case DS_Types.T_ENUM_BOOLEAN:
                                PlainFile.Write("Multi,");
                                break;
                            case DS_Types.T_INTEGER:
                                // Bits 5 and 6 of the flags select the width and sign: 0 gives
                                // Short (or Cosphi), 32 Ushort, 64 Long and 96 ULong.
                                switch (me.flags & 96)
                                {
                                    // me.flags & 96 can only be 0, 32, 64 or 96, so exactly one
                                    // case writes the type word. For example flags 0x45 gives 0x40
                                    // = 64 and "Long,". Only when both bits are clear does
                                    // Cosphi() choose between "Cosphi" and "Short".
                                    case 0:
                                        if (me.Cosphi())
                                            PlainFile.Write("Cosphi,");
                                        else
                                            PlainFile.Write("Short,");
                                        break;
                                    case 32:
                                        PlainFile.Write("Ushort,");
                                        break;
                                    case 64:
                                        PlainFile.Write("Long,");
                                        break;
                                    case 96:
                                        PlainFile.Write("ULong,");
                                        break;
                                }
                                break;
                            case DS_Types.T_ENUM_INTEGER:
                                PlainFile.Write("Multi,");
                                break;
                            case DS_Types.T_ANALOG:
                                // Analog parameters use the same width and sign mapping as
                                // integers.
                                switch (me.flags & 96)
                                {
                                    case 0:
                                        if (me.Cosphi())
                                            PlainFile.Write("Cosphi,");
                                        else
                                            PlainFile.Write("Short,");
                                        break;
                                    case 32:
                                        PlainFile.Write("Ushort,");
                                        break;
                                    case 64:
                                        PlainFile.Write("Long,");
                                        break;
                                    case 96:
                                        PlainFile.Write("ULong,");
                                        break;
                                }
                                break;
                            case DS_Types.T_TIME:
                                PlainFile.Write("Time,");
                                break;
                            case DS_Types.T_STRING:
                                PlainFile.Write("Text,");
                                break;
                            case DS_Types.T_TEXT:
                                PlainFile.Write("Text,");
                                break;
                            case DS_Types.T_LOGMAN:
                                PlainFile.Write("Logman,");
                                break;
                            case DS_Types.T_ANALOGMAN:
                                PlainFile.Write("Analogman,");
                                break;
                        }

                        // Defaults and ranges are written as default, min, max. Booleans are
                        // always 0 to 1 and strings always have a maximum of 40. Without a DDS
                        // they are empty, as for a time value.
                        PlainFile.Write(me.levelW.ToString() + ",");
                        switch (DDSElement == null ? DS_Types.T_TIME : me.type)
                        {
                            case DS_Types.T_BOOLEAN:
                                PlainFile.Write((DDSElement.DefaultBool ? "1" : "0") + ",0,1,");
                                break;
                            case DS_Types.T_ENUM_BOOLEAN:
                                PlainFile.Write((DDSElement.DefaultBool ? "1" : "0") + ",0,1,");
                                break;
                            case DS_Types.T_INTEGER:
                                // Integers are written with the current culture, while analog
                                // values below are written invariant.
                                PlainFile.Write(DDSElement.DefaultInt.ToString() + "," + DDSElement.MinInt.ToString() + "," + DDSElement.MaxInt.ToString() + ",");
                                break;
                            case DS_Types.T_ENUM_INTEGER:
                                // For enum integers the minimum is always 0. Only the maximum and
                                // the default come from the DDS record.
                                PlainFile.Write(DDSElement.DefaultInt.ToString() + ",0," + DDSElement.MaxInt.ToString() + ",");
                                break;
                            case DS_Types.T_ANALOG:
                                // Invariant formatting makes sure the decimal point is never a
                                // comma, which would break the columns.
                                PlainFile.Write(DDSElement.DefaultFloat.ToString(CultureInfo.InvariantCulture.NumberFormat) + "," + DDSElement.MinFloat.ToString(CultureInfo.InvariantCulture.NumberFormat) + "," + DDSElement.MaxFloat.ToString(CultureInfo.InvariantCulture.NumberFormat) + ",");
                                break;
                            case DS_Types.T_TIME:
                                PlainFile.Write(",,,");
                                break;
                            case DS_Types.T_STRING:
                                // Quoted like the description, so a comma inside the default
                                // stays in its column; a missing default stays empty.
                                PlainFile.Write("\"" + (DDSElement.DefaultString ?? "").Replace("\"", "\"\"") + "\",,40,");
                                break;
                            case DS_Types.T_TEXT:
                                PlainFile.Write(",,,");
                                break;
                            case DS_Types.T_LOGMAN:
                                // Pairs the "\x.." bytes into 16-bit words, low byte first, as in
                                // the workbook export. The result already ends with a comma, so
                                // the following ",," leaves the min and max empty.
                                String DefaultLogman = DDSElement.DefaultLogman ?? "";   // a line without DEF gives no words
                                // Empty entries are removed, so the leading backslash does not
                                // produce an empty first byte. "\x34\x12" splits into "x34" and
                                // "x12".
                                String[] hexvalues = DefaultLogman.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

                                String hexstring = "";
                                String old = "";
                                foreach (String hexchar in hexvalues)
                                {
                                    if (old == "")
                                    {
                                        old = hexchar.Replace("x", "");
                                    }
                                    else
                                    {
                                        string neu = hexchar.Replace("x", "");
                                        int i1 = Convert.ToInt32(neu, 16);
                                        int i2 = Convert.ToInt32(old, 16);
                                        // i1 is the second byte of a pair and i2 the first. For
                                        // "\x34\x12" this gives 0x12 * 256 + 0x34 = 4660, written
                                        // as "0x1234,". A third unpaired byte such as "\x78" is
                                        // left in old and never written.
                                        int ierg = i1 * 256 + i2;
                                        hexstring += "0x" + ierg.ToString("X4") + ",";
                                        old = "";
                                    }
                                }
                                PlainFile.Write(hexstring + ",,");
                                break;
                            case DS_Types.T_ANALOGMAN:
                                // Same pairing as the logic manager default, with separate
                                // variables for the analog manager default.
                                String DefaultAnalogman = DDSElement.DefaultAnalogman ?? "";   // a line without DEF gives no words
                                String[] hexvalues2 = DefaultAnalogman.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

                                String hexstring2 = "";
                                String old2 = "";
                                foreach (String hexchar in hexvalues2)
                                {
                                    if (old2 == "")
                                    {
                                        old2 = hexchar.Replace("x", "");
                                    }
                                    else
                                    {
                                        string neu = hexchar.Replace("x", "");
                                        int i1 = Convert.ToInt32(neu, 16);
                                        int i2 = Convert.ToInt32(old2, 16);
                                        int ierg = i1 * 256 + i2;
                                        hexstring2 += "0x" + ierg.ToString("X4") + ",";
                                        old2 = "";
                                    }
                                }
                                PlainFile.Write(hexstring2 + ",,");
                                break;
                        }

                        // Commas in the description are replaced by spaces and inner quotes are
                        // doubled, as the field is quoted.
                        description = description.Replace(",", " ").Replace("\"", "\"\"");
                        // The description is always the tenth field and is always quoted, even
                        // when it is empty.
                        PlainFile.Write("\"" + description + "\",");


                        float scaling;
                        // Without a DDS record the scaling is 1, matching the empty default and
                        // range written for such lines.
                        if (DDSElement != null)
                            scaling = DDSElement.Scaling;
                        else
                            scaling = 1;

                        // A scaling of 0 is written as 1, so the scaling column never contains 0.
                        if (scaling == 0)
                            scaling = 1;

                        // The scaling is the last field and has no trailing comma. It is written
                        // invariant, so 0.1 appears as "0.1" on any machine. WriteLine("") then
                        // ends the line.
                        PlainFile.Write(scaling.ToString(CultureInfo.InvariantCulture.NumberFormat));
                        PlainFile.WriteLine("");
                    }
                }
            }
        }
    }
}
