using System;
using System.Collections.Generic;
using System.IO;

namespace HMIListGenerator
{
    public static class MergeDatabase
    {
        /// <summary>
        /// Takes the texts of the ':'-separated languages from the input entry with the same index into each
        /// prime entry and writes the result to target; every other field of the prime stays. The report gets
        /// one line for each index found in only one of the two databases and each listed language the input
        /// lacks. Returns true when the report has any line.
        /// </summary>
        public static bool merge(string prime, string input, string languages, string target, string report)
        {
            Boolean hasError = false;
            List<DatabaseElement> primeList = XMLCorrect.ParseXMLDatabase(prime);
            List<DatabaseElement> inputList = XMLCorrect.ParseXMLDatabase(input);
            List<string> inputLanguages = XMLCorrect.getAllDatabaseLanguages(input, false);
            List<string> outLanguages = XMLCorrect.getAllDatabaseLanguages(prime, false);
            List<string> mergeLanguages = new List<string>();
            var reportwriter = new StreamWriter(File.Create(report));

            foreach (string lang in languages.Split(':'))
            {
                if (inputLanguages.Contains(lang))
                {
                    mergeLanguages.Add(lang);
                    outLanguages.Add(lang);
                }
                else
                {
                    reportwriter.WriteLine("language " + lang + ": not in input database");
                    hasError = true;
                }
            }

            foreach (DatabaseElement data in primeList)
            {
                DatabaseElement from = inputList.Find(e => e.index == data.index);
                if (from == null)
                {
                    reportwriter.WriteLine("wrong index " + data.index + ": not in input database");
                    hasError = true;
                    continue;
                }
                foreach (string lang in mergeLanguages)
                {
                    data.descript[Languages.IndexOf(lang)] = from.descript[Languages.IndexOf(lang)];
                }
            }

            foreach (DatabaseElement data in inputList)
            {
                if (!primeList.Exists(e => e.index == data.index))
                {
                    reportwriter.WriteLine("wrong index " + data.index + ": not in prime database");
                    hasError = true;
                }
            }
            reportwriter.Close();

            StreamWriter streamout = new StreamWriter(File.Create(target));
            streamout.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            streamout.Write("<mainlist xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"DatabaseSchema.xsd\">\r\n");
            foreach (DatabaseElement data in primeList)
            {
                streamout.Write(data.asString(outLanguages));
            }
            streamout.Write("</mainlist>\r\n");
            streamout.Close();

            return hasError;
        }
    }
}
