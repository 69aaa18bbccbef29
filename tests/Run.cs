using System;
using System.IO;
using System.Reflection;

namespace Tests
{
    /// <summary>Runs the HMIListGenerator program's Main as a user's command line does, in a new temporary folder.</summary>
    static class Run
    {
        public static int HMIListGenerator(params string[] args)
        {
            MethodInfo main = typeof(HMIListGenerator.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return (int)main.Invoke(null, new object[] { args });
        }

        /// <summary>Runs the HMIListGenerator program's Main and gives what it printed.</summary>
        public static int HMIListGenerator(out string printed, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter capture = new StringWriter();
            Console.SetOut(capture);
            try
            {
                return HMIListGenerator(args);
            }
            finally
            {
                Console.SetOut(console);
                printed = capture.ToString();
            }
        }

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
