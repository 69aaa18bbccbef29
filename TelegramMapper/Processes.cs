/*
 * Starts external programs and checks whether a process is running.
 */
using System;
using System.Linq;
using System.Diagnostics;

using System.Windows.Forms;

namespace TelegramMapper
{
    class Processes
    {
        /// <summary>
        /// Starts the command without the shell, in the given working directory, and optionally
        /// waits for it to end. If starting it fails, a message box names the program instead of
        /// throwing.
        /// </summary>
        public static void ExecuteCommand(string path, string command, string arguments, bool waitforexit)
        {
            ProcessStartInfo info = new ProcessStartInfo(command, arguments);

            info.CreateNoWindow = false;
            info.UseShellExecute = false;
            info.WorkingDirectory = path;

            try
            {
                Process p = Process.Start(info);
                if (waitforexit)
                {
                    p.WaitForExit();
                }
                p.Close();
            }
            catch
            {
                MessageBox.Show("Cannot execute " + info.FileName, "execution", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Matches by substring on process names, case-sensitive, so any name containing the text
        /// counts as running.
        /// </summary>
        public static bool IsProcessOpen(string name)
        {
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName.Contains(name))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
