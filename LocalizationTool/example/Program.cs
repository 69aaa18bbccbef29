/*
 * Runs the LocalizationTool library's jobs one after another in a fresh temporary folder and
 * prints each result. Run first makes that folder current, because the Files section passes a
 * relative name. Each section then writes its own input files, calls the library and lists a
 * folder to show the effect. The FileCommunication section plays sender and receiver in one
 * thread, so it calls the two state machines in the order the handshake needs. Main's
 * numeric-argument path only gives the Processes section a child process to end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using LocalizationTool;

namespace LocalizationToolExample
{
    /// <summary>
    /// Calls each job of the LocalizationTool library on files it makes in a new temporary folder
    /// and prints what comes back.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Without arguments it runs the example; with a number it only waits that many seconds
        /// (on Windows a copy of it is the process that killProcess ends).
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // int.Parse throws on a non-numeric argument, so only a whole number of seconds is
                // accepted.
                Thread.Sleep(int.Parse(args[0]) * 1000);
                return;
            }
            Run();
        }

        static void Run()
        {
            // The GUID in "N" format makes each run's folder new, which matters because Backup
            // copies without overwrite and extract fails when a target file already exists.
            string dir = Path.Combine(Path.GetTempPath(), "LocalizationToolExample-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Without this, the relative name backup/a.loc and Directory.GetFiles("backup") inside
            // Files would resolve against wherever the program was started.
            Directory.SetCurrentDirectory(dir);
            Console.WriteLine("Working folder: " + dir);

            Console.WriteLine();
            Console.WriteLine("== Parameters (project file)");
            string project = Path.Combine(dir, "project.loc");
            Parameters.makeFile(project, new Dictionary<string, string> { { "Languagename", "Deutsch" }, { "locked", "1" } });
            Parameters parameters = new Parameters(project);
            Console.WriteLine("read(\"Languagename\") -> " + parameters.read("Languagename"));
            Console.WriteLine("read(\"locked\") -> " + parameters.read("locked"));
            Console.WriteLine("read(\"Version\") -> " + parameters.read("Version"));
            Console.WriteLine("read(\"NoSuchName\") -> " + (parameters.read("NoSuchName") ?? "null"));
            parameters.write("Languagename", "Dansk");
            parameters.write("NoSuchName", "x");
            // A second instance is read, so the printed values do not come from the object that
            // did the writing.
            Parameters reloaded = new Parameters(project);
            Console.WriteLine("after write(\"Languagename\", \"Dansk\"), a new Parameters reads -> " + reloaded.read("Languagename"));
            Console.WriteLine("after write(\"NoSuchName\", \"x\"), a new Parameters reads -> " + (reloaded.read("NoSuchName") ?? "null"));
            string notes = Path.Combine(dir, "notes.txt");
            File.WriteAllText(notes, "no xml");
            string other = Path.Combine(dir, "other.xml");
            File.WriteAllText(other, "<Other><locked>0</locked></Other>");
            Console.WriteLine("isProjectfile(project.loc) -> " + Parameters.isProjectfile(project));
            Console.WriteLine("isProjectfile(notes.txt) -> " + Parameters.isProjectfile(notes));
            Console.WriteLine("isProjectfile(other.xml) -> " + Parameters.isProjectfile(other));

            Console.WriteLine();
            Console.WriteLine("== Files (backups), with the relative name backup/a.loc");
            Directory.CreateDirectory("backup");
            string loc = Path.Combine("backup", "a.loc");
            File.WriteAllText(loc, "text");
            Console.WriteLine("wasBackuped -> " + Files.wasBackuped(loc));
            // No backup exists yet, so the highest number found is 0 and this prints
            // backup/a.loc.1; getNewName creates nothing, so the first Backup below gets the same
            // name.
            Console.WriteLine("getNewName -> " + Files.getNewName(loc));
            for (int i = 0; i < 4; i++)
                Console.WriteLine("Backup -> " + Files.Backup(loc));
            Console.WriteLine("wasBackuped -> " + Files.wasBackuped(loc));
            // Backups 1 to 4 are walked as 4, 3, 2, 1; the keep count of 1 is used up by 4, so 3,
            // 2 and 1 are deleted and the listing shows a.loc and a.loc.4.
            Files.removeOldBackups(loc, 1);
            Console.WriteLine("after removeOldBackups(.., 1) the folder holds: " + Listing("backup"));

            Console.WriteLine();
            Console.WriteLine("== FileCommunication (marker-file handshake, both sides in folder comm)");
            string comm = Path.Combine(dir, "comm");
            Directory.CreateDirectory(comm);
            FileCommunication.init(comm, null);
            FileCommunication.addcommand("H1", "CMD", "arg1", "arg2");
            Console.WriteLine("canSend(H1) -> " + FileCommunication.canSend("H1"));
            // State 0 with a queued command: H1_DAT is written with the three lines and the
            // command leaves the queue.
            FileCommunication.Sendstatemachine("H1");
            Console.WriteLine("Sendstatemachine(H1): " + Listing(comm));
            // State 4, so the sender adds H1_RDY and the data becomes readable.
            FileCommunication.Sendstatemachine("H1");
            Console.WriteLine("Sendstatemachine(H1): " + Listing(comm));
            // Data and ready give state 6, so this prints False.
            Console.WriteLine("canSend(H1) -> " + FileCommunication.canSend("H1"));
            // State 6 is the only state that returns data, so data is not null here; the receiver
            // also creates H1_ACK.
            FileCommData data = FileCommunication.Receivestatemachine("H1");
            Console.WriteLine("Receivestatemachine(H1) -> " + data.handle + ": " + data.line1 + " / " + data.line2 + " / " + data.line3 + "; " + Listing(comm));
            // State 7: the sender deletes H1_RDY, leaving data plus ack.
            FileCommunication.Sendstatemachine("H1");
            Console.WriteLine("Sendstatemachine(H1): " + Listing(comm));
            // State 5: H1_DAT is deleted, leaving only H1_ACK.
            FileCommunication.Sendstatemachine("H1");
            Console.WriteLine("Sendstatemachine(H1): " + Listing(comm));
            // State 1: the receiver deletes the leftover ack and returns null, which brings the
            // handle back to idle.
            data = FileCommunication.Receivestatemachine("H1");
            Console.WriteLine("Receivestatemachine(H1) -> " + (data == null ? "null" : data.line1) + "; " + Listing(comm));
            Console.WriteLine("canSend(H1) -> " + FileCommunication.canSend("H1"));

            Console.WriteLine();
            Console.WriteLine("== PackageHandler");
            string content = Path.Combine(dir, "content");
            Directory.CreateDirectory(Path.Combine(content, "database"));
            File.WriteAllText(Path.Combine(content, "database", "database.xml"), "<database/>");
            File.WriteAllLines(Path.Combine(content, "version.txt"), new[] { "PACKAGE 1.2", "APPLICATION EG3500", "HANDOFF 7" });
            string zip = Path.Combine(dir, "package.zip");
            // CreateFromDirectory stores the folder's contents at the archive root, so version.txt
            // lands directly in the extraction folder where extract looks for it.
            ZipFile.CreateFromDirectory(content, zip);
            // An empty string between the quotes means success.
            Console.WriteLine("extract(package.zip, pkg, true) -> \"" + PackageHandler.extract(zip, Path.Combine(dir, "pkg"), true) + "\"");
            Console.WriteLine("getPackageversion -> " + PackageHandler.getPackageversion());
            Console.WriteLine("getApplication -> " + PackageHandler.getApplication());
            Console.WriteLine("getHandoff -> " + PackageHandler.getHandoff());
            Console.WriteLine("path_base -> " + PackageHandler.path_base());
            Console.WriteLine("path_database -> " + PackageHandler.path_database() + " (holds " + Listing(PackageHandler.path_database()) + ")");
            Console.WriteLine("path_exeltemplate -> " + PackageHandler.path_exeltemplate());
            Console.WriteLine("path_resource -> " + PackageHandler.path_resource());
            Console.WriteLine("path_simresource -> " + PackageHandler.path_simresource());
            Console.WriteLine("path_simulation -> " + PackageHandler.path_simulation());
            File.Delete(Path.Combine(content, "version.txt"));
            string noVersion = Path.Combine(dir, "noversion.zip");
            ZipFile.CreateFromDirectory(content, noVersion);
            // This prints "incorrect package file"; extractionPath now points to pkg2 and the
            // three version values are reset to empty, so the getters above would no longer return
            // the first package's values.
            Console.WriteLine("extract(noversion.zip, pkg2, true) -> \"" + PackageHandler.extract(noVersion, Path.Combine(dir, "pkg2"), true) + "\"");

            Console.WriteLine();
            Console.WriteLine("== Processes");
            Console.WriteLine("ExecuteCommand(hostname, redirected) -> " + Processes.ExecuteCommand(dir, "hostname", "", true, true));
            Console.WriteLine("IsProcessOpen(\"LocalizationToolExample\") -> " + IsOpen("LocalizationToolExample"));
            // A copy under a name of its own, so killProcess ends only the process started here.
            bool windows = Path.DirectorySeparatorChar == '\\';
            string sleeper = Path.Combine(dir, windows ? "ltsleeper.exe" : "ltsleeper");
            // On Windows the example's own assembly is copied, and a numeric argument makes it
            // only sleep; elsewhere /bin/sleep is copied, which sleeps for the given seconds.
            File.Copy(windows ? typeof(Program).Assembly.Location : "/bin/sleep", sleeper);
            Processes.ExecuteCommand(dir, sleeper, "30", false, false);
            // The half-second pauses give the child time to start, and later time to end, before
            // the process list is checked.
            Thread.Sleep(500);
            Console.WriteLine("started ltsleeper 30; IsProcessOpen(\"ltsleeper\") -> " + IsOpen("ltsleeper"));
            Processes.killProcess("ltsleeper");
            Thread.Sleep(500);
            Console.WriteLine("killProcess(\"ltsleeper\"); IsProcessOpen(\"ltsleeper\") -> " + IsOpen("ltsleeper"));

            Console.WriteLine();
            Console.WriteLine("== WWResource");
            string res = Path.Combine(dir, "English.res");
            File.WriteAllLines(res, new[] { "0000001A0100", "00000100xxxxxxxxxxxxxxxx00000002" });
            Console.WriteLine("getNoOfAlternatives(English.res, 26) -> " + WWResource.getNoOfAlternatives(res, 26));
            Console.WriteLine("getNoOfAlternatives(English.res, 27) -> " + WWResource.getNoOfAlternatives(res, 27));
            Console.WriteLine("createNewVersionLine(\"V 1.02 build 7   \", \"_L1\") -> \"" + WWResource.createNewVersionLine("V 1.02 build 7   ", "_L1") + "\"");

            Console.WriteLine();
            Console.WriteLine("== Langu");
            Langu langu = new Langu(2, 7, "de");
            Console.WriteLine("new Langu(2, 7, \"de\") -> position " + langu.position + ", enumvalue " + langu.enumvalue + ", shortcut " + langu.shortcut);
        }

        /// <summary>
        /// Processes.IsProcessOpen; on Mono a process that ends while it reads the names makes it
        /// throw, so it is asked again.
        /// </summary>
        static bool IsOpen(string name)
        {
            // Attempts with i from 0 to 9 swallow the exception; the eleventh attempt lets it
            // propagate, so at most eleven calls are made.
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

        /// <summary>The names of the files in a folder, sorted.</summary>
        static string Listing(string folder)
        {
            string[] names = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            // An empty folder prints "(no files)" instead of an empty string, as after the
            // handshake returns to idle.
            return names.Length == 0 ? "(no files)" : string.Join(" ", names);
        }
    }
}
