/*
 * Checks text lines for characters UTF-8 cannot carry here and optionally rewrites characters
 * listed in a replacement table. setupDictionary must run first to fill the shared static
 * Replacement map from a string of hex pairs. checkLine then encodes a line to UTF-8, walks its
 * byte sequences, decodes each code point, flags errors and applies the map. analyse runs
 * checkLine over every line of a file and writes a diagnosis file, plus a corrected file when
 * asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
namespace HMIListGenerator
{
    public static class UTF8check
    {
        /// <summary>
        /// Maps code points to replacement code points. It stays null until setupDictionary runs;
        /// before that, checkLine falls into its catch and reports each non-empty line as not
        /// UTF-8.
        /// </summary>
        static Dictionary<int, int> Replacement;
		/// <summary>
		/// File.ReadAllLines substitutes this character for bytes it cannot decode, so finding it
		/// in a line is reported as invalid input.
		/// </summary>
		static int NON_UTF8_CHARACTER = 0xFFFD; // "not possible" by UTF-8 !!! - the replacement character

        /// <summary>
        /// Parses comma-separated hex entries of the form "from:to" or "start-end:to". A range maps
        /// each code in start..end to to plus its offset from start; for example, "10-12:40" maps
        /// 0x10 to 0x40, 0x11 to 0x41 and 0x12 to 0x42. Empty entries are skipped, a code given
        /// twice makes Dictionary.Add throw, and each call starts a new map.
        /// </summary>
        public static void setupDictionary(string pairs)
		{
			Replacement = new Dictionary<int, int>();
            string[] expressions = pairs.Split(",".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
			foreach (string expr in expressions)
			{
				string[] pair = expr.Split(":".ToCharArray());
				if (pair[0].Contains("-"))
				{
                    string[] interval = pair[0].Split("-".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
					int start = System.Convert.ToInt32(interval[0],16);
					int end = System.Convert.ToInt32(interval[1],16);
                    int newOffsetStart = System.Convert.ToInt32(pair[1],16);
					for (int i = start; i <= end; i++)
					{
						Replacement.Add(i,newOffsetStart + i - start);
					}
				}
				else
				{
					Replacement.Add(System.Convert.ToInt32(pair[0],16),System.Convert.ToInt32(pair[1],16));
				}
			}
		}
        /// <summary>
        /// Returns the mapped value with changed set when unicodeval is in the map, otherwise
        /// unicodeval itself with changed false.
        /// </summary>
        private static int replace(int unicodeval, ref Boolean changed)
        {
			int newval = -1;
            if (Replacement.TryGetValue(unicodeval,out newval))
			{
                changed = true;
                return (newval);
			}
			changed = false;
            return (unicodeval);
        }

        /// <summary>
        /// UTF-8 continuation bytes have 10 as their top two bits.
        /// </summary>
        private static Boolean isFollowerByte(byte inbits)
        {
            return ((inbits & 0xC0) == 0x80);
        }
        /// <summary>
        /// Returns the rewritten line only when doReplace is set and at least one replacement
        /// happened, otherwise the original line. error and diagnosis are only set here, never
        /// cleared, so callers pass them in reset. On an error the original line is returned at
        /// once, without any replacements made before it.
        /// </summary>
        public static string checkLine(string line, ref Boolean error, ref string diagnosis,Boolean doReplace)
		{
			List<byte> fixin = new List<byte>();
			Boolean changeDone = false;
			try
			{
				// Get the UTF8 encodes bytes of the string line
				
				byte[] bytes = Encoding.UTF8.GetBytes(line);
                int position = 0;
                int count = bytes.Count();
                while (true)
				{
                    int currentUnicodeValue = 0;
					List<byte> charbytes = new List<byte>();
                    if (position >= count)
                        break; // empty line
                    byte leading = bytes[position++];

                    // Single-byte codes still pass through replace below, so a map entry for one
                    // of them does change it.
                    if ((leading & 0x80) == 0) // (leading & 0x1000_0000 == 0b0000_0000)
                    {
                        // Ignore ASCII characters
                        currentUnicodeValue = leading; // force passthrough silently.
                        charbytes.Add(leading);
                    }
                    else if ((leading & 0xE0) == 0xC0) // (leading & 0xAAA0_0000 == 0b1100_0000)
                    {
                        // We found a character consisting of two UTF-8 bytes. See l.: http://de.wikipedia.org/wiki/UTF-16
                        byte follower = bytes[position++];

                        // Check if the second bytes' leading begin with '10'
                        if (!isFollowerByte(follower))
                        {
                            // No? Bomb goes off...
                            error = true;
                            diagnosis = "line=\"" + line + "\" : not UTF-8";
							return (line);
                        }
                        else // Everything's alright.
                        {
                            // Convert it to a big-endian-unicode value.
                            int bHi = (leading & 0x1F) << 6;
                            int bLo = follower & 0x3F;
                            currentUnicodeValue = bHi + bLo;
                            charbytes.Add(leading);
                            charbytes.Add(follower);
                        }
                    }
                    else if ((leading & 0xF0) == 0xE0) // (leading & 0xAAAA_0000 == 0b1110_0000)
                    {
                        // We found a character consisting of three UTF-8 bytes
                        // Check if the leading two bytes for the second and third byte begin with '10'
                        byte follower = bytes[position++];
                        if (!isFollowerByte(follower))
                        {
                            // No? Bomb goes off...
                            error = true;
                            diagnosis = "line=\"" + line + "\" : not UTF-8";
                            return (line);
                        }
                        byte follower2 = bytes[position++];
                        if (!isFollowerByte(follower2))
						{
                            // No? Bomb goes off...
                            error = true;
                            diagnosis = "line=\"" + line + "\" : not UTF-8";
							return (line);
						}

                        // Everything is alright.
                        // Convert them to a big-endian-unicode value.
                        int bHi = (leading & 0xF) << 12;
                        int bMd = (follower & 0x3F) << 6;
                        int bLo = follower2 & 0x3F;
                        currentUnicodeValue = bHi + bMd + bLo;
                        charbytes.Add(leading);
                        charbytes.Add(follower);
                        charbytes.Add(follower2);
					}
					else // ((leading & 0x11110000) == 0b11110000)
					{
						// Oops - four bytes UTF-8 sequences are not supported 
						error = true;
						diagnosis = "line=\"" + line + "\" : not UTF-8";
						return (line);
					}
					if(currentUnicodeValue == NON_UTF8_CHARACTER)
					{
						error = true;
						diagnosis = "line=\"" + line + "\" : not UTF-8";
						return (line);
					}
					Boolean haschanged = false;
					int newval = replace(currentUnicodeValue, ref haschanged);
					if (haschanged)
					{
						// diagnosis keeps only the last replacement made in a line.
						diagnosis = "line=\"" + line + "\" : replaced 0x" + currentUnicodeValue.ToString("X") + " with 0x" + newval.ToString("X");
						changeDone = true;
						// The new value is written as one big-endian UTF-16 unit and converted to
						// UTF-8, so only its low 16 bits are used.
						byte[] newBytes = new byte[] {(byte)(newval >> 8), (byte)(newval & 0xFF)};
                        byte[] utf8repr = Encoding.Convert(Encoding.BigEndianUnicode,Encoding.UTF8,newBytes);
						foreach (byte i in utf8repr)
						{
                            fixin.Add(i);
						}
					}
                    else
                    {
                        foreach(byte rep in charbytes)
                        {
                            fixin.Add(rep);
                        }
                    }
				}
                if (doReplace)
                {
                    if (changeDone)
                    {
                        return (Encoding.UTF8.GetString(fixin.ToArray()));
                    }
                }
                return (line);
			}
			catch
			{
				// Any exception, such as a null Replacement map, ends up here and is reported as
				// not UTF-8, with the line returned unchanged.
				error = true;
				diagnosis = "error in line <" + line + "> : not UTF-8";
				return (line);
			}
        }

        /// <summary>
        /// Returns true when any line produced a diagnosis, whether an error or a replacement.
        /// Replacements are reported even when replace is false, since checkLine computes them
        /// either way. The diagnosis file is always written, empty if nothing was found; the
        /// corrected file is written only when replace is set, one line per input line.
        /// </summary>
        public static Boolean analyse(string filename, string correctedFilename, string diagnosisfilename, Boolean replace)
		{
            TextWriter twC = null;
            TextWriter twD = null;
            string[] lines = File.ReadAllLines(filename);
			if (replace)
			{
                twC = new StreamWriter(correctedFilename);
			}
            List<string> diagnosis = new List<string>();
            int lineno = 0;
            foreach (string line in lines)
			{
                lineno++;
                Boolean error = false;
                string diagnosisline = "";
                string newline = checkLine(line, ref error, ref diagnosisline, replace);
				if (replace)
				{
					twC.WriteLine(newline);
				}
                if (diagnosisline != "")
				{
					// Line numbers start at 1.
					diagnosis.Add("line#" + lineno.ToString() + " : " + diagnosisline);
				}
			}
			if (replace)
			{
				twC.Close();
			}

            twD =  new StreamWriter(diagnosisfilename);
			foreach (string dline in diagnosis)
			{
				twD.WriteLine(dline);
			}
			twD.Close();
            if (diagnosis.Count() == 0)
            {
                return (false);
            }
			else
			{
				return (true);
			}
		}

    }

}
