/*
 * Produces a CANopen variant of a SID file. It copies the source line by line, rewriting a few
 * tags and swapping the SecurityProtocols block for the contents of a separate text file. The
 * constructor does all the work: it validates the argument array, runs a two-state line scanner
 * that fills OutputList, then writes that list to the destination.
 * RewriteServiceInterfaceDefinition sets the Identifier attribute to the destination file name
 * without its last extension. Every argument or file-name error throws SidFileForCANOpenException
 * before the destination is created.
 */
using System.Collections;
using System.IO;
using System;
using System.Text.RegularExpressions;

/*
 * This class memorizes some information required when creating files for CAN open
 * - implementation of the security protocols by copying the content of the text file
 * - rewrite line ServiceInterfaceDefinition so it corresponds to the file name
 * - and redirect to the format for CAN open.
 */

namespace HMIListGenerator
{
    /// <summary>
    /// Signals bad arguments or file names; thrown before any output file is opened.
    /// </summary>
    public class SidFileForCANOpenException : Exception
    {
        public SidFileForCANOpenException(string message)
            : base(message)
        {
        }
    }
    class SidFileForCANOpen
    {
        /*
         * variable definition
         */
        private string ReplacementForSecurityProtocolsFileName;
        private string SourceUnzippedSidFileName;
        private string DestinationSidFileName;

        /// <summary>
        /// Scanner state: copying lines, or inside SecurityProtocols, where input lines are
        /// dropped.
        /// </summary>
        enum SidElements { CopyAndPaste, SecurityProtocols };

        /// <summary>
        /// Collected output lines, written only after the whole source has been scanned.
        /// </summary>
        private ArrayList OutputList = new ArrayList();

        /// <summary>
        /// args[0] is not used; args[1] is the replacement text for SecurityProtocols, args[2] the
        /// source SID file and args[3] the destination path.
        /// </summary>
        public SidFileForCANOpen(string[] args)
        {
            /*
             * check for correct argument number
             */
            if (args == null || args.Length != 4)
            {
                throw new SidFileForCANOpenException("Wrong numer of arguments.");
            }


            /*
             * check for the existence of the needed files
             */
            if (!File.Exists(args[1]))
            {
                string msg = "Invalid call parameters " + args[1] + ", cannot find this inputfile.";
                throw new SidFileForCANOpenException(msg);
            }
            else
            {
                this.ReplacementForSecurityProtocolsFileName = args[1];
            }

            if (!File.Exists(args[2]))
            {
                string msg = "Invalid call parameters " + args[2] + ", cannot find this inputfile.";
                throw new SidFileForCANOpenException(msg);
            }
            else
            {
                this.SourceUnzippedSidFileName = args[2];
            }

            this.DestinationSidFileName = args[3];

            /*
             * source and destination must differ
             */
            if (string.Equals(this.SourceUnzippedSidFileName.ToUpper(), this.DestinationSidFileName.ToUpper()))
            {
                string msg = "Invalid call parameters " + this.SourceUnzippedSidFileName + " and " + this.DestinationSidFileName + "are the same.";
                throw new SidFileForCANOpenException(msg);
            }

            string[] allLines = System.IO.File.ReadAllLines(SourceUnzippedSidFileName);

            SidElements elementType = SidElements.CopyAndPaste;
            foreach (var fileLine in allLines)
            {
                // Tests use the trimmed line, but copied lines use the untrimmed fileLine so
                // indentation is kept.
                var line = fileLine.Trim();
                switch (elementType)
                {
                    case SidElements.CopyAndPaste:
                        {
                            if (line.StartsWith("<ServiceInterfaceDefinition"))
                            {
                                line = RewriteServiceInterfaceDefinition(fileLine, DestinationSidFileName);
                                this.OutputList.Add(line);
                            }
                            else if (line.StartsWith("<NonVolatileProtocol"))
                            {
                                // The whole line is replaced by a fixed tab-indented tag with Type
                                // set to None.
                                this.OutputList.Add("\t<NonVolatileProtocol Type=\"None\"/>");
                            }
                            else if (line.StartsWith("<SecurityProtocols>"))
                            {
                                // The opening tag itself is not copied.
                                elementType = SidElements.SecurityProtocols;
                            }
                            else if (line.StartsWith("<Boolean Enumeration"))
                            {
                                // Boolean enumerations go from Size 8 to 16 and integer ones from
                                // 32 to 16; any other size is left as it is.
                                line = fileLine.Replace("Size=\"8\"", "Size=\"16\"");
                                this.OutputList.Add(line);
                            }
                            else if (line.StartsWith("<Integer Enumeration"))
                            {
                                line = fileLine.Replace("Size=\"32\"", "Size=\"16\"");
                                this.OutputList.Add(line);
                            }
                            else
                            {
                                this.OutputList.Add(fileLine);
                            }
                        }
                        break;
                    case (SidElements.SecurityProtocols):
                        {
                            // All lines up to and including the closing tag are dropped and the
                            // replacement file is inserted verbatim in their place; if the block
                            // never closes, the rest of the source is dropped.
                            if (line.StartsWith("</SecurityProtocols>"))
                            {
                                string[] SecurityLines = System.IO.File.ReadAllLines(ReplacementForSecurityProtocolsFileName);
                                foreach (var securityLine in SecurityLines)
                                {
                                    this.OutputList.Add(securityLine);
                                }
                                elementType = SidElements.CopyAndPaste;
                            }
                        }
                        break;
                }
            }
            // FileMode.Create truncates an existing destination.
            TextWriter outFile = new StreamWriter(File.Open(args[3], FileMode.Create));
            int lenList = OutputList.Count;
            try
            {
                int i = 0;
                foreach(var line in this.OutputList)
                {
                    i += 1;
                    // The last line is written without a line break, so the output has no trailing
                    // newline.
                    if (i == lenList)
                    {
                        outFile.Write(line);
                    }
                    else
                    {
                        outFile.WriteLine(line);
                    }
                }
                outFile.Close();
            }
            finally
            {
                outFile.Close();
            }
        }

        /// <summary>
        /// Splits the tag at each quote-plus-space attribute boundary, edits the piece holding
        /// Identifier=, and rejoins with the same separator. Example: destination out/My.Device.sid
        /// gives identifier My.Device, so Identifier="Old" becomes Identifier="My.Device".
        /// </summary>
        private String RewriteServiceInterfaceDefinition(String Input, String OutputFileName)
        {
            string OutputString = "";
            string[] parsedLine = Input.Split(new string[] { "\" " }, StringSplitOptions.None);
            string[] splitPath = OutputFileName.Split(new string[] { "/", "\\" }, StringSplitOptions.None);
            // A file name without a dot throws; all dot-separated parts except the last are kept.
            string[] splitIDname = splitPath[splitPath.Length - 1].Split(new string[] { "." }, StringSplitOptions.None);
            if (splitIDname.Length < 2)
            {
                throw new SidFileForCANOpenException("Wrong formated output file, an extension is needed.");
            }
            else
            {
                string identifierStr = splitIDname[0];
                for (int i = 1; i < splitIDname.Length - 1; i++)
                {
                    identifierStr += ("." + splitIDname[i]);
                }
                for (long i = 0; i < parsedLine.LongLength; i++)
                {
                    if (parsedLine[i].Contains("Identifier="))
                    {
                        // Group 1 keeps the preceding whitespace or line start, so attributes that
                        // merely end in Identifier= are left unchanged; [^"]* replaces only the
                        // old value up to its quote.
                        parsedLine[i] = Regex.Replace(parsedLine[i], "(^|\\s)Identifier=\"[^\"]*", m => m.Groups[1].Value + "Identifier=\"" + identifierStr);
                    }
                    if (i == parsedLine.LongLength - 1)
                    {
                        OutputString += parsedLine[i];
                    }
                    else
                    {
                        OutputString += (parsedLine[i] + "\" ");
                    }
                }
                return OutputString;
            }
        }
    }
}
