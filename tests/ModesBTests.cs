/*
 * Runs the HMIListGenerator program's Main through Run, with arguments given as a command line
 * gives them, and checks its exit code: 0 for success, 1 for an unknown mode, a failed check or an
 * exception. Each test first makes a new temporary folder the current one, so output names such as
 * "out.c" land there. Inputs come from tests/data/modesB through Data, or are written by the test
 * itself. Checks read the written files back line by line, or read the console text that Run
 * captures.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// HMIListGenerator's argument forms, its answer to an unknown mode, and the modes -internal, -AnalogSource,
    /// -AnalogManagerList, -analogmanager, -VandV_Managerlists, -namespacelist, -HMICheckHistory,
    /// -HMIcheck, -DB_SummaryAnalysis, -checkXML, -FindUnusedIndices and -extractDefines.
    /// </summary>
    public class ModesBTests
    {
        /// <summary>
        /// Resolves a name under the modesB data folder, which sits beside the test binaries, so
        /// the path stays valid after InNewFolder changes the current folder.
        /// </summary>
        static string Data(string name)
        {
            return Run.Data("modesB/" + name);
        }

        [Fact]
        public void InternalDoesNothingAndSucceeds()
        {
            // Must come before any relative file name is used, because it changes the process-wide
            // current folder; without it, outputs would land in the folder of the test that ran
            // before.
            Run.InNewFolder();
            string printed;
            // Trim drops the line break that ends the printed text.
            Assert.Equal(0, Run.HMIListGenerator(out printed, "-internal"));
            Assert.Equal("done", printed.Trim());
        }

        [Fact]
        public void UnknownModeIsAbortedWithExitCode1()
        {
            Run.InNewFolder();
            string printed;
            // Mode names are matched case-sensitively.
            Assert.Equal(1, Run.HMIListGenerator(out printed, "-hmicheck", "a", "b"));
            // The argument is echoed exactly as given, inside angle brackets, with two blanks
            // before the arrow; the trailing "a" and "b" make this a well-formed -HMIcheck call
            // apart from the case of the name.
            Assert.Equal("unknown mode <-hmicheck>  -->aborted", printed.Trim());
        }

        [Fact]
        public void AnExceptionEndsWithExitCode1()
        {
            Run.InNewFolder();
            string printed;
            // No arguments at all: Main catches the failure itself and returns 1, since an
            // exception escaping Main would leave Invoke throwing instead of returning.
            Assert.Equal(1, Run.HMIListGenerator(out printed));
            // Only the start is fixed; the rest is the exception's own text.
            Assert.StartsWith("Exception", printed);
        }

        [Fact]
        public void HMICheckHistoryFromAtFileWritesPathHistories()
        {
            Run.InNewFolder();
            // One argument per line of the @file, each trimmed; the first line is the mode.
            File.WriteAllLines("resp.txt", new[] { "-HMICheckHistory", "  " + Data("panel.c") + "  ", "out.c", "0,0,0,0,0,kIdxMain,RegionMain" });
            // The @file form gives the mode, the screen file, the output file and one history
            // spec; the surrounding blanks of the second line are dropped, so the data path still
            // opens.
            Assert.Equal(0, Run.HMIListGenerator("@resp.txt"));
            string[] lines = File.ReadAllLines("out.c");
            Assert.Equal(11, lines.Length);
            Assert.Equal("mHistory( 0 , 0 , 0 , 0 ) // path history", lines[1]);
            Assert.Equal("mHistory( 0 , 0 , 0 , kIdxMain ) // path history", lines[5]);
            Assert.Equal("mHistory( 0 , 0 , kIdxA , kIdxMain ) // path history", lines[9]);
            Assert.Equal("mListend( RegionB )", lines[10]);
        }

        [Fact]
        public void HMICheckHistoryNeedsSpecsOfSevenFields()
        {
            Run.InNewFolder();
            // An empty screen file means only the argument check can make the run fail.
            File.WriteAllText("panel.c", "");
            // No history spec at all gives exit code 1.
            Assert.Equal(1, Run.HMIListGenerator("-HMICheckHistory", "panel.c", "out.c"));
            // A blank line of an @file stays an argument, and as a spec it is malformed.
            File.WriteAllLines("resp.txt", new[] { "-HMICheckHistory", "panel.c", "out.c", "0,0,0,0,0,kIdxMain,RegionMain", "" });
            Assert.Equal(1, Run.HMIListGenerator("@resp.txt"));
            // Neither failed call created the output, so the arguments are checked before out.c is
            // opened.
            Assert.False(File.Exists("out.c"));
        }

        [Fact]
        public void HMICheckHistoryDoesNotFollowALinkBackOnThePath()
        {
            Run.InNewFolder();
            // Loaded screens stay for the whole process, so these names differ from panel.c's.
            File.WriteAllLines("loop.c", new[] {
                "mListhead( RegionLoopA , kRegion_Normal , kSource_X , kIdxLoopA )", "mHistory( 0 , 0 , 0 , 0 )", "mLink( kIdxLoopB , kRegionLoopB )",
                "mListhead( RegionLoopB , kRegion_Normal , kSource_X , kIdxLoopB )", "mHistory( 0 , 0 , 0 , 0 )", "mLink( kIdxLoopA , kRegionLoopA )" });
            // Two screens link to each other, so following links without a stop would never end.
            Assert.Equal(0, Run.HMIListGenerator("-HMICheckHistory", "loop.c", "out.c", "0,0,0,0,0,kIdxLoopA,RegionLoopA"));
            string[] lines = File.ReadAllLines("out.c");
            // The start screen keeps the start spec's zeros, although LoopB links back to it.
            Assert.Equal("mHistory( 0 , 0 , 0 , 0 ) // path history", lines[1]);
            // LoopB, reached from LoopA, carries kIdxLoopA; the run ended with exit code 0.
            Assert.Equal("mHistory( 0 , 0 , 0 , kIdxLoopA ) // path history", lines[4]);
        }

        [Fact]
        public void AnalogManagerListFromAtModeListfileWritesTermValues()
        {
            Run.InNewFolder();
            // "@mode listfile": the mode follows the "@", the list file's non-blank lines follow it.
            File.WriteAllLines("list.txt", new[] { Data("points.h"), "", "  out.txt", "LOGLI:", "GRP" });
            Assert.Equal(0, Run.HMIListGenerator("@-AnalogManagerList", "list.txt"));
            // The blank line of the list file was skipped and "  out.txt" was trimmed, unlike the
            // blank line of an @file in the test above.
            Assert.Equal(new[] { "3.07" }, File.ReadAllLines("out.txt"));
        }

        [Fact]
        public void AnalogSourceWritesOneSourcePerIndexLine()
        {
            Run.InNewFolder();
            // Arguments are the points header, the database, the key "INDEX:" and the output file.
            Assert.Equal(0, Run.HMIListGenerator("-AnalogSource", Data("points.h"), Data("db.xml"), "INDEX:", "out.txt"));
            // Three header lines come first, then the count of sources, then one mAMsource line
            // per index line; here the count 2 matches the two lines after it.
            Assert.Equal(new[] { "DATABASERESOURCE", "holds content of AM sources", "2", "mAMsource( kIdxPump , 0 )", "mAMsource( kIdxAM1 , 0 )" },
                File.ReadAllLines("out.txt"));
        }

        [Fact]
        public void AnalogmanagerLinksAnalogManagersAndAppendsTheirLists()
        {
            Run.InNewFolder();
            // Arguments are the points header, the screen source, the database and the output
            // file.
            Assert.Equal(0, Run.HMIListGenerator("-analogmanager", Data("points.h"), Data("sim.c"), Data("db.xml"), "out.c"));
            string[] lines = File.ReadAllLines("out.c");
            // AM1 is a T_ANALOGMAN point, so its mIndex line became a link to a new region, named
            // from "Analogman" and the point name.
            Assert.Equal("mLink( kIdxAM1 , kRegionAnalogmanAM1 )", lines[2]);
            // Pump is no T_ANALOGMAN point, so its line stays.
            Assert.Equal("mIndex( kIdxPump , 0 )", lines[3]);
            // The appended screen's head marks it as an analog region with an added path, taken
            // from bus device 1 and indexed by the manager itself.
            Assert.Equal("mListhead( RegionAnalogmanAM1 , kRegion_Analog | kRegion_AddPath , kSource_BusDevice1 , kIdxAM1 )", lines[6]);
            Assert.Equal("mHistory( kIdxPump , 0 , 0 , 0 )", lines[7]);
            // The screen's escape button leads back to kRegionMain.
            Assert.Equal("mButton05( kPic_Escape , 0 , kRegionMain , kHMI_ButEsc )", lines[12]);
            // Each appended list ends with its own mListend.
            Assert.Equal("mListend( RegionAnalogmanAM1 )", lines.Last());
        }

        [Fact]
        public void AnalogmanagerLinksAnMIndexLineWithATrailingComment()
        {
            Run.InNewFolder();
            File.WriteAllLines("sim.c", new[] { "mListhead( RegionMain , kRegion_Normal , kSource_X , kIdxPump )", "mIndex( kIdxAM1 , 0 ) // manager 1" });
            Assert.Equal(0, Run.HMIListGenerator("-analogmanager", Data("points.h"), "sim.c", Data("db.xml"), "out.c"));
            // The trailing "// manager 1" does not stop the match, and it is not carried into the
            // mLink line.
            Assert.Equal("mLink( kIdxAM1 , kRegionAnalogmanAM1 )", File.ReadAllLines("out.c")[1]);
        }

        [Fact]
        public void VandVManagerlistsMatchOldEntriesToNewOnes()
        {
            Run.InNewFolder();
            // Arguments are the two old lists, the database and the points header, then one CSV
            // output for logic managers and one for analog managers.
            Assert.Equal(0, Run.HMIListGenerator("-VandV_Managerlists", Data("loglist.txt"), Data("analoglist.txt"), Data("db.xml"), Data("points.h"), "log.csv", "analog.csv"));
            // A row joins an old entry's fields with the matching new entry's fields, with the
            // description quoted and every field followed by ';'.
            Assert.Equal("12;LgaLogic1;3;\"Logic one\";307;Logic1;3;", File.ReadAllLines("log.csv").Last());
            Assert.Equal("5;AM1;2;\"Analog one\";102;AM1;2;", File.ReadAllLines("analog.csv").Last());
        }

        [Fact]
        public void NamespacelistWritesTheNamespaceTexts()
        {
            Run.InNewFolder();
            // 44 is taken as the character code of ','; "<" and ">" are used as they are.
            Assert.Equal(0, Run.HMIListGenerator("-namespacelist", Data("points.h"), Data("db.xml"), "out.txt", "44", "<", ">", "US"));
            // Each entry becomes one line, with fields joined by the separator and the text
            // wrapped in the given start and end strings.
            Assert.Equal(new[] { "1,1,<Analog manager 1>" }, File.ReadAllLines("out.txt"));
        }

        [Fact]
        public void HMIcheckReportsDoubleIndicesAndLinks()
        {
            Run.InNewFolder();
            // Every test runs when no test names follow the report file.
            Assert.Equal(0, Run.HMIListGenerator("-HMIcheck", Data("twice.c"), "report.txt"));
            // Each test's findings follow its quoted title, and each finding names both regions
            // and lines of the doubled item; a blank line separates one test from the next.
            Assert.Equal(new[] {
                "TEST \"doubleindex\":",
                "index kIdxX in region RegionA, line 2 and region RegionB, line 6",
                "",
                "TEST \"linkcheck\":",
                "link kRegionY in region RegionA, line 3 and region RegionB, line 8" },
                File.ReadAllLines("report.txt"));
        }

        [Fact]
        public void HMIcheckRunsOnlyTheNamedTests()
        {
            Run.InNewFolder();
            // Trailing arguments name the tests to run; only linkcheck runs here.
            Assert.Equal(0, Run.HMIListGenerator("-HMIcheck", Data("twice.c"), "report.txt", "linkcheck"));
            Assert.Equal("TEST \"linkcheck\":", File.ReadAllLines("report.txt")[1]);
            // Three lines in all, the title being the second of them.
            Assert.Equal(3, File.ReadAllLines("report.txt").Length);
        }

        [Fact]
        public void DBSummaryAnalysisTablesEachIndexBySource()
        {
            Run.InNewFolder();
            // The control file gives one "label|file" per database; the line starting with "#" is
            // not taken as a database.
            File.WriteAllLines("control.txt", new[] { "# label|file", "DB1|" + Data("db.xml"), "DB2|" + Data("db2.xml") });
            Assert.Equal(0, Run.HMIListGenerator("-DB_SummaryAnalysis", Data("free.csv"), "control.txt", "out.csv"));
            string[] lines = File.ReadAllLines("out.csv");
            // The first row holds two empty cells, then the path of the free-index list and of
            // each database in control-file order.
            Assert.Equal(";;" + Data("free.csv") + ";" + Data("db.xml") + ";" + Data("db2.xml") + ";", lines[0]);
            // The second row is the header: one column per database label, framed by the
            // free-index list column and an Others column.
            Assert.Equal("Index;Name;Freeindexlist;DB1;DB2;Others;", lines[1]);
            // Differing names for index 1 across the sources are flagged in the Name cell with
            // both names in angle brackets.
            Assert.Equal("1;!!! (<Pump2> != <Pump>;1;1;1;", lines[2]);
            // Index 2 has no name in the free-index list, so it counts as free there.
            Assert.Equal("2;AM1;;1;;", lines[3]);
            // Index 4 appears in no source, so each of its cells is empty.
            Assert.Equal("4;;;;;", lines[5]);
            // Two header rows, then one row for each index from 1 to 49999, whether it is used or
            // not.
            Assert.Equal(2 + 49999, lines.Length);
        }

        [Fact]
        public void DBSummaryAnalysisTakesADashForNoFreeIndexList()
        {
            Run.InNewFolder();
            File.WriteAllLines("control.txt", new[] { "DB1|" + Data("db.xml") });
            // A "-" in place of the free-index list drops its column.
            Assert.Equal(0, Run.HMIListGenerator("-DB_SummaryAnalysis", "-", "control.txt", "out.csv"));
            string[] lines = File.ReadAllLines("out.csv");
            // Here the control file has only one database line, which gives the DB1 column.
            Assert.Equal("Index;Name;DB1;Others;", lines[1]);
            // With one database there is nothing to compare, so the name is written plainly.
            Assert.Equal("1;Pump;1;", lines[2]);
        }

        [Fact]
        public void CheckXMLPassesACleanDatabase()
        {
            Run.InNewFolder();
            // The checks to run are joined by ':'; a database that passes them all gives an empty
            // report and exit code 0.
            Assert.Equal(0, Run.HMIListGenerator("-checkXML", Data("db.xml"), "report.txt", "numberformat:maxindex:sequence:doublename:doubledescript"));
            Assert.Equal("", File.ReadAllText("report.txt"));
        }

        [Fact]
        public void CheckXMLReportsEachFailedCheck()
        {
            Run.InNewFolder();
            // Any failed check gives exit code 1, with one report line per wrong dataset.
            Assert.Equal(1, Run.HMIListGenerator("-checkXML", Data("bad.xml"), "report.txt", "numberformat:maxindex:sequence:doublename:doubledescript"));
            Assert.Equal(new[] {
                "wrong index 5x: Not of numeric format",
                "wrong index _5.1: Not of format '_xxxx.xxx'",
                "wrong index 70000: index too high (>65535)",
                "wrong index 4: value smaller or same as predecessor",
                "wrong index 6: descript_US already there",
                "wrong index 7: name\"A\" already there" },
                File.ReadAllLines("report.txt"));
        }

        [Fact]
        public void FindUnusedIndicesMarksWhereEachIndexIsUsed()
        {
            Run.InNewFolder();
            // Arguments are the HMI source, the database, the points header, the text list and the
            // output CSV.
            Assert.Equal(0, Run.HMIListGenerator("-FindUnusedIndices", Data("hmi.c"), Data("db.xml"), Data("points.h"), Data("texts.txt"), "out.csv"));
            // Each status marks with '+' or '-' whether the index is used in the HMI, in GAP and
            // in TKT; each row is followed by the index and its name.
            Assert.Equal(new[] { "Status ; Index ; name", "'+HMI+GAP+TKT ; 1 ; Pump", "'+HMI+GAP+TKT ; 2 ; AM1", "'+HMI-GAP-TKT ; 3 ; LgaLogic1" },
                File.ReadAllLines("out.csv"));
            // Texts from the list that were not found go to a second file, named after the output
            // with ".TextsNotFound.txt" added.
            Assert.Equal(new[] { "not there" }, File.ReadAllLines("out.csv.TextsNotFound.txt"));
        }

        [Fact]
        public void FindUnusedIndicesCountsTheAlternativesOfUsedEnums()
        {
            Run.InNewFolder();
            // Code uses only Pump, an enum boolean whose DDS names AM1, an enum integer whose ENUM names LgaLogic1.
            Assert.Equal(0, Run.HMIListGenerator("-FindUnusedIndices", Data("hmi.c"), Data("db.xml"), Data("enums.h"), Data("texts.txt"), "out.csv"));
            // The result equals the one from points.h, because the enum alternatives of a used
            // index count as used too.
            Assert.Equal(new[] { "Status ; Index ; name", "'+HMI+GAP+TKT ; 1 ; Pump", "'+HMI+GAP+TKT ; 2 ; AM1", "'+HMI-GAP-TKT ; 3 ; LgaLogic1" },
                File.ReadAllLines("out.csv"));
        }

        [Fact]
        public void ExtractDefinesKeepsTheDefinesOfTheChosenBranches()
        {
            Run.InNewFolder();
            // An empty first argument sets no names before the header is read.
            Assert.Equal(0, Run.HMIListGenerator("-extractDefines", "", Data("defs.h"), "out.h"));
            // Only #define lines of the taken branches are written; directives and untaken
            // branches are left out.
            Assert.Equal(new[] { "#define BAR 2", "#define R4 bar_is_2" }, File.ReadAllLines("out.h"));
        }

        [Fact]
        public void ExtractDefinesEvaluatesAndBeforeOr()
        {
            Run.InNewFolder();
            // With && binding tighter, 1 || (1 && 0) is 1 and the first branch is taken; read left
            // to right, (1 || 1) && 0 would be 0 and give "no".
            File.WriteAllLines("p.h", new[] { "#if 1 || 1 && 0", "#define R yes", "#else", "#define R no", "#endif" });
            Assert.Equal(0, Run.HMIListGenerator("-extractDefines", "", "p.h", "out.h"));
            Assert.Equal(new[] { "#define R yes" }, File.ReadAllLines("out.h"));
        }

        [Fact]
        public void ExtractDefinesIfdefAndIfndefTestTheNameItself()
        {
            Run.InNewFolder();
            // "PRE:3" sets PRE to 3 before defs.h is read, and that define is written first.
            Assert.Equal(0, Run.HMIListGenerator("-extractDefines", "PRE:3", Data("ifdef.h"), "out.h"));
            // TrimEnd, because a define without a value such as EMPTY may end in blanks.
            Assert.Equal(new[] { "#define PRE 3", "#define FOO 1", "#define EMPTY", "#define A yes", "#define C yes", "#define D yes" },
                File.ReadAllLines("out.h").Select(l => l.TrimEnd()));
        }
    }
}
