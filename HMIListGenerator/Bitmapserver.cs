/*
 * Builds a numbered list of bitmaps from a list file, then writes them into a text resource file
 * and a C header of matching #define ids. init must run before GenerateFile, because both use the
 * static BitmapList. Index 0 holds a name-only placeholder, so each real bitmap's numeric id
 * equals its list position. Each bitmap is written as its metadata lines followed by its encoded
 * bytes, 10 to a line, each line ending in a checksum.
 */
using System;

namespace HMIListGenerator
{
    static class BitmapServer
    {
        /// <summary>
        /// Filled by init and read by GenerateFile.
        /// </summary>
        static System.Collections.ArrayList BitmapList;
        static string filename;

        public static void init(string _filename, string _path)
        {
            filename = _filename;
            BitmapList = new System.Collections.ArrayList(50);
            System.IO.TextReader tr=new System.IO.StreamReader(filename);
            if (tr != null)
            {
                bool headerload=false;
                while (true)
                {
                    string line = tr.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    // Lines starting with # are skipped; other lines are split at the first comma
                    // only, so the file part may contain commas, and lines without a comma are
                    // ignored.
                    if (!line.StartsWith("#"))
                    {
                        string[] seplist={","};
                        string[] parts=line.Split(seplist, 2, StringSplitOptions.None);
                        if (parts.Length == 2)
                        {
                            string bitmapname = parts[0].Trim();
                            string bitmapfile = parts[1].Trim();
                            // The first valid line only supplies the name defined as 0; its file
                            // part is never read.
                            if (!headerload)
                            {
                                headerload = true;
                                //create 'blank' first element at index 0 to get correct indices when writing to file
                                BitmapList.Add(new BitmapInformation(bitmapname));
                            }
                            else
                            {
                                // _path is prepended as is, so it must end with its own directory
                                // separator.
                                BitmapList.Add(new BitmapInformation(bitmapname, _path+bitmapfile));
                            }
                        }
                    }
                }
                tr.Close();
            }
        }

        /// <summary>
        /// Returns true, after deleting both output files, when any bitmap has NoOfBytes 0;
        /// otherwise both files are kept and false is returned.
        /// </summary>
        static public bool GenerateFile(string filnam, string version, string headerfile)
        {
            bool error = false;
            System.IO.StreamWriter tw=new System.IO.StreamWriter(System.IO.File.Create(filnam));
            System.IO.StreamWriter headerwriter = new System.IO.StreamWriter(System.IO.File.Create(headerfile));

            tw.WriteLine("BITMAPRESOURCE");
            tw.WriteLine(version);
            tw.WriteLine("Format: 3 lines header, then number of bitmaps, then for each bitmap: TextId, numericId, width, height, noofbytes, bytes in groups of 10 with checksum");
            // The count leaves out the placeholder at index 0.
            tw.WriteLine((BitmapList.Count-1).ToString());
            headerwriter.WriteLine("#define " + ((BitmapInformation)BitmapList[0]).BitmapName + " 0");

            for (int i = 1; i < BitmapList.Count; i++)  //skip first one
            {
                BitmapInformation info = (BitmapInformation)(BitmapList[i]);
                tw.WriteLine(info.BitmapName);
                if (info.NoOfBytes == 0)
                {
                    error = true;
                }
                // The numeric id is the list index, the same value as the #define written for this
                // bitmap.
                tw.WriteLine(i.ToString());
                tw.WriteLine(info.width.ToString());
                tw.WriteLine(info.height.ToString());
                tw.WriteLine(info.NoOfBytes.ToString());
                tw.Flush();
                headerwriter.WriteLine("#define " + info.BitmapName + " " + i.ToString());
                headerwriter.Flush();
                // Each line holds 10 bytes as Hex8 text, zero-filled past NoOfBytes, then a
                // checksum; NoOfBytes 23 gives lines starting at 0, 10 and 20, the last with 3
                // data bytes and 7 zeros.
                for (int start = 0; start < info.NoOfBytes; start += 10)
                {
                    int cs = 0;
                    for (int j = 0; j < 10; j++)
                    {
                        int val;
                        if (start + j >= info.NoOfBytes)
                        {
                            val = 0;
                        }
                        else
                        {
                            val = (info.Bitmapdata[(start + j)]);
                        }
                        tw.Flush();
                        tw.Write(Helpers.Hex8(val, ref cs));
                    }
                    // cs is negated and kept to its low byte; for example, cs 0x1F3 gives
                    // (-0x1F3)&255 = 0x0D.
                    cs = (-cs) & 255;
                    tw.Flush();
                    tw.WriteLine(Helpers.Hex8(cs));
                }
            }
            tw.Flush();
            tw.Close();
            headerwriter.Flush();
            headerwriter.Close();
            // Every bitmap has already been written by this point, even when an error was found;
            // the files are removed only now.
            if(error) 
            {
                System.IO.File.Delete(filnam);
                System.IO.File.Delete(headerfile);
            }
            return error;
        }
    }
}
