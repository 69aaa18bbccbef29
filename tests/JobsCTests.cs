/*
 * Runs five command-line modes through Run.HMIListGenerator and checks their exit codes and output
 * files. The modes cover SID rewriting, SCP script output, a settings converter script built from
 * an XLS rule sheet, and the readable and writeable parameter lists. Each test starts with
 * Run.InNewFolder and writes outputs under bare names; inputs come from Run.Data paths or are
 * created in the test. The settings converter test writes its rule sheet with NPOI before the run,
 * and the wrong-argument tests expect exit code 1.
 */
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>-CreateCANopenSidFile, -combinedSCP, -Settingsconverter_prep, -ReadableParameterlist, -WriteableParameterlist.</summary>
    public class JobsCTests
    {
        [Fact]
        public void CreateCANopenSidFileSetsIdentifierSecurityBlockAndSizes()
        {
            Run.InNewFolder();
            // The identifier comes from the output file name without its .sid extension:
            // dev.v2.sid gives dev.v2, and the inner dot is kept.
            Assert.Equal(0, Run.HMIListGenerator("-CreateCANopenSidFile", Run.Data("jobsc/sec.txt"), Run.Data("jobsc/src.sid"), "dev.v2.sid"));

            // Line endings are normalized so the multi-line Contains check below matches whether
            // the writer uses CRLF or LF.
            string sid = File.ReadAllText("dev.v2.sid").Replace("\r\n", "\n");
            Assert.Contains("<ServiceInterfaceDefinition xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"Sid17.xsd\" Identifier=\"dev.v2\" Specification=\"S1\"", sid);
            // The security block sits, tab-indented, between NonVolatileProtocol and the first
            // DataItem.
            Assert.Contains("\t<NonVolatileProtocol Type=\"None\"/>\n\t<SecurityProtocol-ServlinkDA>\n\t</SecurityProtocol-ServlinkDA>\n\t<DataItem", sid);
            Assert.DoesNotContain("<Old/>", sid);
            Assert.Contains("<Boolean Enumeration=\"E1\" Size=\"16\"/>", sid);
            Assert.Contains("<Integer Enumeration=\"E2\" Size=\"16\"/>", sid);
            Assert.EndsWith("</ServiceInterfaceDefinition>", sid);
        }

        [Theory]
        [InlineData("\t<ServiceInterfaceDefinition Identifier=\"OLD\" Specification=\"S1\">")]
        [InlineData("\t<ServiceInterfaceDefinition Specification=\"S1\" Identifier=\"OLD\">")]
        public void CreateCANopenSidFileSetsAFirstOrLastIdentifier(string line)
        {
            Run.InNewFolder();
            File.WriteAllLines("src.sid", new[] { line, "</ServiceInterfaceDefinition>" });
            Assert.Equal(0, Run.HMIListGenerator("-CreateCANopenSidFile", Run.Data("jobsc/sec.txt"), "src.sid", "dev.sid"));
            // Only the Identifier value changes: its position among the attributes and the leading
            // tab stay as they were, and dev.sid gives dev.
            Assert.Equal(line.Replace("OLD", "dev"), File.ReadAllLines("dev.sid")[0]);
        }

        [Theory]
        [InlineData("jobsc/sec.txt", "jobsc/src.sid", null)]        // source and destination the same
        [InlineData("jobsc/nosec.txt", "jobsc/src.sid", "out.sid")]  // missing input file
        [InlineData("jobsc/sec.txt", "jobsc/src.sid", "")]           // wrong argument count
        public void CreateCANopenSidFileWithWrongArgumentsExitsOne(string sec, string source, string target)
        {
            Run.InNewFolder();
            // An empty target drops the fourth argument. A null target passes the source path
            // again in upper case, so source and destination differ only in letter case.
            string[] args = target == ""
                ? new[] { "-CreateCANopenSidFile", Run.Data(sec), Run.Data(source) }
                : new[] { "-CreateCANopenSidFile", Run.Data(sec), Run.Data(source), target ?? Run.Data(source).ToUpper() };
            Assert.Equal(1, Run.HMIListGenerator(args));
            // Only the missing-input case names out.sid, so this check covers that case alone.
            Assert.False(File.Exists("out.sid"));
        }

        [Fact]
        public void CombinedScpWritesProductNameBlockAndFileBlock()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-combinedSCP", "8440-1234", "512", "cfg.txt", Run.Data("jobsc/cfg.txt"), "out.scp"));

            // The stored name cfg.txt goes as 7 bytes into a block at 80000000, whose end address
            // is the start plus the length, 80000007. The file content follows at 00000000 as 3
            // bytes, ending at 00000003.
            Assert.Equal(new[] { "product 8440-1234", "begin 80000000 80000007", "write 80000000 7", "63 66 67 2E 74 78 74",
                "begin 00000000 00000003", "write 00000000 3", "41 42 43", "end" }, File.ReadAllLines("out.scp"));
        }

        [Theory]
        [InlineData("-combinedSCP", "8440-1234", "512", "cfg.txt", "out.scp")]                    // odd count
        [InlineData("-combinedSCP", "8440-1234", "512", "cfg.txt", "missing.txt", "out.scp")]     // source file missing
        public void CombinedScpWithWrongArgumentsExitsOne(params string[] args)
        {
            Run.InNewFolder();
            // Both cases exit 1: the first passes one argument fewer than the working call, and
            // the second names a source file that doesn't exist.
            Assert.Equal(1, Run.HMIListGenerator(args));
        }

        [Fact]
        public void SettingsconverterPrepWritesScriptFromRulesSidsAndCoder()
        {
            Run.InNewFolder();
            // The using block closes rules.xls before the run, so the program reads a complete
            // file.
            using (var file = File.Create("rules.xls"))
            {
                var book = new HSSFWorkbook();
                ISheet sheet = book.CreateSheet("rules");
                // Row 0 is a header; the rule rows follow with cells set by column index, and the
                // gaps between them are left unset.
                sheet.CreateRow(0).CreateCell(0).SetCellValue("keyword");
                IRow map = sheet.CreateRow(1);
                map.CreateCell(0).SetCellValue("MAP");
                // The MAP row's 100 and 200 reappear as the source and target numbers of the copy
                // line, and 0,5 reappears as its factor 0.5.
                map.CreateCell(7).SetCellValue("100");
                map.CreateCell(15).SetCellValue("200");
                map.CreateCell(19).SetCellValue("0,5");
                IRow set = sheet.CreateRow(2);
                set.CreateCell(0).SetCellValue("SET");
                set.CreateCell(15).SetCellValue("203");
                // Decimal commas in the sheet come out as points: 2,5 becomes "2.5" in the add
                // line for 203.
                set.CreateCell(17).SetCellValue("2,5");
                book.Write(file);
            }
            // The source list SRC_A:SRC_B splits at the colon into one -SOURCE line each, followed
            // by -TARGET and a blank line.
            Assert.Equal(0, Run.HMIListGenerator("-Settingsconverter_prep", "rules.xls", Run.Data("jobsc/old.sid"), Run.Data("jobsc/new.sid"),
                Run.Data("jobsc/coder.txt"), "out.txt", "SRC_A:SRC_B", "TGT_A"));

            // 204 of the new SID has no coder entry, so it is not added; 205 has no DEF line
            Assert.Equal(new[] { "-SOURCE:SRC_A", "-SOURCE:SRC_B", "-TARGET:TGT_A", "",
                "copy: \"Gen\" \"100 Rated voltage\" \"Generator\" \"200 Rated voltage\" 0.5 T_INTEGER",
                "add: \"Generator\" \"203 Device only\" \"2.5\" T_INTEGER",
                "### added commands",
                "add: \"Generator\" \"202 New value\" \"1.5\" T_ANALOG",
                "add: \"Generator\" \"205 Site name\" \"\" T_STRING" }, File.ReadAllLines("out.txt"));
        }

        [Fact]
        public void ReadableParameterlistWritesEveryEntryButTextsAlsoWithoutDds()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-ReadableParameterlist", Run.Data("jobsc/paramcoder.txt"), Run.Data("jobsc/database.xml"), "out.csv"));

            // The row order is not numeric, since 203 comes before 202. The Logman row for 206
            // carries two empty slots where the other rows carry three values or blanks.
            Assert.Equal(new[] { "200, RatedVolt,RW,Para,Short,2,400,0,1000,\"Rated voltage\",1",
                "201, ,RWM,Para,Multi,2,1,0,1,\"\",1",
                // 203 and 202 have no DDS; each has its own width and write level
                "203, ,R,Para,Long,4,,,,\"\",1",
                "202, ,R,Para,Short,0,,,,\"\",1",
                // a Logman DDS without DEF gives no default words
                "206, ,RW,Para,Logman,2,,,\"\",1" }, File.ReadAllLines("out.csv"));
        }

        [Fact]
        public void WriteableParameterlistLeavesOutReadOnlyEntries()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-WriteableParameterlist", Run.Data("jobsc/paramcoder.txt"), Run.Data("jobsc/database.xml"), "out.csv"));

            // Only the read-only rows 203 and 202 drop out; 200, 201 and 206 keep exactly the
            // lines the readable list writes, in the same order.
            Assert.Equal(new[] { "200, RatedVolt,RW,Para,Short,2,400,0,1000,\"Rated voltage\",1",
                "201, ,RWM,Para,Multi,2,1,0,1,\"\",1", "206, ,RW,Para,Logman,2,,,\"\",1" }, File.ReadAllLines("out.csv"));
        }
    }
}
