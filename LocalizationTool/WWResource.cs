using System;
using System.IO;
using System.Linq;

namespace LocalizationTool {
// this class deal with WWStudio resource files, such as English.res
// the functions are able to read WWStudio resource files to get information about them and make simple modifications to them
static class WWResource {
	// possible stated when reading
	const int state_init = 0;     // init, searching for index
	const int state_gotIndex = 1; // found index, searching for number of alternative
	const int state_gotValue = 2;   // found number of alternatives, done
	
// finds number of alternatives from res-file with the given index
	public static int getNoOfAlternatives(string filename, int index) {
		int noOfAlternatives = -1; // return this. -1 is an error
		// The index is matched as 4 upper-case hex digits, e.g. 26 becomes "001A", at columns 4-7
		// of a trimmed line.
		string indexString = index.ToString("X4");
		string linkString = "";
		
		StreamReader file = new System.IO.StreamReader(System.IO.File.OpenRead(filename));
		int state = state_init;
		while (!file.EndOfStream && state != state_gotValue) {
			string line = file.ReadLine().Trim();
			switch(state) {
				case state_init:                                         // searches for index
					try {
						// Short lines throw in Substring and are skipped by the empty catch.
						if (line.Substring(4,4) == indexString) {
							linkString = line.Substring(8,4);
							state = state_gotIndex;
						}
					} catch {}
					break;
				case state_gotIndex:                                    // searches for link to number of alternatives
					try {
						if (line.Substring(4,4) == linkString) {
							// Eight hex digits at column 24 hold the highest alternative number,
							// so "00000002" gives 3 alternatives; -1 is returned if the index or
							// link is not found.
							noOfAlternatives = Convert.ToInt32(line.Substring(24, 8), 16) + 1;
							state = state_gotValue;
						}
					} catch {}
					break;
			}
		}
		file.Close();
		return noOfAlternatives;
	}
	
	// used for replacing the version line which is no. 12 in res-files
	// takes is the previous version line and a suffix to be appended
	public static string createNewVersionLine(string previousVersion, string suffix) {
		int length = previousVersion.Length;
		int suffixLength = suffix.Length;
		char[] charArray = previousVersion.ToCharArray();
		
		bool write_spaces = false;
		int number_ends = 0;
		// finds length of numeric part
		for (int i = 0; i < charArray.Length; i++) {
			if (write_spaces == false && charArray[i] == ' ') {
				write_spaces = true;
			} else if (charArray[i] == ' ') {
				number_ends = i;
				break;
			}
		}
		
		// With fewer than two spaces number_ends stays 0 and the whole old text is dropped.
		string s = previousVersion.Remove(number_ends);
		// Padding keeps the line at its old length unless the kept text is already longer than
		// length minus the suffix length.
		s = s.PadRight(length - suffixLength);
		s = s + suffix;
		return s;
	}
}}
