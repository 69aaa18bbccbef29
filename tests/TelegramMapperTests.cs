/*
 * Drives the TelegramMapper main window as a user would, by control names: it opens
 * tests/data/tm/package.zip, fills a panel's boxes, clicks its buttons and reads back the mapping
 * lines that the list holds. Window and LoadPackage each start in a new folder through
 * Run.InNewFolder, so mapping, HTML and SCP files named relatively land there. Package makes
 * changed copies of the zip, to test which version.txt contents are accepted. The static checks of
 * the panels are also called directly, some of them after LoadPackage has loaded the manager lists
 * they check against. Controls are found by their Name through Controls[...], so renaming one in
 * the designer breaks these tests.
 */
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using TelegramMapper;

namespace Tests
{
    public class TelegramMapperTests
    {
        /// <summary>Opens tests/data/tm/package.zip as the main window does, without the window.</summary>
        static void LoadPackage()
        {
            // extract gives "" on success; the two init calls follow it, so they run on the
            // package just extracted.
            Assert.Equal("", PackageHandler.extract(Run.Data("tm/package.zip"), Path.Combine(Run.InNewFolder(), "package"), true));
            ParseManagers.init();
            ManagerValuesEnum.init();
        }

        /// <summary>The main window, shown, with tests/data/tm/package.zip open; the current folder is a new one.</summary>
        static Form1 Window()
        {
            // The new folder has to come first, so files the window saves by relative name land in
            // it.
            Run.InNewFolder();
            Form1 form = new Form1();
            // Showing the form creates the handles of its controls, which list-view selection and
            // tab switching rely on.
            form.Show();
            // openPackage gives "" on success and a reason otherwise.
            Assert.Equal("", form.openPackage(Run.Data("tm/package.zip")));
            return form;
        }

        /// <summary>package.zip with these version.txt lines, as a new zip in the current folder.</summary>
        static string Package(params string[] version)
        {
            // A random name in the current folder, so neither the folder nor the zip made from it
            // already exists.
            string folder = Path.GetFullPath(Path.GetRandomFileName());
            ZipFile.ExtractToDirectory(Run.Data("tm/package.zip"), folder);
            // Replaces version.txt with the given lines; everything else of the package stays as
            // it was.
            File.WriteAllLines(Path.Combine(folder, "version.txt"), version);
            // The new zip lies beside the folder, not inside it, so it does not pack itself.
            ZipFile.CreateFromDirectory(folder, folder + ".zip");
            return folder + ".zip";
        }

        /// <summary>Clicks the tab of an entry kind, as a user does, and gives its panel.</summary>
        static Control Tab(Form1 form, string tabPage)
        {
            TabControl tabs = (TabControl)form.Controls["tabControlPanels"];
            tabs.SelectedTab = (TabPage)tabs.Controls[tabPage];
            // The first child of each tab page is that entry kind's panel.
            return tabs.SelectedTab.Controls[0];
        }

        /// <summary>Types or picks each text in the control named before it.</summary>
        static void Fill(Control parent, params string[] namesAndTexts)
        {
            // Arguments come in name, text pairs; setting a combo box's Text picks the item with
            // that text.
            for (int i = 0; i < namesAndTexts.Length; i += 2) parent.Controls[namesAndTexts[i]].Text = namesAndTexts[i + 1];
        }

        /// <summary>
        /// PerformClick does nothing for a button that cannot be selected, such as a disabled one.
        /// </summary>
        static void Click(Control parent, string button)
        {
            ((Button)parent.Controls[button]).PerformClick();
        }

        /// <summary>The entries in the list, as the mapping file holds them.</summary>
        static string[] Entries(Form1 form)
        {
            // The control named Mappinglist is a list view whose asList gives the mapping file's
            // lines.
            return ((Mappinglist)form.Controls["Mappinglist"]).asList().ToArray();
        }

        [Theory]
        [InlineData("tabPageConstant", new[] { "textBoxValue", "7", "comboBoxSize", "uint16", "comboBoxEndianness", "Little endian" },
            "C 7          uint16 littleEndian  #")]
        [InlineData("tabPageAM", new[] { "comboBoxAM", "01.01 Gen. voltage", "textBoxMultiplier", "0.1", "textBoxOffset", "-5", "comboBoxSize", "int32" },
            "A _01.01 0.1        -5         int32 bigEndian  #")]
        [InlineData("tabPageLM", new[] { "comboBoxBit00", "00.01 LM: Flag 1", "comboBoxBit01", "00.02 LM: Flag 2", "comboBoxBit15", "00.02 LM: Flag 2" },
            "L 00.02_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_00.02_00.01  uint16 bigEndian  #")]
        [InlineData("tabPageIndex", new[] { "textBoxSearch", "Gen", "listBoxSearch", "1766: Gen. Nennspannung (Gen. rated voltage)", "textBoxOffset", "1", "comboBoxSize", "single" },
            "I 1766  1.0        1          single bigEndian  #")]
        public void PanelAddsBeforeTheSelectedEntryAddsAtEndAndReplacesIt(string tabPage, string[] input, string line)
        {
            // Disposing the form closes it after each case.
            using (Form1 form = Window())
            {
                Control panel = Tab(form, tabPage);
                Fill(panel, input);
                Fill(panel, "textBoxComment", "a");
                // Into an empty list, "a" becomes the first entry.
                Click(panel, "buttonInsert");
                Fill(panel, "textBoxComment", "b");
                Click(panel, "buttonInsertAtEnd");
                Fill(panel, "textBoxComment", "c");
                // The entry added last is selected, so "c" goes before "b"; then "d" replaces "c",
                // which gives a, d, b.
                Click(panel, "buttonInsert");
                Fill(panel, "textBoxComment", "d");
                Click(panel, "buttonReplace");
                // Each expected line is the row's text with the typed comment after the "#".
                Assert.Equal(new[] { line + "a", line + "d", line + "b" }, Entries(form));
            }
        }

        [Fact]
        public void RefusedInputShowsWhyInTheRedLineAndAddsNothing()
        {
            using (Form1 form = Window())
            {
                Control panel = Tab(form, "tabPageIndex");
                // The leading zero makes the text differ from the database's index 1766.
                Fill(panel, "textBoxIndex", "01766");
                Click(panel, "buttonInsertAtEnd");
                // The red label shows the reason, followed by ';'.
                Assert.Equal("index <01766> not in database;", panel.Controls["labelDiagnosis"].Text);
                Assert.Empty(Entries(form));
            }
        }

        [Fact]
        public void NewEntrySeparatorDeleteAndMovesActAtTheSelectedEntry()
        {
            using (Form1 form = Window())
            {
                Control panel = Tab(form, "tabPageConstant");
                Fill(panel, "textBoxValue", "1");
                // With only a value typed, the line has int16 and big endian, and no "#" for lack
                // of a comment.
                Click(panel, "buttonInsert");
                string one = "C 1          int16 bigEndian ", made = "C 0          uint16 bigEndian  #newly created", separator = "#SEPARATOR Block 2";
                // New adds its default entry before the selected one, and that entry becomes
                // selected.
                Click(form, "buttonNew");
                Assert.Equal(new[] { made, one }, Entries(form));
                Fill(form, "textBoxSeparator", "Block 2");
                // The separator goes before the selected new entry, and then it is selected
                // itself.
                Click(form, "buttonSeparator");
                Assert.Equal(new[] { separator, made, one }, Entries(form));
                // Down and Up move the selected separator one place, and Delete removes it.
                Click(form, "buttonDown");
                Assert.Equal(new[] { made, separator, one }, Entries(form));
                Click(form, "buttonUp");
                Assert.Equal(new[] { separator, made, one }, Entries(form));
                Click(form, "buttonDelete");
                Assert.Equal(new[] { made, one }, Entries(form));
            }
        }

        [Fact]
        public void ClickingAnEntryShowsItInItsPanel()
        {
            using (Form1 form = Window())
            {
                // The file uses single blanks, and the entries are read all the same.
                File.WriteAllLines("map.txt", new[] {
                    "C 70000 uint16 bigEndian #c",
                    "A _01.01 0.1 2.0 int16 littleEndian #gen V",
                    "L " + string.Join("_", Enumerable.Repeat("xx.xx", 14)) + "_00.02_xx.xx uint16 bigEndian",
                    "I 1766 1.0 0.0 single bigEndian" });
                form.openMapping("map.txt");
                ListView list = (ListView)form.Controls["Mappinglist"];
                TabControl tabs = (TabControl)form.Controls["tabControlPanels"];

                // Selecting an entry switches to its kind's tab and fills that panel.
                list.Items[0].Selected = true;
                Assert.Equal("tabPageConstant", tabs.SelectedTab.Name);
                Control panel = tabs.SelectedTab.Controls[0];
                // 70000 is loaded as it is, and the panel then shows why it is refused.
                Assert.Equal(new[] { "70000", "uint16", "c", "value too large;" },
                    new[] { "textBoxValue", "comboBoxSize", "textBoxComment", "labelDiagnosis" }.Select(name => panel.Controls[name].Text));

                list.Items[1].Selected = true;
                Assert.Equal("tabPageAM", tabs.SelectedTab.Name);
                panel = tabs.SelectedTab.Controls[0];
                Assert.Equal(new[] { "01.01 Gen. voltage", "0.1", "2.0", "Little endian", "gen V" },
                    new[] { "comboBoxAM", "textBoxMultiplier", "textBoxOffset", "comboBoxEndianness", "textBoxComment" }.Select(name => panel.Controls[name].Text));

                list.Items[2].Selected = true;
                Assert.Equal("tabPageLM", tabs.SelectedTab.Name);
                panel = tabs.SelectedTab.Controls[0];
                // The 16 tokens run from bit 15 on the left down to bit 0 on the right, so "00.02"
                // is bit 1 and "xx.xx" shows as INVALID.
                Assert.Equal(new[] { "INVALID", "00.02 LM: Flag 2", "INVALID" },
                    new[] { "comboBoxBit00", "comboBoxBit01", "comboBoxBit15" }.Select(name => panel.Controls[name].Text));

                list.Items[3].Selected = true;
                Assert.Equal("tabPageIndex", tabs.SelectedTab.Name);
                panel = tabs.SelectedTab.Controls[0];
                Assert.Equal(new[] { "1766", "single" }, new[] { "textBoxIndex", "comboBoxSize" }.Select(name => panel.Controls[name].Text));
            }
        }

        [Fact]
        public void MainWindowSavesReopensDocumentsAndPacksAMapping()
        {
            // ServicePack.out is written beside the test binaries before the window is made.
            File.WriteAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ServicePack.out"), "SP");
            // The header lines come in a fixed order, followed by the entries with padded fields.
            string[] expected = {
                "#COMMENT first", "#APPLICATION 8440-1234", "#HANDOFF H01", "#RELEASE R1", "#PROTOCOL P1", "#PACKAGE 1.00",
                "C 7          uint16 bigEndian  #c",
                "A _01.01 0.1        0.0        int16 bigEndian  #gen V",
                "L xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_xx.xx_00.02_00.01  uint16 bigEndian  #flags",
                "#SEPARATOR Block 2",
                "I 1766  1.0        0          single littleEndian " };
            using (Form1 form = Window())
            {
                // The comment typed into its box replaces the one read from the file.
                File.WriteAllLines("map1.txt", new[] { "#COMMENT old" }.Concat(expected.Skip(1)));
                form.openMapping("map1.txt");
                // The protocol box is filled from the file's #PROTOCOL line.
                Assert.Equal("P1", form.Controls["textBoxProtocol"].Text);
                form.Controls["textBoxComment"].Text = "first";
                form.saveMapping("map2.txt");
                form.saveHTML("map.html");
                form.makeSCP(Path.GetFullPath("tele.scp"));
                // The same mapping is packed under a second name that contains a blank.
                form.makeSCP(Path.GetFullPath("my tele.scp"));
            }
            // Apart from the typed comment, the saved file matches the file read, line for line.
            Assert.Equal(expected, File.ReadAllLines("map2.txt"));

            string html = File.ReadAllText("map.html");
            Assert.Contains("<h3>Comment: first, protocol: P1</h3>", html);
            Assert.Contains("<h3>5 word addresses, no warnings</h3>", html);
            Assert.Contains("<td>01.01 Gen. voltage * 0.1 + 0.0</td>", html);
            Assert.Contains("#00: 00.01 LM: Flag 1", html);
            Assert.Contains("<td colspan=\"6\">Block 2</td>", html);
            Assert.Contains("<td>50003</td>", html);

            // The HMIListGenerator program packed the mapping (tele.txt), command.txt and ServicePack.out ("SP").
            string[] scp = File.ReadAllLines("tele.scp");
            // The SCP file starts with the application number from the mapping.
            Assert.Equal("product 8440-1234", scp[0]);
            Assert.Contains("74 65 6C 65 2E 74 78 74", scp);
            Assert.Contains("53 50", scp);
            // The last line closes the SCP file.
            Assert.Equal("end", scp.Last());
            // A name with a blank is one argument to the HMIListGenerator program ("my tele.txt").
            Assert.Contains("6D 79 20 74 65 6C 65 2E 74 78 74", File.ReadAllLines("my tele.scp"));
        }

        [Fact]
        public void SecondPackageShowsOnlyItsOwnVersionValues()
        {
            using (Form1 form = Window())
            {
                // A second package replaces the first; RELEASE stays empty rather than keeping the
                // first package's value.
                Assert.Equal("", form.openPackage(Package("PACKAGE 2.00", "APPLICATION 8440-1234", "HANDOFF H02")));
                Assert.Equal("PACKAGE 2.00   APPLICATION 8440-1234   HANDOFF H02   RELEASE ", form.Controls["labelPackage"].Text);
                // The same package with a RELEASE line but no HANDOFF line is refused.
                Assert.Equal("incorrect package file", form.openPackage(Package("PACKAGE 2.00", "APPLICATION 8440-1234", "RELEASE R3")));
            }
        }

        [Fact]
        public void OpenPackageLeavesItsManagerListsFree()
        {
            using (Form1 form = Window())
            {
                // The test asserts nothing: it passes only if these writes do not throw, which
                // needs the opened package to have released both list files.
                File.WriteAllText(Path.Combine(PackageHandler.path_simresource(), "Analoglist.wwsimu"), "0");
                File.WriteAllText(Path.Combine(PackageHandler.path_simresource(), "Logiclist.wwsimu"), "0");
            }
        }

        [Fact]
        public void AMValueListHoldsTheEntriesOnceAfterASecondOpen()
        {
            using (Form1 form = Window())
            {
                // Opens the package that Window already opened, a second time.
                Assert.Equal("", form.openPackage(Run.Data("tm/package.zip")));
                ComboBox entries = (ComboBox)Tab(form, "tabPageAM").Controls["comboBoxAM"];
                // The manager list holds its one entry once, not twice.
                Assert.Equal(new object[] { "01.01 Gen. voltage" }, entries.Items.Cast<object>());
            }
        }

        [Fact]
        public void FailedOpenLeavesOnlyOpenPackageEnabled()
        {
            using (Form1 form = Window())
            {
                File.WriteAllText("broken.zip", "no zip");
                // The reason given includes the name of the exception thrown for a file that is
                // not a zip.
                Assert.Contains("InvalidDataException", form.openPackage(Path.GetFullPath("broken.zip")));
                Assert.Equal("no package open", form.Controls["labelPackage"].Text);
                // Among the form's direct controls, only the open-package button stays enabled.
                Assert.Equal(new[] { "buttonOpenPackage" }, form.Controls.Cast<Control>().Where(control => control.Enabled).Select(control => control.Name));
            }
        }

        [Fact]
        public void EmptyCommentAndProtocolInTheFileEmptyTheirBoxes()
        {
            using (Form1 form = Window())
            {
                // Saves with an empty comment and protocol.
                form.saveMapping("map.txt");
                Fill(form, "textBoxComment", "typed", "textBoxProtocol", "typed");
                // Opening the file empties the typed boxes instead of keeping their text.
                form.openMapping("map.txt");
                Assert.Equal("", form.Controls["textBoxComment"].Text);
                Assert.Equal("", form.Controls["textBoxProtocol"].Text);
            }
        }

        [Theory]
        [InlineData("1.0", true)]
        [InlineData("1 0", false)]
        public void FactorAndOffsetAreOneNumberWithoutBlankOrHash(string text, bool valid)
        {
            // Each check gives "" for valid text, or a message ending in ';'.
            Assert.Equal(valid ? "" : "invalid factor <" + text + ">;", UserControl_Index.check_Factor(text));
            Assert.Equal(valid ? "" : "invalid offset <" + text + ">;", UserControl_Index.check_Offset(text));
        }

        [Fact]
        public void SingleIsReadWithPointWhateverTheCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            // The German culture uses ',' as its decimal sign, so this shows that parsing ignores
            // the culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                float value;
                Assert.True(UserControl_Index.validSingleString("1.5", out value));
                Assert.Equal(1.5f, value);
                Assert.False(UserControl_Index.validSingleString("1,5", out value));
                // The single type info comes from the text the size combo box shows.
                Assert.Equal("", UserControl_Constant.check_Value("0.25", TypesSizes.infoFromGUI("single")));
            }
            finally
            {
                // Restored in finally, so tests that run later on this thread keep the culture
                // they had.
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        [Theory]
        [InlineData(14, "00.02_00.01", "")]
        [InlineData(13, "00.02_00.01", "16 manager values expected <")]
        [InlineData(14, "00.03_00.01", "invalid manager value <00.03>;")]
        public void LogicValueIsSixteenKnownTokensOrInvalid(int invalidBits, string lowBits, string warning)
        {
            // check_Value needs the manager values of the loaded package.
            LoadPackage();
            // 14 tokens plus 2 gives the 16 expected; 13 plus 2 gives 15, and "00.03" is not a
            // manager value of the package.
            string value = string.Join("_", Enumerable.Repeat("xx.xx", invalidBits)) + "_" + lowBits;
            // StartsWith, because the count warning goes on after the "<".
            Assert.StartsWith(warning, UserControl_Logicmanager.check_Value(value));
        }
    }
}
