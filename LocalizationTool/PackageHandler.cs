/*
 * Unpacks a zip package into a folder and reads its version.txt, keeping the folder and the
 * package, application and handoff values in static fields. extract must run first: the path_
 * helpers join a fixed subfolder name onto the stored folder, and the getters return what the last
 * extract read. extract returns an empty string on success, a fixed message if version.txt or one
 * of its three keys is missing, or the exception text if anything throws.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace LocalizationTool {

class PackageHandler {

	const string SUBSUB_database = "database";
	const string SUBSUB_exeltemplate = "Exeltemplate";
	const string SUBSUB_resource = "resource";
	const string SUBSUB_simresource = "simresource";
	const string SUBSUB_simulation = "Simulation";

	const string FILE_version = "version.txt";

	public static string extractionPath = "";
	static string packageversion = "";
	static string application = "";
	static string handoff = "";

	public static string extract(string zipFilename, string _extractionPath, bool deleteBefore) {
		// Clearing these first keeps values from an earlier package out of a failed one.
		packageversion = application = handoff = "";
		try {
			extractionPath = _extractionPath;
			if (deleteBefore && Directory.Exists(extractionPath)) {
				Directory.Delete(extractionPath, true);
			}
			// Without deleteBefore, a file already present at an entry's target makes
			// ExtractToDirectory throw, and extract returns that exception's text.
			ZipFile.ExtractToDirectory(zipFilename, extractionPath);
			string versionFilename = Path.Combine(extractionPath, FILE_version);
			if (!File.Exists(versionFilename)) {
				return "incorrect package file";
			}
			string line = "";
			StreamReader file = new System.IO.StreamReader(System.IO.File.OpenRead(versionFilename));
			while (!file.EndOfStream) {
				line = file.ReadLine().Trim();
				// Only lines of exactly two words count, e.g. "PACKAGE 3" sets packageversion to
				// "3"; a repeated key keeps its last value.
				string[] parts = line.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Count() == 2) {
					if (parts[0] == "PACKAGE") {
						packageversion = parts[1];
					} 
					if (parts[0] == "APPLICATION") {
						application = parts[1];
					} 
					if (parts[0] == "HANDOFF") {
						handoff = parts[1];
					} 
				}
			}
			file.Close();
			// The values were reset at the start, so a key this package lacks fails it.
			if (packageversion == "" || application == "" || handoff == "") {
				return "incorrect package file";
			}
		} catch (Exception ex) {
			return ex.ToString();
		}
		return "";
	}

	public static string path_base() {
		return extractionPath;
	}
	
	public static string path_database() {
		return Path.Combine(extractionPath, SUBSUB_database);
	}

	public static string path_exeltemplate() {
		return Path.Combine(extractionPath, SUBSUB_exeltemplate);
	}

	public static string path_resource() {
		return Path.Combine(extractionPath, SUBSUB_resource);
	}

	public static string path_simresource() {
		return Path.Combine(extractionPath, SUBSUB_simresource);
	}

	public static string path_simulation() {
		return Path.Combine(extractionPath, SUBSUB_simulation);
	}

	public static string getPackageversion() {
		return packageversion;
	}

	public static string getApplication() {
		return application;
	}

	public static string getHandoff() {
		return handoff;
	}

}
}
