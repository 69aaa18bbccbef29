using System;
using System.Collections.Generic;
using System.Linq;

namespace HMIListGenerator
{
    /// <summary>
    /// The default of a logic manager: fourteen "\xHH" bytes that make the equation's seven words.
    /// </summary>
    class LogicManager
    {
        List<int> words = new List<int>();

        /// <summary>
        /// The bytes are taken in pairs, low byte first, as ParaDoc writes the default, so
        /// "\x05\x01" gives the word 0x0105. A last byte without a partner is dropped.
        /// </summary>
        public LogicManager(string DefaultLogman)
        {
            string lowByte = "";
            foreach (string hexchar in DefaultLogman.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (lowByte == "")
                {
                    lowByte = hexchar.Replace("x", "");
                }
                else
                {
                    words.Add(Convert.ToInt32(hexchar.Replace("x", ""), 16) * 256 + Convert.ToInt32(lowByte, 16));
                    lowByte = "";
                }
            }
        }

        /// <summary>
        /// Each word as the logic command group.number "GG.NN" (high byte, low byte), separated by
        /// blanks; for example 0x0105 gives "01.05".
        /// </summary>
        public string ReadableValue()
        {
            return string.Join(" ", words.Select(w => (w >> 8).ToString("D2") + "." + (w & 0xFF).ToString("D2")));
        }
    }
}
