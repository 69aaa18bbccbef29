/*
 * Keeps numbered backup copies of a file, named "<name>.<n>", in the file's own directory.
 * getNewName scans that directory for such names and picks one past the highest number, and Backup
 * copies the file to that name. removeOldBackups collects the same numbers and deletes all but the
 * newest ones. wasBackuped gives a looser check: it reports any other file whose name starts with
 * the base name.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using LocalizationTool;

namespace LocalizationTool
{
    static class Files
    {
        /// <summary>
        /// Build Filename with arbitrary postfix as long as not already there.
        /// </summary>
        /// <param name="Basefilename">full filename with extension</param>
        /// <returns></returns>
        public static string getNewName(string Basefilename)
        {
            string BaseFiledirectory=Path.GetDirectoryName(Basefilename);
            string BaseFilefilename = Path.GetFileName(Basefilename);

            int maxfilenr = 0;
            foreach (string oldfilename in Directory.GetFiles(BaseFiledirectory))
            {
                string oldfilename2 = Path.GetFileName(oldfilename);
                if (oldfilename2.StartsWith(BaseFilefilename))
                {
                    if (oldfilename2 != BaseFilefilename)
                    {
                        // Only "<name>.<number>" is a backup; any other file whose name merely
                        // starts with the base name (e.g. "a.txt.bak" or "a.txt2") is skipped.
                        string oldfilenr = oldfilename2.Substring(BaseFilefilename.Length + 1);
                        int nr;
                        // The round-trip comparison rejects forms that int.TryParse still accepts,
                        // such as "a.txt.007", so they never count as a backup number.
                        if (int.TryParse(oldfilenr, out nr) && oldfilename2 == BaseFilefilename + "." + nr && nr > maxfilenr) maxfilenr = nr;
                    }
                }
            }
            // maxfilenr starts at 0, so the first backup is ".1"; with "a.txt.1" and "a.txt.3"
            // present the result is "a.txt.4".
            return Basefilename + "." + (maxfilenr + 1).ToString();
        }

        /// <summary>
        /// Make Backup with arbitrary postfix as long as not already there.
        /// </summary>
        /// <param name="Basefilename">full filename with extension</param>
        /// <returns></returns>
        public static string Backup(string Basefilename)
        {
            string backupfilename = getNewName(Basefilename);
            // File.Copy does not overwrite, so an existing file with the chosen name makes this
            // throw.
            File.Copy(Basefilename, backupfilename);
            return backupfilename;
        }

        public static bool wasBackuped(string Basefilename)
        {
            string BaseFiledirectory = Path.GetDirectoryName(Basefilename);
            string BaseFilefilename = Path.GetFileName(Basefilename);

            foreach (string oldfilename in Directory.GetFiles(BaseFiledirectory))
            {
                string oldfilename2 = Path.GetFileName(oldfilename);
                if (oldfilename2.StartsWith(BaseFilefilename))
                {
                    if (oldfilename2 != BaseFilefilename)
                    {
                        // Unlike getNewName, any suffix counts here, so "a.txt.bak" or "a.txt2"
                        // alone returns true.
                        return true;
                    }
                }
            }
            return false;
        }

        public static void removeOldBackups(string Basefilename, int numberOfKeeps)
        {
            string BaseFiledirectory = Path.GetDirectoryName(Basefilename);
            string BaseFilefilename = Path.GetFileName(Basefilename);
            List<int> backuplist=new List<int>();

            foreach (string oldfilename in Directory.GetFiles(BaseFiledirectory))
            {
                string oldfilename2 = Path.GetFileName(oldfilename);
                if (oldfilename2.StartsWith(BaseFilefilename))
                {
                    if (oldfilename2 != BaseFilefilename)
                    {
                        // found find number; other files starting with the base name are skipped
                        string oldfilenr = oldfilename2.Substring(BaseFilefilename.Length + 1);
                        int nr;
                        if (int.TryParse(oldfilenr, out nr) && oldfilename2 == BaseFilefilename + "." + nr) backuplist.Add(nr);
                    }
                }
            }
            // Sorting and then reversing puts the highest (newest) numbers first, so the first
            // numberOfKeeps entries survive.
            backuplist.Sort();
            backuplist.Reverse();
            foreach (int entry in backuplist)
            {
                // With backups 1, 2 and 5 and numberOfKeeps 2, the counter goes 1, 0, -1 over 5,
                // 2, 1, so only ".1" is deleted; numberOfKeeps 0 deletes every entry except a ".0"
                // file.
                numberOfKeeps--;
                if (numberOfKeeps < 0)
                    if (entry != 0)
                    {
                        // delete backup files
                        File.Delete(Path.Combine(BaseFiledirectory, BaseFilefilename + "." + entry.ToString()));
                    }
            }


        }

    }
}
