/*
 * Runs the GAP XML modes through Run.HMIListGenerator, then checks their exit codes and compares
 * the written files line by line after trimming. Each test that touches files first calls
 * Run.InNewFolder and then uses bare file names for its outputs. The two ToGAP tests compare each
 * output against EnumBlock followed by the PT_DB block's expected body, so each check also
 * requires the HMI_ENUM_DB block to come through unchanged. The last test needs no files: it
 * builds a point block object directly and parses its text as XML.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The GAP XML modes: namespace and flag lists from and to the XML, and the manager variants from a master.
    /// gap.xml has an HMI_ENUM_DB block without namespaces, without an OutputField and without a CSV row before
    /// the HMI_PT_DB block, so each job also shows that the first block does not spill into the second.
    /// </summary>
    public class GAPXMLTests
    {
        /// <summary>
        /// Trims every line so the comparisons ignore the writer's indentation; as a result, spaces
        /// at the ends of a line can't be checked.
        /// </summary>
        static string[] Lines(string file)
        {
            return File.ReadAllLines(file).Select(l => l.Trim()).ToArray();
        }

        /// <summary>
        /// The expected opening of both ToGAP outputs: the sheet tag, the enum block exactly as
        /// read, and the start tag of the PT_DB block, whose body each test appends with Concat.
        /// </summary>
        static readonly string[] EnumBlock = {
            "<Sheet>", "<Block Category=\"ENUM_DB\" Blockname=\"NO_201\" Type=\"HMI_ENUM_DB\">",
            "<InputField Name=\"VAR\" Value=\"idle\" />", "</Block>",
            "<Block Category=\"PT_DB\" Blockname=\"NO_200\" Type=\"HMI_PT_DB\">" };

        [Fact]
        public void NamespaceListFromGAPWritesOneRowPerBlockWithNamespaces()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-NamespaceListFromGAP", Run.Data("loc/gap.xml"), Run.Data("loc/database.xml"), "ns.csv"));
            string[] lines = Lines("ns.csv");
            // The file holds a header and one row: NO_201 gets no row because its block carries no
            // namespaces, while NO_200 does.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("category; Name; Type; Repeats; nmsp1;", lines[0]);
            // Repeats is 1, and NO_201 fills the first namespace column while the rest stay empty;
            // the FlagsListToGAP output shows the PT_DB block read from gap.xml with one NMSPACE_
            // field and RepeatCount 1.
            Assert.Equal("PT_DB;NO_200;HMI_PT_DB;1;NO_201;;;;;;;;;;Breaker &<BR>mains;Idle;;;;;;;;;", lines[1]);
        }

        [Fact]
        public void NamespaceListToGAPReplacesTheListedBlocksNamespaces()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-NamespaceListToGAP", Run.Data("loc/gap.xml"), Run.Data("loc/namespaces.csv"), "out.xml"));
            // The listed row yields two namespaces, NO_201 and NO_200, so RepeatCount becomes 2
            // and two NMSPACE_ fields numbered 1 and 2 take the place of the single one. Each
            // written field gets a quoted value, Hide and RepeatLevel 1, none of which the field
            // kept by FlagsListToGAP has. FLAG_W stays FALSE, so this mode leaves flags alone.
            Assert.Equal(EnumBlock.Concat(new[] {
                "<RepeatGroup Name=\"RPTnmspace\" RepeatCount=\"2\" />",
                "<InputField Name=\"VAR\" Value=\"breaker\" />",
                "<InputField Name=\"NMSPACE_\" Value=\"&quot;NO_201&quot;\">", "<Hide />", "<RepeatLevel>1</RepeatLevel>", "<RepeatNumber1>1</RepeatNumber1>", "</InputField>",
                "<InputField Name=\"NMSPACE_\" Value=\"&quot;NO_200&quot;\">", "<Hide />", "<RepeatLevel>1</RepeatLevel>", "<RepeatNumber1>2</RepeatNumber1>", "</InputField>",
                "<InputField Name=\"FLAG_W\" Value=\"FALSE\">", "</InputField>",
                "<OutputField Name=\"OUT\" />", "</Block>", "</Sheet>" }), Lines("out.xml"));
        }

        [Fact]
        public void FlagsListFromGAPWritesEachBlocksFlags()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-FlagsListFromGAP", Run.Data("loc/gap.xml"), Run.Data("loc/database.xml"), "flags.csv"));
            // The header has no trailing separator, but each data row ends with one. NO_201 gets R
            // and W set even though its block, as EnumBlock shows, holds no FLAG_ field.
            Assert.Equal(new[] {
                "category; Name; Type; Descript; R ; W ; MAP ; EDS ; COSPH",
                "ENUM_DB;NO_201;HMI_ENUM_DB;Idle;1;1;0;0;0;",
                "PT_DB;NO_200;HMI_PT_DB;Breaker &<BR>mains;1;0;0;0;0;" }, Lines("flags.csv"));
        }

        [Fact]
        public void FlagsListToGAPSwitchesAndInsertsFlagsOfTheirOwnBlock()
        {
            Run.InNewFolder();
            // NO_201 asks for MAP but has no OutputField to insert it before; NO_200 switches W and gets EDS and COSPH.
            Assert.Equal(0, Run.HMIListGenerator("-FlagsListToGAP", Run.Data("loc/gap.xml"), Run.Data("loc/flags.csv"), "out.xml"));
            // The NMSPACE_ field is kept as read, without Hide or RepeatLevel. FLAG_W flips from
            // FALSE to TRUE in place, and the inserted FLAG_EDS and FLAG_COSPH follow it, each
            // with Hide, directly before OutputField.
            Assert.Equal(EnumBlock.Concat(new[] {
                "<RepeatGroup Name=\"RPTnmspace\" RepeatCount=\"1\" />",
                "<InputField Name=\"VAR\" Value=\"breaker\" />",
                "<InputField Name=\"NMSPACE_\" Value=\"&quot;NO_201&quot;\">", "<RepeatNumber1>1</RepeatNumber1>", "</InputField>",
                "<InputField Name=\"FLAG_W\" Value=\"TRUE\">", "</InputField>",
                "<InputField Name=\"FLAG_EDS\" Value=\"TRUE\">", "<Hide />", "</InputField>",
                "<InputField Name=\"FLAG_COSPH\" Value=\"TRUE\">", "<Hide />", "</InputField>",
                "<OutputField Name=\"OUT\" />", "</Block>", "</Sheet>" }), Lines("out.xml"));
        }

        [Fact]
        public void ListToGAPModesFailOnARowWithTooFewFields()
        {
            Run.InNewFolder();
            // After the header line, the only data row has four fields, and both modes reject it
            // with exit code 1.
            File.WriteAllText("short.csv", "header\nPT_DB;NO_200;HMI_PT_DB;1\n");
            Assert.Equal(1, Run.HMIListGenerator("-NamespaceListToGAP", Run.Data("loc/gap.xml"), "short.csv", "ns.xml"));
            Assert.Equal(1, Run.HMIListGenerator("-FlagsListToGAP", Run.Data("loc/gap.xml"), "short.csv", "flags.xml"));
        }

        /// <summary>A version file: header, then 99 x 99 rows; column 1 keeps only pair (1,1), column 2 keeps all.</summary>
        static void VersionFile(string file, int rows)
        {
            // Each row is i;j;V1;V2 in i-major order, so pair (1,1) gives 1;1;*;* and pair (1,2)
            // gives 1;2;;*. Take(rows + 1) keeps the header plus the first rows pairs: 99 * 99 =
            // 9801 is the whole table, and 50 stops at pair (1,50).
            List<string> lines = new List<string> { "i;j;V1;V2" };
            for (int i = 1; i < 100; i++)
                for (int j = 1; j < 100; j++)
                    lines.Add(i + ";" + j + ";" + (i == 1 && j == 1 ? "*" : "") + ";*");
            File.WriteAllLines(file, lines.Take(rows + 1));
        }

        [Theory]
        [InlineData("-AM_fromMaster", "<InputField Name=\"A_M_\" Value=\"\">", "<InputField Name=\"IN_\" Value=\"9\">")]
        [InlineData("-LM_fromMaster", "<InputField Name=\"A_M_\" Value=\"7\">", "<InputField Name=\"IN_\" Value=\"\">")]
        public void FromMasterBlanksTheManagersFieldsOfPairsNotInTheVersion(string mode, string am, string lm)
        {
            Run.InNewFolder();
            VersionFile("version.csv", 99 * 99);
            // The arguments are mode, master, result file, version file and column, with the
            // result placed before the version. Column 1 marks only pair (1,1).
            Assert.Equal(0, Run.HMIListGenerator(mode, Run.Data("loc/master.xml"), "result.xml", "version.csv", "1"));
            string[] lines = Lines("result.xml");
            // Both modes keep the master's 14 lines and leave ID_ untouched. -AM_fromMaster
            // empties A_M_ and keeps IN_ as 9, while -LM_fromMaster empties IN_ and keeps A_M_ as
            // 7.
            Assert.Equal(14, lines.Length);
            Assert.Equal(am, lines[1]);
            Assert.Equal("<InputField Name=\"ID_\" Value=\"5\">", lines[5]);
            Assert.Equal(lm, lines[9]);
        }

        [Theory]
        [InlineData("0", 99 * 99, 0)]
        [InlineData("1", 50, 1)]
        public void FromMasterWritesNoResultWithoutAColumnOrAFullVersionFile(string column, int rows, int exitCode)
        {
            Run.InNewFolder();
            VersionFile("version.csv", rows);
            // Column 0 with the full file still exits 0 but writes nothing, and column 1 with only
            // 50 rows exits 1. In both cases result.xml must stay absent.
            Assert.Equal(exitCode, Run.HMIListGenerator("-AM_fromMaster", Run.Data("loc/master.xml"), "result.xml", "version.csv", column));
            Assert.False(File.Exists("result.xml"));
        }

        /// <summary>A point block of a module (no mode writes modules) escapes its group and namespaces.</summary>
        [Fact]
        public void ModulePointBlockEscapesGroupAndNamespaces()
        {
            var point = new HMIListGenerator.GAP_HMI_PT_DB(7, "", "", "Pump", "HMI_PT_DB", 0, 0, 0, 2, false, false, 1,
                new List<int>(), new List<string> { "A<B" }, "P&M", true, "", "", "", "1", "");
            // XElement.Parse throws on a raw & or < inside an attribute, so a successful parse
            // plus the decoded values below shows that asString escaped both.
            XElement block = XElement.Parse(point.asString());
            Assert.Equal("P&M", (string)block.Attribute("Category"));
            // The namespace value comes out quoted and prefixed with "#: ", unlike the plain
            // quoted names in the ToGAP outputs.
            Assert.Equal("\"#: A<B\"", (string)block.Elements("InputField").Single(f => (string)f.Attribute("Name") == "NMSPACE_").Attribute("Value"));
        }
    }
}
