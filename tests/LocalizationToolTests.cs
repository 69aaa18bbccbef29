/*
 * Exercises the LocalizationTool helpers, each test in a fresh folder from Run.InNewFolder. It
 * covers project files read and written through Parameters, numbered backups from Files, the
 * marker-file handshake of FileCommunication, package extraction by PackageHandler, process
 * handling, and two WWResource readers. The handshake tests rely on FileCommunication keeping its
 * queue and exchange state between calls. They also rely on the folder returned by Run.InNewFolder
 * being the working directory, because marker files are read and written there by relative name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Xunit;
using LocalizationTool;

namespace Tests
{
    public class LocalizationToolTests
    {
        /// <summary>The names of the files in a folder, sorted and joined by blanks.</summary>
        static string Listing(string folder)
        {
            // Sorting makes the string independent of the order the file system returns, so a test
            // can compare a whole folder with one literal; an empty folder gives "".
            return string.Join(" ", Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        }

        /// <summary>
        /// IsProcessOpen; on Mono a process that ends while it reads the names makes it throw,
        /// so it is asked again.
        /// </summary>
        static bool IsOpen(string name)
        {
            // Up to ten InvalidOperationExceptions are swallowed; on the eleventh try the filter
            // is false and the exception reaches the test.
            for (int i = 0; ; i++)
            {
                try
                {
                    return Processes.IsProcessOpen(name);
                }
                catch (InvalidOperationException) when (i < 10)
                {
                }
            }
        }

        [Fact]
        public void ProjectFileTakesPrepopulatedValuesAndSavesWrites()
        {
            Run.InNewFolder();
            // NotInTemplate is not a field of the template makeFile fills, so it is dropped rather
            // than stored.
            Parameters.makeFile("p.loc", new Dictionary<string, string> { { "Languagename", "Deutsch" }, { "NotInTemplate", "x" } });
            Parameters p = new Parameters("p.loc");
            Assert.Equal("Deutsch", p.read("Languagename"));
            // Version was never passed in, so this value comes from the template itself.
            Assert.Equal("EG3500XTP2", p.read("Version"));
            Assert.Null(p.read("NotInTemplate"));

            // write saves at once: the file text is checked right after, with no separate save
            // call.
            p.write("locked", "1");
            // Writing a field the template lacks leaves the file without it.
            p.write("NotInTemplate", "x");
            Assert.Contains("<locked>1</locked>", File.ReadAllText("p.loc"));
            Assert.DoesNotContain("NotInTemplate", File.ReadAllText("p.loc"));
            Assert.Equal("1", new Parameters("p.loc").read("locked"));
        }

        [Fact]
        public void PrepopulatedValueWithAmpersandAndBracketsReadsBack()
        {
            Run.InNewFolder();
            Parameters.makeFile("p.loc", new Dictionary<string, string> { { "Languagename", "Deutsch & <Englisch>" } });
            // The round trip shows that makeFile escapes the XML special characters and read turns
            // them back.
            Assert.Equal("Deutsch & <Englisch>", new Parameters("p.loc").read("Languagename"));
        }

        [Theory]
        [InlineData("<LocalizationProject><locked>0</locked></LocalizationProject>", true)]
        [InlineData("<Other><locked>0</locked></Other>", false)]
        [InlineData("no xml", false)]
        public void IsProjectfileChecksTheRootName(string content, bool expected)
        {
            Run.InNewFolder();
            File.WriteAllText("p.loc", content);
            // Content that is not XML gives false rather than an exception.
            Assert.Equal(expected, Parameters.isProjectfile("p.loc"));
        }

        [Fact]
        public void BackupsOfARelativeNameAreNumberedAndOldOnesRemovedExceptNumberZero()
        {
            Run.InNewFolder();
            Directory.CreateDirectory("w");
            string loc = Path.Combine("w", "a.loc");
            File.WriteAllText(loc, "text");
            // Only the ".0" copy marks a file as backed up; the file alone does not.
            Assert.False(Files.wasBackuped(loc));
            File.WriteAllText(loc + ".0", "first");
            Assert.True(Files.wasBackuped(loc));

            // Each Backup copies the file to one above the highest existing number, here starting
            // after .0, and returns that path.
            Assert.Equal(loc + ".1", Files.Backup(loc));
            Assert.Equal(loc + ".2", Files.Backup(loc));
            Assert.Equal(loc + ".3", Files.Backup(loc));
            Assert.Equal("text", File.ReadAllText(loc + ".3"));

            // Keeping 1 leaves only the newest numbered copy, .3, and .0 survives as well, while
            // .1 and .2 are deleted.
            Files.removeOldBackups(loc, 1);
            Assert.Equal("a.loc a.loc.0 a.loc.3", Listing("w"));
        }

        [Fact]
        public void BackupsSkipOtherFilesThatStartWithTheName()
        {
            Run.InNewFolder();
            Directory.CreateDirectory("w");
            string loc = Path.Combine("w", "a.loc");
            File.WriteAllText(loc, "text");
            File.WriteAllText(loc + ".bak", "copy");
            File.WriteAllText(loc + "19", "other");

            // Neither ".bak" nor "19" counts as a numbered backup, so numbering starts at .1, and
            // removeOldBackups deletes .1 but leaves both of them untouched.
            Assert.Equal(loc + ".1", Files.Backup(loc));
            Assert.Equal(loc + ".2", Files.Backup(loc));
            Files.removeOldBackups(loc, 1);
            Assert.Equal("a.loc a.loc.2 a.loc.bak a.loc19", Listing("w"));
        }

        [Fact]
        public void HandshakeCarriesThreeLinesAndClearsAllMarkerFiles()
        {
            string dir = Run.InNewFolder();
            // init points the exchange at the test folder; the handle H1 serves only as the name
            // prefix of the marker files.
            FileCommunication.init(dir, null);
            FileCommunication.addcommand("H1", "CMD", "arg1", "arg2");
            Assert.True(FileCommunication.canSend("H1"));

            // Two calls are needed before the sender's DAT and RDY files both exist; while they
            // do, canSend is false for the handle.
            FileCommunication.Sendstatemachine("H1");
            FileCommunication.Sendstatemachine("H1");
            Assert.Equal("H1_DAT H1_RDY", Listing(dir));
            Assert.False(FileCommunication.canSend("H1"));

            // Receiving hands back the handle and the three lines given to addcommand, and answers
            // with an ACK file while leaving DAT and RDY for the sender.
            FileCommData data = FileCommunication.Receivestatemachine("H1");
            Assert.Equal(new[] { "H1", "CMD", "arg1", "arg2" }, new[] { data.handle, data.line1, data.line2, data.line3 });
            Assert.Equal("H1_ACK H1_DAT H1_RDY", Listing(dir));

            // Seeing ACK, the sender removes its own DAT and RDY over two calls; the receiver then
            // removes ACK and returns null, leaving an empty folder and the handle free to send
            // again.
            FileCommunication.Sendstatemachine("H1");
            FileCommunication.Sendstatemachine("H1");
            Assert.Equal("H1_ACK", Listing(dir));
            Assert.Null(FileCommunication.Receivestatemachine("H1"));
            Assert.Equal("", Listing(dir));
            Assert.True(FileCommunication.canSend("H1"));
        }

        [Fact]
        public void CommandForABusyHandleStaysQueued()
        {
            string dir = Run.InNewFolder();
            FileCommunication.init(dir, null);
            FileCommunication.addcommand("H2", "first", "a", "b");
            FileCommunication.addcommand("H2", "second", "a", "b");
            FileCommunication.Sendstatemachine("H2");
            // H1 is idle, but the queue's next command is for H2, whose exchange is still going on.
            FileCommunication.Sendstatemachine("H1");
            // The H2 exchange's DAT still holds the first command, so the call for H1 sent
            // nothing.
            Assert.Equal("first", File.ReadLines("H2_DAT").First());

            // Deleting DAT by hand ends the H2 exchange; the next call, made for H1, still sends
            // the queued H2 command, so the queue's order decides what goes next.
            File.Delete("H2_DAT");
            FileCommunication.Sendstatemachine("H1");
            Assert.Equal("second", File.ReadLines("H2_DAT").First());
        }

        [Theory]
        [InlineData("H_ACK", false, "")]
        [InlineData("H_ACK H_RDY", false, "H_RDY")]
        [InlineData("H_RDY", true, "")]
        [InlineData("H_DAT", false, "H_DAT")]
        public void StrayMarkerFilesAreClearedBySenderOrReceiver(string files, bool sender, string left)
        {
            string dir = Run.InNewFolder();
            FileCommunication.init(dir, null);
            // Each case starts from marker files no exchange left behind: the receiver clears an
            // ACK alone or beside RDY but keeps RDY and a lone DAT, while the sender clears a lone
            // RDY.
            foreach (string f in files.Split(' '))
                File.WriteAllText(f, "");
            if (sender)
                FileCommunication.Sendstatemachine("H");
            else
                Assert.Null(FileCommunication.Receivestatemachine("H"));
            Assert.Equal(left, Listing(dir));
        }

        [Fact]
        public void ExtractUnpacksPackageAndReadsVersionFile()
        {
            string dir = Run.InNewFolder();
            Directory.CreateDirectory(Path.Combine("content", "database"));
            File.WriteAllText(Path.Combine("content", "database", "database.xml"), "<database/>");
            // Of the two HANDOFF lines, the expected handoff "8" appears only in the last one.
            File.WriteAllLines(Path.Combine("content", "version.txt"), new[] { "PACKAGE 1.2", "APPLICATION EG3500", "HANDOFF 7 x", "HANDOFF 8" });
            ZipFile.CreateFromDirectory("content", "p.zip");
            string pkg = Path.Combine(dir, "pkg");

            // An empty string means success; failures come back as message text instead of
            // exceptions.
            Assert.Equal("", PackageHandler.extract("p.zip", pkg, true));
            // A second extraction into the same folder works because the folder is deleted first.
            Assert.Equal("", PackageHandler.extract("p.zip", pkg, true));
            // The three getters take no package argument, so they report the version file of the
            // latest extraction.
            Assert.Equal(new[] { "1.2", "EG3500", "8" }, new[] { PackageHandler.getPackageversion(), PackageHandler.getApplication(), PackageHandler.getHandoff() });
            Assert.Equal("<database/>", File.ReadAllText(Path.Combine(pkg, "database", "database.xml")));
        }

        [Fact]
        public void ExtractReportsZipWithoutVersionFileAndBrokenZip()
        {
            Run.InNewFolder();
            Directory.CreateDirectory("content");
            File.WriteAllText(Path.Combine("content", "readme.txt"), "x");
            ZipFile.CreateFromDirectory("content", "p.zip");
            // A valid zip without version.txt is rejected with this message.
            Assert.Equal("incorrect package file", PackageHandler.extract("p.zip", "pkg", true));

            File.WriteAllText("broken.zip", "no zip");
            // A file that is not a zip gives back the caught exception's text.
            Assert.Contains("Exception", PackageHandler.extract("broken.zip", "pkg2", true));
        }

        [Fact]
        public void ExecuteCommandReturnsRedirectedOutput()
        {
            string dir = Run.InNewFolder();
            // With true, true the call returns the command's redirected output; the equality with
            // MachineName shows that no trailing line break is left in the result.
            Assert.Equal(Environment.MachineName, Processes.ExecuteCommand(dir, "hostname", "", true, true));
        }

        [Fact]
        public void KillProcessEndsAProcessFoundByIsProcessOpen()
        {
            string dir = Run.InNewFolder();
            // A copy under a name of its own, so only the process started here is ended.
            File.Copy("/bin/sleep", "lttestsleeper");
            // With false, false the call returns while the sleeper runs on for 30 seconds.
            Processes.ExecuteCommand(dir, Path.Combine(dir, "lttestsleeper"), "30", false, false);
            // The shorter name still finds the process, so the lookup does not need the full
            // process name.
            Assert.True(IsOpen("lttestsleep"));

            Processes.killProcess("lttestsleeper");
            // The kill may take effect late, so the test polls up to 50 times at 100 ms, about
            // five seconds.
            for (int i = 0; i < 50 && IsOpen("lttestsleep"); i++)
                Thread.Sleep(100);
            Assert.False(IsOpen("lttestsleep"));
        }

        [Theory]
        [InlineData(26, 3)]
        [InlineData(27, -1)]
        public void NoOfAlternativesFollowsTheIndexLink(int index, int expected)
        {
            Run.InNewFolder();
            // Index 26 is 0x1A, the first eight hex digits of the second line; 27 appears in no
            // line and gives -1.
            File.WriteAllLines("English.res", new[] { "x", "0000001A0100", "00000100xxxxxxxxxxxxxxxx00000002" });
            Assert.Equal(expected, WWResource.getNoOfAlternatives("English.res", index));
        }

        [Fact]
        public void NewVersionLineKeepsNumberAndLengthAndAppendsSuffix()
        {
            // Input and result both have 11 characters: the leading "12" stays and "_x" now ends
            // the line.
            Assert.Equal("12 V1.0  _x", WWResource.createNewVersionLine("12 V1.0 old", "_x"));
        }
    }
}
