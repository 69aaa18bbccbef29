/*
 * Rewrites text files line by line with small state machines. replaceManagerResults first reads a
 * list file into per-manager entries looked up in an XML database. It then copies a C source,
 * dropping result and header macros inside analog and logic manager lists and writing generated
 * ones before each list end. replaceButton09InManagers rewrites the lines between the eighth and
 * tenth button inside those lists, expandAnalogmanagerSequence turns each replace command in a
 * sequence file into a block of derived paths, and exportLogicElements writes logic database
 * entries to a semicolon-separated file, marking descriptions that do not fit their group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace HMIListGenerator
{
    static class UnfinishedWork
    {


        /// <summary>
        /// erstellt hmi_new.c
        /// 
        /// 
        /// alle eintraege von hmi.c werden uebernommen, mit folgenden aenderungen
        /// 1. analog-manager (mListhead(...kRegion_Analog...)):
        ///    mManagerAnalogResult(1,1)  //Check!
        ///    mManagerLogicResult(1,1)  //Check!
        ///    mManager2ndHeader(kIdxPN1)  //Check!
        /// 2. logik-manager (mListhead(...kRegion_Logic...)):
        ///    mManagerLogicResult mit idx, name und description aus GAP, sonst mManagerLogicResult(1,1)  //Check!
        /// 
        /// </summary>
        private static bool replaceManagerResults()
        {

            StreamReader sourceFile;
            StreamReader tmp_hmi_databaseFile;
            StreamWriter targetFile;



            string sourceFilename = @"C:\GAP\EG3000PLUS\Development\trunk\HMI\hmi.c";
            string tmp_hmi_databaseFilename = @"C:\GAP\EG3000PLUS\Development\trunk\GAP\tmp_hmi_database.txt";
            string targetFilename = @"C:\GAP\EG3000PLUS\Development\trunk\HMI\hmi_new.c";



            string database_xmlFileName = @"C:\GAP\EG3000PLUS\Development\trunk\GAP\database.xml";

            Database database = new Database(database_xmlFileName);

            List<string[]> Logmans = new List<string[]>();
            List<string[]> Analogmans = new List<string[]>();



            // Each ANALI or LOGLI line with a nonzero IDX becomes an entry of index, two group
            // parts, database name and description; entries whose index is "0" are skipped.
            using (tmp_hmi_databaseFile = new StreamReader(File.OpenRead(tmp_hmi_databaseFilename)))
            {
                while (!tmp_hmi_databaseFile.EndOfStream)
                {
                    string line = tmp_hmi_databaseFile.ReadLine().Trim();
                    if (line.StartsWith("ANALI:"))
                    {
                        string idx = Helpers.extract(line, "IDX");
                        if (idx != "0")
                        {

                            string grp = Helpers.extract(line, "GRP");
                            // GRP is expected to hold two dot-separated parts, so "3.7" gives 3
                            // and 7; with no dot, reading spl[1] throws.
                            string[] spl = grp.Split('.');

                            string name = database.find(idx);
                            string description = database.findDescript(idx);
                            string[] entry = { idx/*0*/, spl[0]/*1*/, spl[1]/*2*/, name/*3*/, description/*4*/ };

                            Analogmans.Add(entry);

                        }

                    }
                    else if (line.StartsWith("LOGLI:"))
                    {
                        string idx = Helpers.extract(line, "IDX");
                        if (idx != "0")
                        {

                            string grp = Helpers.extract(line, "GRP");
                            string[] spl = grp.Split('.');

                            string name = database.find(idx);
                            string description = database.findDescript(idx);
                            // Logic entries are trimmed field by field because their name field is
                            // later compared for exact equality with a name built from the source
                            // file.
                            string[] entry = { idx.Trim(), spl[0].Trim(), spl[1].Trim(), name.Trim(), description.Trim() };
                            Logmans.Add(entry);

                        }

                    }

                }
            }





            sourceFile = new StreamReader(File.OpenRead(sourceFilename));
            targetFile = new StreamWriter(File.Create(targetFilename));


            // mode is "start" outside any manager list, "AM" inside an analog list and "LM" inside
            // a logic list; a list is left only at its mListend line.
            string mode = "start";

            string[] foundLogman = null;


            // replaced is set for a single line within the switch and reset after that line, so it
            // only suppresses copying of the current line.
            bool replaced = false;
            while (!sourceFile.EndOfStream)
            {
                string unmodiefed = sourceFile.ReadLine();
                string line = unmodiefed.Trim();

                Regex r;
                string s;

                switch (mode)
                {
                    case "start":
                        // The group captures everything after kIdx up to the closing parenthesis,
                        // so "mListhead(a, kRegion_Analog, kIdxPN1)" yields PN1; in the analog
                        // case that value is not used further.
                        r = new Regex(@"^mListhead\(.*,\s*kRegion_Analog.*,.*kIdx([^,]*)\)\s*$");

                        if (r.IsMatch(line))
                        {
                            s = r.Replace(line, "$1").Trim();
                            mode = "AM";

                            break;
                        }

                        r = new Regex(@"^mListhead\(.*,\s*kRegion_Logic.*,.*kIdx([^,]*)\)\s*$");

                        if (r.IsMatch(line))
                        {
                            s = r.Replace(line, "$1").Trim();

                            // Reset here so that a logic list with no match does not reuse the
                            // entry of an earlier list.
                            foundLogman = null;
                            // For "kIdxLogman_Speed", s is "Logman_Speed" and t is "Speed", and
                            // the entry whose trimmed name equals "LgaSpeed" is taken; the first
                            // match wins.
                            if (s.StartsWith("Logman_"))
                            {
                                string t = s.Substring(7);
                                foreach (string[] logman in Logmans)
                                {
                                    if ("Lga" + t == logman[3])
                                    {
                                        foundLogman = logman;
                                        break;

                                    }


                                }
                            }
                            mode = "LM";

                            break;
                        }
                        break;
                    case "AM":

                        // Existing result and header macros in an analog list are dropped so that
                        // only the three generated lines remain.
                        if (line.StartsWith("mManagerAnalogResult")) //st_s  from here make our own list
                        {
                            replaced = true;
                        }


                        if (line.StartsWith("mManagerLogicResult")) //st_s  from here make our own list
                        {
                            replaced = true;
                        }



                        if (line.StartsWith("mManager2ndHeader")) //st_s  from here make our own list
                        {
                            replaced = true;
                        }

                        // The generated lines are written here, and the mListend line itself is
                        // copied after the switch because replaced stays false for it, so they
                        // land directly before the list end.
                        if (line.StartsWith("mListend("))
                        {

                            targetFile.WriteLine("mManagerAnalogResult(1,1)  //Check!");
                            targetFile.WriteLine("mManagerLogicResult(1,1)  //Check!");
                            targetFile.WriteLine("mManager2ndHeader(kIdxPN1)  //Check!");
                            mode = "start";
                        }


                        break;
                    case "LM":



                        if (line.StartsWith("mManagerLogicResult")) //st_s  from here make our own list
                        {
                            replaced = true;
                        }


                        if (line.StartsWith("mListend("))
                        {

                            if (foundLogman != null)
                            {
                                // The two group parts become the macro arguments, and index, name
                                // and description go into a trailing comment for manual checking.
                                targetFile.WriteLine("mManagerLogicResult(" + foundLogman[1] + "," + foundLogman[2] + ")  //idx(" + foundLogman[0] + ") name(" + foundLogman[3] + ")  descript_00(\"" + foundLogman[4] + "\")ok?");
                            }
                            else
                            {
                                targetFile.WriteLine("mManagerLogicResult(1,1)  //Check!");
                            }




                            mode = "start";
                        }


                        break;

                }

     
                // Lines outside manager lists, and all other lines inside them, are copied
                // unchanged with their original indentation.
                if (!replaced)
                {
                    targetFile.WriteLine(unmodiefed);
                }
                else
                {
                    replaced = false;
                }







            }

            sourceFile.Close();
            targetFile.Close();


            // Returns false regardless of what was written.
            return false;
        }

        private static bool replaceButton09InManagers()
        {

            StreamReader sourceFile;
            StreamWriter targetFile;


            string sourceFilename = @"C:\GAP\EG3000PLUS\Development\trunk\HMI\hmi.c";


            string targetFilename = @"C:\GAP\EG3000PLUS\Development\trunk\HMI\hmi_new.c";


            sourceFile = new StreamReader(File.OpenRead(sourceFilename));
            targetFile = new StreamWriter(File.Create(targetFilename));
            // mode goes from "init" to "inManager" at a logic or analog list head, then to
            // "afterButton8" after mButton08, and back to "init" at mButton10.
            string mode = "init";



            while (!sourceFile.EndOfStream)
            {
                string unmodiefed = sourceFile.ReadLine();
                string line = unmodiefed.Trim();

                Regex r;



                switch (mode)
                {
                    case "init":
                        if (line.StartsWith("mListhead("))
                        {
                            // These patterns need a single space after the parenthesis and around
                            // the first comma, so list heads written without those spaces are not
                            // matched.
                            r = new Regex(@"^mListhead\( [^,]* , kRegion_Logic.*$");
                            if (r.IsMatch(line))
                            {
                                mode = "inManager";
                            }
                            r = new Regex(@"^mListhead\( [^,]* , kRegion_Analog.*$");
                            if (r.IsMatch(line))
                            {
                                mode = "inManager";
                            }
                        }

                        targetFile.WriteLine(unmodiefed);
                        break;
                    case "inManager":

                        if (line.StartsWith("mButton08"))
                        {
                            mode = "afterButton8";
                        }

                        targetFile.WriteLine(unmodiefed);
                        break;


                    // In this state lines are not copied, so whatever lies between mButton08 and
                    // mButton10 is replaced by the generated conditional block; if mButton10 never
                    // follows, the rest of the file is not written.
                    case "afterButton8":
                        if (line.StartsWith("mButton10"))
                        {
                            mode = "init";



                            // The generated block is written before the mButton10 line, which is
                            // copied right after it.
                            targetFile.WriteLine("mIf_EqualGlobal( 0 , 1 ) //the system writes a 1 into the global variable 0 if a manager element is selected which needs the Right button");
                            targetFile.WriteLine("  mButton09( kPic_ArrowRight , 0 , -1 , kHMI_ButLogicRight )");
                            targetFile.WriteLine("mElse");
                            targetFile.WriteLine("  mButton09( kPic_EmptyButton , 0 , -1 , 0 )");
                            targetFile.WriteLine("mEndif");

                            targetFile.WriteLine(unmodiefed);



                        }

                        break;


                }
            }
            sourceFile.Close();
            targetFile.Close();



            return true;
        }







        public static bool expandAnalogmanagerSequence(string sourceFilename, string targetFilename)
        {

            // Both paths are set here regardless of the arguments passed in.
            sourceFilename = @"C:\Users\jdoe\Desktop\ToolkitAutomation\VisualStudio\sequence.txt";


            targetFilename = @"C:\Users\jdoe\Desktop\ToolkitAutomation\VisualStudio\sequence_expanded.txt";

            StreamReader sourceFile = new StreamReader(File.OpenRead(sourceFilename));
            StreamWriter targetFile = new StreamWriter(File.Create(targetFilename));


            while (!sourceFile.EndOfStream)
            {
                string line = sourceFile.ReadLine().Trim();


                // Matches lines like #:replace_Analogmanager "x" "Root.Mgr.Name" with any number
                // of leading # characters; the second quoted string is the namespace path.
                Regex r = new Regex(@"^#*:replace_Analogmanager ""([^""]*)"" ""(.*)""$");
                if (r.IsMatch(line))
                {
                    string namespacePath = r.Replace(line, "$2");




                    // A double dot stands for a literal dot inside a segment: "Root.Mgr.12
                    // Speed..Limit" splits into Root, Mgr and "12 Speed_THISISAPOINT_Limit", and
                    // the last segment becomes "12 Speed.Limit".
                    string[] spl = namespacePath.Replace("..", "_THISISAPOINT_").Split('.');

                    string lastSegment = spl[spl.Count() - 1].Replace("_THISISAPOINT_", ".");




                    string name = lastSegment.Trim();

                    r = new Regex(@"^\d.*$");

                    // Leading digits are stripped one at a time, so "12 Speed.Limit" becomes "
                    // Speed.Limit" and then "Speed.Limit" after trimming; an empty name leaves the
                    // loop at once.
                    while (r.IsMatch(name))
                    {
                        name = name.Substring(1);
                    }

                    name = name.Trim();

                    // Each block is framed by START and END lines carrying the name. Inside are
                    // the name, an empty line, the raw last segment and the fixed child paths
                    // under the full namespace path.
                    targetFile.WriteLine("START -------------- " + name);

                    targetFile.WriteLine(name); 
                    targetFile.WriteLine();
                    targetFile.WriteLine(lastSegment);


                    targetFile.WriteLine(namespacePath + ".Analog1");
                    targetFile.WriteLine(namespacePath + ".Analog2");
                    targetFile.WriteLine(namespacePath + ".Constant1");
                    targetFile.WriteLine(namespacePath + ".Logic1");
                    targetFile.WriteLine(namespacePath + ".Logic2");
                    targetFile.WriteLine(namespacePath + ".FunctionType");

                    targetFile.WriteLine(namespacePath + ".Operators-Unary1");
                    targetFile.WriteLine(namespacePath + ".Operators-Unary2");
                    targetFile.WriteLine(namespacePath + ".FunctionType");

                    targetFile.WriteLine("END -------------- " + name);
                    targetFile.WriteLine();
                    targetFile.WriteLine();
                    targetFile.WriteLine();
                }
            }
            sourceFile.Close();
            targetFile.Close();




            return true;

             
        }


        
        /// <summary>
        /// get allenums in list
        /// </summary>
        public static void exportLogicElements()
        {
            string xmlFileName = @"C:\c166\LS5\trunk\LS5_database.xml";
            
            string csvFileName = @"C:\c166\LS5\trunk\result.csv";




            // Only elements whose type is Logic are written; each becomes one line of
            // semicolon-terminated fields.
            List<OldXMLDatabaseelement> elements = OldXMLTools.GetAllDatabasecontent(xmlFileName);


            StreamWriter file = new System.IO.StreamWriter(File.Create(csvFileName));
            foreach (OldXMLDatabaseelement elem in elements)
            {
                if (elem.type == "Logic")
                {
                 
                    file.Write(elem.index + ";");
                    file.Write(elem.name + ";");
                    file.Write(elem.flags + ";");
                    file.Write(elem.namespace1 + ";");
                    file.Write(elem.namespace2 + ";");
                    file.Write(elem.namespace3 + ";");
                    file.Write("'" + OldXMLTools.RemoveObtanixBreaksAndShorten(elem.descript_US) + ";");

                    string topic = elem.namespace2;
                    string text = elem.descript_US;

                    // Compares the first two characters of the description with the two characters
                    // after "Group" in namespace2. Both strings get two spaces appended so
                    // Substring never runs past the end. For example, namespace2 "Group12" with
                    // description "12 Start" matches, while "Group12" with "13 Stop", or any
                    // namespace2 without Group, gets the !!!!!! marker.
                    string shorttxt = (text + "  ").Substring(0, 2);
                    bool textMatchesTopic = true;
                    if(!topic.Contains("Group"))
                    {
                        textMatchesTopic = false;
                    }
                    else
                    {
                        int pos = topic.IndexOf("Group");
                        string twochar = (topic + "  ").Substring(pos + 5 , 2);
                        if (twochar != shorttxt)
                        {
                            textMatchesTopic = false;
                        }
                    }
                    if (!textMatchesTopic)
                    {
                        file.Write("!!!!!!");
                    }

                    file.WriteLine();
                    

                    

                }
            }
            file.Close();
        }

        




    }




}
