/*
 * Runs the HMIListGenerator -eds job in a new folder. One test checks the EDS text written from a
 * macro file and a PRODUCT=Demo argument; the other checks that each wrong argument list exits
 * with 1 and leaves no out.eds.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class EdsTests
    {
        [Fact]
        public void EdsWritesSectionsWithPlaceholderAndEachObjectInItsList()
        {
            Run.InNewFolder();
            // Exit code 0 marks success. The arguments are the job, the macro file, the target and
            // one NAME=VALUE pair.
            Assert.Equal(0, Run.HMIListGenerator("-eds", Run.Data("merge/macro.txt"), "out.eds", "PRODUCT=Demo"));

            // Line ends are made '\n', so the expected text holds whether the file uses CRLF or
            // LF.
            string eds = File.ReadAllText("out.eds").Replace("\r\n", "\n");
            // Demo, taken from PRODUCT=Demo, appears in the file name, the product name and the
            // comment line.
            Assert.StartsWith("[FileInfo]\nEDSVersion=4.0\nFileName=Demo.eds\n", eds);
            Assert.Contains("\nProductName=Demo\n", eds);
            Assert.Contains("[Comments]\nLines=1\nLine1=Generated for Demo\n", eds);
            Assert.Contains("[DummyUsage]\nDummy0001=0\n", eds);
            // 0x1018 is mandatory, its sub-entries in SubIndex order though given 2 before 1
            Assert.Contains("[MandatoryObjects]\nSupportedObjects=1\n1=0x1018\n\n[1018]\nSubNumber=0x02\nParameterName=Identity\nObjectType=0x09\n\n"
                + "[1018sub1]\nParameterName=Vendor ID\nObjectType=0x07\nAccessType=ro\nDataType=0x07\nPDOMapping=0\nObjFlags=\nDefaultValue=0x1234\n\n"
                + "[1018sub2]\nParameterName=Product code\n", eds);
            Assert.Contains("[OptionalObjects]\nSupportedObjects=1\n1=0x1017\n\n[1017]\nParameterName=Heartbeat\n", eds);
            Assert.Contains("[ManufacturerObjects]\nSupportedObjects=1\n1=0x2064\n\n[2064]\nParameterName=Rated voltage\nObjectType=0x07\nAccessType=rw\nDataType=0x03\nPDOMapping=1\nObjFlags=\nDefaultValue=400\n", eds);
        }

        /// <summary>
        /// rest takes the arguments after the macro file; the last case passes none, so the call is
        /// just -eds and the macro.
        /// </summary>
        [Theory]
        [InlineData("merge/macro.txt", "out.eds", "PRODUCT")]        // NAME=VALUE without '='
        [InlineData("merge/nomacro.txt", "out.eds", "PRODUCT=Demo")] // macro file missing
        [InlineData("merge/macro.txt")]                              // no target
        public void EdsWithWrongArgumentExitsOneAndWritesNothing(string macro, params string[] rest)
        {
            Run.InNewFolder();
            var args = new System.Collections.Generic.List<string> { "-eds", Run.Data(macro) };
            args.AddRange(rest);
            Assert.Equal(1, Run.HMIListGenerator(args.ToArray()));
            // A failed run must not leave a partial out.eds behind.
            Assert.False(File.Exists("out.eds"));
        }
    }
}
