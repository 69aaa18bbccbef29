using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using TelegramMapper;

namespace Tests
{
    public class TelegramMapperTests
    {
        /// <summary>Opens tests/data/tm/package.zip as the main window does, without the window.</summary>
        static void LoadPackage()
        {
            Assert.Equal("", PackageHandler.extract(Run.Data("tm/package.zip"), Path.Combine(Run.InNewFolder(), "package"), true));
            ParseManagers.init();
            ManagerValuesEnum.init();
        }

        [Fact]
        public void MainWindowMakesSavesReopensDocumentsAndPacksAMapping()
        {
            string folder = Run.InNewFolder();
            File.WriteAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ServicePack.out"), "SP");
            string[] expected = {
                "#COMMENT first", "#APPLICATION 8440-1234", "#HANDOFF H01", "#RELEASE R1", "#PROTOCOL P1", "#PACKAGE 1.00",
                "C 7          uint16 bigEndian  #c",
                "A _01.01 0.1        0.0        int16 bigEndian  #gen V",
                "L xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_00.02_00.01  uint16 bigEndian  #flags",
                "#SEPARATOR Block 2",
                "I 1766  1.0        0          single littleEndian " };
            using (Form1 form = new Form1())
            {
                form.Show();
                form.openPackage(Run.Data("tm/package.zip"));
                form.Controls["textBoxComment"].Text = "first";
                form.Controls["textBoxProtocol"].Text = "P1";
                form.OnPanelDataset(new Dataset(TypesEnum.infoFromGUI(TypesEnum.CONSTANT), TypesEndianness.infoFromGUI("Big endian"), TypesSizes.infoFromGUI("uint16"), "7", "", "", "c"), true, true);
                form.OnPanelDataset(new Dataset(TypesEnum.infoFromGUI(TypesEnum.ANALOGMAN), TypesEndianness.infoFromGUI("Big endian"), TypesSizes.infoFromGUI("int16"), "01.01", "0.1", "0.0", "gen V"), true, true);
                form.OnPanelDataset(new Dataset(TypesEnum.infoFromGUI(TypesEnum.LOGICSMAN), TypesEndianness.infoFromGUI("Big endian"), TypesSizes.infoFromGUI("uint16"),
                    string.Join("_", Enumerable.Repeat("xx.xx", 14)) + "_00.02_00.01", "", "", "flags"), true, true);
                form.OnPanelDataset(new Dataset(TypesEnum.infoFromGUI(TypesEnum.INDEX), TypesEndianness.infoFromGUI("Little endian"), TypesSizes.infoFromGUI("single"), "1766", "1.0", "0", ""), true, true);
                // The separator goes in before the selected (last added) entry.
                form.Controls["textBoxSeparator"].Text = "Block 2";
                form.buttonSeparator_Click(null, null);
                form.saveMapping("map1.txt");
            }
            Assert.Equal(expected, File.ReadAllLines("map1.txt"));

            using (Form1 form = new Form1())
            {
                form.Show();
                form.openPackage(Run.Data("tm/package.zip"));
                form.openMapping("map1.txt");
                form.saveMapping("map2.txt");
                form.saveHTML("map.html");
                form.makeSCP(Path.Combine(folder, "tele.scp"));
            }
            Assert.Equal(expected, File.ReadAllLines("map2.txt"));

            string html = File.ReadAllText("map.html");
            Assert.Contains("<h3>5 word addresses, no warnings</h3>", html);
            Assert.Contains("<td>01.01 Gen. voltage * 0.1 + 0.0</td>", html);
            Assert.Contains("#00: 00.01 LM: Flag 1", html);
            Assert.Contains("<td colspan=\"6\">Block 2</td>", html);
            Assert.Contains("<td>50003</td>", html);

            // The 001 program packed the mapping (tele.txt), command.txt and ServicePack.out ("SP").
            string[] scp = File.ReadAllLines("tele.scp");
            Assert.Equal("product 8440-1234", scp[0]);
            Assert.Contains("74 65 6C 65 2E 74 78 74", scp);
            Assert.Contains("53 50", scp);
            Assert.Equal("end", scp.Last());
        }

        [Fact]
        public void SeparatorTextStaysTheSameOverSaveAndLoad()
        {
            Dataset loaded = Dataset.ParseLine(Dataset.ParseLine("#SEPARATOR Block 2").asFileLine());
            Assert.Equal("Block 2", loaded.Comment);
            Assert.Equal("#SEPARATOR Block 2", loaded.asFileLine());
        }

        [Theory]
        [InlineData("1.0", true)]
        [InlineData("-2.5e3", true)]
        [InlineData("", false)]
        [InlineData("1 0", false)]
        [InlineData("1#", false)]
        [InlineData("1,5", false)]
        public void FactorAndOffsetAreOneNumberWithoutBlankOrHash(string text, bool valid)
        {
            Assert.Equal(valid ? "" : "invalid factor <" + text + ">;", UserControl_Index.check_Factor(text));
            Assert.Equal(valid ? "" : "invalid offset <" + text + ">;", UserControl_Index.check_Offset(text));
        }

        [Fact]
        public void SingleIsReadWithPointWhateverTheCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                float value;
                Assert.True(UserControl_Index.validSingleString("1.5", out value));
                Assert.Equal(1.5f, value);
                Assert.False(UserControl_Index.validSingleString("1,5", out value));
                Assert.Equal("", UserControl_Constant.check_Value("0.25", TypesSizes.infoFromGUI("single")));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        [Theory]
        [InlineData("1766", "")]
        [InlineData("01766", "index <01766> not in database;")]
        public void IndexMustBeInTheDatabase(string index, string warning)
        {
            LoadPackage();
            Assert.Equal(warning, UserControl_Index.check_Value(index));
        }

        [Theory]
        [InlineData(14, "00.02_00.01", "")]
        [InlineData(13, "00.02_00.01", "16 manager values expected <")]
        [InlineData(14, "00.03_00.01", "invalid manager value <00.03>;")]
        [InlineData(14, "01.01_00.01", "invalid manager value <01.01>;")]
        public void LogicValueIsSixteenKnownTokensOrInvalid(int invalidBits, string lowBits, string warning)
        {
            LoadPackage();
            string value = string.Join("_", Enumerable.Repeat("xx.xx", invalidBits)) + "_" + lowBits;
            Assert.StartsWith(warning, UserControl_Logicmanager.check_Value(value));
        }
    }
}
