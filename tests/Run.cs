using System;
using System.IO;

namespace Tests
{
    /// <summary>Runs the jobs as a user's command line does, in a new temporary folder.</summary>
    static class Run
    {
        /// <summary>A new empty folder, made the current one; files named in the jobs' arguments are relative to it.</summary>
        public static string InNewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            return folder;
        }

        /// <summary>The path of a file kept under tests/data.</summary>
        public static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }
    }
}
