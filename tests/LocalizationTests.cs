/*
 * Tests the localization and documentation modes: the toolkit resource XML built from a coder list
 * and database, the parameter documentation workbook, and the MotoHawk export to a CSV translator
 * list and back from an XLS sheet to localization XML. The file tests start with Run.InNewFolder,
 * run the program through Run.HMIListGenerator, and compare trimmed output lines or read cells
 * back with NPOI. Where a language or element is refused, the tests check that no output file
 * exists, and several of them don't check the exit code. LogicManager is also called directly on a
 * raw string.
 */
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>-ToolkitResource, -ParaDoc and the MotoHawk modes (classes Localization and LogicManager).</summary>
    public class LocalizationTests
    {
        static string[] Lines(string file)
        {
            return File.ReadAllLines(file).Select(l => l.Trim()).ToArray();
        }

        [Fact]
        public void ToolkitResourceWritesTheCoderIndicesWithTheirTranslations()
        {
            Run.InNewFolder();
            // coder.txt names 201, 999 (not in the database, left out) and 200; the database has no RU texts.
            Assert.Equal(0, Run.HMIListGenerator("-ToolkitResource", Run.Data("loc/coder.txt"), Run.Data("loc/database.xml"), "res.xml", "DE:RU"));
            // Entries follow coder order, 201 then 200, and idx counts elements across all
            // indices, so 200's text and unit get 1 and 2. Each translation lists en, then the
            // requested languages in order and in lower case. RU has no texts, so the descriptions
            // leave ru empty, while the unit V appears in every language. The & is written as
            // &amp;.
            Assert.Equal(new[] {
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "<LocalizationDefinition>", "<Indexes>",
                "<data index=\"201\">", "<element idx=\"0\" source=\"descript_\">Idle</element>", "</data>",
                "<data index=\"200\">", "<element idx=\"1\" source=\"descript_\">Breaker &amp; mains</element>",
                "<element idx=\"2\" source=\"unit_\">V</element>", "</data>",
                "</Indexes>", "<Translations>",
                "<element idx=\"0\" index=\"201\">", "<en>Idle</en>", "<de>Ruhe</de>", "<ru></ru>", "</element>",
                "<element idx=\"1\" index=\"200\">", "<en>Breaker &amp; mains</en>", "<de>Schalter</de>", "<ru></ru>", "</element>",
                "<element idx=\"2\" index=\"200\">", "<en>V</en>", "<de>V</de>", "<ru>V</ru>", "</element>",
                "</Translations>", "</LocalizationDefinition>" }, Lines("res.xml"));
        }

        [Fact]
        public void ToolkitResourceWritesNothingForAnUnsupportedLanguage()
        {
            Run.InNewFolder();
            // The exit code is 0 even though XX is refused and no file is written.
            Assert.Equal(0, Run.HMIListGenerator("-ToolkitResource", Run.Data("loc/coder.txt"), Run.Data("loc/database.xml"), "res.xml", "DE:XX"));
            Assert.False(File.Exists("res.xml"));
        }

        [Theory]
        [InlineData(@"\x05\x01\x07", "01.05")]
        public void LogicManagerReadsLowByteFirstWordsAsGroupDotNumber(string raw, string readable)
        {
            Assert.Equal(readable, new HMIListGenerator.LogicManager(raw).ReadableValue());
        }

        [Fact]
        public void ParaDocWritesTheLogicManagerDefaultReadableAndTheRangeOfABoolean()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-ParaDoc", "REPEAT STATES", Run.Data("loc/database.xml"), Run.Data("loc/coder.txt"), Run.Data("loc/cdr.txt"), "Doc_DE.xls"));
            IWorkbook book;
            // The workbook is loaded while the stream is open, and the using then closes it.
            using (FileStream f = File.OpenRead("Doc_DE.xls"))
                book = new HSSFWorkbook(f);
            // Row 1 holds the column titles, and parameter rows start at row 2: row 2 is 201 and
            // row 3 is 200.
            IRow header = book.GetSheet("Parameter").GetRow(1);
            IRow row = book.GetSheet("Parameter").GetRow(3);
            // The customer and range columns are found by their header text, while the number and
            // text columns, 9 and 10, are fixed indices.
            int customer = header.Cells.First(c => c.StringCellValue == "<Customer setting>").ColumnIndex;
            int range = header.Cells.First(c => c.StringCellValue == "<Setting range>").ColumnIndex;
            // 201 is a plain T_BOOLEAN without a unit.
            Assert.Equal("0 to 1 ", book.GetSheet("Parameter").GetRow(2).GetCell(range).StringCellValue);
            Assert.Equal("200", row.GetCell(9).StringCellValue);
            Assert.Equal("Schalter", row.GetCell(10).StringCellValue);
            // The customer setting shows seven group.number words, and the first, 01.05, matches
            // the direct LogicManager test; the Logicmanager sheet repeats that value.
            Assert.Equal("01.05 00.00 12.02 00.00 00.00 00.00 00.00", row.GetCell(customer).StringCellValue);
            // Texts come out in German: Ruhe and Schalter are the de texts the ToolkitResource
            // test shows for 201 and 200.
            Assert.Equal("Ruhe", book.GetSheet("States").GetRow(2).GetCell(2).StringCellValue);
            Assert.Equal("01.05", book.GetSheet("Logicmanager").GetRow(2).GetCell(1).StringCellValue);
            // 998 is not in the database: its row is written with an empty text.
            Assert.Equal("998", book.GetSheet("Analogmanager").GetRow(2).GetCell(2).StringCellValue);
            Assert.Equal("", book.GetSheet("Analogmanager").GetRow(2).GetCell(3).StringCellValue);
        }

        [Fact]
        public void MotoHawkTranslatorExportListsEnumElementsDataItemsAndUnits()
        {
            Run.InNewFolder();
            // in.sid's item "201 Hidden" is HiddenRead and is left out with its unit.
            Assert.Equal(0, Run.HMIListGenerator("-MotoHawkTranslatorExport", ";", "0", Run.Data("loc/in.sid"), "tr.csv"));
            Assert.Equal(new[] {
                ";\"--------------Enumerations-------------\"", ";\"Enum-name\";\"English\";\"language2\"",
                "\"E\";\"ENUM_12\";\"Off\"", "\"E\";\"ENUM_12\";\"On\"", "\"E\";\"ENUM_13\";\"Off\"",
                ";\"--------------Dataitems-------------\"", ";\" \";\"English\";\"language2\"",
                "\"D\";;\"200 Breaker\"",
                ";\"--------------Units-------------\"", ";\"Dataitem-name\";\"English\";\"language2\"",
                "\"U\";\"200 Breaker\";\"V\"", "END" }, Lines("tr.csv"));
        }

        [Theory]
        [InlineData("1", "\"E double\";\"ENUM_13\";\"Off\"")]
        [InlineData("2", ";\"--------------Dataitems-------------\"")]
        public void MotoHawkTranslatorExportMarksOrDropsARepeatedElement(string flagDouble, string fifthLine)
        {
            Run.InNewFolder();
            // Flag 1 keeps the repeated element but marks it as E double; flag 2 drops it, so the
            // fifth line is already the data items header. The exit code is not checked.
            Run.HMIListGenerator("-MotoHawkTranslatorExport", ";", flagDouble, Run.Data("loc/in.sid"), "tr.csv");
            Assert.Equal(fifthLine, Lines("tr.csv")[4]);
        }

        [Fact]
        public void MotoHawkTranslatorExportWritesNothingForAnElementWithoutName()
        {
            Run.InNewFolder();
            // The Element has only a Value attribute, and the run must leave no tr.csv behind,
            // whatever its exit code.
            File.WriteAllText("bad.sid", "<Enumeration Name=\"ENUM_12\">\n<Element Value=\"0\"/>\n</Enumeration>\n");
            Run.HMIListGenerator("-MotoHawkTranslatorExport", ";", "0", "bad.sid", "tr.csv");
            Assert.False(File.Exists("tr.csv"));
        }

        /// <summary>A translator sheet as -MotoHawkTranslatorExport writes it, with translations in column 4.</summary>
        static void TranslatorSheet(string file)
        {
            // Row 0 mirrors the export header, followed by one enum row, one data item row without
            // a translation, and END. Column 0 holds the row kind.
            string[][] rows = {
                new[] { "", "Enum-name", "English", "language2" },
                new[] { "E", "ENUM_12", "Off", "Vykl" },
                new[] { "D", "", "A & B", "" },
                new[] { "END" } };
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("s");
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                    if (rows[r][c] != "")
                        row.CreateCell(c).SetCellValue(rows[r][c]);
            }
            using (FileStream f = File.Create(file))
                book.Write(f);
        }

        [Fact]
        public void MotoHawkMakeLocalizationWritesTheSheetsRowsWithRussianAsDefault()
        {
            Run.InNewFolder();
            TranslatorSheet("sheet.xls");
            // The header and END rows give no entries, so index and idx run 0 and 1 over the two
            // data rows. language2 is written as ru; the data item row has no translation, so its
            // ru repeats the English text. The & becomes &amp;.
            Assert.Equal(0, Run.HMIListGenerator("-MotoHawkMakeLocalization", "sheet.xls", "loc.xml"));
            Assert.Equal(new[] {
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "<LocalizationDefinition>", "<Indexes>",
                "<data index=\"0\">", "<element idx=\"0\" source= \"descript_\">Off</element>", "</data>",
                "<data index=\"1\">", "<element idx=\"1\" source= \"descript_\">A &amp; B</element>", "</data>",
                "</Indexes>", "<Translations>",
                "<element idx=\"0\" index=\"0\">", "<en>Off</en>", "<ru>Vykl</ru>", "</element>",
                "<element idx=\"1\" index=\"1\">", "<en>A &amp; B</en>", "<ru>A &amp; B</ru>", "</element>",
                "</Translations>", "</LocalizationDefinition>" }, Lines("loc.xml"));
        }

        [Fact]
        public void MotoHawkMakeLocalizationWritesNothingForAnUnsupportedLanguage()
        {
            Run.InNewFolder();
            TranslatorSheet("sheet.xls");
            // The two extra arguments name a language the mode refuses, so loc.xml must not be
            // written; the exit code is not checked.
            Run.HMIListGenerator("-MotoHawkMakeLocalization", "sheet.xls", "loc.xml", "S1", "4");
            Assert.False(File.Exists("loc.xml"));
        }
    }
}
