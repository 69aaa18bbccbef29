/*
 * Runs external programs and finds or kills running processes by name. ExecuteCommand starts a
 * program in a working directory and can collect its standard output, via OutputHandler, into a
 * shared static string it returns.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;


namespace LocalizationTool {
public static class Processes {

	private static string ExecuteResult = "";
	public static string ExecuteCommand(
		string path,
		string command,
		string arguments,
		bool waitforexit,
		bool redirectOutput
	) {
		ExecuteResult = ""; // reset in case you want to re-use the object
		Process p = new Process();
		ProcessStartInfo inf = p.StartInfo;
		inf.FileName = command;
		inf.Arguments = arguments;
		inf.UseShellExecute = false;
		inf.WorkingDirectory = path;
		inf.CreateNoWindow = redirectOutput;
		if (redirectOutput) {
			inf.RedirectStandardOutput = true;
			// this is how you tie in to the async read:
			p.OutputDataReceived += new DataReceivedEventHandler(OutputHandler);
		}
		
		try {
			p.Start();
			if (redirectOutput) {
				// Output lines arrive on another thread; without waitforexit the result holds only
				// lines received before the return.
				p.BeginOutputReadLine();
			}
			if (waitforexit) {
				p.WaitForExit();
			}
			p.Close();
		} catch (Exception) {
			MessageBox.Show("Cannot execute " + inf.FileName, "execution", MessageBoxButtons.OK);
		}
		return ExecuteResult;
	}
	
    private static void OutputHandler(object sendingProcess,
       DataReceivedEventArgs outLine) {
		   // Lines are joined with no separator: output "ab" then "cd" returns "abcd".
		   ExecuteResult += outLine.Data;
    }
	
	// check if a process is open
	public static bool IsProcessOpen(string name) {
		foreach (Process clsProcess in Process.GetProcesses())
		{
			// Substring match: "note" finds "notepad", while killProcess needs the exact name.
			if (clsProcess.ProcessName.Contains(name)) {
				return true;
			}
		}
		return false;
	}
	
	// kills a process
	public static void killProcess(string name) {
		foreach (Process clsProcess in Process.GetProcessesByName(name))
		{
			clsProcess.Kill();
		}
	}
}
}
