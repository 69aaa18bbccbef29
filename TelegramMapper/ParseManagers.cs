/*
 * Loads the package's XML database and two simulation lists, turning each list entry into a
 * description text. init reads from the folders PackageHandler reports, so it must run after a
 * package has been extracted. The results are held in static fields shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq; //count

using System.IO; //StreamReader, StreamWriter

namespace TelegramMapper
{
    public static class ParseManagers
    {
        const string XMLfilename = "database.xml";


        const string AMfilename = "Analoglist.wwsimu";
        const string LMfilename = "Logiclist.wwsimu";



        public static List<string> AMtexts;
        public static List<string> LMtexts;

        public static Database theDatabase;

        /// <summary>
        /// Reads one entry per line and skips lines equal to "0". It adds the first element that
        /// findDescript returns for each remaining line, keeping file order.
        /// </summary>
        private static List<string> texts(string filename, Database theDatabase)
        {
            List<string> result = new List<string>();

            using (StreamReader stream = new StreamReader(File.OpenRead(filename)))
            while (!stream.EndOfStream)
            {
                string line = stream.ReadLine().Trim();
                if (line != "0")
                {
                    result.Add(theDatabase.findDescript(line)[0]);
                }
            }
            return result;
        }

        /// <summary>
        /// Database and file errors propagate as exceptions, so the result is always true whenever
        /// the method returns.
        /// </summary>
        public static bool init()
        {
            theDatabase = new Database(Path.Combine(PackageHandler.path_database(), XMLfilename));
            AMtexts = texts(Path.Combine(PackageHandler.path_simresource(), AMfilename), theDatabase);
            LMtexts = texts(Path.Combine(PackageHandler.path_simresource(), LMfilename), theDatabase);

            return true;
        }

    }
}
