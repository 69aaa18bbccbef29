/*
 * Runs the HMIListGenerator modes that read the old XML database through Main, mostly on the
 * shared old.xml and defs.h, and compares the written files with exact text fragments. Read turns
 * CRLF into LF first, so the expected strings can use "\n" whatever line endings the writer used.
 * Section cuts one dataset out of the old XML, so the preprocessing test can build its expected
 * text from the input itself. A theory covers each permit rule of -OldXML_Prepro on a one-dataset
 * file, and make_HMI_CSV, which has no mode, is called directly.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>The old-XML modes of 001, run through Program.Main on tests/data/modesF/old.xml and defs.h.</summary>
    public class ModesFTests
    {
        /// <summary>
        /// Built once for the class, from the binaries' folder, so the paths stay valid after
        /// InNewFolder changes the current folder.
        /// </summary>
        static readonly string OldXml = Run.Data("modesF/old.xml");
        static readonly string Defines = Run.Data("modesF/defs.h");

        /// <summary>The file's text with CRLF turned into LF.</summary>
        static string Read(string path)
        {
            // Lets one expected string match whichever line ending the generator writes.
            return File.ReadAllText(path).Replace("\r\n", "\n");
        }

        [Fact]
        public void ConvertXmlWritesNewStyleDatasets()
        {
            Run.InNewFolder();
            // Converts old.xml into the new-style database new.xml.
            Assert.Equal(0, Run.HMIListGenerator("-convertXml", OldXml, "new.xml"));
            string s = Read("new.xml");
            // An XML declaration, then the mainlist root with attributes.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<mainlist ", s);
            // Text fields for the 00 language are written even when empty, and "<BR>" inside a
            // description comes out escaped as element text.
            Assert.Contains("    <index>10</index>\n    <name>Speed</name>\n    <layout></layout>\n    <text>\n"
                + "      <descript_00></descript_00>\n      <format_00>0</format_00>\n      <unit_00>rpm</unit_00>\n"
                + "      <descript_DE>Drehzahl</descript_DE>\n      <descript_US>Speed&lt;BR&gt;set</descript_US>\n", s);
            // A comment spanning several lines keeps its line break.
            Assert.Contains("    <comment>first line\nsecond line</comment>\n", s);
            // Namespace entries keep their underscore index.
            Assert.Contains("    <index>_3</index>\n    <name>NsMain</name>\n", s);
            Assert.EndsWith("</mainlist>\n", s);
        }

        [Fact]
        public void PreproDropsDatasetsWhosePermitIsFalse()
        {
            Run.InNewFolder();
            // Arguments are the old database, the defines header and the output file.
            Assert.Equal(0, Run.HMIListGenerator("-OldXML_Prepro", OldXml, Defines, "pre.xml"));
            string s = Read("pre.xml");
            // Temp has "#if VARIANT==3"; Speed ("#if VARIANT==2") and Mode ("#ifdef HAS_X") stay.
            Assert.Equal(Read(OldXml).Replace(Section(Read(OldXml), "<index>14</index>"), ""), s);
            Assert.Contains("<index>10</index>", s);
            Assert.Contains("<index>11</index>", s);
        }

        /// <summary>The text from the "  &lt;dataset&gt;" line before the marker up to the next one.</summary>
        static string Section(string s, string marker)
        {
            // LastIndexOf with a start index searches backward from the marker, so it finds the
            // dataset opening that contains the marker.
            int start = s.LastIndexOf("  <dataset>", s.IndexOf(marker));
            // The search from start + 1 skips this dataset's own opening; the marked dataset must
            // have another one after it, or IndexOf gives -1 and the length goes negative.
            return s.Substring(start, s.IndexOf("  <dataset>", start + 1) - start);
        }

        [Fact]
        public void MakeSidWritesSecurityEnumerationsAndDataItems()
        {
            Run.InNewFolder();
            // After the database and the output file come the identifier, the specification and
            // three numbers.
            Assert.Equal(0, Run.HMIListGenerator("-OldXML_makeSID", OldXml, "out.sid", "MySid", "Spec1", "100", "101", "102"));
            string s = Read("out.sid");
            // Identifier and specification go into the root's attributes as given.
            Assert.Contains("Identifier=\"MySid\" Specification=\"Spec1\"", s);
            // The password data item can only be written by the device and is a 16-bit unsigned
            // integer.
            Assert.Contains("<PasswordDataItem Name=\"PasswordDataItem\" Access=\"DeviceOnlyWrite\">\n\t\t<Integer Size=\"16\" IsSigned=\"false\"/>\n"
                + "\t\t<CommunicationProperties>\n\t\t\t<Servlink Handle=\"2215641188\" />", s);
            Assert.Contains("<Servlink Handle=\"2215641190\" />", s);
            // An enumeration is named after its index, uses "!!!" as the else text, and lists its
            // alternatives by name and value.
            Assert.Contains("        <Enumeration Name=\"ENUM_11\" Else=\"!!!\">\n                <Element Name=\"On\" Value=\"1\"/>\n"
                + "                <Element Name=\"Off\" Value=\"0\"/>\n        </Enumeration>\n", s);
            // The namespace title is the US text of NsMain; hex limits become decimal.
            Assert.Contains("        <Namespace Name=\"Main\">\n        <DataItem Name=\"10 Speed set\" Access=\"ReadWrite\">\n", s);
            // The maximum ends as a decimal constant, followed by read and write security at the
            // entry's level.
            Assert.Contains("                        <Constant>500</Constant>\n                </Maximum>\n"
                + "                <Security Operation=\"Read\" Level=\"2\"/>\n                <Security Operation=\"Write\" Level=\"2\"/>\n"
                + "        </DataItem>\n        </Namespace>\n", s);
            // Mode has no namespace tags at all.
            Assert.Contains("        <DataItem Name=\"11 Mode\" Access=\"ReadWrite\">\n                <Integer Size=\"16\" IsSigned=\"false\" Enumeration=\"ENUM_11\"/>\n", s);
            // A "0.0" format gives a hidden integer and a scaled float.
            Assert.Contains("        <DataItem Name=\"Temp\" Access=\"HiddenRead\">\n                <Integer Size=\"16\" IsSigned=\"true\"/>\n", s);
            // The float carries the unit and an expression that scales the hidden integer by 0.1
            // with offset 0.
            Assert.Contains("                <Units>degC</Units>\n                <Expression>Temp 0.1 0</Expression>\n", s);
            // Bit fields are described with their position and size.
            Assert.Contains("                <BitFields Size=\"16\" IsSigned=\"false\">\n"
                + "                         <Field Name=\"Ready\" Position=\"0\" Size=\"1\"/>\n", s);
            // Trip gives no data item at all.
            Assert.DoesNotContain("Trip", s);
            Assert.EndsWith("</ServiceInterfaceDefinition>\n", s);
        }

        [Fact]
        public void ReplaceSubstitutesDefinesOnlyInListedTags()
        {
            Run.InNewFolder();
            // Defines are replaced only in the comma-separated tags, here default and maximum.
            Assert.Equal(0, Run.HMIListGenerator("-OldXML_Replace", OldXml, Defines, "rep.xml", "default,maximum"));
            // The permit "#if VARIANT==2" keeps its name, as permit is not listed.
            Assert.Equal(Read(OldXml).Replace("<maximum>LIMIT</maximum>", "<maximum>500</maximum>"), Read("rep.xml"));
        }

        [Fact]
        public void ParameterlistListsWritableEntries()
        {
            Run.InNewFolder();
            // Arguments are the old database and the output CSV.
            Assert.Equal(0, Run.HMIListGenerator("-OldXML_Parameterlist", OldXml, "params.csv"));
            // Only Speed and Mode appear as writable entries, and hex values such as 0x1F4 are
            // kept as written rather than turned decimal.
            Assert.Equal("index, name, flags, source, type, level, default, min, max, text\n"
                + "10, Speed, RWTCG, Para, Ushort, 2, 100, 0, 0x1F4, \"Speed set\"\n"
                + "11, Mode, RWT, Para, Multi, 1, 0, 0x3, 2, \"Mode\"\n", Read("params.csv"));
        }

        [Fact]
        public void ToolkitResourceWritesIndexesAndTranslations()
        {
            Run.InNewFolder();
            // The languages to write are joined by ':'.
            Assert.Equal(0, Run.HMIListGenerator("-OldXML_ToolkitResource", OldXml, "loc.xml", "en:de"));
            string s = Read("loc.xml");
            // Element idx numbers run on across datasets: Speed takes 0 and 1, Mode takes 2.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<LocalizationDefinition>\n  <Indexes>\n"
                + "    <data index=\"10\">\n      <element idx=\"0\" source=\"descript_\">Speed set</element>\n"
                + "      <element idx=\"1\" source=\"unit_\">rpm</element>\n    </data>\n"
                + "    <data index=\"11\">\n      <element idx=\"2\" source=\"descript_\">Mode</element>\n    </data>\n", s);
            // The namespace entry keeps its "_3" index; its description takes idx 9.
            Assert.Contains("    <data index=\"_3\">\n      <element idx=\"9\" source=\"descript_\">Main</element>\n", s);
            // Each translation element repeats an idx and its index, with one child element per
            // requested language.
            Assert.Contains("  <Translations>\n    <element idx=\"0\" index=\"10\">\n      <en>Speed set</en>\n      <de>Drehzahl</de>\n"
                + "    </element>\n    <element idx=\"1\" index=\"10\">\n      <en>rpm</en>\n      <de>rpm</de>\n    </element>\n", s);
            Assert.EndsWith("  </Translations>\n</LocalizationDefinition>\n", s);
        }

        [Fact]
        public void MakeDatabaseWritesNamesMacrosAndDatabase()
        {
            Run.InNewFolder();
            // Arguments are the old database, then the database source, the names header and the
            // macros header.
            Assert.Equal(0, Run.HMIListGenerator("-MakeDatabase", OldXml, "db.c", "names.h", "macros.h"));
            string names = Read("names.h");
            // Every dataset gets a kIdx define in index order, Temp included, since its permit is
            // not evaluated here.
            Assert.EndsWith(" automatically generated file\n#define kIdxSpeed 10\n#define kIdxMode 11\n#define kIdxModeOff 12\n"
                + "#define kIdxModeOn 13\n#define kIdxTemp 14\n#define kIdxStatus 15\n#define kIdxTrip 16\n", names);
            string macros = Read("macros.h");
            // Macros of a dataset with a permit are wrapped in that permit's #if.
            Assert.Contains("\n#if VARIANT==2\n#define mVarname_DRIVExMAINxSPEED gSpeed\n#define mIndex_DRIVExMAINxSPEED 10\n#endif\n", macros);
            // Mode's multi mask and source flags get macros named from the dataset's index number.
            Assert.Contains("\n#define kMultiMask_PARAMETERxNO000011xIN 0x3\n#define kSource_PARAMETERxNO000011xIN_nowrite 1\n", macros);
            Assert.Contains("\n#define kSource_PARAMETERxNO000016xIN_ROM 1\n", macros);
            string db = Read("db.c");
            // Each text is written as escaped bytes, preceded by a // line with the readable text,
            // inside the dataset's permit.
            Assert.Contains("#if VARIANT==2\nconst char text_0[] =\n//DE: \"Drehzahl\" \"\" \"\"\n\"\\x09\\x44\\x72\\x65\\x68\\x7A\\x61\\x68\\x6C\\x00\\x01\\x00\\x01\\x00\"\n", db);
            // An enum integer gets an array of its alternatives' kIdx names.
            Assert.Contains("const INTEGER Enum_DDS_1[] ={\n  kIdxModeOff,\n  kIdxModeOn,\n};\n", db);
            // The handle array's size is a sum with one conditional term per permit, so the C
            // preprocessor decides which entries count.
            Assert.Contains("const HandleArrayElement GeneratedHandleArray[0+((VARIANT==2)?1:0)+", db);
            // Each handle item notes its position and lists index, type, code levels, flags, DDS
            // address and text.
            Assert.Contains("  {   // item position 0\n    10, //index\n    T_INTEGER, //datatype\n    2, //codelevel read\n    2, //codelevel write\n"
                + "    ( 0 | FLAG_W| FLAG_R| FLAG_UNSIGNED| FLAG_Default| FLAG_NVRAM| 0 ), //flags\n    &DDS_0,\n    text_0\n  },\n#endif\n", db);
            // The last element points at the list of all HMI screens.
            Assert.Contains("  (short*)staHMI_List,   //the list of all HMI screens\n};\n", db);
        }

        [Fact]
        public void ExtractFromOldDBWritesTheTenCFiles()
        {
            Run.InNewFolder();
            // The first argument after the mode is not used; the database comes second.
            Assert.Equal(0, Run.HMIListGenerator("-extractFromOldDB", "-", OldXml, "texts.c", "enums.c", "handles.c", "dds.c",
                "names.h", "decl.h", "gap.h", "equ.h", "enumdefs.h", "bf.h"));
            // Texts are byte arrays, one #if block per language.
            Assert.Contains("const unsigned char ucText_0[] = {  //index: 10 Name: Speed\n  #if ( kAllLanguages & kLanguage_DE )\n"
                + "    9,  0x44,0x72,0x65,0x68,0x7a,0x61,0x68,0x6c,  0,\n    1,    0,\n    1,    0,\n  #endif\n", Read("texts.c"));
            // Mode's enumeration array is wrapped in its permit, #ifdef HAS_X.
            Assert.Equal("#ifdef HAS_X\nconst unsigned short Enum_DDS_1[] = {  //indices for enumeration\n  kIdxModeOff,\n  kIdxModeOn,\n};\n#endif\n", Read("enums.c"));
            // Each handle lists index, type, both code levels, flags, DDS address and text.
            Assert.Contains("  {\n    11, //index\n    T_INTEGER, //data type\n    0, //CodeLevelRead\n    1, //CodeLevelWrite\n"
                + "    ( 0 | FLAG_R | FLAG_W  ), //Flags\n    &DDS_1, //DDS address\n    ucText_1, //associated text (different from PGX)\n  },\n", Read("handles.c"));
            // The maximum of an enum DDS is written as the alternative count minus one.
            Assert.Contains("const DDSEnumInt DDS_1 =\n{\n  (INTEGER*) &gMode,  //address\n  0,  //default\n  0,  //minimum\n  2 - 1,  //maximum\n", Read("dds.c"));
            // Permits are copied around defines here, not evaluated, so Temp's index stays under
            // VARIANT==3.
            Assert.Contains("\n#if VARIANT==3\n#define kIdxTemp 14\n#endif\n#define kIdxStatus 15\n", Read("names.h"));
            // The declarations header closes with its include guard.
            Assert.Contains("\n#endif\nextern kDat_TypBitFields gStatus;\n\n#endif //ifndef _wgc_tmp_declarations_header\n", Read("decl.h"));
            Assert.Contains("\n#define mVarname_DRIVExMAINxSPEED gSpeed\n", Read("gap.h"));
            // Only Trip gives an external declaration.
            Assert.Equal("extern const struct tDigitalRouter lgTrip;\n", Read("equ.h"));
            // Enum alternatives get defines numbered from 0.
            Assert.Contains("\n#define EN_Mode_Alt_ModeOff  0\n#define EN_Mode_Alt_ModeOn  1\n", Read("enumdefs.h"));
            // Each bit-field group gets its position, its length and one define per alternative.
            Assert.Contains("/* GROUP=Ready */\n#define BF_Status_Ready_Pos  0\n#define BF_Status_Ready_Len  1\n"
                + "#define BF_Status_Ready_Alt_0  0\n#define BF_Status_Ready_Alt_1  1\n/* GROUP=State */\n"
                + "#define BF_Status_State_Pos  1\n#define BF_Status_State_Len  2\n", Read("bf.h"));
        }

        /// <summary>Each case is another rule of the permit evaluation: the operators, hex, #ifdef, #ifndef, and an
        /// expression left unreduced, which keeps its dataset.</summary>
        [Theory]
        [InlineData("#if VARIANT!=2", false)]
        [InlineData("#ifndef HAS_X", false)]
        [InlineData("#ifdef MISSING", false)]
        [InlineData("#if (VARIANT &amp; 1)==1", false)]
        [InlineData("#if (VARIANT | 1)==2", false)]
        [InlineData("#if VARIANT==2 &amp;&amp; LIMIT==0x1F5", false)]
        [InlineData("#if VARIANT==3 || LIMIT==499", false)]
        [InlineData("#if VARIANT==2 ? 0 : 1", false)]
        [InlineData("#if UNKNOWN==1", true)]
        public void PreproEvaluatesPermit(string permit, bool kept)
        {
            Run.InNewFolder();
            // The smallest old XML: one dataset holding only an index and the permit under test.
            File.WriteAllText("p.xml", "<db>\n<dataset>\n<index>1</index>\n<permit>" + permit + "</permit>\n</dataset>\n</db>\n");
            // VARIANT==2 and LIMIT==500 follow from the tests above, so "(VARIANT & 1)==1" is
            // 0==1, "(VARIANT | 1)==2" is 3==2, LIMIT==0x1F5 is 500==501, and "VARIANT==2 ? 0 : 1"
            // is 0, all false.
            Assert.Equal(0, Run.HMIListGenerator("-OldXML_Prepro", "p.xml", Defines, "out.xml"));
            // A dropped dataset leaves only the two root lines; a kept one leaves the file
            // unchanged.
            Assert.Equal(kept ? Read("p.xml") : "<db>\n</db>\n", Read("out.xml"));
        }

        /// <summary>ramnil.xml: a writable RAM entry X (index 5) and a NIL entry Y (index 6) without level or limits.</summary>
        [Fact]
        public void MakeSidGivesWritableRamEntriesDeviceOnlyWriteAndLeavesNilOut()
        {
            Run.InNewFolder();
            // After the database and the output file come the identifier, the specification and
            // three numbers.
            Assert.Equal(0, Run.HMIListGenerator("-OldXML_makeSID", Run.Data("modesF/ramnil.xml"), "out.sid", "S", "S", "1", "2", "3"));
            string s = Read("out.sid");
            // X is writable and kept in RAM, so its access is DeviceOnlyWrite rather than
            // ReadWrite.
            Assert.Contains("        <DataItem Name=\"5 X\" Access=\"DeviceOnlyWrite\">\n", s);
            // The NIL entry Y gives no handle in the output.
            Assert.DoesNotContain("Handle=\"2215641094\"", s);
        }

        [Fact]
        public void MakeDatabasePointsNilEntriesAtZero()
        {
            Run.InNewFolder();
            // Arguments are the database, then the database source, the names header and the
            // macros header.
            Assert.Equal(0, Run.HMIListGenerator("-MakeDatabase", Run.Data("modesF/ramnil.xml"), "db.c", "names.h", "macros.h"));
            string db = Read("db.c");
            // A NIL entry's DDS points at Zero, with a default and minimum of 0 and a maximum of
            // 9999.
            Assert.Contains("const DDSInteger DDS_1 =\n{\n  (INTEGER*)&Zero, //variable address\n  0, //default\n  0, //minimum\n  9999, //maximum\n};\n", db);
            // Y has no level, so both code levels are 0.
            Assert.Contains("    6, //index\n    T_INTEGER, //datatype\n    0, //codelevel read\n    0, //codelevel write\n"
                + "    ( 0 | FLAG_R| FLAG_LONG| FLAG_Default| 0 ), //flags\n", db);
        }

        /// <summary>make_HMI_CSV has no mode, so it is called directly; its rows follow the header's columns.</summary>
        [Fact]
        public void HmiCsvRowsFollowTheHeaderColumns()
        {
            Run.InNewFolder();
            // A static call, with the same input and a relative output file.
            HMIListGenerator.CreateHMI_Points.make_HMI_CSV(OldXml, "points.csv");
            string[] lines = File.ReadAllLines("points.csv");
            Assert.StartsWith("index;type;name;descript;namespace1;namespace2;namespace3;GAPCategory;GAPBlockName;GAPField;minimum;", lines[0]);
            // Values line up with the header: empty cells for missing namespaces and fields, and
            // hex limits as written.
            Assert.Equal("10;HMI_PT_DB;Speed;;NsMain;;;DRIVE;MAIN;SPEED;0;0x1F4;100;1;2;1;1;0;0;;;;", lines[1]);
        }

        [Fact]
        public void ExtractFromOldDBWithTooFewArgumentsFails()
        {
            Run.InNewFolder();
            // Without the unused first argument, one argument is missing and the run gives exit
            // code 1.
            Assert.Equal(1, Run.HMIListGenerator("-extractFromOldDB", OldXml, "texts.c", "enums.c", "handles.c", "dds.c",
                "names.h", "decl.h", "gap.h", "equ.h", "enumdefs.h", "bf.h"));
            // Nothing was written, so the argument count is checked before any output file is
            // opened.
            Assert.False(File.Exists("texts.c"));
        }
    }
}
