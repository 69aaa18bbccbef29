/*
 * Turns a line-based XML definition file into a separator-delimited translation list, and turns
 * that list, once filled in as a spreadsheet, into a localization XML file. TranslatorExport reads
 * the source one trimmed line at a time through a three-state scanner. It gathers enumeration
 * elements, visible data item names and their units into three lists, then writes them as sections
 * followed by an "END" row. localization opens the workbook through Excel interop and walks the
 * first sheet row by row until a row typed "END", numbering every E, D or U row into parallel
 * Indexes and Translations blocks. Both methods return true when they abort and false once the
 * output is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.IO;
using System.Net.Cache;

using System.Reflection;


using HMIListGenerator;

using System.Text.RegularExpressions;

namespace HMIListGenerator
{
    /// <summary>
    /// Scanner state: init looks for an Enumeration or DataItem header, inEnum collects Element
    /// lines until the closing Enumeration tag, and inDataitem looks for Units lines until the
    /// closing DataItem tag.
    /// </summary>
    enum SidparseStates { init, inEnum, inDataitem }

    public static class Motohawk
    {
        /// <summary>
        /// Each tag must start its own line after trimming, and lines starting with anything else
        /// are ignored. separator goes between the quoted columns. flagDouble "0" keeps every
        /// element and unit with a plain prefix, any other value marks repeats of a name already
        /// seen, and "2" drops those repeats. An irregular header, element or unit line prints a
        /// message and returns true before the target file is created.
        /// </summary>
        public static bool TranslatorExport(string separator, string flagDouble, string sourcefilename, string targetfilename)
        {
            List<string> listenums = new List<string>();
            List<string> listDataitem = new List<string>();
            List<string> listunit = new List<string>();

            // Names already exported are kept apart for elements and units, so an element and a
            // unit with the same text are not duplicates of each other; these lists only fill when
            // flagDouble isn't "0".
            List<string> uniqueElements = new List<string>();
            List<string> uniqueUnits = new List<string>();

            StreamReader sr = new StreamReader(File.OpenRead(sourcefilename));

            SidparseStates sidparsestate = SidparseStates.init;
            // enumname and dataitemname carry the latest header's name into the Element and Units
            // rows that follow it.
            string enumname = "";
            string dataitemname = "";

            while (!sr.EndOfStream)
            {
                string sdt = sr.ReadLine().Trim();

                switch (sidparsestate)
                {
                    case SidparseStates.init:
                        if (sdt.StartsWith("<Enumeration"))
                        {
                            sidparsestate = SidparseStates.inEnum;
                            // The greedy .* makes the capture the last Name="..." on the line; for
                            // <Enumeration Name="Gear"> enumname becomes Gear.
                            Regex r = new Regex("^.*Name=\"([^\"]*)\".*$");
                            if (r.IsMatch(sdt))
                            {
                                enumname = r.Replace(sdt, "$1");
                            }
                            else
                            {
                                System.Console.WriteLine("irregular enum header line <" + sdt + ">  -->aborting");
                                sr.Close();
                                return true;
                            }
                        }
                        else
                            if (sdt.StartsWith("<DataItem"))
                            {
                                sidparsestate = SidparseStates.inDataitem;
                                Regex r = new Regex("^.*Name=\"([^\"]*)\".*$");
                                if (r.IsMatch(sdt))
                                {
                                    dataitemname = r.Replace(sdt, "$1");
                                    // A DataItem with HiddenRead or HiddenWrite access goes
                                    // straight back to init, so neither its name row nor its Units
                                    // rows are exported; the pattern also needs the line to end
                                    // with >.
                                    r = new Regex("^.*Access=\"HiddenRead\".*>$");
                                    if (r.IsMatch(sdt))
                                    {
                                        sidparsestate = SidparseStates.init;
                                    }
                                    else
                                    {
                                        r = new Regex("^.*Access=\"HiddenWrite\".*>$");
                                        if (r.IsMatch(sdt))
                                        {
                                            sidparsestate = SidparseStates.init;
                                        }
                                        else
                                        {
                                            // Data item rows leave the middle column empty, e.g.
                                            // with separator ";" and name Speed the row is
                                            // "D";;"Speed".
                                            listDataitem.Add("\"D\""+separator + separator + "\"" + dataitemname + "\"");
                                        }
                                    }
                                }
                                else
                                {
                                    System.Console.WriteLine("irregular DataitemName header line <" + sdt + ">  -->aborting");
                                    sr.Close();
                                    return true;
                                }
                            }

                        break;
                    case SidparseStates.inEnum:
                        if (sdt.StartsWith("<Element"))
                        {
                            Regex r = new Regex("^.*Name=\"([^\"]*)\".*$");
                            if (r.IsMatch(sdt))
                            {
                                string elementname = r.Replace(sdt, "$1");

                                string prefix = "\"E\"";
                                if (flagDouble != "0")
                                {
                                    //only export unique once and mark the double ones
                                    if (uniqueElements.Contains(elementname))
                                    {
                                        prefix = "\"E double\"";
                                        // Under flagDouble "2" this break leaves only the switch,
                                        // so the Add is skipped while the loop reads on with the
                                        // state still inEnum.
                                        if (flagDouble == "2")
                                        {
                                            // dont export them
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        uniqueElements.Add(elementname);

                                    }
                                }

                                // With separator ";", enum Gear and element Neutral this gives
                                // "E";"Gear";"Neutral", or "E double" in the first column for a
                                // repeat when flagDouble is "1".
                                listenums.Add(prefix+separator + "\"" + enumname + "\"" + separator + "\"" + elementname + "\"");
                            }
                            else
                            {
                                System.Console.WriteLine("irregular enum element line <" + sdt + ">  -->aborting");
                                sr.Close();
                                return true;
                            }
                        }
                        else
                            if (sdt.StartsWith("</Enumeration"))
                        {
                            sidparsestate = SidparseStates.init;
                        }

                        break;
                    case SidparseStates.inDataitem:
                        if (sdt.StartsWith("<Units>"))
                        {

                            // Only a Units tag that opens and closes on the same line is accepted;
                            // any other line starting with <Units> aborts the export.
                            Regex r = new Regex("^<Units>(.*)</Units>$");
                            if (r.IsMatch(sdt))
                            {
                                string unitname = r.Replace(sdt, "$1");
                                string prefix = "\"U\"";
                                if (flagDouble != "0")
                                {
                                    //only export unique once and mark the double ones
                                    if (uniqueUnits.Contains(unitname))
                                    {
                                        prefix = "\"U double\"";
                                        // As with elements, this break skips only this unit and
                                        // stays in inDataitem.
                                        if (flagDouble == "2")
                                        {
                                            // dont export them
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        uniqueUnits.Add(unitname);

                                    }
                                }


                                // Each unit row pairs the enclosing data item's name with the unit
                                // text, so a data item with several Units lines gives one row per
                                // line.
                                listunit.Add(prefix+separator + "\"" + dataitemname + "\"" + separator + "\"" + unitname + "\"");
                            }
                            else
                            {
                                System.Console.WriteLine("irregular unit element line <" + sdt + ">  -->aborting");
                                sr.Close();
                                return true;
                            }
                        }
                        else
                            if (sdt.StartsWith("</DataItem"))
                            {
                                sidparsestate = SidparseStates.init;
                            }


                        break;
                }

            }
            sr.Close();


            // File.Create overwrites an existing target file.
            StreamWriter sw = new StreamWriter(File.Create(targetfilename));

            // Header rows start with the separator, leaving the first column empty, so
            // localization reads them but their type matches none of E, D or U.
            sw.WriteLine(separator + "\"--------------Enumerations-------------\"");
            sw.WriteLine(separator + "\"Enum-name\"" + separator + "\"English\"" + separator + "\"language2\"");
            foreach (string s in listenums)
                sw.WriteLine(s);

            sw.WriteLine(separator + "\"--------------Dataitems-------------\"");
            sw.WriteLine(separator + "\" \"" + separator + "\"English\"" + separator + "\"language2\"");
            foreach (string s in listDataitem)
                sw.WriteLine(s);
            sw.WriteLine(separator + "\"--------------Units-------------\"");
            sw.WriteLine(separator + "\"Dataitem-name\"" + separator + "\"English\"" + separator + "\"language2\"");
            foreach (string s in listunit)
                sw.WriteLine(s);


            // "END" in the first column is the only value that stops localization's row loop.
            sw.WriteLine("END");
            sw.Close();
            return false;
        }


        /// <summary>
        /// Reads the first worksheet: column 1 holds the type, column 3 the English text and column
        /// targetlanguageCol (1-based, as in Excel) the translation. targetlanguage must be a key
        /// of Localization.languagenames, and its value becomes the XML tag for the translated
        /// text. Excel is visible to the user while this runs and is closed at the end.
        /// </summary>
        public static bool localization(string excelfilename, string targetfilename,string targetlanguage,int targetlanguageCol)
        {
            List<string> listIndexes = new List<string>();
            List<string> listTranslations = new List<string>();

            // get the Excel stuff
            Microsoft.Office.Interop.Excel.Application oX;
            Microsoft.Office.Interop.Excel.Workbook oWB;
            Microsoft.Office.Interop.Excel.Worksheet oSheet;
            oX = new Microsoft.Office.Interop.Excel.Application();
            oWB = oX.Workbooks.Open(excelfilename,
                        Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Sheets and Cells are 1-based in Excel interop, so this is the first sheet and row 1
            // is the first row.
            oSheet = (Microsoft.Office.Interop.Excel.Worksheet)oWB.Sheets[1];

            oX.Visible = true;
            string targetlanguageXML ="";
            // TryGetValue leaves targetlanguageXML null for a missing key; IsNullOrEmpty catches
            // that as well as an empty mapping.
            Localization.languagenames.TryGetValue(targetlanguage, out targetlanguageXML);
            if (string.IsNullOrEmpty(targetlanguageXML))
            {
                System.Console.WriteLine("ERROR: language <" + targetlanguage + "> not supported");
                return true;
            }

            // cellnr walks rows from 1 while index counts exported rows from 0, so the first E, D
            // or U row gets index 0 however many header rows precede it.
            int cellnr = 1;
            int index = -1;
            while (true)
            {

                string TypE;
                string Eenglishs;
                string targetlangs;


                object typecell = oSheet.Cells[cellnr,1].Value;
                object namecell = oSheet.Cells[cellnr,2].Value;
                object englishcell = oSheet.Cells[cellnr,3].Value;
                object translationcell = oSheet.Cells[cellnr,targetlanguageCol].Value;

                if (typecell == null) {
                    TypE = "";
                } else {
                TypE = typecell.ToString (); 
                }

                if (namecell != null) {
                    namecell .ToString (); 
                }

                if (englishcell == null) {
                    Eenglishs = "";
                } else {
                Eenglishs = englishcell.ToString (); 
                }

                if (translationcell == null) {
                    targetlangs = "";
                } else {
                targetlangs = translationcell.ToString (); 
                }

                // Escaping both texts keeps characters such as < or & from breaking the written
                // XML.
                Eenglishs = makeHTML(Eenglishs);
                targetlangs = makeHTML(targetlangs);

                // An empty translation falls back to the English text, so every exported row still
                // has a target-language entry.
                if (targetlangs == "")
                {
                    Console.WriteLine("WARNING: text <" + Eenglishs + "> has no translation. Using English");
                    targetlangs = Eenglishs;
                }
                if (TypE == "END") break;

                // Section headers, blank rows and rows of any other type are passed over without
                // using up an index.
                if ((TypE == "E") || (TypE == "D") || (TypE == "U"))
                {
                    string source;
                    index++;
                    // Units get source "unit_", enumeration elements and data items get
                    // "descript_"; e.g. a second exported row of type U with English km/h gives
                    // index 1 and <element idx="1" source= "unit_">km/h</element>.
                    source = (TypE == "U")?"unit_":"descript_";
                    listIndexes.Add("    <data index=\"" + index.ToString() + "\">");
                    listIndexes.Add("      <element idx=\"" + index.ToString() + "\" source= \""+ source +"\">" + Eenglishs + "</element>");
                    listIndexes.Add("    </data>");

                    // idx and index carry the same number, linking each Translations element to
                    // its Indexes entry.
                    listTranslations.Add("    <element idx=\"" + index.ToString() + "\" index=\"" + index.ToString() + "\">");
                    listTranslations.Add("      <en>" + Eenglishs + "</en>");
                    listTranslations.Add("      <" + targetlanguageXML + ">" + targetlangs + "</" + targetlanguageXML + ">");
                    listTranslations.Add("    </element>");
                }

                cellnr++;
            }


            StreamWriter sw = new StreamWriter(File.Create(targetfilename));

            // StreamWriter's default encoding is UTF-8, which matches this declaration.
            sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sw.WriteLine("<LocalizationDefinition>");

            sw.WriteLine("  <Indexes>");
            foreach (string s in listIndexes)
                sw.WriteLine(s);
            sw.WriteLine("  </Indexes>");
            sw.WriteLine("  <Translations>");
            foreach (string s in listTranslations)
                sw.WriteLine(s);
            sw.WriteLine("  </Translations>");

            sw.WriteLine("</LocalizationDefinition>");
            sw.Close();


            Console.WriteLine();
            Console.WriteLine("Trying to close Excel. When it does not close by itself, close it manually");
            // Closes the workbook without saving changes (false), then quits Excel.
            oWB.Close(false, Type.Missing, Type.Missing);
            oX.Quit();

            return false;
        }

        /// <summary>
        /// &amp; must be replaced first, or the &amp;lt; and &amp;gt; just produced would become
        /// &amp;amp;lt; and &amp;amp;gt;; e.g. a&lt;b&amp;c becomes a&amp;lt;b&amp;amp;c, while
        /// quotes are left as they are.
        /// </summary>
        private static string makeHTML(string inp)
        {
            inp = inp.Replace("&", "&amp;");
            inp = inp.Replace("<", "&lt;");
            inp = inp.Replace(">", "&gt;");
            return inp;
        }

    }
}
