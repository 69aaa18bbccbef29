/*
 * Moves block data in both directions between a line-structured XML file and semicolon-separated
 * CSV files, and builds a variant of an XML file by blanking selected Value attributes. Every
 * routine reads its input one line at a time and drives a small state machine, so it relies on
 * each tag it looks for starting its own line. Only blocks typed HMI_PT_DB, HMI_ENUM_DB or
 * HMI_BITFIELD are handled. export and import form a pair for the namespace lists, and exportFLAGS
 * and importFLAGS form a pair for five flags. Each import reads columns at the positions its
 * export writes them, and copies the XML through, rewriting, adding or dropping only the lines it
 * targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.HSSF.Util;

namespace HMIListGenerator
{
    /// <summary>
    /// Parser states shared by the namespace and flag routines. The flag routines use only start
    /// and inBlock. export also uses gotCount, which is entered after the RPTnmspace repeat group
    /// line. The last four are used only by import, to find where new NMSPACE_ fields go and to
    /// drop the old ones.
    /// </summary>
    enum states { start, inBlock, gotCount, searchFirstInputfield, copyUntilSlashInputfield, searchIgnorableInputfield, inIgnorableInputfield }

    /// <summary>
    /// Has no fields; each routine opens and closes its own streams, so calls do not affect one
    /// another.
    /// </summary>
    static class GAPXML
    {

        #region "PT_DB registers namespaces"
        /// <summary>
        /// Writes one CSV row for each handled block that has an RPTnmspace repeat group. The row
        /// is written when that block's &lt;/Block&gt; line is reached in the gotCount state.
        /// </summary>
        public static void export(string sourcename, string destinationname, string databasename)
        {
            Database data = new Database(databasename);
            StreamReader sr = new StreamReader(File.OpenRead(sourcename));
            StreamWriter sw = new StreamWriter(File.Create(destinationname));
            string blockname = "";
            string registrierungsindex = "";
            string Category = "";
            string countStr = "";
            string myblockinfo = "";
            List<string> namespaces = new List<string>();
            states state = states.start;
            // 25 columns: four block fields, ten namespace slots, the block description and ten
            // namespace descriptions. import skips this line and reads t[1], t[3] and t[4] to
            // t[13] by position, so the order must stay in step with it.
            sw.WriteLine("category; Name; Type; Repeats; nmsp1;nmsp2;nmsp3;nmsp4;nmsp5;nmsp6;nmsp7;nmsp8;nmsp9;nmsp10;Descript;nmspTxt1;nmspTxt2;nmspTxt3;nmspTxt4;nmspTxt5;nmspTxt6;nmspTxt7;nmspTxt8;nmspTxt9;nmspTxt10");
            while (!sr.EndOfStream)
            {
                // Trimming lets StartsWith match tags at any indentation; export never writes XML
                // back, so the original spacing is not needed.
                string line = sr.ReadLine().Trim();
                switch (state)
                {
                    case states.start:
                        if (line.StartsWith("<Block "))
                        {
                            // Any other block keeps the state at start, so its lines, including
                            // any NMSPACE_ fields, are ignored.
                            if (line.Contains("Type=\"HMI_PT_DB\"") || line.Contains("Type=\"HMI_ENUM_DB\"") || line.Contains("Type=\"HMI_BITFIELD\""))
                            {
                                state = states.inBlock;
                                // Regex.Replace returns the input unchanged when the pattern does
                                // not match, so a block line without a Blockname of this form
                                // leaves the whole line in registrierungsindex.
                                Regex r = new Regex("^.* Blockname=\"(NO_[\\d]*)\".*$");
                                registrierungsindex = r.Replace(line, "$1");
                                r = new Regex("^.* Category=\"([^\"]*)\".*$");
                                Category = r.Replace(line, "$1");
                                r = new Regex("^.* Type=\"([^\"]*)\".*$");
                                myblockinfo = r.Replace(line, "$1");
                                // Drops the first three characters, so NO_123 gives the lookup key
                                // 123. A name shorter than three characters would throw here.
                                blockname = registrierungsindex.Substring(3);
                                // A fresh list for each block keeps the namespaces of one block
                                // out of the next block's row.
                                namespaces = new List<string>();
                            }
                        }
                        break;
                    case states.inBlock:
                        // A block that closes before any RPTnmspace group produces no CSV row.
                        if (line.StartsWith("</Block>"))
                        {
                            state = states.start;
                        }
                        else if (line.StartsWith("<RepeatGroup Name=\"RPTnmspace\""))
                        {
                            state = states.gotCount;
                            Regex r = new Regex("^.* RepeatCount=\"([^\"]*)\".*$");
                            // Kept as raw text for the Repeats column; import does not rely on it
                            // and recounts the namespaces itself.
                            countStr = r.Replace(line, "$1");
                        }
                        break;
                    case states.gotCount:
                        if (line.StartsWith("</Block>"))
                        {
                            state = states.start;
                            sw.Write(Category + ";" + registrierungsindex + ";" + myblockinfo + ";" + countStr + ";");
                            // Always ten slots: missing namespaces become empty fields and any
                            // beyond the tenth are left out, so the column count stays fixed.
                            for (int i = 0; i < 10; i++)
                            {
                                if (i < namespaces.Count())
                                {
                                    // Trim('"') removes the quotes that the &quot; decoding at 111
                                    // turned into real quote characters.
                                    sw.Write(namespaces[i].Trim('"') + ";");
                                }
                                else
                                {
                                    sw.Write(";");
                                }
                            }
                            string descript = data.findDescript(blockname);
                            // Undoes the XML entities for display. &amp; is replaced last so that
                            // "&amp;lt;" becomes "&lt;" and is not decoded twice.
                            descript = descript.Replace("&lt;", "<");
                            descript = descript.Replace("&gt;", ">");
                            descript = descript.Replace("&amp;", "&");
                            sw.Write(descript + ";");
                            // A second group of ten, holding the description of each namespace in
                            // the same slot order. Only nine separators are written, so the row
                            // ends on the 25th column without a trailing semicolon.
                            for (int i = 0; i < 10; i++)
                            {
                                if (i < namespaces.Count())
                                {
                                    string nr = namespaces[i].Trim('"');
                                    // Drops the first three characters of the namespace value, the
                                    // same key rule used for the block name at 49.
                                    nr = nr.Substring(3);
                                    sw.Write(data.findDescript(nr));
                                }
                                if (i < 9)
                                {
                                    sw.Write(";");
                                }
                            }
                            sw.WriteLine();

                        }
                        else
                        {
                            // Only NMSPACE_ fields that follow the repeat group line are
                            // collected, in file order.
                            if (line.StartsWith("<InputField Name=\"NMSPACE_\" "))
                            {
                                Regex r = new Regex("^.* Value=\"([^\"]*)\".*$");
                                string s = r.Replace(line, "$1");
                                // Example: Value="&quot;NO_5&quot;" is captured as
                                // &quot;NO_5&quot;, becomes "NO_5" with real quotes here, and 75
                                // and 93 later strip these to NO_5.
                                s = s.Replace("&quot;", "\"");
                                namespaces.Add(s);
                            }
                        }
                        break;
                }
            }
            sr.Close();
            sw.Close();
        }

        /// <summary>
        /// Works in two passes. First it turns each CSV row into a correction record. Then it
        /// copies the XML, giving each matching block a new RepeatCount on its RPTnmspace group and
        /// replacing that block's NMSPACE_ input fields with the CSV namespaces.
        /// </summary>
        public static void import(string csvsourcename, string xmlsourcename, string destinationname)
        {
            List<correction> corrections = new List<correction>();
            StreamReader sr = new StreamReader(File.OpenRead(csvsourcename));
            // Skips the header line that export writes.
            sr.ReadLine();
            while (!sr.EndOfStream)
            {
                string s = sr.ReadLine().Trim();
                // Each row needs at least 14 fields, because slots t[4] to t[13] are read
                // unconditionally.
                string[] t = s.Split(';');
                List<string> namespaces = new List<string>();
                int nRepeatCount = 0;
                bool endEncountered = false;
                // The count is the number of leading non-empty slots. For slots A, B, empty, C,
                // endEncountered turns true at i=2, so nRepeatCount is 2. C still goes into the
                // list but is never written.
                for (int i = 0; i < 10; i++)
                {
                    string v = t[i + 4];
                    namespaces.Add(v);
                    if ("" == v)
                    {
                        endEncountered = true;
                    }
                    if (!endEncountered)
                    {
                        nRepeatCount = i + 1;
                    }
                }
                // A row with no namespaces still gets count 1, and its empty namespaces[0] later
                // sends the block to the branch that drops the old fields without writing new
                // ones.
                if (nRepeatCount == 0)
                {
                    nRepeatCount = 1;
                }
                // The Repeats column is only compared, never used. A non-numeric value parses to
                // -1, so it always prints the message.
                if (nRepeatCount != Helpers.GetINT(t[3], -1))
                {
                    Console.WriteLine("the written # of namespaces (" + t[3] + ") does not fit with actual number of namespace texts (" + nRepeatCount.ToString() + "). Actual number used");
                }
                // Keyed by the Name column, which is compared against each block's Blockname at
                // 183.
                corrections.Add(new correction(t[1], nRepeatCount.ToString(), namespaces));
            }
            sr.Close();

            StreamReader srXML = new StreamReader(File.OpenRead(xmlsourcename));
            StreamWriter sw = new StreamWriter(File.Create(destinationname));
            states state = states.start;
            string registrierungsindex = "";
            bool result_written = false;
            correction theCorrection = null;
            while (!srXML.EndOfStream)
            {
                // lineOrig keeps the indentation for copied lines; the trimmed copy is used only
                // for matching.
                string lineOrig = srXML.ReadLine();
                string line = lineOrig.Trim();
                // Reset for each line. A case sets it when it has already written this line's
                // replacement or wants the line dropped. Otherwise the line is copied unchanged at
                // 299.
                result_written = false;
                switch (state)
                {
                    case states.start:
                        if (line.StartsWith("<Block "))
                        {
                            if (line.Contains("Type=\"HMI_PT_DB\"") || line.Contains("Type=\"HMI_ENUM_DB\"") || line.Contains("Type=\"HMI_BITFIELD\""))
                            {
                                state = states.inBlock;
                                Regex r = new Regex("^.* Blockname=\"(NO_[\\d]*)\".*$");
                                registrierungsindex = r.Replace(line, "$1");
                                theCorrection = null;
                                // The first row with this block name wins; later duplicate rows
                                // are never used.
                                foreach (var item in corrections)
                                {
                                    if (item.Blockname == registrierungsindex)
                                    {
                                        theCorrection = item;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    case states.inBlock:
                        if (line.StartsWith("</Block>"))
                        {
                            state = states.start;
                        }
                        else if (line.StartsWith("<RepeatGroup Name=\"RPTnmspace\""))
                        {
                            // Three groups: everything up to and including RepeatCount=", the old
                            // value, and the rest. Writing $1, the new count and $3 rebuilds the
                            // line with only the count changed.
                            Regex r = new Regex("^(.* RepeatCount=\")([^\"]*)(\".*)$");
                            // Blocks without a CSV row are copied unchanged.
                            if (theCorrection != null)
                            {
                                sw.WriteLine(r.Replace(lineOrig, "$1") + theCorrection.RepeatCount + r.Replace(lineOrig, "$3"));
                                // namespaces always has ten entries, so index 0 is valid. An empty
                                // first slot means old NMSPACE_ fields are removed and none are
                                // written.
                                if (theCorrection.namespaces[0] != "")
                                {
                                    state = states.searchFirstInputfield;
                                }
                                else
                                {
                                    state = states.searchIgnorableInputfield;
                                }
                                result_written = true;
                            }
                        }
                        break;
                    // New fields go either in place of the first existing NMSPACE_ field or
                    // directly after the VAR input field, whichever comes first. If neither
                    // appears before </Block>, the block is copied without new namespaces.
                    case states.searchFirstInputfield:
                        if (line.StartsWith("</Block>"))
                        {
                            state = states.start;
                        }
                        else if (line.StartsWith("<InputField Name=\"NMSPACE_\" "))
                        {
                            // RepeatNumber1 counts from 1. The namespace text is wrapped in &quot;
                            // to match the escaped quotes export removed.
                            for (int i = 0; i < Helpers.GetINT(theCorrection.RepeatCount, 0); i++)
                            {
                                sw.WriteLine("      <InputField Name=\"NMSPACE_\" Value=\"&quot;" + theCorrection.namespaces[i] + "&quot;\">");
                                sw.WriteLine("        <Hide />");
                                sw.WriteLine("        <RepeatLevel>1</RepeatLevel>");
                                sw.WriteLine("        <RepeatNumber1>" + (i + 1).ToString() + "</RepeatNumber1>");
                                sw.WriteLine("      </InputField>");
                            }
                            result_written = true;
                            // The matched line opens the first old field. It is dropped here, and
                            // inIgnorableInputfield drops the rest of it up to its </InputField>.
                            state = states.inIgnorableInputfield;
                        }
                        else if (line.StartsWith("<InputField Name=\"VAR\"") && line.EndsWith("/>"))
                        {
                            sw.WriteLine(lineOrig);
                            // RepeatCount is at most ten by construction at 134, so namespaces[i]
                            // is always in range.
                            for (int i = 0; i < Helpers.GetINT(theCorrection.RepeatCount, 0); i++)
                            {
                                sw.WriteLine("      <InputField Name=\"NMSPACE_\" Value=\"&quot;" + theCorrection.namespaces[i] + "&quot;\">");
                                sw.WriteLine("        <Hide />");
                                sw.WriteLine("        <RepeatLevel>1</RepeatLevel>");
                                sw.WriteLine("        <RepeatNumber1>" + (i + 1).ToString() + "</RepeatNumber1>");
                                sw.WriteLine("      </InputField>");
                            }
                            result_written = true;
                            state = states.searchIgnorableInputfield;
                        }
                        else if (line.StartsWith("<InputField Name=\"VAR\""))
                        {
                            // A multi-line VAR field: its opening line is copied by the default at
                            // 299, and the new fields wait until its closing tag.
                            state = states.copyUntilSlashInputfield;
                        }
                        break;
                    case states.copyUntilSlashInputfield:
                        // Only an exact trimmed </InputField> ends the VAR field; lines before it
                        // are copied unchanged.
                        if (line == "</InputField>")
                        {
                            sw.WriteLine(lineOrig);
                            for (int i = 0; i < Helpers.GetINT(theCorrection.RepeatCount, 0); i++)
                            {
                                sw.WriteLine("      <InputField Name=\"NMSPACE_\" Value=\"&quot;" + theCorrection.namespaces[i] + "&quot;\">");
                                sw.WriteLine("        <Hide />");
                                sw.WriteLine("        <RepeatLevel>1</RepeatLevel>");
                                sw.WriteLine("        <RepeatNumber1>" + (i + 1).ToString() + "</RepeatNumber1>");
                                sw.WriteLine("      </InputField>");
                            }
                            result_written = true;
                            state = states.searchIgnorableInputfield;
                        }
                        break;
                    // Drops every further NMSPACE_ field of the block, so only the newly written
                    // ones remain; other lines are copied.
                    case states.searchIgnorableInputfield:
                        if (line.StartsWith("</Block>"))
                        {
                            state = states.start;
                        }
                        else if (line.StartsWith("<InputField Name=\"NMSPACE_\" "))
                        {
                            result_written = true;
                            state = states.inIgnorableInputfield;
                        }
                        break;
                    case states.inIgnorableInputfield:
                        if (line.StartsWith("</Block>"))
                        {
                            state = states.start;
                        }
                        else
                        {
                            result_written = true;
                            // Every line up to and including the closing tag is dropped, then the
                            // search for the next old NMSPACE_ field resumes.
                            if (line.StartsWith("</InputField>"))
                            {
                                state = states.searchIgnorableInputfield;
                            }
                        }
                        break;
                }
                if (!result_written)
                {
                    sw.WriteLine(lineOrig);
                }
            }
            srXML.Close();
            sw.Close();
        }
        #endregion "PT_DB registers namespaces"

        #region "registers flags"
        /// <summary>
        /// Writes one row per handled block when its &lt;/Block&gt; line is reached. A flag field
        /// that is missing from the block keeps the default set at 342.
        /// </summary>
        public static void exportFLAGS(string sourcename, string destinationname, string databasename)
        {
            Database data = new Database(databasename);
            StreamReader sr = new StreamReader(File.OpenRead(sourcename));
            StreamWriter sw = new StreamWriter(File.Create(destinationname));
            states state = states.start;
            string registrierungsindex = "";
            string Category = "";
            string myblockinfo = "";
            string blockname = "";
            bool stateR = false;
            bool stateW = false;
            bool stateM = false;
            bool stateE = false;
            bool stateP = false;
            // importFLAGS reads the five flag columns at positions 4 to 8, so their order here has
            // to match what it expects.
            sw.WriteLine("category; Name; Type; Descript; R ; W ; MAP ; EDS ; COSPH");
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine().Trim();
                switch (state)
                {
                    case states.start:
                        if (line.StartsWith("<Block "))
                        {
                            if (line.Contains("Type=\"HMI_PT_DB\"") || line.Contains("Type=\"HMI_ENUM_DB\"") || line.Contains("Type=\"HMI_BITFIELD\""))
                            {
                                state = states.inBlock;
                                Regex r = new Regex("^.* Blockname=\"(NO_[\\d]*)\".*$");
                                registrierungsindex = r.Replace(line, "$1");
                                r = new Regex("^.* Category=\"([^\"]*)\".*$");
                                Category = r.Replace(line, "$1");
                                r = new Regex("^.* Type=\"([^\"]*)\".*$");
                                myblockinfo = r.Replace(line, "$1");
                                blockname = registrierungsindex.Substring(3);
                                // Defaults for each block: R and W on, the other three off.
                                // importFLAGS writes a new field only when a CSV value differs
                                // from these defaults.
                                stateR = true;
                                stateW = true;
                                stateM = false;
                                stateE = false;
                                stateP = false;
                            }
                        }
                        break;
                    case states.inBlock:
                        if (line.StartsWith("</Block>"))
                        {
                            state = states.start;
                            sw.Write(Category + ";" + registrierungsindex + ";" + myblockinfo + ";");
                            string descript = data.findDescript(blockname);
                            descript = descript.Replace("&lt;", "<");
                            descript = descript.Replace("&gt;", ">");
                            descript = descript.Replace("&amp;", "&");
                            sw.Write(descript + ";");
                            sw.Write(stateR ? "1;" : "0;");
                            sw.Write(stateW ? "1;" : "0;");
                            sw.Write(stateM ? "1;" : "0;");
                            sw.Write(stateE ? "1;" : "0;");
                            sw.Write(stateP ? "1;" : "0;");
                            sw.WriteLine();
                        }
                        else
                        {
                            if (line.StartsWith("<InputField Name=\"FLAG_R\""))
                            {
                                // Any value other than exactly FALSE, including a missing Value
                                // attribute, counts as set.
                                stateR = line.Contains("Value=\"FALSE\"") ? false : true;
                            }
                            else if (line.StartsWith("<InputField Name=\"FLAG_W\""))
                            {
                                stateW = line.Contains("Value=\"FALSE\"") ? false : true;
                            }
                            else if (line.StartsWith("<InputField Name=\"FLAG_EDS\""))
                            {
                                stateE = line.Contains("Value=\"FALSE\"") ? false : true;
                            }
                            else if (line.StartsWith("<InputField Name=\"FLAG_MAP\""))
                            {
                                stateM = line.Contains("Value=\"FALSE\"") ? false : true;
                            }
                            else if (line.StartsWith("<InputField Name=\"FLAG_COSPH\""))
                            {
                                stateP = line.Contains("Value=\"FALSE\"") ? false : true;
                            }
                        }
                        break;
                }
            }
            sr.Close();
            sw.Close();
        }

        /// <summary>
        /// Flips a quoted TRUE or FALSE to match wanted "1" or "0". Every occurrence in the line is
        /// replaced. Example: Value="FALSE" with wanted "1" becomes Value="TRUE". Any other wanted
        /// value, such as the cleared value importFLAGS stores, leaves the line as it is.
        /// </summary>
        private static string SwitchBool(string line, string wanted) // does not change if new state not defined, just returns the line
        {
            if (line.Contains("\"FALSE\"") && wanted == "1")
            {
                return line.Replace("\"FALSE\"", "\"TRUE\"");
            }
            else if (line.Contains("\"TRUE\"") && wanted == "0")
            {
                return line.Replace("\"TRUE\"", "\"FALSE\"");
            }
            else
            {
                return line;
            }
        }

        /// <summary>
        /// Reads the CSV into correctionFlags records, then copies the XML line by line. Existing
        /// FLAG_ fields of matching blocks are switched to the CSV values. Flags without a field
        /// are inserted before the block's first &lt;OutputField line when they differ from the
        /// defaults. No line is ever dropped.
        /// </summary>
        public static void importFLAGS(string csvsourcename, string xmlsourcename, string destinationname)
        {
            List<correctionFlags> corrections = new List<correctionFlags>();
            StreamReader sr = new StreamReader(File.OpenRead(csvsourcename));
            sr.ReadLine();
            while (!sr.EndOfStream)
            {
                string s = sr.ReadLine().Trim();
                string[] t = s.Split(';');
                string[] flags = new string[5];
                flags[0] = t[4];
                flags[1] = t[5];
                flags[2] = t[6];
                flags[3] = t[7];
                flags[4] = t[8];
                corrections.Add(new correctionFlags(t[2], t[1], flags));
            }
            sr.Close();

            StreamReader srXML = new StreamReader(File.OpenRead(xmlsourcename));
            StreamWriter sw = new StreamWriter(File.Create(destinationname));
            states state = states.start;
            string registrierungsindex = "";
            correctionFlags theCorrection = null;
            while (!srXML.EndOfStream)
            {
                string lineOrig = srXML.ReadLine();
                string line = lineOrig.Trim();
                switch (state)
                {
                    case states.start:
                        if (line.StartsWith("<Block "))
                        {
                            if (line.Contains("Type=\"HMI_PT_DB\"") || line.Contains("Type=\"HMI_ENUM_DB\"") || line.Contains("Type=\"HMI_BITFIELD\""))
                            {
                                Regex r = new Regex("^.* Blockname=\"(NO_[\\d]*)\".*$");
                                registrierungsindex = r.Replace(line, "$1");
                                theCorrection = null;
                                // There is no break, so with duplicate rows for one block the last
                                // one wins. inBlock is entered only on a match, so blocks without
                                // a row are copied untouched.
                                foreach (var item in corrections)
                                {
                                    if (item.Blockname == registrierungsindex)
                                    {
                                        theCorrection = item;
                                        // Clearing COSPH makes SwitchBool leave an existing field
                                        // alone and keeps 499 from inserting one.
                                        if (!line.Contains("Type=\"HMI_PT_DB\""))
                                        {
                                            theCorrection.stateCOSPH = ""; // meaningless for non-PT_DB objects
                                        }
                                        state = states.inBlock;
                                    }
                                }
                            }
                        }
                        break;
                    case states.inBlock:
                        if (line.StartsWith("</Block>"))
                        {
                            state = states.start;
                        }
                        else if (line.StartsWith("<OutputField "))
                        {
                            if (theCorrection != null)
                            {
                                // The fields are written before the current OutputField line,
                                // which is itself copied at 535. Afterwards the state returns to
                                // start, so FLAG_ fields later in the block are not touched.
                                if (theCorrection.stateR == "0")
                                {
                                    sw.WriteLine("      <InputField Name=\"FLAG_R\" Value=\"FALSE\">");
                                    sw.WriteLine("        <Hide />");
                                    sw.WriteLine("      </InputField>");
                                }
                                if (theCorrection.stateW == "0")
                                {
                                    sw.WriteLine("      <InputField Name=\"FLAG_W\" Value=\"FALSE\">");
                                    sw.WriteLine("        <Hide />");
                                    sw.WriteLine("      </InputField>");
                                }
                                if (theCorrection.stateMAP == "1")
                                {
                                    sw.WriteLine("      <InputField Name=\"FLAG_MAP\" Value=\"TRUE\">");
                                    sw.WriteLine("        <Hide />");
                                    sw.WriteLine("      </InputField>");
                                }
                                if (theCorrection.stateEDS == "1")
                                {
                                    sw.WriteLine("      <InputField Name=\"FLAG_EDS\" Value=\"TRUE\">");
                                    sw.WriteLine("        <Hide />");
                                    sw.WriteLine("      </InputField>");
                                }
                                if (theCorrection.stateCOSPH == "1")
                                {
                                    sw.WriteLine("      <InputField Name=\"FLAG_COSPH\" Value=\"TRUE\">");
                                    sw.WriteLine("        <Hide />");
                                    sw.WriteLine("      </InputField>");
                                }
                            }
                            state = states.start;
                        }
                        else if (line.StartsWith("<InputField Name=\"FLAG_W\"") && line.Contains("Value=\""))
                        {
                            // The rewritten line is what 535 copies. Clearing the value marks this
                            // flag as handled, so 481 adds no second field, and a repeated FLAG_W
                            // field in the block stays as it is.
                            lineOrig = SwitchBool(lineOrig, theCorrection.stateW);
                            theCorrection.stateW = "";
                        }
                        else if (line.StartsWith("<InputField Name=\"FLAG_R\"") && line.Contains("Value=\""))
                        {
                            lineOrig = SwitchBool(lineOrig, theCorrection.stateR);
                            theCorrection.stateR = "";
                        }
                        else if (line.StartsWith("<InputField Name=\"FLAG_EDS\"") && line.Contains("Value=\""))
                        {
                            lineOrig = SwitchBool(lineOrig, theCorrection.stateEDS);
                            theCorrection.stateEDS = "";
                        }
                        else if (line.StartsWith("<InputField Name=\"FLAG_MAP\"") && line.Contains("Value=\""))
                        {
                            lineOrig = SwitchBool(lineOrig, theCorrection.stateMAP);
                            theCorrection.stateMAP = "";
                        }
                        else if (line.StartsWith("<InputField Name=\"FLAG_COSPH\"") && line.Contains("Value=\""))
                        {
                            lineOrig = SwitchBool(lineOrig, theCorrection.stateCOSPH);
                            theCorrection.stateCOSPH = "";
                        }
                        break;
                }
                // Runs for every input line, carrying any rewrite made above.
                sw.WriteLine(lineOrig);
            }
            srXML.Close();
            sw.Close();
        }

        #endregion "registers flags"


        #region "draft for special treatment of wrong own spec-variants"
        /// <summary>
        /// Empties the Value attribute: &lt;InputField Name="X" Value="12"&gt; becomes
        /// &lt;InputField Name="X" Value=""&gt;. The pattern needs "&gt; directly after the value,
        /// so a self-closing field with "/&gt; is returned unchanged.
        /// </summary>
        private static string RemoveValueFromInputField(string s)
        {
            Regex r = new Regex(@"(\s*<InputField Name=""[^""]*"" Value="")([^""]*)("">)");
            if (r.IsMatch(s))
            {
                return r.Replace(s, "$1$3");
            }
            else
            {
                return s;
            }
        }



        /// <summary>
        /// True only for input fields named ID_, A_M_, A_N_, I_M_, I_N_ or T_, after trimming
        /// indentation.
        /// </summary>
        private static bool isAM_inputfield(string line)
        {
            string s = line.Trim();
            if (s.StartsWith("<InputField Name="))
            {
                if (   s.StartsWith("<InputField Name=\"ID_\"") 
                    || s.StartsWith("<InputField Name=\"A_M_\"")
                    || s.StartsWith("<InputField Name=\"A_N_\"")
                    || s.StartsWith("<InputField Name=\"I_M_\"")
                    || s.StartsWith("<InputField Name=\"I_N_\"")
                    || s.StartsWith("<InputField Name=\"T_\"")
                   )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The same check with the set of names ID_ and IN_.
        /// </summary>
        private static bool isLM_inputfield(string line)
        {
            string s = line.Trim();
            if (s.StartsWith("<InputField Name="))
            {
                if (   s.StartsWith("<InputField Name=\"ID_\"")
                    || s.StartsWith("<InputField Name=\"IN_\"")
                    )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The character at index 13 is the one right after &lt;RepeatNumber, and it picks the
        /// target. Example: &lt;RepeatNumber2&gt;7&lt;/RepeatNumber2&gt; sets rep2 to 7. A value
        /// that does not parse sets -1, and other digits leave both unchanged.
        /// </summary>
        private static void CheckRepeatNumber(string s, ref int rep1, ref int rep2)
        {
            s = s.Trim();
            if (s.StartsWith("<RepeatNumber"))
            {
                switch (s.Substring(13, 1))
                {
                    case "1":
                        s = s.Replace("<RepeatNumber1>", "");
                        s = s.Replace("</RepeatNumber1>", "");
                        rep1 = Helpers.GetINT(s, -1);
                        break;
                    case "2":
                        s = s.Replace("<RepeatNumber2>", "");
                        s = s.Replace("</RepeatNumber2>", "");
                        rep2 = Helpers.GetINT(s, -1);
                        break;
                }
            }
        }








        /// <summary>
        /// Copies the master XML and blanks the Value of each selected input field whose
        /// RepeatNumber1 and RepeatNumber2 pair is not marked in the chosen column of the version
        /// file. isAnalogmanager selects which set of field names is examined.
        /// </summary>
        public static void extract_variant(string masterfile, string resultfile, string versionfile, string column, bool isAnalogmanager)
        {

            // A non-numeric column or one below 1 returns before any file is opened, so no result
            // file is created.
            int colNo = Helpers.GetINT(column, -1);
            if (colNo <= 0)
            {
                return;
            }
            // version file
            StreamReader sr = new StreamReader(File.OpenRead(versionfile));
            bool[,] exists = new bool[100, 100];
            string line = sr.ReadLine();
            for (int i = 1; i < 100; i++)
            {
                for (int j = 1; j < 100; j++)
                {
                    line = sr.ReadLine();
                    string[] tokens = line.Split(';');
                    // Column 1 maps to tokens[2], so the first two fields of each line are
                    // skipped. Only a cell that is exactly * marks the pair as existing.
                    exists[i, j] = (tokens[1 + colNo] == "*");
                }
            }
            sr.Close();

            // master
            List<string> theinputf = new List<string>();
            string state = "start";
            StreamReader srXML = new StreamReader(File.OpenRead(masterfile));
            StreamWriter sw = new StreamWriter(File.Create(resultfile));

            while (!srXML.EndOfStream)
            {
                line = srXML.ReadLine();
                switch (state)
                {
                    case "start":
                        // && binds tighter than ||, so each flag value checks only its own set of
                        // names.
                        if (   isAnalogmanager && isAM_inputfield(line)
                            || !isAnalogmanager && isLM_inputfield(line))
                        {
                            theinputf = new List<string>();
                            theinputf.Add(line);
                            state = "inInputField";
                        }
                        else
                        {
                            sw.WriteLine(line);
                        }
                        break;
                    case "inInputField":
                        if (line.Trim().Equals("</InputField>"))
                        {
                            theinputf.Add(line);
                            // Both start at 0, so a field without one of the two RepeatNumber tags
                            // fails the range check at 680.
                            int i1 = 0;
                            int i2 = 0;
                            foreach (var item in theinputf)
                            {
                                CheckRepeatNumber(item, ref i1, ref i2);
                            }

                            if (i1 < 1 || i1 > 99 || i2 < 1 || i2 > 99)
                            {
                                System.Console.WriteLine("irregular master XML file");
                                // Stops at the first bad field, so the result file ends before it.
                                sw.Close();
                                srXML.Close();
                                return;
                            }
                            // Only the buffered opening line changes; the rest of the field is
                            // written back as it was read.
                            if (!exists[i1, i2]) // remove address info 
                            {
                                theinputf[0] = RemoveValueFromInputField(theinputf[0]);
                            }


                            foreach (var item in theinputf)
                            {
                                sw.WriteLine(item);
                            }
                            state = "start";
                        }
                        else
                        {
                            theinputf.Add(line);
                        }

                        break;
                }
            }
            sw.Close();
            srXML.Close();
        }
        #endregion "extract variant by specified by byte masking"
    }
}
