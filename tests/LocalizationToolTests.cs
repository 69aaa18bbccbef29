using Xunit;
using LocalizationTool;

namespace Tests
{
    public class LocalizationToolTests
    {
        [Fact]
        public void NewVersionLineKeepsNumberAndLengthAndAppendsSuffix()
        {
            Assert.Equal("12 V1.0  _x", WWResource.createNewVersionLine("12 V1.0 old", "_x"));
        }
    }
}
