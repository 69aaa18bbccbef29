/*
 * Command-line entry point that picks a job from the first argument and hands the remaining
 * arguments, by fixed position, to a handler. Most handlers are static methods of other classes.
 * Five local helpers turn text listings and an XML database into list, resource and comparison
 * files. When the first argument starts with '@', the arguments are first read from a file. Main
 * prints "done" and returns 0 on success, and returns 1 after any failure it detects or any
 * exception. Many handlers return true to signal failure. The local helpers share the static
 * reader and writer fields, so each one opens, uses and closes them before another runs.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace HMIListGenerator
{
    class Program
    {

        /// <summary>
        /// Input reader shared by the local helper methods. Each helper assigns a new reader here
        /// before reading, so a helper must close its reader before the next helper reuses the
        /// field.
        /// </summary>
        static StreamReader source;
        /// <summary>
        /// Output writer shared the same way as the reader. File.Create truncates an existing
        /// target, so every helper overwrites its output file rather than appending to it.
        /// </summary>
        static StreamWriter destination;
        /// <summary>
        /// Holds args[0] after any response-file expansion, so it is the first line of the file or
        /// the text after '@', not the literal '@' argument.
        /// </summary>
        static string mode;

        /// <summary>
        /// Dispatches on the mode string and returns the process exit code: 0 only when a case
        /// falls through to "done", 1 otherwise. A missing positional argument throws
        /// IndexOutOfRangeException, which the outer catch turns into exit code 1 with only the
        /// exception message printed.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                // Response-file expansion runs before the mode is read, so it only happens when
                // exactly one or two arguments were given.
                switch (args.Count())
                {
                    // for crawler regions
                    case 1:
                        // Single "@path" form: every trimmed line of the file becomes one
                        // argument, empty lines included. For example, a file holding "-hmi" and
                        // "a.xml" becomes args {"-hmi", "a.xml"}. An empty file leaves args empty,
                        // so reading args[0] throws and the run exits with 1.
                        if (args[0].Trim().StartsWith("@"))
                        {
                            List<string> l = new List<string>();
                            using (StreamReader localsource = new StreamReader(File.OpenRead(args[0].Trim().Substring(1))))
                            {
                                while(!localsource.EndOfStream)
                                {
                                    l.Add(localsource.ReadLine().Trim());
                                }
                            }

                            // Replacing args means all later positional indexing refers to the
                            // file's lines, not to the command line.
                            args = l.ToArray();
                        }

                        break;

                    case 2:
                        // Two-argument form "@mode listfile": the text after '@' becomes args[0],
                        // and each non-empty trimmed line of the list file follows it. For
                        // example, "@-hmi" with a file holding "x" and "y" gives {"-hmi", "x",
                        // "y"}.
                        if (args[0].Trim().StartsWith("@"))
                        {
                            string prefix = args[0].Trim().Substring(1);
                            string textfile = args[1].Trim();
                            List<string> l = new List<string>();
                            l.Add(prefix);
                            StreamReader localsource = new StreamReader(File.OpenRead(textfile));
                            while(!localsource.EndOfStream)
                            {
                                string s = localsource.ReadLine().Trim();
                                // Blank lines are dropped here but kept in the single-argument
                                // form, so blank lines shift positions only in that form.
                                if (s != "")
                                {
                                    l.Add(s);
                                }
                            }
                            localsource.Close();

                            args = l.ToArray();
                        }

                        break;
                }



                mode = args[0];

                switch (mode)
                {
                    case "-hmi":
                        Console.WriteLine("create hmi list resource");
                        // Handlers that return bool report failure with true, which maps to exit
                        // code 1.
                        if (Resources.Make_HMIList(args)) return 1;
                        break;

                    case "-databaseMain":
                        Console.WriteLine("create database resource for simulation");
                        if (Resources.Make_Database_Mainlist(args)) return 1;
                        break;

                    case "-AnalogSource":
                        Console.WriteLine("create list of analogmanager sources for HMI");
                        // The helper works on args directly: args[1] is the input listing, args[2]
                        // the XML database, args[3] the line prefix and args[4] the output file.
                        Make_AMsources_Mainlist(args);
                        break;

                    case "-enumerations":
                        Console.WriteLine("make enumeration list for simulation");
                        Resources.Make_Enumeration(args);
                        break;

                    case "-AnalogManagerList":
                        Console.WriteLine("make analogmanager list for developer");
                        Make_AMlist(args);
                        break;

                    case "-regionnames":
                        Console.WriteLine("create include files for HMI system");
                        Resources.Make_Regionnames(args);
                        break;

                    case "-language":
                        Console.WriteLine("create language resources and index list");
                        if (Resources.Make_Languages(args)) return 1;
                        break;

                    case "-bitmapcreate":
                        Console.WriteLine("create bitmap resource");
                        // A backslash is appended to args[3], so callers pass a directory without
                        // its trailing separator.
                        BitmapServer.init(args[2], args[3] + "\\");
                        // Argument order is args[4], then args[1] with every '~' turned into a
                        // space, so a value containing spaces can travel as one shell argument,
                        // then args[5].
                        bool bres = BitmapServer.GenerateFile(
                        args[4],
                        (args[1]).Replace('~', ' '),
                        args[5]
                        );
                        if (bres) return 1;
                        break;

                    case "-convertXml":
                        Console.WriteLine("convert old style XML to new style XML");
                        OldXMLTools.Make_ConvertedXML(args[1], args[2]);
                        break;

                    case "-stripExclude":
                        Console.WriteLine("strip excluded regions");
                        Resources.Make_Exclude(args);
                        break;

                    case "-bitfielddefs":
                        Console.WriteLine("make definition file for HMI_BITFIELD");
                        Resources.Make_Bitfielddefs(args);
                        break;

                    case "-enumdefs":
                        Console.WriteLine("make definition file for HMI_ENUM");
                        if (Resources.Make_Enumdefs(args)) return 1;
                        break;

                    case "-eds":  // Make "electronic data sheet" - Library files
                        // This inner catch prints the whole exception, including its stack trace,
                        // while the outer catch prints only the message.
                        try
                        {
                            // The constructor does the whole job. Only an exception signals
                            // failure here.
                            new eds_file_creator(args);
                        }
                        catch (EdsFileCreatorException ex)
                        {
                            Console.WriteLine("EdsFileCreatorException: {0}", ex);
                            return 1;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Exception: {0}", ex);
                            return 1;
                        }
                        break;

                    case "-analogmanager":
                        Make_Analogmanager(args);

                        break;

                    case "-HMICheckHistory":
                        // Needs the history file in args[1], the save target in args[2], and at
                        // least one crawl spec from args[3] on.
                        if (args.Count() >= 4)
                        {
                            // The history must be loaded before any Crawl call, and Save comes
                            // only after every spec has been processed.
                            HMIHistory.Load(args[1]);
                            int idx;
                            for (idx = 3; idx < args.Count(); idx++)
                            {
                                string[] spec = args[idx].Split(',');
                                // Each spec must split into exactly seven comma-separated fields,
                                // for example "a,b,c,d,e,f,g". One malformed spec returns 1 before
                                // Save, so nothing is written for any spec.
                                if (spec.Count() == 7)
                                {
                                    HMIHistory.Crawl(spec[0], spec[1], spec[2], spec[3], spec[4], spec[5], spec[6]);
                                }
                                else
                                {
                                    Console.WriteLine("Parameter <" + args[idx] + "> has wrong format");
                                    return 1;
                                }
                            }
                            HMIHistory.Save(args[1], args[2]);
                        }
                        else
                        {
                            Console.WriteLine("Not enough parameters");
                            return 1;
                        }
                        break;

                    case "-convertXmlTextextensions":
                        XMLCorrect.Make_XMLTextcorrect(args);
                        break;

                    case "-VandV_Managerlists":
                        Make_VandV_Managerlists(args);
                        break;

                    case "-FindUnusedIndices":
                        UnusedIndices.Find(args);
                        break;

                    case "-NamespaceListFromGAP":
                        // The positions are passed in the order args[1], args[3], args[2]. The
                        // import cases below use args[2], args[1], args[3], so the same
                        // command-line layout fills different parameter slots.
                        GAPXML.export(args[1], args[3], args[2]);
                        break;

                    case "-NamespaceListToGAP":
                        GAPXML.import(args[2], args[1], args[3]);
                        break;

                    case "-FlagsListFromGAP":
                        GAPXML.exportFLAGS(args[1], args[3], args[2]);
                        break;

                    case "-FlagsListToGAP":
                        GAPXML.importFLAGS(args[2], args[1], args[3]);
                        break;

                    case "-ToolkitResource":
                        Localization.generate(args[1], args[2], args[3], args[4]);
                        break;

                    case "-ReadableParameterlist":
                        ParameterList.generate(args[1], args[2], args[3], true);
                        break;

                    case "-WriteableParameterlist":
                        ParameterList.generate(args[1], args[2], args[3], false);
                        break;


                    case "-AM_fromMaster":
                        GAPXML.extract_variant(args[1], args[2], args[3], args[4], true);
                        break;

                    case "-LM_fromMaster":
                        GAPXML.extract_variant(args[1], args[2], args[3], args[4], false);
                        break;

                    case "-Managerlists":
                        // Two runs share args[1] and pair args[2] with args[4] and args[3] with
                        // args[5], so this mode needs at least six arguments.
                        Manager.Managerlist(args[1], args[2], args[4]);
                        Manager.Managerlist(args[1], args[3], args[5]);
                        break;

                    case "-XMLtoXLS":
                        // Only the total argument count selects the variant: 3 for a plain export,
                        // 12 for the template export with eleven values. Any other count fails.
                        switch (args.Count())
                        {
                            case 3:
                                xml_xls.ExportXMLtoXLS(args[1], args[2]);
                                break;

                            case 12:
                                xml_xls.ExportXMLtoXLS_fromTemplate(
                                    args[1],
                                    args[2],
                                    args[3],
                                    args[4],
                                    args[5],
                                    args[6],
                                    args[7],
                                    args[8],
                                    args[9],
                                    args[10],
                                    args[11]
                                );
                                break;

                            default:
                                Console.WriteLine("invalid # of arguments: " + args.Count().ToString());
                                return 1;
                        }
                        break;

                     case "-XLStoXML":
                        // The count picks the import variant. Counts 6 and 8 differ from 5 and 7
                        // only by passing true, so the extra last argument is detected by its
                        // presence and its value is never read.
                        switch (args.Count())
                        {
                            case 3:
                                xml_xls.ImportXLStoXML_nomerge(args[1], args[2]);
                                break;

                            case 5:
                                xml_xls.ImportXLStoXML(args[1], args[2], args[3], args[4], false);
                                break;

                            case 6:
                                xml_xls.ImportXLStoXML(args[1], args[2], args[3], args[4], true);
                                break;

                            case 7:
                                // For 7 or 8 arguments, args[3] is first copied over args[4],
                                // overwriting it, and the import then works on that copy with
                                // args[2] as its first input.
                                System.IO.File.Copy(args[3], args[4], true);
                                xml_xls.ImportXLStoXML(args[2], args[4], args[5], args[6], false);
                                break;

                            case 8:
                                System.IO.File.Copy(args[3], args[4], true);
                                xml_xls.ImportXLStoXML(args[2], args[4], args[5], args[6], true);
                                break;

                            default:
                                Console.WriteLine("invalid # of arguments");
                                return 1;
                        }
                        break;

                    case "-UTF8Check":
                        // input, [raw xml], [xls import], [dictionary]
                        if (args.Count() == 4)
                        {
                            UTF8check.setupDictionary(
                                args[3]
                            );
                        }
                        else
                        {
                            UTF8check.setupDictionary(
                                ""
                            );
                        }

                        // The checking variant passes an empty second path and false, and a true
                        // result is reported as failure.
                        if (
                            UTF8check.analyse(
                                args[1],
                                "",
                                args[2],
                                false
                            )
                        )
                        {
                            return 1;
                        }
                        break;

                    case "-UTF8CheckReplace":

                        UTF8check.setupDictionary(
                            args[4]
                        );


                        // The replacing variant passes all paths and true. Its result is not
                        // checked, so only an exception makes this mode fail.
                        UTF8check.analyse(
                            args[1],
                            args[2],
                            args[3],
                            true
                        );

                        break;


                    case "-languageResources":
                        List<string> names = new List<string>();
                        // Every argument from index 6 onward is collected into the name list, so
                        // this mode needs at least six arguments and may take any number more.
                        for (int idx = 6; idx < args.Count(); idx++)
                        {
                            names.Add(args[idx]);
                        }

                        string[] TokenNames = args[4].Split(':'); //UIShown Calibratable

                        // int.Parse on args[3] throws on non-numeric text, which ends the run with
                        // exit code 1 through the outer catch.
                        if (
                            Resources.make_languageResources(
                                args[1].Replace('~', ' '),
                                args[2],
                                args[5],
                                names,
                                int.Parse(args[3]),
                                TokenNames
                            )
                        )
                        {
                            return 1;
                        }

                        break;

                    case "-indexnames":
                        if (Resources.make_indexnames(args[1], args[2])) return 1;
                        break;

                    case "-CreateCANopenSidFile":
                        try
                        {
                            new SidFileForCANOpen(args);
                        }
                        catch (SidFileForCANOpenException ex)
                        {
                            Console.WriteLine("SidFileForCANOpenException: {0}", ex);
                            return 1;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Exception: {0}", ex);
                            return 1;
                        }
						
                        break;

                    case "-combinedSCP":
                        int arg_ctr = args.Count();
                        // The count must be even and at least 6. Mode, source directory, number
                        // and target take four slots, and the rest must split evenly into XML and
                        // XLS files.
                        if ((arg_ctr & 1) == 1 || arg_ctr < 6)
                        {
                            Console.WriteLine("ERROR: odd number of arguments or not enough arguments");
                            return 1;
                        }
                        List<string> xmlList = new List<string>();
                        List<string> xlsList = new List<string>();

                        // parm1: source-dir ; parm2: txt_or_csv ; parm3 .. n: .xml-files  +  equal # of: .xls-files
                        var num = (arg_ctr - 4) / 2;

                        // The first half of the middle arguments are XML files and the second half
                        // are their XLS partners at the same offset. With 8 arguments, num is 2:
                        // XML from args[3] and args[4], XLS from args[5] and args[6], and the
                        // target is args[7].
                        for (var indx = 0; indx < num; indx++)
                        {
                            xmlList.Add(args[indx + 3]);
                            xlsList.Add(args[indx + 3 + num]);
                        }

                        if (combinedSCP.create(
                            args[1],
                            int.Parse(args[2]),
                            args[arg_ctr - 1],
                            xmlList,
                            xlsList
                        ))
                        {
                            return 1;
                        }

                        break;

                    case "-OldXML_Prepro":
                        OldXMLTools.Preprocessor(args[1], args[3], args[2]);
                        break;

                    case "-OldXML_makeSID":
                        OldXMLTools.makeSID(args[1], args[2], args[3], args[4], args[5], args[6], args[7]);
                        break;

                    case "-OldXML_Replace":
                        OldXMLTools.Replace(args[1], args[2], args[3], args[4]);
                        break;

                    case "-OldXML_Parameterlist":
                        OldXMLTools.Parameterlist(args[1], args[2]);
                        break;

                    case "-OldXML_ToolkitResource":
                        OldXMLTools.Localization(args[1], args[2], args[3]);
                        break;

                    case "-MakeDatabase":
                        OldXMLTools.makeDatabase(args[1], args[2], args[3], args[4]);
                        break;

                    case "-MotoHawkTranslatorExport":
                        Motohawk.TranslatorExport(args[1], args[2], args[3], args[4]);
                        break;

                    case "-MotoHawkMakeLocalization":
                        // With exactly three arguments, fixed defaults "RU" and 4 are used.
                        // Otherwise args[3] is passed as given and args[4] goes through GetINT
                        // with 4 as its fallback.
                        if (args.Count() == 3)
                        {
                            Motohawk.localization(args[1], args[2], "RU", 4);
                        }
                        else
                        {
                            Motohawk.localization(args[1], args[2], args[3], Helpers.GetINT(args[4],4));
                        }
                        break;

                    case "-ParaDoc":
                        List<string> names2 = new List<string>();
                        // Arguments from index 5 onward form the name list. Note that args[3] is
                        // passed before args[2] in the call below.
                        for (int idx = 5; idx < args.Count(); idx++)
                        {
                            names2.Add(args[idx]);
                        }
                        ParaDoc.generate(args[1], args[3], args[2], args[4], names2, 1);
                        break;

                    case "-extractDefines":
                        definesParser.parse(args[1], args[2], args[3]);
                        break;

                    case "-Settingsconverter_prep":
                        // args[6] and args[7] are colon-separated lists that are split before the
                        // call, so each list travels as one shell argument.
                        string[] sourceSpecs = args[6].Split(':');
                        string[] targetSpecs = args[7].Split(':');
                        SettingsConversion.makeconversionfile(args[1], args[2], args[3], args[4], args[5], sourceSpecs, targetSpecs);
                        break;
 
                    case "-checkXML":
                        Database db = new Database(args[1]);
                        string outfile = args[2];
                        // Test options are one colon-separated argument. A true result from
                        // checkXML means issues were found and gives exit code 1.
                        string[] testoptions = args[3].Split(':');

                        if (db.checkXML(testoptions, outfile))
                        {
                            Console.WriteLine("database check found issues. Also see report.");
                            return 1;
                        }
                        break;

                    case "-mergeXML":
                    {
                        // merge languages from input-dbs into 1st (prime) dbase matching by index
                        var mergeResult = MergeDatabase.merge(
                            args[1],
                            args[2],
                            args[3],
                            args[4],
                            args[5]
                        );

                        if (mergeResult)
                        {
                            Console.WriteLine("database merge found issues. See report.");
                            return 1;
                        }
                        break;
                    }

                    case "-addToXML":
                        // The boolean is true only when args[5] is exactly "kill",
                        // case-sensitively. Note that args[3] is passed last.
                        xml_xls.AddLanguage(
                            args[1],
                            args[2],
                            args[4],
                            args[5] == "kill",
                            args[3]
                        );
                        break;

                    case "-HMIcheck":
                        var tests = new List<string>();
                        // With exactly three arguments, the default tests "doubleindex" and
                        // "linkcheck" run. Otherwise args[3] is a comma list with empty entries
                        // dropped, so ",a,,b" yields a and b. The check result does not affect the
                        // exit code.
                        if (args.Count() == 3)
                        {
                            tests.Add("doubleindex");
                            tests.Add("linkcheck");
                        }
                        else
                        {
                            foreach (string s in args[3].Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries))
                            {
                                tests.Add(s);
                            }
                        }
                        HMIcheck.check(args[1], args[2], tests);
                        break;

                    case "-DB_SummaryAnalysis":
                        // A lone "-" in args[1] stands for no first input and is passed on as an
                        // empty string.
                        if (args[1] == "-")
                        {
                            DB_SummaryAnalysis.analyse("", args[2], args[3]);
                        }
                        else
                        {
                            DB_SummaryAnalysis.analyse(args[1], args[2], args[3]);
                        }
                        break;

                    case "-namespacelist":
                        makeNamespacelist(
                            args[1], // sourcefilename
                            args[2], // databasename,
                            args[3], // targetfilename,
                            args[4], // numSeparator,
                            args[5], // bracketLeft,
                            args[6], // bracketRight,
                            args[7]  // language
                            );
                        break;

                    case "-emptyXMLfields":
                        xml_xls.emptyXML(
                            args[1], //source
                            args[2], //target
                            args[3].Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries)
                        );
                        break;

                    case "-extractFromOldDB":
                        OldXMLTools.extractFromOldDB(
                            args[1], // sourcefilename
                            args[2], // targetfilename,
                            args[3], // keepRouting,
                            args[4], // keephexparas,
                            args[5], // addonormalDDS,
                            args[6], // metricLocator,
                            args[7], // preprocessedLocator,
                            args[8], // hexReplacementMarker,
                            args[9], // failMarker,
                            args[10],  // internalMarker,
                            args[11],  // adddescriptions,
                            args[12]   // delunusedtables
                            );
                        break;

                    case "-internal":
                        // shared by other developer tools, so dont touch
                        break;

                    // Unrecognised modes are reported and return 1 without touching any file.
                    default:
                        Console.WriteLine("unknown mode <" + mode + ">  -->aborted");
                        return 1;
                }

               
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception");
                Console.WriteLine(ex.Message);
                return 1;
            }

            Console.WriteLine("done");
            return 0;
        }

        /// <summary>
        /// Copies an extract of every input line that contains the tag in args[3] anywhere, even
        /// mid-line, using the untrimmed line. The extract is taken by Helpers.extract with the
        /// term in args[4]. args[1] is the input and args[2] the output, which is recreated each
        /// run.
        /// </summary>
        static private void Make_AMlist(string[] args)
        {
            source = new StreamReader(File.OpenRead(args[1]));
            destination = new StreamWriter(File.Create(args[2]));
            string tag = args[3];
            string term = args[4];
            while (!source.EndOfStream)
            {
                string s = source.ReadLine();
                if (s.Contains(tag))
                {
                    destination.WriteLine(Helpers.extract(s, term));
                }
            }
            source.Close();

            destination.Flush();
            destination.Close();
        }


        /// <summary>
        /// Collects every trimmed line that starts with the tag into a Mainlistelement. It then
        /// writes a three-line header and one mAMsource line per element with a non-zero index,
        /// naming the element by the string the database returns for that index. For example, index
        /// 42 found as "Foo" is written as "mAMsource( kIdxFoo , 0 )".
        /// </summary>
        static private void Make_AMsources_Mainlist(string[] args)
        {
            ArrayList l = new ArrayList();
            source = new StreamReader(File.OpenRead(args[1]));
            destination = new StreamWriter(File.Create(args[4]));
            string databasepath = args[2];
            string tag = args[3];
            while (!source.EndOfStream)
            {
                string s = source.ReadLine().Trim();
                if (s.StartsWith(tag))
                {
                    l.Add(new Mainlistelement(s));
                }
            }

            // The header order is fixed: marker, description, then the element count.
            destination.WriteLine("DATABASERESOURCE");
            destination.WriteLine("holds content of AM sources");
            // The count covers every matched line, including those with index 0 that the loop
            // below writes no line for.
            destination.WriteLine(l.Count);
            Database d = new Database(databasepath);

            for (int idx = 0; idx < l.Count; idx++)
            {
                Mainlistelement e = (Mainlistelement)l[idx];

                if (e.index != 0)
                {
                    string s = d.find(e.index.ToString());

                    destination.WriteLine("mAMsource( kIdx" + s + " , 0 )"); // this element is not referenced from elsewhere
                }
            }

            source.Close();

            destination.Flush();
            destination.Close();
        }


        /// <summary>
        /// Builds an enlarged copy of a simulation list file in two passes. The first pass collects
        /// INDEX:, DDS: and ENUM: entries from the definition file. The second pass copies the list
        /// file line by line and swaps each mIndex line whose database index belongs to an entry of
        /// type T_ANALOGMAN for an mLink line. For each swap it queues a new list block, and all
        /// queued blocks are appended after the copied content. It always returns false, and Main
        /// ignores the result.
        /// </summary>
        static private bool Make_Analogmanager(string[] args)
        {
            /*   
               args[1] = wiresimulation.h from input
               args[2] = C_simulation from input
               args[3] = XML-database to lookup indicies
               args[4] = C_simulation from input with additions in accordance to XML-database
            */

            string am_def = args[1];
            string simdef_path = args[2];
            string databasepath = args[3];
            string simdef_path_enlarged = args[4];

            // read AM source parameters
            source = new StreamReader(File.OpenRead(am_def));
            // Only the INDEX: entries are consulted later, when mIndex lines are resolved.
            ArrayList mainelements = new ArrayList();
            ArrayList ddselements = new ArrayList();
            ArrayList enumelements = new ArrayList();
            int ctr = 0;
            while (!source.EndOfStream)
            {
                string s = source.ReadLine().Trim();
                if (s.StartsWith("INDEX:"))
                {
                    mainelements.Add(new Mainlistelement(s));
                    ctr++;
                }
                if (s.StartsWith("DDS:"))
                {
                    ddselements.Add(new DDSElement(s));
                    ctr++;
                }
                if (s.StartsWith("ENUM:"))
                {
                    enumelements.Add(new EnumElement(s));
                    ctr++;
                }
            }
            source.Close();

            Database database = new Database(databasepath);
            destination = new StreamWriter(File.Create(simdef_path_enlarged));
            source = new StreamReader(File.OpenRead(simdef_path));
            // These hold the most recent mListhead name and index and the mHistory sizes seen so
            // far in the list file. A generated block copies the values in force when its mIndex
            // line is read, or "" and "0" if none appeared yet.
            string container_name = "";
            string container_index = "";
            string[] container_bufsizes = new string[] { "0", "0", "0", "0" };
            List<string> additions = new List<string>();
            while (!source.EndOfStream)
            {
                string sorg = source.ReadLine();
                string s = sorg.Trim();
                // Lines are echoed unchanged unless an mIndex line is replaced, so mListhead and
                // mHistory lines are also copied after their values are captured.
                bool doit = true;
                if (s.StartsWith("mIndex("))
                {
                    // The pattern spans the whole line, so Replace with "$1" returns just the
                    // first argument. For "mIndex( kIdxFoo , 3 )" it gives "kIdxFoo". A line that
                    // does not match is copied as is.
                    Regex rx = new Regex(@"^mIndex\(\s*([^\s,]*)\s*,\s*([^\s,]*)\s*\).*$");
                    if (rx.IsMatch(s))
                    {
                        string idx = rx.Replace(s, "$1");
                        if (idx.StartsWith("kIdx"))
                        {
                            string plainidx = idx.Substring(4);
                            // The name after the "kIdx" prefix is looked up in the database. The
                            // text "NOTFOUND" is how a failed lookup is reported, and such lines
                            // are copied unchanged.
                            string other_idx = database.findIndex(plainidx);
                            if (other_idx != "NOTFOUND")
                            {
                                // A non-numeric index becomes -1, and only the first definition
                                // entry with an equal index is used.
                                int oi = Helpers.GetINT(other_idx, -1);
                                Mainlistelement eentry = null;
                                foreach (Mainlistelement e in mainelements)
                                {
                                    if (e.index == oi)
                                    {
                                        eentry = e;
                                        break;
                                    }
                                }
                                if (eentry != null)
                                {
                                    if (eentry.type == DS_Types.T_ANALOGMAN)
                                    {
                                        // For plainidx "Foo" the line is replaced by "mLink(
                                        // kIdxFoo , kRegionAnalogmanFoo )", and a list named
                                        // RegionAnalogmanFoo is queued.
                                        string smalldef = "RegionAnalogman" + plainidx;
                                        destination.WriteLine("mLink( " + idx + " , k" + smalldef + " )");
                                        doit = false;
                                        additions.Add("");
                                        additions.Add("mListhead( " + smalldef + " , kRegion_Analog | kRegion_AddPath , kSource_BusDevice1 , " + idx + " )");
                                        // Only the first three captured history values are written
                                        // into the generated history line. The fourth is captured
                                        // but not used here.
                                        additions.Add("mHistory( " + container_index + " , " + container_bufsizes[0] + " , " + container_bufsizes[1] + " , " + container_bufsizes[2] + " )");
                                        additions.Add("mButton01( kPic_Questionmark , 0 , kRegionLogicHelp , kHMI_ButHelp )");
                                        additions.Add("mButton02( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton03( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton04( 0 , 0 , kRegionMain , 0 )");
                                        // The escape button refers to the container name captured
                                        // from the latest mListhead, prefixed with k.
                                        additions.Add("mButton05( kPic_Escape , 0 , k" + container_name + " , kHMI_ButEsc )");
                                        additions.Add("mButton06( kPic_ArrowUp , 0 , -1 , kHMI_ButLogicPrevious )");
                                        additions.Add("mButton07( kPic_ArrowDown , 0 , -1 , kHMI_ButLogicNext )");
                                        additions.Add("mButton08( kPic_Enter , 0 , -1 , kHMI_ButLogicEnter )");
                                        additions.Add("mButton09( kPic_ArrowRight , 0 , -1 , kHMI_ButLogicRight )");
                                        additions.Add("mButton10( kPic_Plus , 0 , -1 , kHMI_ButLogicIncr | kHMI_Repeat )");
                                        additions.Add("mButton11( kPic_Minus , 0 , -1 , kHMI_ButLogicDecr | kHMI_Repeat )");
                                        additions.Add("mButton12( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton13( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton14( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton15( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton16( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton17( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton18( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton19( 0 , 0 , -1 , 0 )");
                                        additions.Add("mButton20( 0 , 0 , -1 , 0 )");
                                        additions.Add("mListbody");
                                        additions.Add("mListend( " + smalldef + " )");
                                    }
                                }
                            }
                        }
                    }

                }
                else if (s.StartsWith("mListhead("))
                {
                    // The four groups are split at commas only, so a list head whose fields
                    // contain commas does not match and leaves the previous container values in
                    // place.
                    Regex rx = new Regex(@"^mListhead\(([^,]*),([^,]*),([^,]*),([^,]*)\).*$");

                    if (rx.IsMatch(s))
                    {
                        container_name = rx.Replace(s, "$1").Trim();
                        container_index = rx.Replace(s, "$4").Trim();


                    }
                }
                else if (s.StartsWith("mHistory("))
                {
                    Regex rx = new Regex(@"^mHistory\(([^,]*),([^,]*),([^,]*),([^,]*)\s*\).*$");

                    if (rx.IsMatch(s))
                    {
                        container_bufsizes[0] = rx.Replace(s, "$1").Trim();
                        container_bufsizes[1] = rx.Replace(s, "$2").Trim();
                        container_bufsizes[2] = rx.Replace(s, "$3").Trim();
                        container_bufsizes[3] = rx.Replace(s, "$4").Trim();
                    }
                }
                if (doit)
                {
                    destination.WriteLine(sorg);
                }
            }

            // Generated blocks are written after the whole source, in the order their mIndex lines
            // appeared, with an empty line before each block.
            foreach (string s in additions)
            {
                destination.WriteLine(s);
            }
            source.Close();
            destination.Close();

            return false;
        }


        /// <summary>
        /// Builds two semicolon-separated comparison files. First, group and index pairs from the
        /// LOGLI: and ANALI: lines of the new listing (args[4]) are resolved to names through the
        /// database (args[3]). Then every log entry in args[1] and every analog entry in args[2] is
        /// matched against those names. The log comparison goes to args[5] and the analog
        /// comparison to args[6]. Old entries with no match keep empty new columns. It always
        /// returns false.
        /// </summary>
        static private bool Make_VandV_Managerlists(string[] args)
        {
            /*   
               1. first file contains new def(LM_VHI_Listmanager_V5_4)
               2. second file contains same info as first, but in new structured XML-like form (full.LISTING.simphew.txt)
               3. third file is real XML from SVN
               4. fourth file is processed version of the second file with this (new) info: old offsets, old list names, old indices, information from third file...
               5. seed for resulting file, copied onto the fifth
               6. enlarged VHI manager lists

               convert from source1 (clean_1.txt) into target
               fix missing offsets etc. in source2, add new offsets, write to target
               read xml frk comparison and flag/unflag corresponding signals in target
               enlarge
               write result to 5th file
              */

            // read inputfiles
            string clean1_file = args[1];
            string clean2_file = args[2];
            string databasepath = args[3];
            string new_file = args[4];
            string oclone = args[5];
            string nclone = args[6];

            Database database = new Database(databasepath);

            //  read loggingList
            ArrayList new_loglist = new ArrayList();
            ArrayList new_analoglist = new ArrayList();

            source = new StreamReader(File.OpenRead(new_file));
            string s;
            Regex rx;
            string groupid, idx, txt, name;

            while (!source.EndOfStream)
            {
                s = source.ReadLine().Trim();

                // read loglist
                if (s.StartsWith("LOGLI:"))
                {
                    // Accepts only the exact form "LOGLI: GRP(a.b),IDX(n)" with a dotted group.
                    // Lines in any other form are skipped silently.
                    rx = new Regex(@"^LOGLI: GRP\((\d+\.\d+)\),IDX\((\d+)\)$");
                        
                    if (rx.IsMatch(s))
                    {
                        groupid = rx.Replace(s, "$1");
                        idx = rx.Replace(s, "$2");

                        // Index "0" is skipped, so it never produces a list entry.
                        if (idx != "0")
                        {
                            txt = database.find(idx);

                            // A leading "Lga" is removed from the looked-up name here and added
                            // back when matching old entries below, so names with or without the
                            // prefix compare equal.
                            if (txt.StartsWith("Lga"))
                            {
                                txt = txt.Substring(3);
                            }

                            // Each entry is a three-element array: group text, index text,
                            // resolved name.
                            new_loglist.Add(
                                new string[]{
                                    groupid,
                                    idx,
                                    txt
                                    }
                                );
                        }
                    }
                }
                if (s.StartsWith("ANALI:"))
                {
                    // Analog entries keep the database name unchanged, and later matching compares
                    // it directly with the old name.
                    rx = new Regex(@"^ANALI: GRP\((\d+\.\d+)\),IDX\((\d+)\)$");
                        
                    if (rx.IsMatch(s))
                    {
                        groupid = rx.Replace(s, "$1");
                        idx = rx.Replace(s, "$2");

                        if (idx != "0")
                        {
                            name = database.find(idx);

                            new_analoglist.Add(
                                new string[]{
                                    groupid,
                                    idx,
                                    name
                                    }
                                );
                        }
                    }

                }
            }

            source.Close();

            source = new StreamReader(File.OpenRead(clean1_file));
            destination = new StreamWriter(File.Create(oclone));

            destination.WriteLine("#\"old\" from " + clean1_file);
            destination.WriteLine("#\"new\" from " + new_file );

            // Both output files use this header. The description column is wrapped in double
            // quotes, and every row ends with a trailing semicolon.
            destination.WriteLine("#old:offset;old:name;old:index;old:descript;new:offset;new:name;new:index");

            while (!source.EndOfStream)
            {
                s = source.ReadLine().Trim();

                // read loglist
                if (s.StartsWith("mLogList_MakeEntry("))
                {
                    // The trailing digits after the comment text become the old offset. Since the
                    // text group is greedy, a comment ending in digits without a following number
                    // can lose them to the wrong group.
                    rx = new Regex(@"^mLogList_MakeEntry\((.*)\)\s*//(.*)\s+(\d*)$");
                        
                    if (rx.IsMatch(s))
                    {
                        // The macro argument gets the "Lga" prefix so it can be looked up in the
                        // database and compared with the re-prefixed new names.
                        string o_name = "Lga" + rx.Replace(s, "$1").Trim();
                        string o_text = rx.Replace(s, "$2").Trim();
                        string o_offset = rx.Replace(s, "$3").Trim();

                        string a_index = database.findIndex(o_name);


                        string n_offset = "";
                        string n_index = "";
                        string n_name = "";

                        foreach (string[] ss in new_loglist)
                        {

                            // The first matching new entry wins. Later duplicates with the same
                            // name are ignored.
                            if ("Lga" + ss[2] == o_name)
                            {
                                n_offset = ss[0];

                                // The group regex guarantees one dot, so parts has two elements.
                                // The group "a.b" becomes a*100+b: "3.07" gives 307 and "12.5"
                                // gives 1205, so a minor part of 100 or more would overlap the
                                // next major group.
                                var parts = n_offset.Split(new char[]{'.'} );
                                int flatgroup = Helpers.GetINT(parts[0],0)*100 + Helpers.GetINT(parts[1],0);
                                n_offset = flatgroup.ToString();

                                n_index = ss[1];
                                n_name = ss[2];

                                break;
                            }
                        }

                        destination.WriteLine(
                            o_offset + ";" +
                            o_name + ";" +
                            a_index + ";\"" +
                            o_text + "\";" +
                            n_offset + ";" +
                            n_name + ";" +
                            n_index + ";"
                        );
                    }
                }
            }

            source.Close();
            destination.Close();
            // enlarged analog list

            source = new StreamReader(File.OpenRead(clean2_file));
            destination = new StreamWriter(File.Create(nclone));

            destination.WriteLine("#\"old\" from " + clean2_file);
            destination.WriteLine("#\"new\" from " + new_file);

            destination.WriteLine("#old:offset;old:name;old:index;old:descript;new:offset;new:name;new:index");

            while (!source.EndOfStream)
            {
                s = source.ReadLine().Trim();

                if (s.StartsWith("mAnalogList_Entry("))
                {
                    // The first group, after "kIdx" and before a comma, is taken as the entry
                    // name. Trailing digits after the comment give the old offset, as in the log
                    // list pattern.
                    rx = new Regex(@"^mAnalogList_Entry\(kIdx(.*),.*\)\s*//(.*)\s+(\d*)$");
                        
                    if (rx.IsMatch(s))
                    {
                        string o_name    = rx.Replace(s, "$1").Trim();
                        string o_text    = rx.Replace(s, "$2").Trim();
                        string o_offset  = rx.Replace(s, "$3").Trim();

                        string a_index = database.findIndex(o_name);

                        string n_offset = "";
                        string n_index = "";
                        string n_name = "";

                        foreach (string[] ss in new_analoglist)
                        {
                            // Analog names are compared without any prefix, unlike the log list.
                            if (ss[2] == o_name)
                            {
                                n_offset = ss[0];

                                var parts = n_offset.Split(new char[]{'.'} );
                                int flatgroup = Helpers.GetINT(parts[0],0)*100 + Helpers.GetINT(parts[1],0);
                                n_offset = flatgroup.ToString();

                                n_index = ss[1];
                                n_name = ss[2];

                                break;
                            }
                        }

                        destination.WriteLine(
                            o_offset + ";" +
                            o_name + ";" +
                            a_index + ";\"" +
                            o_text + "\";" +
                            n_offset + ";" +
                            n_name + ";" +
                            n_index + ";"
                        );
                    }
                }
            }

            source.Close();
            destination.Close();


            return false;
        }


        /// <summary>
        /// Writes one line per INDEX: entry that has an NMSPREP field. Each line holds the IDX
        /// value, the count, and that many namespace descriptions resolved through the database,
        /// each wrapped in the chosen brackets and joined by the chosen separator. For example,
        /// count 2 with ';', '[' and ']' gives "17;2;[A];[B]". It always returns false.
        /// </summary>
        static private bool makeNamespacelist(
            string sourcefilename,
            string databasename,
            string targetfilename,
            string separator_,
            string bracketLeft_,
            string bracketRight_,
            string language
            )
        {
            string numSeparator, bracketLeft, bracketRight;

            int i = 0;
            // Each of separator and brackets is treated as a character code when GetINT yields a
            // positive number, so "9" becomes a tab. Any other text, including "0", is used
            // literally, so "[" stays "[".
            i = Helpers.GetINT(separator_, 0);
            numSeparator = (i > 0) ? new string((char)i, 1) : separator_;

            i = Helpers.GetINT(bracketLeft_, 0);
            bracketLeft = (i > 0) ? new string((char)i, 1) : bracketLeft_;

            i = Helpers.GetINT(bracketRight_, 0);
            bracketRight = (i > 0) ? new string((char)i, 1) : bracketRight_;

            Database d = new Database(databasename);
            // This is a throwaway element used only to call RemoveObtanixBreaks. Its field values
            // do not affect the output.
            DatabaseElement e = new DatabaseElement("1", "qq", "", "", "", "", new string[Languages.Names.Length]);
            StreamReader s = new StreamReader(sourcefilename);
            StreamWriter t = new StreamWriter(targetfilename);
            while (!s.EndOfStream)
            {
                string r = s.ReadLine().Trim();

                if (r.StartsWith("INDEX:"))
                {
                    string nmsprep;
                    nmsprep = Helpers.extract(r, "NMSPREP");

                    // Lines where extract returns null for NMSPREP are skipped, so no output line
                    // is written for them.
                    if (nmsprep != null)
                    {
                        // The count is read with fallback 0, so unreadable text writes only the
                        // index and the raw count text with no bracketed entries.
                        int entries = Helpers.GetINT(nmsprep, 0);
                        t.Write(Helpers.extract(r, "IDX"));
                        t.Write(numSeparator + nmsprep);

                        for (int idx = 1; idx <= entries; idx++)
                        {
                            // Fields are numbered from 1 up to the count, as NMSPACE1, NMSPACE2
                            // and so on. The resulting index text is passed to findDescript.
                            string index = Helpers.extractString(r, "NMSPACE" + idx.ToString(), "#: ");

                            // The description is passed through RemoveObtanixBreaks before
                            // bracketing, and the helper element exists only to make that call.
                            string ns = e.RemoveObtanixBreaks(d.findDescript(index));

                            t.Write(numSeparator + bracketLeft + ns + bracketRight);
                        }
                        t.WriteLine();
                    }
                }
            }

            // The writer must be closed for buffered output to reach the target file.
            t.Close();
            s.Close();

            return false;
        }

    }
}
