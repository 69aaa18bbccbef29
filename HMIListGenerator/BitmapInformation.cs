/*
 * Reads a 4-bit (16 colour) uncompressed BMP file and turns its pixel bytes into a run-length
 * encoded byte array, with the image width, height and encoded length. The filename constructor
 * calls GetCompressedPixFromBitmap. That method checks the header, copies each row's pixel bytes
 * without the row padding, then encodes them, setting width, height and NoOfBytes as side effects.
 * With no file, or when reading fails, NoOfBytes stays 0, which BitmapServer.GenerateFile treats
 * as an error. The name-only constructor makes an entry with no data at all.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;

namespace HMIListGenerator
{
    public class BitmapInformation
    {
        public string BitmapName;
        public string BitmapFilename;
        public byte[] Bitmapdata;
        public int width;
        public int height;
        /// <summary>
        /// Length of the encoded output; set only on a successful read, so it stays 0 for the
        /// fallback bytes, a failed read and the name-only constructor.
        /// </summary>
        public int NoOfBytes;


        public BitmapInformation(string _BitmapName, string _BitmapFilename)
        {
            BitmapFilename = _BitmapFilename;
            BitmapName = _BitmapName;
            // An empty filename gets the three-byte fallback without any file access.
            if (BitmapFilename != "")
            {
                try
                {
                    Bitmapdata = GetCompressedPixFromBitmap();
                }
                catch (Exception)
                {
                    Bitmapdata = new byte[3] { 0, 0, 1 };
                }
            }
            else
            {
                Bitmapdata = new byte[3] { 0, 0, 1 };
            }
        }

        public BitmapInformation(string _BitmapName)
        {
            BitmapName = _BitmapName;
        }


        /// <summary>
        /// Prints an error and returns null for a wrong signature, a bit depth other than 4, a
        /// compression value other than 0, a missing file or any other exception; the finally block
        /// closes the stream on each of these paths.
        /// </summary>
        byte[] GetCompressedPixFromBitmap()
        {
            FileStream fs = null;
            string errormessage = "";
            try
            {
                ArrayList rawdata=new ArrayList(100);
                fs = new System.IO.FileStream(BitmapFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.IO.BinaryReader reader=new BinaryReader(fs);
                // read header
                if (reader.ReadInt16() != 0x4d42)
                {
                    // 0x4d42 is the BMP signature "BM" read as a little-endian 16-bit value.
                    errormessage = BitmapFilename + " is not a BMP file";
                    System.Console.WriteLine("Error: " + errormessage);
                    return null;
                }
                reader.ReadInt32();  // length of file
                reader.ReadInt32(); // must be 0
                reader.ReadInt32(); // offset to bitmapdata in bytes
                reader.ReadInt32(); // length of bitmapinfo header
                // width and height are stored here, before the bit depth and compression checks,
                // so a rejected file still leaves them set.
                width = reader.ReadInt32();  // width in pixels
                height = reader.ReadInt32(); // height in pixels
                reader.ReadInt16(); // number of planes: must be 1
                if (reader.ReadInt16() != 4) // bits per bitmap
                {
                    errormessage = BitmapFilename + " is not a 16 color bitmap";
                    System.Console.WriteLine("Error: " + errormessage);
                    return null;
                }
                if (reader.ReadInt32() != 0) // must be 0
                {
                    errormessage = BitmapFilename + " is not an uncompressed bitmap";
                    System.Console.WriteLine("Error: " + errormessage);
                    return null;
                }
                int imagesize=reader.ReadInt32();  // bitmapdata size; is padded to 4 bytes doublewords !!
                reader.ReadInt32();  // horizontal dpi resolution of target device
                reader.ReadInt32(); //vertical dpi resolution of target device
                reader.ReadInt32(); // number of colors actually used (16 max.)
                reader.ReadInt32(); // number of important colors in palette; 0 means all
                // Skips the 16 four-byte palette entries so the reader reaches the pixel data; the
                // data offset read from the header is discarded, not used for this.
                for (int i = 0; i < 16; i++)
                {
                    reader.ReadInt32();  // we ignore the palette; we take bits as 0000=Black, ..., 1111=White
                }
                // read bitmap data
                int stride = imagesize/height;
                // stride is bytes per stored row, so stride*2 is pixels per row; for width 5 with
                // 4-byte rows, padding is 8-5 = 3 pixels. A height of 0 makes the division above
                // throw, which the general catch reports.
                int padding = (stride*2)-width;  //in pixels
                for (int y = 0; y < height; y++)
                {
                    // read pixels
                    for (int x = 0; x < (width%2==0 ? width/2:width/2+1); x++)
                    {
                        // Each row keeps ceil(width/2) bytes, two pixels per byte, so an odd width
                        // keeps a last byte whose low nibble is row filler; rows are kept in file
                        // order.
                        rawdata.Add(reader.ReadByte());
                    }
                    // padding/2 truncates: in the width-5 example 3 pixels skip 1 byte, so 3+1 = 4
                    // bytes, the full stride, are consumed.
                    for (int x = 0; x < (padding/2); x++)   //2 bytes high in imagesize
                    {
                        reader.ReadByte();  // 'garbage' bytes when width is not multiple of 2 pixels
                    }
                }
                fs.Close();
                // rawdata now contains two pixels per byte (4 bits each); now compress
                ArrayList buffer = new ArrayList(100);
                byte cur;
                // Holds pending bytes that each differ from the byte after them; a group of n is
                // emitted as header byte n-1 followed by the n bytes.
                byte[] literals = new byte[128];
                // count is the number of repeats seen after the first byte of a run; a run of L
                // equal bytes is emitted as header (byte)(1-L) then the byte, so three A's give FE
                // A.
                int count = 0;
                int numbuffer = 0;
                // An empty rawdata makes this index throw, which the general catch reports.
                byte prev = (byte)rawdata[0];
                for (int i = 1; i < rawdata.Count; i++)
                {
                    cur = (byte)rawdata[i];
                    // On a repeat, any pending literals are flushed first; prev was never added to
                    // them, so it becomes the first byte of the new run.
                    if (prev == cur) // nu is count = pos of current
                    {
                        if(numbuffer==0)
                        {
                            count++;
                            // At 128 the run is written with header (byte)(-127) and counting
                            // starts again.
                            if (count == 128)
                            {
                                buffer.Add((byte)(-count+1));
                                buffer.Add(prev);
                                count = 0;
                            }
                        }
                        else
                        {
                            buffer.Add((byte)(numbuffer-1));
                            for (int j = 0; j < numbuffer ; j++)
                            {
                                buffer.Add(literals[j]);
                            }
                            count++;
                            numbuffer = 0;
                        }
                    }
                    else
                    {
                        // cur differs: an open run ends with count+1 bytes, or else prev joins the
                        // literal group, which is flushed once it holds 128 bytes.
                        if (count > 0)
                        {
                            count++;
                            buffer.Add((byte)(-count+1));
                            buffer.Add(prev);
                            count = 0;
                        }
                        else
                        {
                            literals[numbuffer] = prev;
                            numbuffer++;
                            if (numbuffer == 128)
                            {
                                buffer.Add((byte)(numbuffer - 1));
                                for (int j = 0; j < numbuffer; j++)
                                {
                                    buffer.Add(literals[j]);
                                }
                                numbuffer = 0;
                            }
                        }
                    }
                    prev = cur;
                }
                // handle last count
                if (numbuffer > 0 || (numbuffer == 0 && count == 0))
                {
                    // After the loop, prev is the last byte and has not been written yet: with no
                    // run open it joins the literals and they are flushed, otherwise the run below
                    // is closed. For A A A B the loop writes FE A and this block writes 00 B,
                    // giving FE A 00 B.
                    literals[numbuffer] = prev;
                    numbuffer++;
                    buffer.Add((byte)(numbuffer - 1));
                    for (int j = 0; j < numbuffer; j++)
                    {
                        buffer.Add(literals[j]);
                    }
                    numbuffer = 0;
                }
                if (count > 0)
                {
                    count++;
                    buffer.Add((byte)(-count + 1));
                    buffer.Add(prev);
                }
                // NoOfBytes is set only here, on success.
                NoOfBytes = buffer.Count;
                return (byte[])buffer.ToArray(typeof(byte));
            }
            catch (System.IO.FileNotFoundException)
            {
                errormessage = BitmapFilename + " not found";
            }
            catch (Exception)
            {
                errormessage = BitmapFilename + " has some unspecified problem";
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            System.Console.WriteLine("Error: "+errormessage);
            return null;
        }
    }
}
