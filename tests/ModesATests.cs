/*
 * Drives HMIListGenerator modes through Run.HMIListGenerator, each in a fresh folder, with
 * fixtures from the modesA data folder or files written on the spot, and compares the written
 * files line by line. The first group runs each mode once on the shared fixtures. The second group
 * checks rules and error paths, where exit code 1 comes with a printed message and often with the
 * output missing or deleted. Bitmap inputs are built by the Bmp helper rather than stored.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The HMIListGenerator modes -hmi, -databaseMain, -enumerations, -regionnames, -language, -stripExclude,
    /// -bitfielddefs, -enumdefs, -languageResources, -indexnames and -bitmapcreate, run through Program.Main.</summary>
    public class ModesATests
    {
        static string D(string name)
        {
            // Resolves a fixture name inside the shared modesA data folder.
            return Run.Data("modesA/" + name);
        }

        /// <summary>Writes a BMP file with a 40-byte info header, 16 palette entries and the given rows (stored bottom-up).</summary>
        static void Bmp(string path, int width, byte[][] rows, short bits = 4, int compression = 0, string magic = "BM")
        {
            // Bytes per row at four bits per pixel, rounded up to a multiple of four: width 4
            // gives (16+31)/32*4 = 4 and width 260 gives (1040+31)/32*4 = 132; the stride is
            // figured for four bits whatever bits is passed.
            int stride = (width * 4 + 31) / 32 * 4;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(magic.ToCharArray());
                // File header: total size, a reserved zero and the pixel offset 118, which is 14
                // header bytes, 40 info bytes and the 64-byte palette.
                w.Write(14 + 40 + 64 + stride * rows.Length); w.Write(0); w.Write(14 + 40 + 64);
                // Info header: its size, the width, the row count as a positive height, so the
                // first row written is the bottom one, one plane and the bit depth.
                w.Write(40); w.Write(width); w.Write(rows.Length); w.Write((short)1); w.Write(bits);
                // Then the compression code, the pixel data size, two zero resolutions, 16 colours
                // used and zero important ones.
                w.Write(compression); w.Write(stride * rows.Length); w.Write(0); w.Write(0); w.Write(16); w.Write(0);
                // Sixteen palette entries of four zero bytes each.
                w.Write(new byte[64]);
                foreach (byte[] row in rows)
                {
                    // Each row is padded with zeros up to the stride.
                    w.Write(row); w.Write(new byte[stride - row.Length]);
                }
            }
        }

        // ---- one test per mode ----

        [Fact]
        public void HmiWritesLengthAndDataLinesOfFiveWordsWithChecksum()
        {
            Run.InNewFolder();
            // A "~" in the name argument becomes a blank in the written header.
            Assert.Equal(0, Run.HMIListGenerator("-hmi", "My~List", D("hmi.s"), "out.txt"));
            string[] lines = File.ReadAllLines("out.txt");
            Assert.Equal(new[] { "HMIRESOURCE", "My List" }, lines.Take(2));
            // Each data line holds five 16-bit words and a sixth that brings their 16-bit sum to
            // zero: 0x0001+0x0002+0x0010+0xFFFF+0x0000 wraps to 0x0012, and 0x0012+0xFFEE =
            // 0x10000.
            Assert.Equal(new[] { "10", "000100020010FFFF0000FFEE", "00087FFF0000000300047FF2" }, lines.Skip(3));
        }

        [Fact]
        public void DatabaseMainWritesEachIndexWithItsDdsAndEnumLines()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-databaseMain", "Sim~DB", D("coder.txt"), "db.txt"));
            string[] lines = File.ReadAllLines("db.txt");
            Assert.Equal(new[] { "DATABASERESOURCE", "Sim DB" }, lines.Take(2));
            // As in -hmi, each line's last word brings the 16-bit sum of its words to zero, e.g.
            // 0x0302+0x000A+0x0001+0x0002+0x0003 = 0x0312 and 0x0312+0xFCEE = 0x10000.
            Assert.Equal(new[] {
                "4", "8",
                "0302000A000100020003FCEE", "0202000100000005FFFFFFA600000064FDEF",
                "0303000B000200020001FCED", "020300020000000000000000000000010000FDFA", "01000002000200640065FE33",
                "0301000C000301030001FBEC", "02010003000100650064FD32",
                "0300000DFFFF01030001FBF0" }, lines.Skip(3));
        }

        [Fact]
        public void EnumerationsWritesTheKeyOfEachPrefixedLineOrAnEmptyLine()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-enumerations", D("coder.txt"), "en.txt", "INDEX:", "DDSNR"));
            // The empty last line stands for a prefixed line that lacks the DDSNR key.
            Assert.Equal(new[] { "1", "2", "3", "" }, File.ReadAllLines("en.txt"));
        }

        [Fact]
        public void RegionnamesWritesRegionNumbersSizesTableAndConfig()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-regionnames", D("parserdef.xml"), D("regions.txt"), "r.h", "s.h", "t.h", "c.h"));
            // Regions are numbered in the order they appear, and their count follows as
            // kNoOfRegions.
            Assert.Equal(new[] { "#define kRegionMain 0", "#define kRegionInternalConfig1 1", "#define kNoOfRegions 2" }, File.ReadAllLines("r.h"));
            // RegionMain: 5 head words + 10 body words; the commented-out and the mIndex01 lines count nothing.
            Assert.Equal(new[] {
                "#define kFirstEntry_RegionMain 1", "#define kLen_RegionMain 3",
                "#define kFirstEntry_RegionInternalConfig1 1", "#define kLen_RegionInternalConfig1 2" }, File.ReadAllLines("s.h"));
            // Each table row adds one region's length to the sums before it; with only three sums,
            // two zeros fill the group up to five elements.
            Assert.Equal(new[] { "{", "0,", "0 + 3,", "0 + 3 + 2,", "0,0,/* fill up to reach five elements */", "}," }, File.ReadAllLines("t.h"));
            string[] config = File.ReadAllLines("c.h");
            Assert.Equal(10, config.Length);
            Assert.Equal("#define kHmiConfig1    1", config[0]);
            Assert.Equal("#define kHmiConfig2    0", config[1]);
        }

        [Fact]
        public void LanguageWritesATextFilePerLanguageWithItsSeparatorAndTheIndexHeader()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-language", "V1.0", D("db.xml"), "txt", "res", "idx.h"));
            // File names join the prefix argument, "_", the language code, "." and the extension
            // argument.
            string[] de = File.ReadAllLines("txt_00.res");
            string[] us = File.ReadAllLines("txt_US.res");
            Assert.Equal(new[] { "TEXTRESOURCE", "V1.0" }, de.Take(2));
            // The _0.100 dataset gives "," for 00 and "." for US.
            Assert.Equal(new[] { "00", "11", "Betriebsart", "%5,1f", "V", "100", "Automatik", "", "" }, de.Skip(3).Take(9));
            Assert.Equal(new[] { "US", "11", "Operating mode", "%5.1f", "V", "100", "Automatic", "", "" }, us.Skip(3).Take(9));
            // Three header lines, one language line, and four lines for each of the four indices
            // 11, 100, 101 and 12.
            Assert.Equal(3 + 1 + 4 * 4, us.Length);
            // Indices 100 and 101 sit between 11 and 12, so the defines are not sorted by number.
            Assert.Equal(new[] { "/*automatically produced file */", "#define kIdxOpMode 11", "#define kIdxAuto 100",
                "#define kIdxManual 101", "#define kIdxPump 12" }, File.ReadAllLines("idx.h"));
        }

        [Fact]
        public void StripExcludeDropsExcludedLinesOnlyInsideRegions()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-stripExclude", D("strip.txt"), "st.txt", "#region", "#endregion", "//EXCLUDE_BEGIN", "//EXCLUDE_END"));
            // An exclude marker outside any region, like the one after #endregion, is copied
            // through, and lines keep their indentation.
            Assert.Equal(new[] { "top", "  #region", "keep1", "keep2", "#endregion", "//EXCLUDE_BEGIN", "after" }, File.ReadAllLines("st.txt"));
        }

        [Fact]
        public void BitfielddefsWritesPositionLengthAndAlternativesByName()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-bitfielddefs", D("bitfields.txt"), D("db.xml"), "bf.h"));
            Assert.Equal(new[] {
                "", "/***************** HMI_BITFIELD, index=12, name=Pump */",
                "/*  GROUP=OpMode */",
                "#define BF_Pump_OpMode_Pos    0", "#define BF_Pump_OpMode_Len    2",
                "#define BF_Pump_OpMode_Alt_Auto    0", "#define BF_Pump_OpMode_Alt_Manual    1",
                "/*  GROUP=Manual */",
                "#define BF_Pump_Manual_Pos    2", "#define BF_Pump_Manual_Len    1",
                "#define BF_Pump_Manual_Alt_0  0", "#define BF_Pump_Manual_Alt_1  1" }, File.ReadAllLines("bf.h"));
        }

        [Fact]
        public void EnumdefsWritesAlternativesOfEnumIntAndEnumBool()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-enumdefs", D("coder.txt"), D("db.xml"), "en.h"));
            Assert.Equal(new[] {
                "", "/* HMI_ENUM, Integer, index=11, name=OpMode*/",
                "#define EN_OpMode_Alt_Auto    0", "#define EN_OpMode_Alt_Manual    1",
                "", "/* HMI_ENUM, Boolean, index=12, name=Pump*/",
                "#define EN_Pump_Alt_Manual    0", "#define EN_Pump_Alt_Auto    1" }, File.ReadAllLines("en.h"));
        }

        [Fact]
        public void LanguageResourcesWritesTheTextsOfEachListedLanguage()
        {
            Run.InNewFolder();
            // "00:US" lists the languages, 40 is the text length limit, "hidden" names the
            // excluded layout, and the output files follow in language order.
            Assert.Equal(0, Run.HMIListGenerator("-languageResources", "V~1.0", "00:US", "40", "hidden", D("db.xml"), "lr_00.txt", "lr_US.txt"));
            string[] us = File.ReadAllLines("lr_US.txt");
            Assert.Equal(new[] { "TEXTRESOURCE", "V 1.0" }, us.Take(2));
            Assert.Equal(new[] { "US", "11", "Operating mode", "%5.1f", "V", "100", "Automatic", "", "" }, us.Skip(3).Take(9));
            // Unlike -language, this mode writes "." in the format for language 00 as well.
            Assert.Equal(new[] { "00", "11", "Betriebsart", "%5.1f" }, File.ReadAllLines("lr_00.txt").Skip(3).Take(4));
        }

        [Fact]
        public void IndexnamesWritesADefineForEachPositiveIndex()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-indexnames", D("db.xml"), "i.h"));
            Assert.Equal(new[] { "/*automatically produced file */", "#define kIdxOpMode 11", "#define kIdxAuto 100",
                "#define kIdxManual 101", "#define kIdxPump 12" }, File.ReadAllLines("i.h"));
        }

        [Fact]
        public void BitmapcreateWritesRunLengthCodedBitmapsAndTheirIds()
        {
            Run.InNewFolder();
            Directory.CreateDirectory("bmp");
            Bmp("bmp/enter.bmp", 4, new[] { new byte[] { 0x11, 0x11 }, new byte[] { 0x12, 0x34 } });
            // The "#" line is skipped, and none.bmp is never created yet the run succeeds, while a
            // missing bad.bmp in a later test fails it.
            File.WriteAllLines("list.txt", new[] { "# pictures", "kPic_None, none.bmp", "kPic_Enter, enter.bmp" });
            Assert.Equal(0, Run.HMIListGenerator("-bitmapcreate", "V~2", "list.txt", "bmp", "out.res", "out.h"));
            string[] res = File.ReadAllLines("out.res");
            Assert.Equal(new[] { "BITMAPRESOURCE", "V 2" }, res.Take(2));
            // a run of two 0x11 bytes, then the literals 0x12 0x34
            Assert.Equal(new[] { "1", "kPic_Enter", "1", "4", "2", "5", "FF110112340000000000A9" }, res.Skip(3));
            // Ids follow the position in the list, not counting the comment line.
            Assert.Equal(new[] { "#define kPic_None 0", "#define kPic_Enter 1" }, File.ReadAllLines("out.h"));
        }

        // ---- rules and error paths ----

        [Theory]
        [InlineData(".short abc")]
        [InlineData(".word 0X10")]
        public void HmiUnreadableValueAbortsBeforeWritingTheOutput(string bad)
        {
            Run.InNewFolder();
            File.WriteAllLines("in.s", new[] { "_staHMI_List:", ".short 1", bad });
            // This overload also captures what the run printed.
            int rc = Run.HMIListGenerator(out string printed, "-hmi", "L", "in.s", "out.txt");
            // Line numbers in the message count from 1 and the line's text is quoted in angle
            // brackets; "0X10" is rejected while ".word 0x10" is read in the next test.
            Assert.Contains("cannot understand line 3<" + bad + ">", printed);
            Assert.Equal(1, rc);
            Assert.False(File.Exists("out.txt"));
        }

        [Fact]
        public void HmiWritesAShortLastLineFilledUpWithZeroWords()
        {
            Run.InNewFolder();
            File.WriteAllLines("in.s", new[] { "_staHMI_List:", ".short 1", ".short 2", ".short 3", ".short 4", ".short 5", ".word 0x10" });
            Assert.Equal(0, Run.HMIListGenerator("-hmi", "L", "in.s", "out.txt"));
            // Six words fill one line and one word of the next, which is padded with zero words;
            // the checksum rule still holds: 1+2+3+4+5 = 0x000F with 0x000F+0xFFF1 = 0x10000, and
            // 0x0010+0xFFF0 = 0x10000.
            Assert.Equal(new[] { "00010002000300040005FFF1", "00100000000000000000FFF0" }, File.ReadAllLines("out.txt").Skip(3));
        }

        /// <summary>
        /// A repeated IDX(2) is out of order, and for -enumdefs so is a first IDX(0); a DDSNR with
        /// no DDS line and an enum DDS with no enum both abort, with the same messages in both
        /// modes.
        /// </summary>
        [Theory]
        [InlineData("-databaseMain", "INDEX: IDX(2) TYPE(T_BOOLEAN)|INDEX: IDX(2) TYPE(T_BOOLEAN)", "main list data not in ascending order")]
        [InlineData("-databaseMain", "INDEX: IDX(2) TYPE(T_BOOLEAN) DDSNR(7)", "main list linked to a non existing DDS 7")]
        [InlineData("-databaseMain", "DDS: DDSNR(1) DDSTYPE(DDSEnumInt)|INDEX: IDX(2) TYPE(T_ENUM_INTEGER) DDSNR(1)", "DDS linked to a non existing enum")]
        [InlineData("-enumdefs", "INDEX: IDX(0) TYPE(T_BOOLEAN)", "main list data not in ascending order")]
        [InlineData("-enumdefs", "INDEX: IDX(2) TYPE(T_BOOLEAN) DDSNR(7)", "main list linked to a non existing DDS 7")]
        [InlineData("-enumdefs", "DDS: DDSNR(1) DDSTYPE(DDSEnumInt)|INDEX: IDX(2) TYPE(T_ENUM_INTEGER) DDSNR(1)", "DDS linked to a non existing enum")]
        public void CoderFileOrderAndLinkErrorsAbort(string mode, string coder, string message)
        {
            Run.InNewFolder();
            // "|" splits a case into separate coder lines, since each InlineData case passes one
            // string.
            File.WriteAllLines("coder.txt", coder.Split('|'));
            // -enumdefs takes the coder file first and then a database, while -databaseMain takes
            // a name first.
            string[] args = mode == "-enumdefs"
                ? new[] { mode, "coder.txt", D("db.xml"), "out.txt" }
                : new[] { mode, "x", "coder.txt", "out.txt" };
            Assert.Equal(1, Run.HMIListGenerator(out string printed, args));
            Assert.Contains(message + ". -->aborting", printed);
        }

        /// <summary>
        /// The analog case writes values as little-endian IEEE singles: RC_1_5 gives 00 00 C0 3F
        /// (1.5), RCminus_2_5 gives 00 00 20 C0 (-2.5) and 100 gives 00 00 C8 42. Time values write
        /// the first number as two words and the second as one, so 70000,2 gives 0001 1170 0002.
        /// The "\x" escapes are text in the coder file that the tool turns into bytes.
        /// </summary>
        [Theory]
        [InlineData("DDSTYPE(DDSBoolean) DEF(TRUE)", "020000010001FDFE")]
        [InlineData("DDSTYPE(DDSAnalog) DEF(RC_1_5) MIN(RCminus_2_5) MAX(100) SCALING(1.0)", "020400010000C03F000020C00000C8420000803FD47B")]
        [InlineData("DDSTYPE(DDSTime) DEF(1,500) MIN(0,0) MAX(70000,2)", "020500010000000101F4000000000000000111700002EA92")]
        [InlineData("DDSTYPE(DDSString) DEF(\"ab\")", "020600016162000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000009C97")]
        [InlineData("DDSTYPE(DDSLogman) DEF(\"\\x01\\x02\\x03\\x04\\x05\\x06\\x07\\x08\\x09\\x0a\\x0b\\x0c\\x0d\\x0e\")", "020900010102030405060708090A0B0C0D0ECCBE")]
        // A missing DEF gives an empty string or zero bytes, and a short DEF is filled up with zero bytes.
        [InlineData("DDSTYPE(DDSString)", "02060001000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000FDF9")]
        [InlineData("DDSTYPE(DDSAnalogman) DEF(\"\\x01\\x02\\x03\")", "020A00010102030000000000000000000000F9F3")]
        [InlineData("DDSTYPE(DDSLogman)", "020900010000000000000000000000000000FDF6")]
        public void DatabaseMainWritesEachDdsTypeAsItsLoaderLine(string dds, string expected)
        {
            Run.InNewFolder();
            File.WriteAllLines("coder.txt", new[] { "DDS: DDSNR(1) " + dds, "INDEX: IDX(1) TYPE(T_BOOLEAN) LEVELR(0) LEVELW(0) DDSNR(1)" });
            Assert.Equal(0, Run.HMIListGenerator("-databaseMain", "x", "coder.txt", "db.txt"));
            Assert.Equal(expected, File.ReadAllLines("db.txt")[6]);
        }

        [Fact]
        public void RegionnamesClosesTheTableGroupAtFiveEntriesWithoutPadding()
        {
            Run.InNewFolder();
            // Four regions, each a head and an end line, give five table entries: 0 and four
            // running sums.
            File.WriteAllLines("src.txt", Enumerable.Range(1, 4).SelectMany(i => new[] { "mListhead( R" + i + " , 0 )", "mListend( R" + i + " )" }));
            Assert.Equal(0, Run.HMIListGenerator("-regionnames", D("parserdef.xml"), "src.txt", "r.h", "s.h", "t.h", "c.h"));
            // With five entries the group closes with no fill line.
            Assert.Equal(new[] { "{", "0,", "0 + 1,", "0 + 1 + 1,", "0 + 1 + 1 + 1,", "0 + 1 + 1 + 1 + 1,", "}," }, File.ReadAllLines("t.h"));
        }

        [Fact]
        public void RegionnamesTakesTheArgumentTypesOfTheMatchedDefinition()
        {
            Run.InNewFolder();
            // An earlier mListhead without arguments (and so without argument types) does not match the line.
            File.WriteAllText("p.xml", File.ReadAllText(D("parserdef.xml")).Replace("<parserlist>", "<parserlist><element><Command>mListhead</Command>" +
                "<NoOfArguments>0</NoOfArguments><Regionstart>0</Regionstart><Regionend>0</Regionend><Bodystart>0</Bodystart><Argtypes/><SearchPattern/>" +
                "<Exclude/><Indent/><DataFromMacroRulesNo>0</DataFromMacroRulesNo><Flaggroups/><Explanation>x</Explanation></element>"));
            File.WriteAllLines("src.txt", new[] { "mListhead( RegionMain , 0 )", "mListend( RegionMain )" });
            Assert.Equal(0, Run.HMIListGenerator("-regionnames", "p.xml", "src.txt", "r.h", "s.h", "t.h", "c.h"));
            Assert.Equal(new[] { "#define kRegionMain 0", "#define kNoOfRegions 1" }, File.ReadAllLines("r.h"));
        }

        [Fact]
        public void RegionnamesSkipsACommandWithOnlyAnOpeningBracket()
        {
            Run.InNewFolder();
            // An unclosed "mIndex(" is passed over without error and adds no region.
            File.WriteAllLines("src.txt", new[] { "mListhead( RegionMain , 0 )", "mIndex(", "mListend( RegionMain )" });
            Assert.Equal(0, Run.HMIListGenerator("-regionnames", D("parserdef.xml"), "src.txt", "r.h", "s.h", "t.h", "c.h"));
            Assert.Equal(new[] { "#define kRegionMain 0", "#define kNoOfRegions 1" }, File.ReadAllLines("r.h"));
        }

        [Fact]
        public void RegionnamesParserKeepsTheNumberOfAnIndexArgument()
        {
            HMIListGenerator.Parser.init(D("parserdef.xml"));
            // The argument keeps both its number and its name, joined by ":".
            Assert.Equal("3:kIdxA", HMIListGenerator.Parser.Parse("mIndex( 3:kIdxA , 0 )").ArgumentsForListview(0));
        }

        [Fact]
        public void LanguageResourcesWarnsOfLongTextsExceptForLanguage00AndExcludedLayouts()
        {
            Run.InNewFolder();
            // A limit of 6 allows texts of up to 5 bytes, and "hidden:calib" lists two excluded
            // layouts.
            int rc = Run.HMIListGenerator(out string printed, "-languageResources", "V", "00:US", "6", "hidden:calib", D("db.xml"), "lr_00.txt", "lr_US.txt");
            Assert.Equal(0, rc);
            // Language 00 is never checked, so only US texts warn; the printed output is split on
            // '\n' and trimmed to drop '\r'.
            Assert.Equal(new[] {
                "WARNING: Index 11, <US> : Text has 14 bytes, longer than allowed 6-1",
                "WARNING: Index 101, <US> : Text has 6 bytes, longer than allowed 6-1" },
                printed.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("WARNING")));
        }

        [Fact]
        public void LanguageResourcesNeedsOneFilePerLanguage()
        {
            Run.InNewFolder();
            // Two languages with only one output file make the arguments inconsistent, and no file
            // is written.
            int rc = Run.HMIListGenerator(out string printed, "-languageResources", "V", "00:US", "40", "x", D("db.xml"), "lr_00.txt");
            Assert.Equal(1, rc);
            Assert.Contains("ERROR: -languageResources : parameters inconsistent", printed);
            Assert.False(File.Exists("lr_00.txt"));
        }

        [Fact]
        public void IndexnamesRejectsInvalidXml()
        {
            Run.InNewFolder();
            // The dataset and mainlist elements are never closed.
            File.WriteAllText("db.xml", "<mainlist><dataset>");
            int rc = Run.HMIListGenerator(out string printed, "-indexnames", "db.xml", "i.h");
            Assert.Contains("Invalid xml file  -->aborted", printed);
            Assert.False(File.Exists("i.h"));
            Assert.Equal(1, rc);
        }

        [Fact]
        public void BitfielddefsFailsOnAFieldBeforeAnyBitfield()
        {
            Run.InNewFolder();
            // A FIELD line needs a BITFIELD line before it; here there is none, so the run fails.
            File.WriteAllLines("bf.txt", new[] { "FIELD: NOOFBITS(1) BITPOS(0) GROUP(\"#: 11\") REP(0)" });
            Assert.Equal(1, Run.HMIListGenerator("-bitfielddefs", "bf.txt", D("db.xml"), "bf.h"));
        }

        [Fact]
        public void BitmapcreateCutsRunsAt128Bytes()
        {
            Run.InNewFolder();
            Directory.CreateDirectory("bmp");
            // 260 pixels at four bits make one row of 130 bytes of 0x77, padded to 132.
            Bmp("bmp/long.bmp", 260, new[] { Enumerable.Repeat((byte)0x77, 130).ToArray() });
            File.WriteAllLines("list.txt", new[] { "kPic_None, none.bmp", "kPic_Long, long.bmp" });
            // A run's count byte is 257 minus its length: 0x81 for 128 and 0xFF for 2, as for the
            // two 0x11 bytes in the first bitmap test.
            Assert.Equal(0, Run.HMIListGenerator("-bitmapcreate", "V", "list.txt", "bmp", "out.res", "out.h"));
            // 128 + 2 bytes of 0x77
            Assert.Equal(new[] { "4", "8177FF7700000000000092" }, File.ReadAllLines("out.res").Skip(8));
        }

        [Theory]
        [InlineData("BM", 8, 0)]
        [InlineData("BM", 4, 2)]
        [InlineData("XX", 4, 0)]
        [InlineData("", 0, 0)]
        public void BitmapcreateDeletesBothOutputsOnABitmapItCannotRead(string magic, short bits, int compression)
        {
            Run.InNewFolder();
            Directory.CreateDirectory("bmp");
            if (magic != "")
            {
                // Eight bits, compression 2 and the magic XX each make one unreadable file; an
                // empty magic writes no file at all.
                Bmp("bmp/bad.bmp", 2, new[] { new byte[] { 0x12 } }, bits, compression, magic);
            }
            File.WriteAllLines("list.txt", new[] { "kPic_None, none.bmp", "kPic_Bad, bad.bmp" });
            // One unreadable picture fails the whole run and removes both outputs.
            Assert.Equal(1, Run.HMIListGenerator("-bitmapcreate", "V", "list.txt", "bmp", "out.res", "out.h"));
            Assert.False(File.Exists("out.res"));
            Assert.False(File.Exists("out.h"));
        }
    }
}
