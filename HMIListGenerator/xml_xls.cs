/*
 * Converts between an XML database of indexed entries, each with per-language descriptions, and
 * spreadsheets. Exports parse the XML and fill either a new Excel sheet through COM automation or
 * a template sheet through NPOI. Imports read a sheet back, either merging one language column
 * into an existing XML file or writing a whole new XML file. The template exporter and both
 * importers share one sheet layout: a header on sheet row 15, data from row 16, and an end row
 * whose first cell is "49999", with scans capped near row 50100. Since NPOI's HSSF classes handle
 * only the binary .xls format, .xlsx and .xlsm files go through a temporary .xls that Excel
 * converts. The remaining methods rewrite XML text line by line to add a language, clear tags, or
 * list the languages present.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

#endregion

namespace HMIListGenerator
{
    /// <summary>
    /// Holds no fields, so the methods share no state and pass data to one another only through the
    /// files named by their path arguments.
    /// </summary>
    public static class xml_xls
    {
        /// <summary>
        /// Writes a 25-column header to row 1 and one row per parsed element from row 2, then saves
        /// the sheet as .xls at destination and quits Excel. This sheet does not follow the row-15
        /// header layout that the import methods read.
        /// </summary>
        public static void ExportXMLtoXLS(string source, string destination)
        {
            List<DatabaseElement> db = null;
            db = XMLCorrect.ParseXMLDatabase(source);

            dynamic xApp = null;
            Workbook xWorkBook = null;
            Worksheet xWorkSheet = null;
            // The Excel window is shown while the cells are filled one by one.
            xApp = new Application();

            xApp.Visible = true;
            xWorkBook = xApp.Workbooks.Add(1);
            xWorkSheet =(Worksheet) xWorkBook.Sheets[1];

            int row = 1;
            int col = 1;
            // Each post-increment writes to the current column and then moves right, so the header
            // runs from A1 to Y1.
            xWorkSheet.Cells[row, col++] = "<index>";
            xWorkSheet.Cells[row, col++] = "<name>";
            xWorkSheet.Cells[row, col++] = "<format_00>";
            xWorkSheet.Cells[row, col++] = "<unit_00>";
            xWorkSheet.Cells[row, col++] = "<layout>";
            xWorkSheet.Cells[row, col++] = "<descript_00>";
            xWorkSheet.Cells[row, col++] = "<descript_DE>";
            xWorkSheet.Cells[row, col++] = "<descript_US>";
            xWorkSheet.Cells[row, col++] = "<descript_JP>";
            xWorkSheet.Cells[row, col++] = "<descript_PT>";
            xWorkSheet.Cells[row, col++] = "<descript_CN>";
            xWorkSheet.Cells[row, col++] = "<descript_RU>";
            xWorkSheet.Cells[row, col++] = "<descript_TR>";
            xWorkSheet.Cells[row, col++] = "<descript_ES>";
            xWorkSheet.Cells[row, col++] = "<descript_KR>";
            xWorkSheet.Cells[row, col++] = "<descript_FR>";
            xWorkSheet.Cells[row, col++] = "<descript_NL>";
            xWorkSheet.Cells[row, col++] = "<descript_IT>";
            xWorkSheet.Cells[row, col++] = "<descript_SE>";
            xWorkSheet.Cells[row, col++] = "<descript_PL>";
            xWorkSheet.Cells[row, col++] = "<descript_SK>";
            xWorkSheet.Cells[row, col++] = "<descript_FI>";
            xWorkSheet.Cells[row, col++] = "<descript_S1>";
            xWorkSheet.Cells[row, col++] = "<descript_S2>";
            xWorkSheet.Cells[row, col++] = "<comment>";

            //write the data
            row++;
            foreach (DatabaseElement dbe in db)
            {
                // Each element starts again at column A of its own row.
                col = 1;
                //dbe
                xWorkSheet.Cells[row, col++] = '\'' + dbe.index;
                xWorkSheet.Cells[row, col++] = '\'' + dbe.name;
                xWorkSheet.Cells[row, col++] = '\'' + dbe.format_00;
                xWorkSheet.Cells[row, col++] = '\'' + dbe.unit_00;
                xWorkSheet.Cells[row, col++] = '\'' + dbe.layout;
                // The description cells follow the layout column in the order of the element's
                // descript array.
                foreach (string c in dbe.descript)
                {
                    // Empty descriptions are written without the apostrophe, because an apostrophe
                    // on its own would leave a text-marked cell instead of a blank one.
                    if (c.Length == 0)
                        xWorkSheet.Cells[row, col++] = c;
                    else
                        xWorkSheet.Cells[row, col++] = '\'' + c;
                }
                var comment = dbe.comment;
                var placeholder = " ";

                // "\r\n" is replaced first so that a Windows line break becomes one space instead
                // of two. For example, "a\r\nb" becomes "a b", which keeps the comment on a single
                // line in the cell.
                comment = comment.Replace("\r\n", placeholder).Replace("\n", placeholder).Replace("\r", placeholder);
                xWorkSheet.Cells[row, col++] = '\'' + comment;
                //increment rows
                row++;
            }
            //save the file
            xWorkBook.SaveAs(destination, XlFileFormat.xlExcel8,
                                Missing.Value, Missing.Value, Missing.Value, Missing.Value, XlSaveAsAccessMode.xlNoChange,
                                Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);

            xWorkBook.Close(Missing.Value, Missing.Value, Missing.Value);
            xApp.Quit();

        }

        /// <summary>
        /// Removes only the first apostrophe, which is the text marker the exporter writes: "'0042"
        /// becomes "0042" and "''x" becomes "'x". Strings without a leading apostrophe, including
        /// empty ones, come back unchanged.
        /// </summary>
        private static string killPrecedingApostrophe(string inp)
        {
            if (inp.StartsWith("'"))
            {
                return inp.Substring(1);
            }
            return inp;
        }

        /// <summary>
        /// Maps a column letter to a zero-based index using the first character only. "A" gives 0,
        /// "c" gives 2, "B12" gives 1 and "AB" gives 0. This limits it to columns A to Z, and an
        /// empty string gives column A.
        /// </summary>
        private static int getExcelCol(string col)
        {
            if (col == "") return 0;
            if (col.Length > 1) col = col.Remove(1);
            col = col.ToUpper();
            return (col[0] - 'A');
        }

        /// <summary>
        /// Turns a reference such as "C17" into [2, 16], the zero-based column and row. Everything
        /// after the first character is parsed as the row, so the reference must have exactly one
        /// column letter.
        /// </summary>
        private static List<int> getExcelpositions(string descriptor)
        {
            var ret = new List<int>();
            var col = getExcelCol(descriptor);
            var row = int.Parse(descriptor.Substring(1)) - 1;
            ret.Add(col);
            ret.Add(row);
            return ret;
        }

        /// <summary>
        /// Merges one translated column into the existing XML at destination. Spreadsheet rows are
        /// matched to parsed elements by the index in column A, and the cell in SourceColumn
        /// becomes that element's description for the language. The destination text is then
        /// rewritten so that only this language's descript lines change.
        /// </summary>
        public static void ImportXLStoXML(string source, string destination, string SourceColumn, string language, bool useOnlyVisible)
        {
            List<DatabaseElement> db = null;
            db = XMLCorrect.ParseXMLDatabase(destination);

            //if source is .xlsx or .xlsm, force a temporary conversion to .xls
            bool xlsx = (Path.GetExtension(source).ToLower() == ".xlsx");
            bool xlsm = (Path.GetExtension(source).ToLower() == ".xlsm");
            if (xlsx || xlsm)
            {
                // The temporary name is appended to the full path, so "list.xlsx" becomes
                // "list.xlsx_temp.xls" in the same folder. Any stale copy is deleted first so that
                // SaveAs does not run into an existing file.
                string tempfilename = source + "_temp.xls";
                if (File.Exists(tempfilename))
                    File.Delete(tempfilename);

                dynamic xApp = null;
                xApp = new Application();
                xApp.Visible = false;
                // With alerts off and the instance hidden, Excel does not stop at prompts.
                // CheckCompatibility = false also skips the compatibility checker when saving to
                // the older format.
                xApp.DisplayAlerts = false;
                var xWorkBook = xApp.Workbooks.Open(source, Missing.Value,
                                          Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                          Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                          Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                xWorkBook.CheckCompatibility = false;

                xWorkBook.SaveAs(tempfilename, XlFileFormat.xlExcel8,
                                 Missing.Value, Missing.Value, 
                                 Missing.Value, Missing.Value, XlSaveAsAccessMode.xlNoChange,
                                 Missing.Value, Missing.Value, 
                                 Missing.Value, Missing.Value, Missing.Value);

                xWorkBook.Close(Missing.Value, Missing.Value, Missing.Value);
                xApp.Quit();

                // From here on, source names the .xls copy. The same variable decides which file
                // is deleted at the end, so the original workbook is left untouched.
                source = tempfilename;
            }


            // HSSFWorkbook only reads the binary .xls format, which is why the conversion above is
            // needed.
            var fs = new FileStream(source, FileMode.Open);
            HSSFWorkbook wb = new HSSFWorkbook(fs);
            ISheet sh = wb.GetSheetAt(0);

            // row is a 1-based sheet row, and GetRow(row - 1) converts it for NPOI. Row 16 is the
            // first data row below the header that the template exporter writes on row 15.
            int row = 16;
            // The number is used as a 1-based column because the cell read is col - 1, so "6"
            // reads column F.
            int col = Helpers.GetINT(SourceColumn, 0);
            // language_ID selects the slot in each element's descript array that receives the
            // imported text.
            int language_ID = Languages.IndexOf(language);

            IRow currentrow;
            ICell currentcell;
            string value;

            while (true)
            {
                // Rows with no row object or no first cell are skipped but still count toward the
                // row cap. When useOnlyVisible is set, rows flagged ZeroHeight, which are hidden
                // rows, are skipped as well.
                currentrow = sh.GetRow(row - 1);
                currentcell = currentrow == null ? null : currentrow.GetCell(0);
                if (currentcell != null)
                    if (!(useOnlyVisible) || (!currentrow.ZeroHeight))
                    {
                        value = killPrecedingApostrophe(currentcell.StringCellValue);
                        // "49999" is the end-marker row that ExportXMLtoXLS_fromTemplate writes
                        // after the last data row.
                        if (value == "49999")
                            break; //stop at the end


                        var transcell = currentrow.GetCell(col - 1);
                        // A missing translation cell produces an empty string, so that description
                        // is cleared rather than left as it was.
                        var transvalue = transcell == null ? "" : transcell.StringCellValue;
                        //search for element in list
                        foreach (DatabaseElement de in db)
                        {
                            // Every element with a matching index is updated, so duplicate indices
                            // all receive the value. Sheet rows whose index matches no element
                            // have no effect.
                            if (de.index == value)
                            {
                                de.descript[language_ID] = transvalue;
                            }
                        }
                    }


                // Without an end marker, this stops the scan after row 50101 has been processed:
                // at row 50100 the check fails, row becomes 50101, that row is read, and then the
                // check breaks.
                if (row > 50100) break;

                row++;
            }
            wb.Close();

            // replace descriptors in destination file
            List<string> lines = new List<string>();
            StreamReader sr = new StreamReader(File.OpenRead(destination));
            while (!sr.EndOfStream)
            {
                lines.Add(sr.ReadLine());
            }
            sr.Close();

            // File.Create truncates the destination, which is fine here because all of its lines
            // are already held in memory.
            StreamWriter wr = new StreamWriter(File.Create(destination));

            DatabaseElement current = null;

            foreach (string str in lines)
            {
                // An index line has the form "<index>1020</index>". Substring(7) removes the
                // 7-character opening tag and Remove(Length - 8) removes the 8-character closing
                // tag, leaving "1020". Both tags must therefore be on one line with nothing after
                // them.
                if (str.Trim().StartsWith("<index>"))
                {
                    var newindex = str.Trim().Substring(7);
                    newindex = newindex.Remove(newindex.Length - 8);

                    // Resetting current before the search stops an unknown index from inheriting
                    // the previous element.
                    current = null;
                    foreach (DatabaseElement de in db)
                    {
                        if (de.index == newindex)
                        {
                            current = de;
                            break;
                        }
                    }
                }
                // The matching descript line is replaced by a new one with six spaces of indent
                // and the stored text passed through makeHTML. If no element matched the preceding
                // index line, the line is not written at all.
                if (str.Trim().StartsWith("<descript_" + language + ">"))
                {
                    if (current != null)
                        wr.WriteLine("      <descript_" + language + ">" + current.makeHTML(current.descript[Languages.IndexOf(language)]) + "</descript_" + language + ">");
                }
                else
                    wr.WriteLine(str);
            }

            wr.Close();
            // The file is deleted only when a conversion took place, and source then names the
            // temporary copy.
            if (xlsx || xlsm)
            {
                if (File.Exists(source))
                File.Delete(source);
            }
        }

        /// <summary>
        /// Returns "" for a null cell. Numeric cells go through double.ToString, so 1020 gives
        /// "1020". Any other cell type is read as a string with its leading apostrophe removed.
        /// </summary>
        private static string _stringFromCell(ICell CellContent)
        {
            string value = "";
            if (CellContent != null)
            {
                if (CellContent.CellType == NPOI.SS.UserModel.CellType.Numeric)
                    value = CellContent.NumericCellValue.ToString();
                else
                    value = killPrecedingApostrophe(CellContent.StringCellValue);
            }
            return value;
        }

        /// <summary>
        /// Builds a new XML file from the sheet alone. The language columns are taken from the
        /// header row, and each data row becomes one element until the "49999" row or the row cap
        /// is reached.
        /// </summary>
        public static void ImportXLStoXML_nomerge(string source, string destination)
        {
            // 1-based sheet row 15 is the header row, and data starts on the next row.
            int row = 15;

            HSSFWorkbook wb = new HSSFWorkbook(new FileStream(source, FileMode.Open));
            ISheet sh = wb.GetSheetAt(0);



            StreamWriter wr = new StreamWriter(File.Create(destination));
            wr.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            wr.Write("<mainlist xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"DatabaseSchema.xsd\">\r\n");
            // determine languages
            List<string> languages = new List<string>();

            var cr = sh.GetRow(row - 1);
            // Index 5 is column F, the first column after the five fixed columns A to E.
            int actcol = 5;
            while (true)
            {
                // The header scan stops at the first cell that is not a known language name, such
                // as "<comment>" or an empty cell. The language headers must therefore sit in
                // adjacent columns.
                string actlanguage = _stringFromCell(cr.GetCell(actcol++));
                if (!(Languages.Names.Contains(actlanguage))) break;
                languages.Add(actlanguage);
            }

            row++;
            while (true)
            {
                cr = sh.GetRow(row - 1);
                // The array has a slot for every known language, and languages missing from the
                // sheet stay null.
                string[] descript = new string[Languages.Names.Length];

                // Example: with headers DE in F and US in G, two increments bring commentcol to 7,
                // which is column H.
                int commentcol = 5;

                for (int i = 0; i < Languages.Names.Length; i++)
                {
                    string lng = Languages.Names[i];
                    if (languages.Contains(lng))
                    {
                        // Each language is read at its own header column. commentcol counts the
                        // language columns found, giving the comment column just after them.
                        descript[i] = _stringFromCell(cr.GetCell(5 + languages.IndexOf(lng)));
                        commentcol++;
                    }
                }
                // Cells are passed in the constructor's order: A, B, E, the comment column, C,
                // then D.
                DatabaseElement de = new DatabaseElement(
                    _stringFromCell(cr.GetCell(0)),
                    _stringFromCell(cr.GetCell(1)),
                    _stringFromCell(cr.GetCell(4)),
                    _stringFromCell(cr.GetCell(commentcol)),
                    _stringFromCell(cr.GetCell(2)),
                    _stringFromCell(cr.GetCell(3)),
                    descript);
                // Reading stops at the end-marker row, which is not written.
                if (de.index == "49999") break;
                // Only the languages found in the header are passed for serialization.
                wr.Write(de.asString(languages));

                // This is the same cap used by ImportXLStoXML: without a "49999" row, reading
                // stops after row 50101.
                if (row > 50100) break;
                row++;
            }

            wr.Write("</mainlist>\r\n");
            wr.Close();
            wb.Close();
        }

        /// <summary>
        /// Fills the sheet "Tabelle1" of an .xls template with a header on row 15, one row per kept
        /// element, and a "49999" end row. It then applies fixed cell values, hides columns and
        /// rows, and saves. Options arrive as delimited strings. commands is ';'-separated flags.
        /// setvalues looks like "C3:5;D4:1", hiddenCols like "F:H", hiddenRows like "1:14" and
        /// copyCol like "F:G". excludes lists layouts, and entries marked "#" are kept but hidden.
        /// </summary>
        public static void ExportXMLtoXLS_fromTemplate(string source, string template, string destination,
                                                       string namespaceCol, string namespaceFile, string setvalues,
                                                       string hiddenCols, string hiddenRows, string copyCol, string excludes, string commands)
        {
            List<DatabaseElement> db = null;
            IRow sheetRow;
            int x = 0;

            bool ToXLSX = (Path.GetExtension(destination).ToLower() == ".xlsx");
            bool ToXLSM = (Path.GetExtension(destination).ToLower() == ".xlsm");


            //get available languages from xml file first
            var languages_from_xml = XMLCorrect.getAllDatabaseLanguages(source, true);
            // The commands recognised are "numeric", "newS1", "eraseS1", "newS2" and "namespaces",
            // and empty entries are dropped.
            var commands_separated = commands.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            // With "numeric", elements whose index starts with "_" are left out of the sheet.
            var numericvalues = commands_separated.Contains<string>("numeric");
            bool addS1 = false;
            string addS1_string = "";
            bool eraseS1 = false;

            // With newS1 and no S1 in the XML, an empty S1 column is appended after the language
            // columns. Without newS1, S1 is removed from the list, so no S1 column is written at
            // all.
            if (commands_separated.Contains<string>("newS1"))
            {
                if (!languages_from_xml.Contains("S1"))
                {
                    addS1 = true;
                    addS1_string = "S1";
                }
            }
            else
                languages_from_xml.Remove("S1");

            // eraseS1 can only take effect together with newS1, because without newS1 the S1 entry
            // was already removed above. The column is then kept but its cells are blank.
            if (commands_separated.Contains<string>("eraseS1"))
            {
                if (languages_from_xml.Contains("S1"))
                {
                    eraseS1 = true;
                }
            }

            // S2 gets a column only when "newS2" is given and the XML contains S2.
            if (!commands_separated.Contains<string>("newS2"))
                languages_from_xml.Remove("S2");


            Dictionary<string, List<string>> namespaces = null;
            if (commands_separated.Contains<string>("namespaces"))
            {
                namespaces = new Dictionary<string, List<string>>();
                // Each line reads "index,count,ns1,...,nsN". For example, "1020,2,A,B" maps "1020"
                // to [A, B]. Fields beyond count are ignored, and a later line with the same index
                // replaces the earlier one.
                StreamReader sr = new StreamReader(namespaceFile);
                while (!sr.EndOfStream)
                {
                    var ns = sr.ReadLine().Split(new char[] { ',' }, StringSplitOptions.None);
                    var varname = ns[0].Trim();
                    int count = Helpers.GetINT(ns[1], 0);
                    var nslist = new List<string>();
                    for (int i = 0; i < count; i++)
                        nslist.Add(ns[i + 2]);
                    namespaces[varname] = nslist;
                }
                sr.Close();
            }


            List<string> ExceptLayouts = new List<string>();
            List<string> KeepLayouts = new List<string>();
            // Entries without "#" remove elements of that layout from the sheet entirely. Entries
            // like "#X" keep layout X rows but shrink them later.
            var excludes_splitted = excludes.Split(new char[] { ';' });
            foreach (string str in excludes_splitted)
            {
                if (str.StartsWith("#")) KeepLayouts.Add(str.Substring(1)); else ExceptLayouts.Add(str);
            }

            db = XMLCorrect.ParseXMLDatabase(source);

            HSSFWorkbook wb;
            // The workbook is loaded into memory from a read-only stream, so the template file
            // itself is never written.
            using (var fs = new FileStream(template, FileMode.Open, FileAccess.Read))
                wb = new HSSFWorkbook(fs);

            ISheet sh = wb.GetSheet("Tabelle1");


            // Columns A to AD are unhidden first, so afterwards only the hiddenCols argument
            // decides which columns are hidden.
            for (x = 0; x < 30; x++)
            {
                sh.SetColumnHidden(x, false);
            }

            // Zero-based row 14 is sheet row 15, the header row the import methods expect.
            int row = 14; //prepared for 0-based
            sheetRow = sh.CreateRow(row);

            x = 0;
            sheetRow.CreateCell(x++).SetCellValue("<index>");
            sheetRow.CreateCell(x++).SetCellValue("<name>");
            sheetRow.CreateCell(x++).SetCellValue("<format_00>");
            sheetRow.CreateCell(x++).SetCellValue("<unit_00>");
            sheetRow.CreateCell(x++).SetCellValue("<layout>");
            // Language columns follow the order of Languages.Names, filtered to those present, and
            // not the order in the XML. The optional S1 column and then the comment column follow
            // them.
            for (int i = 0; i < Languages.Names.Length; i++)
            {
                string language = Languages.Names[i];
                if (languages_from_xml.Contains(language))
                    sheetRow.CreateCell(x++).SetCellValue(language);

            }
            if (addS1)
                sheetRow.CreateCell(x++).SetCellValue(addS1_string);
            sheetRow.CreateCell(x++).SetCellValue("<comment>");

            if (namespaces != null)
            {
                // Eight headers are written from namespaceCol, so "M" labels columns M to T. An
                // element with more than eight entries still writes them further right, under no
                // header.
                int firstcol = getExcelCol(namespaceCol);
                for (int i = 0; i < 8; i++)
                    sheetRow.CreateCell(firstcol + i).SetCellValue("Namespace " + (i + 1));
            }

            //copy def
            int srcCol = -1;
            int trgCol = -1;
            // "F:G" gives srcCol 5 and trgCol 6. Any other shape leaves srcCol at -1, which turns
            // copying off.
            var copydef = copyCol.Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries);
            if (copydef.Count() == 2)
            {
                srcCol = getExcelCol(copydef[0]);
                trgCol = getExcelCol(copydef[1]);
            }

            row = 15; //0-based starting from the next row 
            foreach (DatabaseElement dbe in db)
            {
                // Skipped elements take up no row, so the data rows stay contiguous up to the end
                // marker.
                if ((!numericvalues) || (!dbe.index.StartsWith("_")))
                    if (!ExceptLayouts.Contains(dbe.layout))
                    {
                        sheetRow = sh.CreateRow(row);
                        x = 0;
                        sheetRow.CreateCell(x++).SetCellValue(dbe.index);
                        sheetRow.CreateCell(x++).SetCellValue(dbe.name);
                        sheetRow.CreateCell(x++).SetCellValue(dbe.format_00);
                        sheetRow.CreateCell(x++).SetCellValue(dbe.unit_00);
                        sheetRow.CreateCell(x++).SetCellValue(dbe.layout);
                        for (int i = 0; i < Languages.Names.Length; i++)
                        {
                            string language = Languages.Names[i];
                            if (languages_from_xml.Contains(language))
                            {
                                string descr = dbe.descript[i];
                                // S1 text is blanked only when eraseS1 was accepted above.
                                if (language == "S1")
                                    if (eraseS1)
                                        descr = "";
                                sheetRow.CreateCell(x++).SetCellValue(descr);
                            }
                        }
                        if (addS1)
                            sheetRow.CreateCell(x++).SetCellValue("");

                        if (srcCol >= 0)
                        {
                            // The copy runs after the language cells exist but before the comment
                            // cell is created.
                            sheetRow.CopyCell(srcCol, trgCol);
                        }
                        sheetRow.CreateCell(x++).SetCellValue(dbe.comment);

                        if (namespaces != null)
                        {
                            List<string> ns = null;
                            // Namespace entries are looked up by the element's index.
                            if (namespaces.TryGetValue(dbe.index, out ns))
                            {
                                int firstcol = getExcelCol(namespaceCol);
                                foreach (string nsentry in ns)
                                {
                                    sheetRow.CreateCell(firstcol++).SetCellValue(nsentry);
                                }
                            }
                        }


                        row++;
                    }
            }
            // The end marker goes in column A directly below the last data row, and both importers
            // stop there.
            sheetRow = sh.CreateRow(row);
            x = 0;
            sheetRow.CreateCell(x++).SetCellValue("49999");

            //replace cells with values and formulas
            var valuelist = setvalues.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in valuelist)
            {
                var val = str.Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries);
                if (val.Count() == 2)
                {
                    var cellpos = getExcelpositions(val[0]);
                    var value = int.Parse(val[1]);
                    sheetRow = sh.GetRow(cellpos[1]);
                    sheetRow.CreateCell(cellpos[0]).SetCellValue(value);
                }
            }

            // hide rows and columns
            var hidecollist = hiddenCols.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var hiddencol in hidecollist)
            {
                // Each "from:to" pair hides an inclusive range of single-letter columns, so "F:H"
                // hides columns 5 to 7.
                var hc = hiddencol.Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries);
                if (hc.Count() == 2)
                {
                    int a = getExcelCol(hc[0]);
                    int b = getExcelCol(hc[1]);
                    for (int col = a; col <= b; col++)
                    {
                        sh.SetColumnHidden(col, true);
                    }
                }
            }

            var hideowlist = hiddenRows.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var hiddenrow in hideowlist)
            {
                var hc = hiddenrow.Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries);
                if (hc.Count() == 2)
                {
                    // Row pairs are 1-based and inclusive, so "1:14" covers zero-based rows 0 to
                    // 13. Missing rows are created so that they can be shrunk.
                    int a = int.Parse(hc[0]) - 1;
                    int b = int.Parse(hc[1]) - 1;
                    for (int xrow = a; xrow <= b; xrow++)
                    {
                        sheetRow = sh.GetRow(xrow);
                        if (sheetRow == null)
                            sheetRow = sh.CreateRow(xrow);
                        // Height is in twips, so 2 makes the row about 0.1 pt tall. The row is
                        // shrunk rather than flagged as hidden.
                        sheetRow.Height = 2;
                    }
                }
            }

            // hide exclusion layouts
            for (int i = 15; i < row; i++)
            {
                sheetRow = sh.GetRow(i);
                string layout = sheetRow.GetCell(4).ToString();
                if (KeepLayouts.Contains(layout))
                {
                    sheetRow.Height = 2;
                }
            }

            //save custom

            if ((ToXLSX)||(ToXLSM))
            {
                // NPOI writes only .xls, so the workbook is saved to destination + "_temp.xls" and
                // Excel converts it. The old destination is deleted first so that SaveAs does not
                // run into an existing file.
                string tempdest = destination + "_temp.xls";
                if (File.Exists(destination))
                    File.Delete(destination);
                FileStream tempstream = new FileStream(tempdest, FileMode.Create, FileAccess.ReadWrite);
                wb.Write(tempstream);
                tempstream.Close();

                dynamic xApp = null;
                xApp = new Application();
                xApp.Visible = false;
                var xWorkBook = xApp.Workbooks.Open(tempdest, Missing.Value,
                                          Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                          Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                                          Missing.Value, Missing.Value, Missing.Value, Missing.Value);

                // The extension selects the format: macro-enabled for .xlsm, and the plain Open
                // XML workbook for .xlsx.
                xWorkBook.SaveAs(destination, ToXLSM?XlFileFormat.xlOpenXMLWorkbookMacroEnabled:XlFileFormat.xlOpenXMLWorkbook,
                                  Missing.Value, Missing.Value, Missing.Value, Missing.Value,XlSaveAsAccessMode.xlNoChange,
                                  Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);

                xWorkBook.Close(Missing.Value, Missing.Value, Missing.Value);
                xApp.Quit();

                File.Delete(tempdest);
            }
            else
            {
                FileStream stream = new FileStream(destination, FileMode.Create, FileAccess.ReadWrite);
                wb.Write(stream);
                stream.Close();
            }
        }

        /// <summary>
        /// Copies the XML line by line and inserts a descript line for new_lng before each
        /// "&lt;/text&gt;" line inside a dataset. Each dataset is buffered until "&lt;/dataset&gt;"
        /// so that it can be written or dropped as a whole. linecode is the state: 0 outside a
        /// dataset, 1 inside one, and -1 discarding one.
        /// </summary>
        public static void AddLanguage(string source, string destination, string new_lng, bool killNonNumeric, string command)
        {
            // variables
            List<string> current_file = new List<string>();
            int linecode = 0;
            StreamReader sr = new StreamReader(source);
            StreamWriter wr = new StreamWriter(destination);
            string description = "";

            var commands_separated = command.Split(new char[] {':'}, StringSplitOptions.None);
            string key_string = "";
            string overritelayout_string = "";

            // The command has the form "layout:language". With "pre" as the layout, every layout
            // line matches; otherwise only lines starting with "<layout>" + layout + "<" match,
            // which requires the exact layout value. Without exactly two parts, key_string stays
            // empty, nothing is copied and the new language stays empty.
            if (commands_separated.Count() == 2)
            {
                key_string = "<descript_" + commands_separated[1];
                if (commands_separated[0] == "pre")
                    overritelayout_string = "<layout>";
                else
                    overritelayout_string = "<layout>" + commands_separated[0] + "<";
            }

            var opentag = "<descript_" + new_lng + ">";
            var closetag = "</descript_" + new_lng + ">";

            // adapted marks that the current dataset's layout matched, and it is reset whenever a
            // dataset starts or is discarded.
            bool adapted = false;

            while (!sr.EndOfStream)
            {
                string currentline = sr.ReadLine();
                string needle = currentline.Trim();
                switch (linecode)
                {
                    case 0:
                        {
                            // select further processing level
                            adapted = false;
                            description = "";
                            if (needle == "<dataset>")
                            {
                                current_file.Clear();
                                current_file.Add(currentline);
                                linecode = 1;
                            }
                            else
                                wr.WriteLine(currentline);
                            //not in dataset, write it through
                            break;
                        }
                    case 1:
                        {
                            // inside dataset, process add-language
                            if (killNonNumeric && needle.StartsWith("<index>_"))
                                linecode = -1;
                            else
                            {
                                // Only a layout line can set adapted, so it must come before the
                                // source descript line in the dataset for that text to be copied.
                                if (needle.StartsWith("<layout"))
                                    if (needle.StartsWith(overritelayout_string))
                                        adapted = true;

                                if (adapted)
                                {
                                    if ((key_string != "") && needle.StartsWith(key_string))
                                    {
                                        // This assumes a two-letter code, with a 13-character
                                        // opening tag and a 14-character closing tag.
                                        // "<descript_DE>Motor</descript_DE>" has 32 characters, so
                                        // Substring(13, 5) gives "Motor".
                                        description = needle.Substring(13, needle.Length - 13 - 14);
                                    }
                                }
                                // Each "</text>" line gets the new line before it with six spaces
                                // of indent. The text is empty if no matching description was seen
                                // earlier in the dataset.
                                if (needle == "</text>")
                                {
                                    current_file.Add("      " + opentag + description + closetag);
                                }
                                current_file.Add(currentline);

                                if (needle == "</dataset>")
                                {
                                    // The buffered dataset is written out only when its closing
                                    // line arrives.
                                    foreach (string str in current_file)
                                        wr.WriteLine(str);
                                    linecode = 0;
                                }
                            }
                            break;
                        }

                    case -1:
                        {
                            adapted = false;
                            description = "";
                            // The closing line of a discarded dataset is not written either.
                            if (needle == "</dataset>")
                                linecode = 0;
                            break;
                        }
                }
            }
            sr.Close();
            wr.Close();
        }

        /// <summary>
        /// Clears comments and the named descript tags for every element, then writes a new XML
        /// file. Only the languages found in the first dataset of the source are written.
        /// </summary>
        public static void emptyXML(string sourcename, string destname, string[] cleartags)
        {
            List<int> languageIndices = new List<int>();
            List<string> languageShortcuts = new List<string>();
            // languageShortcuts, filled from the first dataset, decides which descript tags the
            // output contains.
            parseLanguageInXML(sourcename, ref languageIndices, ref languageShortcuts);

            var keep_languages = new Dictionary<string, int>();
            foreach (var tag in cleartags)
            {
                if (tag.StartsWith("descript_"))
                {
                    // The two characters after "descript_" give the code, so "descript_DE" gives
                    // "DE". Unknown codes are ignored, and a repeated tag makes Dictionary.Add
                    // throw.
                    var useShortcut = tag.Substring(9, 2);
                    int useLanguage = 0;
                    if ((useLanguage = Languages.IndexOf(useShortcut)) >= 0)
                        keep_languages.Add(tag, useLanguage);
                }
            }


            var db = XMLCorrect.ParseXMLDatabase(sourcename);
            foreach (DatabaseElement dbe in db)
            {
                // "comment" empties the comment, and each accepted descript tag empties that
                // language's slot.
                foreach (string str in cleartags)
                {
                    if (str == "comment")
                        dbe.comment = "";
                    else if ((str.StartsWith("descript_")) && (keep_languages.ContainsKey(str)))
                        dbe.descript[keep_languages[str]] = "";
                }
            }
            //write file
            StreamWriter wr = new StreamWriter(File.Create(destname));
            wr.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            wr.Write("<mainlist xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"DatabaseSchema.xsd\">\r\n");
            foreach (DatabaseElement dbe in db)
            {
                wr.Write(dbe.asString(languageShortcuts));
            }
            wr.Write("</mainlist>\r\n");
            wr.Close();
        }

        /// <summary>
        /// Reads lines only up to the first "&lt;/dataset&gt;" and collects each known language
        /// code from the descript tags, in file order. Languages that appear only in later datasets
        /// are not found. Both lists are cleared first.
        /// </summary>
        public static void parseLanguageInXML(string sourcename, ref List<int> languageIndices, ref List<string> languageShortcuts)
        {
            languageIndices.Clear();
            languageShortcuts.Clear();

            StreamReader sr = new StreamReader(File.OpenRead(sourcename));
            string str = "";
            do
            {
                str = sr.ReadLine().Trim();

                if (str.StartsWith("<descript_"))
                {
                    // "<descript_" is 10 characters long, so "<descript_DE>" yields "DE".
                    var searchterm = str.Substring(10, 2);
                    int wantedlanguage = 0;
                    if ((wantedlanguage = Languages.IndexOf(searchterm)) >= 0)
                    {
                        languageIndices.Add(wantedlanguage);
                        languageShortcuts.Add(searchterm);
                    }
                }
            } while (!str.StartsWith("</dataset>"));
            sr.Close();
        }

    }
}
