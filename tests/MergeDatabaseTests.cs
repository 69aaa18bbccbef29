/*
 * Runs the -mergeXML mode, which copies the listed languages from an input database into the prime
 * database, matching entries by index. It writes the merged XML and a report of mismatches, and
 * exits with 0 and an empty report or with 1 otherwise.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class MergeDatabaseTests
    {
        [Fact]
        public void MergeXmlTakesListedLanguageFromInputByIndexAndKeepsPrimeFields()
        {
            Run.InNewFolder();
            Assert.Equal(0, Run.HMIListGenerator("-mergeXML", Run.Data("merge/prime.xml"), Run.Data("merge/input.xml"), "DE", "out.xml", "report.txt"));

            string output = File.ReadAllText("out.xml");
            // The output uses CRLF line ends and indents nested elements, so the expected
            // fragments include those characters.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<mainlist ", output);
            Assert.Contains("<index>1</index>\r\n    <name>Volt</name>", output);
            Assert.Contains("<descript_00>Voltage</descript_00>", output);
            // The input's "&" comes out escaped as "&amp;".
            Assert.Contains("<descript_DE>Spannung &amp; mehr</descript_DE>\r\n      <descript_US>Voltage</descript_US>", output);
            Assert.Contains("<descript_DE>Strom</descript_DE>\r\n      <descript_US>Current</descript_US>", output);
            Assert.Contains("<comment>keep</comment>", output);
            // Fields other than the listed language keep the prime's values, so the input's
            // changed text never appears.
            Assert.DoesNotContain("changed", output);
            Assert.Equal("", File.ReadAllText("report.txt"));
        }

        [Fact]
        public void MergeXmlReportsIndexInOnlyOneDatabaseAndLanguageTheInputLacks()
        {
            Run.InNewFolder();
            Assert.Equal(1, Run.HMIListGenerator("-mergeXML", Run.Data("merge/prime.xml"), Run.Data("merge/input_other.xml"), "DE:FR", "out.xml", "report.txt"));

            string[] report = File.ReadAllLines("report.txt");
            Assert.Contains("wrong index 2: not in input database", report);
            Assert.Contains("wrong index 3: not in prime database", report);
            // Languages are separated by ":", and each one the input lacks gets its own report
            // line.
            Assert.Contains("language FR: not in input database", report);
            Assert.Equal(3, report.Length);
            string output = File.ReadAllText("out.xml");
            // An index only the prime has stays in the output; one only the input has is left out.
            Assert.Contains("<index>2</index>", output);
            Assert.DoesNotContain("<index>3</index>", output);
        }
    }
}
