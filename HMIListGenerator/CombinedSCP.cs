/*
 * Writes a text file of address-tagged hex lines: first a product line, then one section for each
 * target name and source file pair, then an end line. In each section the UTF-8 target name goes
 * to an address range starting at 0x80000000, followed by the source file's bytes from address 0.
 * The file bytes are split into blocks of the size passed to create, each block starting with a
 * write line that gives its address and length. Every hex line holds at most 16 bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace HMIListGenerator
{
    static class combinedSCP
    {
        /// <summary>
        /// MAX_BYTES_PER_BLOCK is shared static state: create overwrites it on each call, and
        /// lines_blocks uses it during that call.
        /// </summary>
        private static int MAX_BYTES_PER_LINE = 16;
        private static int MAX_BYTES_PER_BLOCK = 512;
        /// <summary>
        /// Name bytes are addressed from 0x80000000, file contents from 0.
        /// </summary>
        private static UInt32 STARTADDRESS_NAME = 0x80000000;
        private static UInt32 STARTADDRESS_DATA = 0x00000000;

        /// <summary>
        /// The second address is start plus length, so 5 bytes at 0x80000000 give "begin 80000000
        /// 80000005".
        /// </summary>
        static string line_begin(UInt32 startaddr, int length)
        {
            return "begin " + startaddr.ToString("X8") + " " + (startaddr + length).ToString("X8");
        }

        static string line_write(UInt32 startaddr, int length)
        {
            return "write " + startaddr.ToString("X8") + " " + length.ToString();
        }

        /// <summary>
        /// Adds up to 16 bytes from offset as space-separated hex and always moves offset forward
        /// by 16, so offset can pass the array end; the callers stop once offset &gt;= length.
        /// </summary>
        static string line_bytes(byte[] bytes, ref int offset)
        {
            string line = "";
            int length = bytes.Length;
            int i;
            for (i = offset; i < (offset + MAX_BYTES_PER_LINE); i++)
            {
                if (i < length)
                {
                    line += bytes[i].ToString("X2") + " ";
                }
            }
            offset = i;
            return line.Trim();
        }

        static List<string> lines_bytes(byte[] bytes, ref int offset, int maxbytes)
        {
            List<string> linelist = new List<string>();
            int length = bytes.Length;
            while (offset < length)
            {
                linelist.Add(line_bytes(bytes, ref offset));
            }
            return linelist;
        }

        /// <summary>
        /// A begin line and a write line cover the whole name, followed by its bytes; the name is
        /// not split into blocks.
        /// </summary>
        static List<string> lines_name(string name)
        {

            List<string> linelist = new List<string>();
            int length = System.Text.Encoding.UTF8.GetByteCount(name);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(name);
            linelist.Add(line_begin(STARTADDRESS_NAME, length));
            linelist.Add(line_write(STARTADDRESS_NAME, length));
            int offset = 0;
            linelist.AddRange(lines_bytes(bytes, ref offset, MAX_BYTES_PER_BLOCK) );
            return linelist;
        }

        /// <summary>
        /// Stops after maxbytes from the starting offset; since each line takes 16 bytes, a
        /// 512-byte block gives 32 lines and the next block starts exactly on that boundary.
        /// </summary>
        static List<string> lines_block(byte[] bytes, ref int offset, int maxbytes)
        {
            List<string> linelist = new List<string>();
            int length = bytes.Length;
            int startoffset= offset;
            while (offset < length && offset < startoffset + maxbytes) 
            {
                if (offset >= length)
                {
                    break;
                }
                linelist.Add(line_bytes(bytes, ref offset));
            }
            return linelist;
        }

        static List<string> lines_blocks(byte[] bytes, ref int offset)
        {
            List<string> linelist = new List<string>();
            int length = bytes.Length;
            linelist.Add(line_begin(STARTADDRESS_DATA, length));
            UInt32 startaddr = STARTADDRESS_DATA;
            while (offset < length)
            {
                int blocklength = length - offset;
                if (blocklength > MAX_BYTES_PER_BLOCK)
                {
                    blocklength = MAX_BYTES_PER_BLOCK;
                }
                linelist.Add(line_write(startaddr, blocklength));
                linelist.AddRange(lines_block(bytes, ref offset, MAX_BYTES_PER_BLOCK));
                startaddr += (UInt32)MAX_BYTES_PER_BLOCK;
            }
            return linelist;
        }

        /// <summary>
        /// Creates a combined SCP file to be combined with a base SCP file
        /// </summary>
        /// <returns>true if errors occurred</returns>
        public static bool create(string itemnumber, int BytesPerBlock, string targetfilename, List<string> targetnames, List<string> sources)
        {
            // Sets the block size that lines_blocks uses for this call.
            MAX_BYTES_PER_BLOCK = BytesPerBlock;
            var writer=new StreamWriter(File.Create(targetfilename));
            writer.WriteLine("product " + itemnumber);

            // targetnames sets the loop count; sources must have at least as many entries, paired
            // by index.
            for (int sourceNum = 0; sourceNum < targetnames.Count(); sourceNum++)
            {
                var targetname = targetnames[sourceNum];
                var sourcename = sources[sourceNum];
                foreach (string line in lines_name(targetname))
                {
                    writer.WriteLine(line);
                }
                // read the file
                byte[] bytes;
                try
                {
                    bytes = File.ReadAllBytes(sourcename);
                }
                catch
                {
                    Console.WriteLine("ERROR: could not access file " + sourcename);
                    // On a read error the file is left incomplete.
                    writer.Close();
                    return true;
                }


                // offset starts at 0 for each source and is advanced by lines_blocks.
                int offset = 0;
                foreach (string line in lines_blocks(bytes, ref offset))
                {
                    writer.WriteLine(line);
                }
            }
            // The end line is written only when every source file could be read.
            writer.WriteLine("end");
            writer.Close();
            return false;
        }
    }
}
