using System.IO;
using Xunit;

namespace Tests
{
    public class ManagerTests
    {
        [Fact]
        public void ManagerlistsWritesIdxOfEachTaggedLineInOrderWithZeros()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-Managerlists", Run.Data("merge/listing.txt"), "ANALI:", "LOGLI:", "Analoglist.wwsimu", "Logiclist.wwsimu"));

            Assert.Equal(new[] { "1234", "0" }, File.ReadAllLines("Analoglist.wwsimu"));
            Assert.Equal(new[] { "2001", "0" }, File.ReadAllLines("Logiclist.wwsimu"));
        }
    }
}
