/*
 * Each test starts in a new, empty current folder, copies its inputs from the excel test data,
 * runs one HMIListGenerator job through Run and checks its exit code. It then reads the result
 * back: workbooks through NPOI, databases as XML through Field and Indices. Row and column numbers
 * in the assertions are 0-based NPOI indices, so row 14 is the sheet's fifteenth row. Files are
 * opened by relative name, so every test depends on the folder that InNewFolder sets.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs of HMIListGenerator that move the XML database to and from Excel files, and the XML and text
    /// checkers beside them: -XMLtoXLS, -XLStoXML, -UTF8Check, -UTF8CheckReplace, -addToXML,
    /// -emptyXMLfields, -convertXmlTextextensions.
    /// </summary>
    public class ExcelTests
    {
        /// <summary>Copies the named files from tests/data/excel into a new current folder.</summary>
        static void InFolderWith(params string[] names)
        {
            // Every call gets a fresh folder, so files from an earlier test never leak in.
            Run.InNewFolder();
            foreach (string name in names)
                File.Copy(Run.Data("excel/" + name), name);
        }

        static IWorkbook Open(string path)
        {
            // WorkbookFactory picks HSSF or XSSF from the file's content, which lets tests assert
            // which format a job wrote.
            using (FileStream stream = File.OpenRead(path))
                return WorkbookFactory.Create(stream);
        }

        /// <summary>A cell's text (0-based row and column), or null for a missing cell.</summary>
        static string Cell(ISheet sheet, int row, int col)
        {
            // ToString gives display text for any cell type, e.g. a numeric 100 reads as "100". A
            // missing row or cell gives null, which is how tests see that no cell was written.
            return sheet.GetRow(row)?.GetCell(col)?.ToString();
        }

        /// <summary>The text of one field of the dataset with the given index, or null if it has none.</summary>
        static string Field(string xmlFile, string index, string field)
        {
            // Single throws when no dataset, or more than one, has the index, so a test fails on a
            // lost or duplicated dataset.
            XElement dataset = XDocument.Load(xmlFile).Root.Elements("dataset").Single(d => (string)d.Element("index") == index);
            // SingleOrDefault gives null when the field is absent, which tells a missing field
            // apart from an empty one.
            return (string)dataset.Descendants(field).SingleOrDefault();
        }

        static string[] Indices(string xmlFile)
        {
            // Indices come in file order, so array comparisons also check the order and that no
            // dataset was added or dropped.
            return XDocument.Load(xmlFile).Root.Elements("dataset").Select(d => (string)d.Element("index")).ToArray();
        }

        [Fact]
        public void XMLtoXLS_3args_WritesHeaderAndOneTextRowPerDataset()
        {
            InFolderWith("db.xml");
            // The three-argument form needs no template and writes .xls.
            Assert.Equal(0, Run.HMIListGenerator("-XMLtoXLS", "db.xml", "out.xls"));

            IWorkbook book = Open("out.xls");
            Assert.IsType<HSSFWorkbook>(book);
            ISheet sheet = book.GetSheetAt(0);
            // Row 0 is the header of field names in angle brackets; column 6 is descript_DE and
            // column 24 the comment.
            Assert.Equal("<index>", Cell(sheet, 0, 0));
            Assert.Equal("<descript_DE>", Cell(sheet, 0, 6));
            Assert.Equal("<comment>", Cell(sheet, 0, 24));
            // The apostrophe makes "0012" and "=..." plain text and is not kept.
            Assert.Equal(CellType.String, sheet.GetRow(1).GetCell(0).CellType);
            Assert.Equal("0012", Cell(sheet, 1, 0));
            Assert.Equal("%d", Cell(sheet, 1, 2));
            Assert.Equal("=Pumpe & an", Cell(sheet, 1, 6));
            // The empty field of 0012 in column 7 gets no cell at all, so Cell returns null.
            Assert.Null(Cell(sheet, 1, 7));
            Assert.Equal("first line", Cell(sheet, 1, 24));
            // Row 2 holds the second dataset, whose index "_7" is text too.
            Assert.Equal("_7", Cell(sheet, 2, 0));
            Assert.Equal("12.34 LM:", Cell(sheet, 2, 6));
        }

        [Theory]
        [InlineData("out.xls")]
        [InlineData("out.xlsx")]
        [InlineData("out.xlsm")]
        public void XMLtoXLS_12args_FillsTemplateInTheFormatOfTheTarget(string target)
        {
            InFolderWith("db.xml", "tpl.xls");
            // The twelve-argument form fills a template. After the database, template and target
            // come nine options; here "B:C" hides two columns, and "1:14" and "#L2" collapse rows,
            // as the checks below show.
            Assert.Equal(0, Run.HMIListGenerator("-XMLtoXLS", "db.xml", "tpl.xls", target, "A", "x", "", "B:C", "1:14", "", "#L2", ""));

            IWorkbook book = Open(target);
            // The target's extension decides the format: .xls gives HSSF, while .xlsx and .xlsm
            // give XSSF.
            if (target.EndsWith(".xls"))
                Assert.IsType<HSSFWorkbook>(book);
            else
                Assert.IsType<XSSFWorkbook>(book);
            // No intermediate file named after the target may be left in the folder.
            Assert.False(File.Exists(target + "_temp.xls"));

            ISheet sheet = book.GetSheet("Tabelle1");
            // Row 14 takes the header; the language columns show their codes 00 and DE instead of
            // field names.
            Assert.Equal(new[] { "<index>", "<name>", "<format_00>", "<unit_00>", "<layout>", "00", "DE", "<comment>" },
                sheet.GetRow(14).Cells.Select(c => c.ToString()));
            // The newline in the comment survives as a line break inside one cell.
            Assert.Equal(new[] { "0012", "Pump", "%d", "bar", "L1", "Pump on", "=Pumpe & an", "first\nline" },
                sheet.GetRow(15).Cells.Select(c => c.ToString()));
            Assert.Equal("_7", Cell(sheet, 16, 0));
            // 49999 follows the last dataset as the end marker.
            Assert.Equal("49999", Cell(sheet, 17, 0));
            // Rows 1-14 and the #L2 row are 2 twips high; columns B and C are hidden.
            Assert.Equal(2, sheet.GetRow(0).Height);
            Assert.Equal(2, sheet.GetRow(16).Height);
            // Only the _7 row, whose layout is L2, is collapsed; the 0012 row keeps its height.
            Assert.NotEqual(2, sheet.GetRow(15).Height);
            Assert.True(sheet.IsColumnHidden(1) && sheet.IsColumnHidden(2));
            Assert.False(sheet.IsColumnHidden(0) || sheet.IsColumnHidden(3));
        }

        [Fact]
        public void XMLtoXLS_12args_AppliesCommandsValuesCopyAndNamespaces()
        {
            InFolderWith("db.xml", "tpl.xls");
            // One namespace line for index 0012 supplies the texts nsA and nsB.
            File.WriteAllText("ns.txt", "0012,2,nsA,nsB\n");
            // "C16:5" writes 5 into cell C16, which is row 15, column 2 in the checks below.
            Assert.Equal(0, Run.HMIListGenerator("-XMLtoXLS", "db.xml", "tpl.xls", "out.xls", "K", "ns.txt", "C16:5",
                "", "", "A:J", "#L1", "numeric;newS1;namespaces"));

            ISheet sheet = Open("out.xls").GetSheet("Tabelle1");
            // newS1 adds an empty S1 column before the comment.
            Assert.Equal("S1", Cell(sheet, 14, 7));
            Assert.Equal("<comment>", Cell(sheet, 14, 8));
            // namespaces adds eight headers, Namespace 1 to Namespace 8, in columns 10 to 17.
            Assert.Equal("Namespace 1", Cell(sheet, 14, 10));
            Assert.Equal("Namespace 8", Cell(sheet, 14, 17));
            Assert.Equal("0012", Cell(sheet, 15, 0));
            Assert.Equal("5", Cell(sheet, 15, 2));
            Assert.Equal("first\nline", Cell(sheet, 15, 8));
            // Column 9, right after the comment, holds a copy of the index.
            Assert.Equal("0012", Cell(sheet, 15, 9));
            Assert.Equal("nsA", Cell(sheet, 15, 10));
            Assert.Equal("nsB", Cell(sheet, 15, 11));
            // #L1 keeps the row but makes it 2 twips high; numeric leaves out the index "_7".
            Assert.Equal(2, sheet.GetRow(15).Height);
            // With _7 left out, 49999 moves up to row 16.
            Assert.Equal("49999", Cell(sheet, 16, 0));
        }

        [Fact]
        public void XLStoXML_3args_BuildsDatabaseFromSheet()
        {
            InFolderWith("sheet.xls");
            // Without a database to merge into, the sheet becomes a new database.
            Assert.Equal(0, Run.HMIListGenerator("-XLStoXML", "sheet.xls", "out.xml"));

            // A numeric index reads as its number text; a leading apostrophe is dropped.
            Assert.Equal("100", Indices("out.xml")[0]);
            Assert.Equal("Pump", Field("out.xml", "100", "name"));
            Assert.Equal("%d", Field("out.xml", "100", "format_00"));
            Assert.Equal("bar", Field("out.xml", "100", "unit_00"));
            Assert.Equal("L1", Field("out.xml", "100", "layout"));
            Assert.Equal("Pump on", Field("out.xml", "100", "descript_00"));
            Assert.Equal("Pumpe an", Field("out.xml", "100", "descript_DE"));
            Assert.Equal("c", Field("out.xml", "100", "comment"));
            // The sheet has no US column, so there is no descript_US field at all rather than an
            // empty one.
            Assert.Null(Field("out.xml", "100", "descript_US"));
        }

        [Fact]
        public void XLStoXML_3args_ReadsATemplateExportBackWithEveryLanguageAndWithoutTheEndMarker()
        {
            InFolderWith("fr.xml", "tpl.xls");
            // Exporting with every option empty and importing the result must give back the same
            // fields.
            Assert.Equal(0, Run.HMIListGenerator("-XMLtoXLS", "fr.xml", "tpl.xls", "out.xls", "", "", "", "", "", "", "", ""));
            Assert.Equal(0, Run.HMIListGenerator("-XLStoXML", "out.xls", "back.xml"));

            // The sheet holds 00 DE US FR side by side from column F, then the 49999 row.
            Assert.Equal(new[] { "100" }, Indices("back.xml"));
            // comment is compared as well, so it must survive the round trip unchanged.
            foreach (string field in new[] { "descript_00", "descript_DE", "descript_US", "descript_FR", "comment" })
                Assert.Equal(Field("fr.xml", "100", field), Field("back.xml", "100", field));
        }

        [Fact]
        public void XLStoXML_MergesColumnOfXlsxIntoDatabase()
        {
            InFolderWith("db.xml", "tr.xlsx");
            // Four arguments merge one column into an existing database that is rewritten in
            // place; "7" is the 1-based seventh column, read as DE.
            Assert.Equal(0, Run.HMIListGenerator("-XLStoXML", "tr.xlsx", "db.xml", "7", "DE"));

            Assert.Equal("Pumpe ein", Field("db.xml", "0012", "descript_DE"));
            Assert.Equal("Geblaese", Field("db.xml", "_7", "descript_DE"));
            // Fields other than the merged language are kept.
            Assert.Equal("Pump on", Field("db.xml", "0012", "descript_00"));
            Assert.False(File.Exists("tr.xlsx_temp.xls"));
            // The input workbook stays in place, and no temporary copy remains.
            Assert.True(File.Exists("tr.xlsx"));
        }

        [Fact]
        public void XLStoXML_MergeGivesAnEmptyTextForARowWithoutACell()
        {
            InFolderWith("db.xml");
            // The workbook is built in code: data rows start at row 15, 49999 ends them, and the
            // _7 row has no cell in column 6.
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Tabelle1");
            sheet.CreateRow(15).CreateCell(0).SetCellValue("0012");
            sheet.GetRow(15).CreateCell(6).SetCellValue("Pumpe ein");
            sheet.CreateRow(16).CreateCell(0).SetCellValue("_7");
            sheet.CreateRow(17).CreateCell(0).SetCellValue("49999");
            using (FileStream stream = File.Create("tr.xls"))
                book.Write(stream);
            Assert.Equal(0, Run.HMIListGenerator("-XLStoXML", "tr.xls", "db.xml", "7", "DE"));

            Assert.Equal("Pumpe ein", Field("db.xml", "0012", "descript_DE"));
            // A missing cell clears the old text to empty rather than keeping it.
            Assert.Equal("", Field("db.xml", "_7", "descript_DE"));
        }

        /// <summary>
        /// The 6- and 8-argument forms skip hidden rows; the 7- and 8-argument forms first copy
        /// the original over the database.
        /// </summary>
        [Theory]
        [InlineData(new[] { "tr.xlsx", "db.xml", "7", "DE", "visible" }, "12.34 LM:")]
        [InlineData(new[] { "unused", "tr.xlsx", "orig.xml", "db.xml", "7", "DE" }, "Geblaese")]
        [InlineData(new[] { "unused", "tr.xlsx", "orig.xml", "db.xml", "7", "DE", "visible" }, "12.34 LM:")]
        public void XLStoXML_MergeForms(string[] args, string hiddenRowText)
        {
            InFolderWith("db.xml", "tr.xlsx");
            File.Copy("db.xml", "orig.xml");
            // When orig.xml is given, db.xml is emptied first, so the checks pass only if the
            // original was copied over it.
            if (args.Contains("orig.xml"))
                File.WriteAllText("db.xml", "");
            Assert.Equal(0, Run.HMIListGenerator(new[] { "-XLStoXML" }.Concat(args).ToArray()));

            Assert.Equal("Pumpe ein", Field("db.xml", "0012", "descript_DE"));
            // "12.34 LM:" is _7's old text, kept when its hidden row is skipped; "Geblaese" is
            // read from the row when hidden rows count.
            Assert.Equal(hiddenRowText, Field("db.xml", "_7", "descript_DE"));
        }

        [Theory]
        [InlineData("-XMLtoXLS", "db.xml")]
        [InlineData("-XLStoXML", "tr.xlsx", "db.xml", "7")]
        // A template without a sheet "Tabelle1".
        [InlineData("-XMLtoXLS", "db.xml", "sheet.xls", "out.xls", "A", "x", "", "", "", "", "L9", "")]
        // An unknown language.
        [InlineData("-XLStoXML", "tr.xlsx", "db.xml", "7", "XX")]
        public void XLSJobsFailOnBadArguments(params string[] args)
        {
            // All inputs exist, so each failure comes from the arguments alone.
            InFolderWith("db.xml", "tpl.xls", "tr.xlsx", "sheet.xls");
            Assert.Equal(1, Run.HMIListGenerator(args));
        }

        [Fact]
        public void UTF8Check_ReportsLinesThatAreNotUTF8()
        {
            InFolderWith("text.txt");
            // Exit code 1 because some lines are not UTF-8; diag.txt gets one line per bad line.
            Assert.Equal(1, Run.HMIListGenerator("-UTF8Check", "text.txt", "diag.txt"));

            string[] diag = File.ReadAllLines("diag.txt");
            Assert.Equal(2, diag.Length);
            Assert.StartsWith("line#2 : line=\"latin1 \uFFFD\" : not UTF-8", diag[0]);
            Assert.StartsWith("line#3 : ", diag[1]);
            Assert.EndsWith(" : not UTF-8", diag[1]);
        }

        /// <summary>
        /// The exit code is 1 for any diagnosis line, replacements included; the dictionary is the
        /// fourth argument's text.
        /// </summary>
        [Theory]
        [InlineData("ok\n", null, 0, "")]
        [InlineData("Gr\u00fc\u00dfe \u00e4\n", "E4:61,FC-FD:75", 1, "line#1 : line=\"Gr\u00fc\u00dfe \u00e4\" : replaced 0xE4 with 0x61")]
        [InlineData("Gr\u00fc\u00dfe\n", "FC-FD:75", 1, "line#1 : line=\"Gr\u00fc\u00dfe\" : replaced 0xFC with 0x75")]
        public void UTF8Check_ExitCodeAndReplacementReport(string text, string dictionary, int exitCode, string diagnosis)
        {
            Run.InNewFolder();
            File.WriteAllText("in.txt", text);
            // The dictionary is optional. Each comma-separated entry maps a hex character code, or
            // a range FROM-TO, to a replacement after ':', e.g. FC-FD:75 turns ü (0xFC) into u
            // (0x75).
            string[] args = dictionary == null ? new[] { "-UTF8Check", "in.txt", "diag.txt" } : new[] { "-UTF8Check", "in.txt", "diag.txt", dictionary };
            Assert.Equal(exitCode, Run.HMIListGenerator(args));
            // TrimEnd drops the final line break, so the clean case compares with ""; in these
            // cases each line yields a single report.
            Assert.Equal(diagnosis, File.ReadAllText("diag.txt").TrimEnd());
        }

        [Fact]
        public void UTF8Check_FailsWithoutDiagnosisFileOrOnBadDictionary()
        {
            InFolderWith("text.txt");
            // Without a diagnosis file name the job fails.
            Assert.Equal(1, Run.HMIListGenerator("-UTF8Check", "text.txt"));
            // An entry without ':' is a bad dictionary.
            Assert.Equal(1, Run.HMIListGenerator("-UTF8Check", "text.txt", "diag.txt", "E4"));
        }

        [Fact]
        public void UTF8CheckReplace_WritesReplacedCopyAndDiagnosis()
        {
            InFolderWith("text.txt");
            Assert.Equal(0, Run.HMIListGenerator("-UTF8CheckReplace", "text.txt", "out.txt", "diag.txt", "E4:61,FC-FD:75,DF:73"));

            // Lines with an error are copied as read, with U+FFFD for the bad byte.
            Assert.Equal(new[] { "ok", "latin1 \uFFFD", "emoji \U0001F600", "Gruse a" }, File.ReadAllLines("out.txt"));
            string[] diag = File.ReadAllLines("diag.txt");
            Assert.Equal(3, diag.Length);
            Assert.Equal("line#4 : line=\"Gr\u00fc\u00dfe \u00e4\" : replaced 0xE4 with 0x61", diag[2]);
        }

        [Fact]
        public void AddToXML_AddsLanguageFromSourceLanguageOfMatchingLayout()
        {
            InFolderWith("db.xml");
            // "L1:DE" copies descript_DE into a new FR field for datasets of layout L1; "kill"
            // drops the datasets it did not match, leaving only 0012.
            Assert.Equal(0, Run.HMIListGenerator("-addToXML", "db.xml", "out.xml", "L1:DE", "FR", "kill"));

            Assert.Equal(new[] { "0012" }, Indices("out.xml"));
            Assert.Equal("=Pumpe & an", Field("out.xml", "0012", "descript_FR"));
            // The source language and the comment are kept.
            Assert.Equal("=Pumpe & an", Field("out.xml", "0012", "descript_DE"));
            Assert.Equal("first\nline", Field("out.xml", "0012", "comment"));
        }

        /// <summary>
        /// "pre" matches every layout, a layout matches only itself, a command without "layout:language" copies
        /// nothing; without "kill" every dataset stays.
        /// </summary>
        [Theory]
        [InlineData("pre:DE", "=Pumpe & an", "12.34 LM:")]
        [InlineData("L2:DE", "", "12.34 LM:")]
        [InlineData("none", "", "")]
        public void AddToXML_LayoutSelectsWhereTextIsCopied(string command, string textOf0012, string textOf7)
        {
            InFolderWith("db.xml");
            // "keep" keeps every dataset, so both indices remain and unmatched ones get an empty
            // FR field.
            Assert.Equal(0, Run.HMIListGenerator("-addToXML", "db.xml", "out.xml", command, "FR", "keep"));

            Assert.Equal(new[] { "0012", "_7" }, Indices("out.xml"));
            Assert.Equal(textOf0012, Field("out.xml", "0012", "descript_FR"));
            Assert.Equal(textOf7, Field("out.xml", "_7", "descript_FR"));
        }

        [Fact]
        public void EmptyXMLfields_ClearsListedFields()
        {
            InFolderWith("db.xml");
            // Field names are separated by ';'.
            Assert.Equal(0, Run.HMIListGenerator("-emptyXMLfields", "db.xml", "out.xml", "comment;descript_DE"));

            Assert.Equal(new[] { "0012", "_7" }, Indices("out.xml"));
            Assert.Equal("", Field("out.xml", "0012", "descript_DE"));
            Assert.Equal("", Field("out.xml", "0012", "comment"));
            Assert.Equal("Pump on", Field("out.xml", "0012", "descript_00"));
            Assert.Equal("bar", Field("out.xml", "0012", "unit_00"));
            Assert.Equal("12.34", Field("out.xml", "_7", "descript_00"));
            // Only fields a dataset already has are cleared; descript_US is not created.
            Assert.Null(Field("out.xml", "0012", "descript_US"));
        }

        [Theory]
        [InlineData("-addToXML", "db.xml", "out.xml", "pre:DE", "FR")]
        [InlineData("-emptyXMLfields", "db.xml", "out.xml", "descript_DE;descript_DE")]
        [InlineData("-emptyXMLfields", "db.xml", "out.xml", "descript_D")]
        public void XMLEditJobsFailOnBadArguments(params string[] args)
        {
            // The cases are a missing keep-or-kill argument, a field named twice and an unknown
            // field name, and each exits 1.
            InFolderWith("db.xml");
            Assert.Equal(1, Run.HMIListGenerator(args));
        }

        [Fact]
        public void ConvertXmlTextextensions_ExtendsBareNumbersWithLinkedText()
        {
            InFolderWith("db.xml", "old.xml");
            // The arguments are the old file, the database and the output. _7 in old.xml links to
            // 0012 and gets 0012's texts appended after its own, per language.
            Assert.Equal(0, Run.HMIListGenerator("-convertXmlTextextensions", "old.xml", "db.xml", "out.xml"));

            Assert.Equal("12.34 Pump on", Field("out.xml", "_7", "descript_00"));
            Assert.Equal("12.34 LM: =Pumpe & an", Field("out.xml", "_7", "descript_DE"));
            // The link also adds a note line to _7's comment.
            Assert.Equal("\nNote: Text is same as in index 0012", Field("out.xml", "_7", "comment"));
            // The linked dataset 0012 itself is unchanged.
            Assert.Equal("Pump on", Field("out.xml", "0012", "descript_00"));
            // All languages are written.
            Assert.Equal("", Field("out.xml", "0012", "descript_S2"));
        }

        /// <summary>Only an extra "kIdx" + an existing name, of type Alarm, Logic, Analog or Logman, links.</summary>
        [Theory]
        [InlineData("Logman", "kIdxPump", "12.34 Pump on")]
        [InlineData("Other", "kIdxPump", "12.34")]
        [InlineData("Alarm", "Pump", "12.34")]
        [InlineData("Alarm", "kIdxNone", "12.34")]
        public void ConvertXmlTextextensions_LinkRules(string type, string extra, string text)
        {
            InFolderWith("db.xml");
            // A one-dataset old.xml is written with the type and extra under test; db.xml holds
            // Pump as the name of 0012.
            File.WriteAllText("old.xml", "<dataset>\n<index>_7</index>\n<type>" + type + "</type>\n<extra>" + extra + "</extra>\n</dataset>\n");
            Assert.Equal(0, Run.HMIListGenerator("-convertXmlTextextensions", "old.xml", "db.xml", "out.xml"));

            // Of these cases only Logman with kIdxPump links. A wrong type, a missing kIdx prefix
            // or an unknown name leaves 12.34 alone.
            Assert.Equal(text, Field("out.xml", "_7", "descript_00"));
        }
    }
}
