/*
 * Runs the -Managerlists mode of HMIListGenerator to build the analog and logic list files, then
 * packs them with a version file and a database into a zip and extracts it. It checks that
 * ParseManagers.init pairs each listed index with its descript_US text. ParseManagers.init takes
 * no path, so it depends on the package that the preceding PackageHandler.extract opened.
 */
using System.IO;
using System.IO.Compression;
using Xunit;
using TelegramMapper;

namespace Tests
{
    public class ManagerTests
    {
        [Fact]
        public void ManagerlistsWritesIdxOfEachTaggedLineInOrderWithZerosAndThePackageOpensIn003()
        {
            string folder = Run.InNewFolder();
            Directory.CreateDirectory("package/simresource");
            Assert.Equal(0, Run.HMIListGenerator("-Managerlists", Run.Data("merge/listing.txt"), "ANALI:", "LOGLI:",
                "package/simresource/Analoglist.wwsimu", "package/simresource/Logiclist.wwsimu"));

            // Each list holds the idx of every line carrying its tag, in order, then a closing
            // "0".
            Assert.Equal(new[] { "1234", "0" }, File.ReadAllLines("package/simresource/Analoglist.wwsimu"));
            Assert.Equal(new[] { "2001", "0" }, File.ReadAllLines("package/simresource/Logiclist.wwsimu"));

            Directory.CreateDirectory("package/database");
            File.WriteAllLines("package/version.txt", new[] { "PACKAGE 1.00", "APPLICATION 8440-1234", "HANDOFF H01" });
            File.WriteAllLines("package/database/database.xml", new[] {
                "<index>1234</index>", "<descript_00>Spannung</descript_00>", "<descript_US>01.01 Voltage</descript_US>",
                "<index>2001</index>", "<descript_00>Merker</descript_00>", "<descript_US>00.01 Flag</descript_US>" });
            ZipFile.CreateFromDirectory("package", "package.zip");
            // The zip holds the simresource lists written above, so the extracted package carries
            // both the lists and the texts they index.
            Assert.Equal("", PackageHandler.extract("package.zip", Path.Combine(folder, "opened"), true));
            ParseManagers.init();
            Assert.Equal(new[] { "01.01 Voltage" }, ParseManagers.AMtexts);
            Assert.Equal(new[] { "00.01 Flag" }, ParseManagers.LMtexts);
        }
    }
}
