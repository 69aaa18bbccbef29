/*
 * Unpacks a zip package into a folder and reads its version.txt to record the package version,
 * application, handoff and release. The extraction folder is kept in shared static state, so the
 * path getters only point at the right place after extract has been called. extract reports
 * success with an empty string, and failure with either a fixed message or the exception text.
 */
using System;
using System.Linq; //count

using System.IO; //StreamReader, StreamWriter
using System.IO.Compression;

namespace TelegramMapper
{
    static class PackageHandler
    {
        /// <summary>
        /// Set at the start of every extract call, even one that later fails, and read by all path
        /// getters.
        /// </summary>
        public static string extractionPath="";

        const string SUBSUB_database = "database";
        const string SUBSUB_exeltemplate = "Exeltemplate";
        const string SUBSUB_resource = "resource";
        const string SUBSUB_simresource = "simresource";
        const string SUBSUB_simulation = "Simulation";

        const string FILE_version = "version.txt";

        /// <summary>
        /// Version values of the package extracted last; extract resets them first, so a key the
        /// package lacks is empty.
        /// </summary>
        static string packageversion = "";
        static string application = "";
        static string handoff = "";
        static string release = "";

        /// <summary>
        /// Resets the values, optionally deletes the target folder, and unpacks the archive into
        /// it. It then checks version.txt at the folder's top level. If deleteBefore is false and
        /// the archive's files already exist in the folder, extraction throws and the exception
        /// text is returned.
        /// </summary>
        public static string extract(string zipFilename, string _extractionPath, bool deleteBefore)
        {
            packageversion = application = handoff = release = "";
            try
            {
                extractionPath = _extractionPath;
                if(deleteBefore && Directory.Exists(extractionPath))
                {
                    // Recursive delete removes the folder with all its contents.
                    Directory.Delete(extractionPath, true);
                }

                ZipFile.ExtractToDirectory(zipFilename, extractionPath);

                string versionfilename = Path.Combine(extractionPath, FILE_version);
                if (!File.Exists(versionfilename))
                {
                    return "incorrect package file";
                }

                string line = "";
                StreamReader stream = new StreamReader(File.OpenRead(versionfilename));
                while (!stream.EndOfStream)
                {
                    line = stream.ReadLine().Trim();
                    // Each line must split into exactly two words on blanks, such as a key
                    // followed by one value. Lines with values that contain blanks, or with extra
                    // words, are ignored, and unknown keys are skipped.
                    string[] pieces = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (pieces.Count() == 2)
                    {
                        if(pieces[0] == "PACKAGE")
                        {
                            packageversion = pieces[1];
                        }
                        if(pieces[0] == "APPLICATION")
                        {
                            application = pieces[1];
                        }
                        if (pieces[0] == "HANDOFF")
                        {
                            handoff = pieces[1];
                        }
                        if (pieces[0] == "RELEASE")
                        {
                            release = pieces[1];
                        }
                    }
                }
                stream.Close();
                // Package, application and handoff are required, while release may be empty.
                if(packageversion =="" || application =="" || handoff == "")
                {
                    return "incorrect package file";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing zip or an unreadable folder, comes back as the
                // full exception text instead of being thrown.
                return ex.ToString();
            }
            return "";
        }

        public static string path_base()
        {
            return extractionPath;
        }

        public static string path_database()
        {
            return Path.Combine(extractionPath, SUBSUB_database);
        }

        public static string path_exeltemplate()
        {
            return Path.Combine(extractionPath, SUBSUB_exeltemplate);
        }

        public static string path_resource()
        {
            return Path.Combine(extractionPath, SUBSUB_resource);
        }

        public static string path_simresource()
        {
            return Path.Combine(extractionPath, SUBSUB_simresource);
        }

        public static string path_simulation()
        {
            return Path.Combine(extractionPath, SUBSUB_simulation);
        }

        public static string getPackageversion()
        {
            return packageversion;
        }

        public static string getApplication()
        {
            return application;
        }

        public static string getHandoff()
        {
            return handoff;
        }

        public static string getRelease()
        {
            return release;
        }
    }
}
