using LocalizationTool;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Collections.Generic;

namespace LocalizationTool
{
    public class FileCommData
    {
        public string handle;
        public string line1;
        public string line2;
        public string line3;

        public FileCommData(string _handle, string _line1, string _line2, string _line3)
        {
            this.handle = _handle;
            this.line1 = _line1;
            this.line2 = _line2;
            this.line3 = _line3;
        }
    }

    /// <summary>
    /// Marker-file handshake per handle: sender writes _DAT, then _RDY; receiver reads and writes
    /// _ACK; sender then deletes _DAT and _RDY, returning to state 0.
    /// </summary>
    public static class FileCommunication
    {
        private static string Postfix_Datafile = "_DAT";
        private static string Postfix_Readyfile = "_RDY";
        private static string Postfix_Ackfile = "_ACK";
        private static string path = "";
        public static int Globalstate = 0; // nur für debug

        public static List<FileCommData> sendcommands;

        /// <summary>
        /// Must be called before addcommand or Sendstatemachine, since it creates the queue; the
        /// second argument is not used.
        /// </summary>
        public static void init(string _path, object _DELEGATE)
        {
            path = _path;
            sendcommands = new List<FileCommData>();
        }

        public static void addcommand(string _handle, string _line1, string _line2, string _line3)
        {
            sendcommands.Add(new FileCommData(_handle, _line1, _line2, _line3));
        }

        private static string ACKfile(string handle)
        {
            return Path.Combine(path, handle + Postfix_Ackfile);
        }
        private static string RDYfile(string handle)
        {
            return Path.Combine(path, handle + Postfix_Readyfile);
        }
        private static string DATfile(string handle)
        {
            return Path.Combine(path, handle + Postfix_Datafile);
        }

        /// <summary>
        /// Bit mask of existing marker files: 4 = data, 2 = ready, 1 = ack. Example: data and ready
        /// present gives 4|2 = 6.
        /// </summary>
        private static int status(string handle)
        {
            int state = 0;
            if (File.Exists(DATfile(handle))) state |= 4;
            if (File.Exists(RDYfile(handle))) state |= 2;
            if (File.Exists(ACKfile(handle))) state |= 1;

            Globalstate = state; // nur für debug
            return state;
        }

        /* low level Functions */
        private static bool sendfile(string handle, string fileToSend)
        {
            int state = status(handle);
            if (state == 0)
            {
                // File.Copy throws if the data file already exists, but state 0 guarantees it does
                // not at this point.
                File.Copy(fileToSend, DATfile(handle));
                return true;
            }
            return false;
        }
        private static bool sendStrings(string handle, string line1, string line2, string line3)
        {
            if (status(handle) == 0)
            {
                File.WriteAllLines(DATfile(handle), new string[3] { line1, line2, line3 });
                return true;
            }
            return false;
        }
        public static bool canSend(string handle)
        {
            return (status(handle) == 0);
        }

        private static bool haveReceived(string handle)
        {
            return (status(handle) == 6); // only this state valid to send an ack
        }
        private static bool Acknowledge(string handle)
        {
            if (status(handle) == 6)
            {
                File.Create(ACKfile(handle)).Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only state 6 yields data; every other state returns null, so callers must poll
        /// repeatedly until a message arrives.
        /// </summary>
        public static FileCommData Receivestatemachine(string handle)
        {
            FileCommData retdata = null;
            switch (status(handle))
            {
                case 0:
                    // idle
                    break;
                case 1:
                    // ack but no data, should not happen... delete ack
                    File.Delete(ACKfile(handle));
                    break;
                case 2:
                    // ready but no data 
                    break;
                case 3:
                    // ready but ack exists, should not happen, delete ack
                    File.Delete(ACKfile(handle));
                    break;
                case 4:
                    // data but nothing more
                    break;
                case 5:
                    // data and ack
                    break;
                // Reading happens only after the ready file exists, so the receiver never reads a
                // data file the sender is still writing.
                case 6:
                    // data and rdy, now we come into a state with work to do
                    // read data file, give data to caller
                    TextReader rd = new StreamReader(DATfile(handle));
                    if (rd!=null)
                    {
                        string l1 = rd.ReadLine();
                        string l2 = rd.ReadLine();
                        string l3 = rd.ReadLine();
                        rd.Close();
                        retdata = new FileCommData(handle, l1, l2, l3);
                    }
                    // send ack file
                    File.Create(ACKfile(handle)).Close();
                    break;
                case 7:
                    // data, rdy, ack, error state
                    break;
            }
            return retdata; // null if no valid data
        }

        /// <summary>
        /// Advances one step per call; a full message needs several calls (0 -&gt; 4 -&gt; 6 -&gt;
        /// 7 -&gt; 5 -&gt; 0 as files appear and vanish).
        /// </summary>
        public static void Sendstatemachine(string handle)
        {
            switch (status(handle))
            {
                case 0:
                    // idle, nothing happened, prepare next data block
                    // get data from queue
                    if (sendcommands.Count > 0)
                    {
                        FileCommData first = sendcommands[0];
                        // send data file; a send refused because that handle is still busy
                        // keeps the command queued for a later call
                        if (sendStrings(first.handle, first.line1, first.line2, first.line3))
                            sendcommands.RemoveAt(0);
                    }
                    break;
                case 1:
                    // ack but no data
                    break;
                case 2:
                    // ready but no data
                    File.Delete(RDYfile(handle));
                    break;
                case 3:
                    // ready but ack exists
                    break;
                case 4:
                    // data but nothing more
                    // send rdy
                    File.Create(RDYfile(handle)).Close();
                    break;
                // Deleting the data file leaves only the ack, which the receiver clears in its
                // state 1.
                case 5:
                    // data and ack, just after sending rdy, 
                    File.Delete(DATfile(handle));
                    break;
                case 6:
                    // data and rdy, we shouldnt be here while waiting for report
                    break;
                // The ready file is deleted first, leaving data plus ack (state 5); the next call
                // then deletes the data file.
                case 7:
                    // data, rdy, ack, we are done, reset
                    File.Delete(RDYfile(handle));
                    break;
            }
        }

     }
}
