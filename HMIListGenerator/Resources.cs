using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using HMIListGenerator;
namespace HMIListGenerator{
/* holds the functions that are called by the main program.
*/
public static class Resources{
private static StreamReader source;               //inputSource
private static StreamWriter destination;          //outputFile
private static StreamWriter destination1;         //outputFile
private static StreamWriter destination2;         //outputFile
private static StreamWriter destination3;         //outputFile
    public static void Make_Enumeration ( // creates a list of indentfiers (whose names are not unique)
    string[] args
    ) {
    source = new StreamReader (File.OpenRead (args[1]));
    destination = new StreamWriter (File.Create (args[2]));
    string filter     = args[3];  //filter
    string identifier = args[4];  //identifier

    while (!source.EndOfStream) {
        var nextliston = source.ReadLine ();   
        if (nextliston.StartsWith (filter)) {
            destination.WriteLine(Helpers.extract (nextliston, identifier));
        }
    }
    source.Close ();
    destination.Flush ();
    destination.Close ();
}


    public static void Make_Exclude ( //make a copy of a textfile, but exclude all consecutive lines between an initial line starting with exclude_start and a line starting with exclude_stop or end)
    string[] args) {
    source = new StreamReader (File.OpenRead (args[1]));
    destination = new StreamWriter (File.Create (args[2]));
    string begin         = args[3];
    string end           = args[4];
    string exclude_start = args[5];
    string exclude_stop  = args[6];
    
    string state  = "beforeRegion";
    
    while (!source.EndOfStream) {
        var nextliston = source.ReadLine ();
        string nextliston_trimmed = nextliston.Trim ();
        switch(state){ 
            case "beforeRegion": if(nextliston_trimmed.StartsWith (begin))
                                    state = "inRegion";
                                 destination.WriteLine(nextliston);
                                 break;
            case "inRegion": if(nextliston_trimmed.StartsWith (end)) {
                                       state = "beforeRegion";
                                       destination.WriteLine(nextliston);
                             } else if(nextliston_trimmed.StartsWith (exclude_start)) {
                                       state = "inExclude";
                             } else {
                                       destination.WriteLine(nextliston);   
                             }
                         break;
             case "inExclude" : if(nextliston_trimmed.StartsWith (end)) {
                                       state = "beforeRegion";
                                       destination.WriteLine(nextliston);
                                } else if(nextliston_trimmed.StartsWith (exclude_stop)) {
                                       state = "inRegion";
                                }    
                                break;
             default:
                                break;
        }
    }
    source.Close ();
    destination.Flush ();
    destination.Close ();
}



    /// <summary>
    /// Returns true on failure. The output holds five header lines, then each main list line
    /// followed by its DDS line and, if any, its enum line.
    /// </summary>
    public static bool Make_Database_Mainlist (
    string [] args) {  // creates a sorted database containing the main list and its two attributes: "DDS" and "Enum"

    // '~' stands for a space, so names can be passed as a single argument.
    var databasename = args[1].Replace ('~',' ');
    source = new StreamReader (File.OpenRead (args[2]));
    destination = new StreamWriter (File.Create (args[3]));

    var mainlist = new ArrayList ();  // the mainlist contains entries with the structure  index, value, unit, link to DDS entry
    var DDSlist  = new ArrayList ();  // the DDSlist contains entries with the structure   DDS_entry, type(int or bool), min, max, No of alternatives, link to enum entry(if not bool)
    var Enumlist = new ArrayList ();  // the Enumlist contains the enums with the structure  enum_entry, alternative. Duplicates must be defined several times
    
    int no_dataentries = 0;
    while (!source.EndOfStream) {
        var line = source.ReadLine ().Trim ();
        if (line.StartsWith ("INDEX:")) {            // get main list elements for all lines that begin with INDEX:
            mainlist.Add (new Mainlistelement (line));
            no_dataentries++;
        }
        if (line.StartsWith ("DDS:")) {              // get DDS elements for all lines that begin with DDS:
            DDSlist.Add (new DDSElement (line));
            no_dataentries++;
        }
        if (line.StartsWith ("ENUM:")) {             // get enum elements for all lines that begin with ENUM:
            Enumlist.Add (new EnumElement (line));
            no_dataentries++;
        }
    }

    destination.WriteLine ("DATABASERESOURCE");      // write out the header structures
    destination.WriteLine (databasename);
    destination.WriteLine ("holds content of main list, DDS elements and enums");
    destination.WriteLine (mainlist.Count);
    // The count covers INDEX, DDS and ENUM lines, including DDS and enum entries that no main list
    // entry references.
    destination.WriteLine ((no_dataentries).ToString());

    int index_prev = 0;
    for (int i = 0; i < mainlist.Count; i++) {       // process all main list elements 
        Mainlistelement mainlistelement = (Mainlistelement)mainlist[i];
        // index_prev starts at 0, so indices must be strictly ascending and greater than 0. A
        // duplicate index also aborts the run.
        if (index_prev >= mainlistelement.index) {
            System.Console.WriteLine("main list data not in ascending order. -->aborting");
            // true means failure; the partly written output is closed and left behind.
            source.Close (); destination.Close ();
            return true;
        }
        index_prev = mainlistelement.index;
        destination.WriteLine (mainlistelement.LineForLoader());  //write out a main list element
        int dds_ref = mainlistelement.LinkDDS;
        // -1 marks a main list entry without a DDS. For any other value, the first DDS with the
        // same link is used, followed by the first enum with the same link if the type is
        // enum-int.
        if (dds_ref != -1 ) {                                // if there is a DDS reference (the DDS is not empty)
            bool found = false;
            for (int j = 0; j < DDSlist.Count; j++) {    // scann through the DDS elements
                DDSElement DDSelement = (DDSElement)DDSlist[j];
                if (DDSelement.LinkDDS == dds_ref) {     // if it is the right one ..
                    found = true;
                    destination.WriteLine (DDSelement.LineForLoader()); // .. write out the DDS element
                    if ( DDSelement.type == "DDSEnumInt") {   // if this DDS is an enum...
                        // scann through the enum elements
                        bool found1 = false;
                        for (int k = 0; k < Enumlist.Count; k++) {    // scann through the DDS elements
                            EnumElement Enumelement = (EnumElement)Enumlist[k];
                            if (Enumelement.LinkDDS == dds_ref) {     // if it is the right one ..
                                found1 = true;
                                destination.WriteLine (Enumelement.LineForLoader());
                                break;
                            }
                        }                       
                        if (!found1) {
                            System.Console.WriteLine("DDS linked to a non existing enum. -->aborting");
                            source.Close (); destination.Close ();
                            return true;
                        }
                    }      
                    break;
                }                
            }
            if (!found) {
                System.Console.WriteLine("main list linked to a non existing DDS "+dds_ref.ToString()+". -->aborting");   
                source.Close (); destination.Close ();
                return true;
            }
        }
    }
    source.Close ();
    destination.Flush ();
    destination.Close ();
    return false;
}


/// <summary>
/// Returns true on failure and false on success. The output holds the header, the copied length
/// arguments, then lines of five 4-digit hex words plus one checksum word.
/// </summary>
public static bool Make_HMIList (string[] args) {
    // the HMI data in assembler files ("...._HMI_SegList.htm") of the products contain HMI data in the .short, .word  sections. Statements in these data sections that have invalid statements (versions lines, comment lines,or others) are dropped in the output file.
    // For .long statements in the length definition the argument is copied into the header

    var nameOfHMIList = args [1].Replace ('~', ' '); // replace all '~' with ' ' (tildas are used those products where the spaces are not represented by space characters.)

    source = new StreamReader (File.OpenRead (args [2]));
    var outputFile  = new List<string> ();              // header and length definitions
    var dataLines   = new List<string> ();              // data lines of 5 data words plus 1 checksum word
    var currentLine = "";                               // data line under construction

    outputFile.Add ("HMIRESOURCE");                   // write header
    outputFile.Add (nameOfHMIList);
    outputFile.Add ("Format: 3 lines header, then number of data bytes, the data organized in lines of 5 data words plus 1 checksum word");


    int no_lines = 0;
    int no_outputline_elements = 0;            // counts the elements in the current data line,  5 elements. If they overflow, there is a line break
    int chksum = 0;

    bool inSegment = false;
    bool inlenghtdefinition = false;
    while (!source.EndOfStream) {
        no_lines++;
        var outputline = "";
        var inputline = source.ReadLine ().Trim (); // trim to remove leading tabs, and to count all items properly

        if (inputline.EndsWith (":")) {                                         // look for the entry that defines the list start   (but do not write this into the output)
            // Every label line resets both flags, so data is only taken from the lines between a
            // list label and the next label of any kind.
            inSegment = (inputline == "staHMI_List:" || inputline == "_staHMI_List:");
            inlenghtdefinition = (inputline == "ulHMI_ListLen:" || inputline == "_ulHMI_ListLen:");
        } else {
            if (inSegment) {
                if (inputline.StartsWith (".short")) {
                    var argument = inputline.Remove (0, 6).Trim ();        // find the  data entries in the segment data
                    var value = Helpers.GetINT (argument, -100000);
                    // -100000 is the fallback passed to GetINT, so a result at or below it is
                    // treated as an unparsable value and the whole list is aborted.
                    if (value <= -100000) {
                        System.Console.WriteLine("cannot understand line "+no_lines.ToString()+"<"+inputline+">");
                        source.Close ();
                        return true;
                    }
                    outputline = Helpers.Hex16 (value,ref chksum);              // remember the sum of all data words in chksum (for later)
                }
                if (inputline.StartsWith (".word")) {
                    var argument = inputline.Remove (0, 5).Trim ();        // find the  data entries in the line
                    var value = Helpers.GetINT (argument, -100000);
                    if (value <= -100000) {
                            System.Console.WriteLine("cannot understand line "+no_lines.ToString()+"<"+inputline+">");
                        source.Close ();
                        return true;
                    }
                    outputline = Helpers.Hex16 (value,ref chksum);              // remember the sum of all data words in chksum (for later)
                }
                if (inputline.StartsWith (".zero")) {
                    var argument = inputline.Remove (0, 5).Trim ();        // find the  data entries in the line
                    var value = Helpers.GetINT (argument, -100000);
                    // Only lengths 2, 4 and 6 bytes produce output, as one, two or three zero
                    // words. Any other length, including a value GetINT cannot read, is dropped
                    // and adds nothing to the current data line.
                    switch (value) {                                    // the length must be 2,4,6 others are drooped
                        case 2:
                            chksum = chksum + 0;
                            outputline = "0000";
                            break;
                        case 4:
                            chksum = chksum + 0;
                            outputline = "00000000";
                            break;
                        case 6:
                            chksum = chksum + 0;
                            outputline = "000000000000";
                            break;

                    }
                }
            }

            if (inlenghtdefinition) {                           // if in the lentgh description section
                // The anchored pattern takes a single non-blank argument after .long. Lines with
                // more than one token do not match and are skipped.
                var regex = new Regex(@"^\s*\.long\s+(\S*)\s*$"); // note: "\s*$" : nessessary for the TIC (string length is insufficient for the least inputlines  of the TIC)
                if (regex.IsMatch(inputline)) {
                    // Length definitions go into outputFile after the three header lines, so the
                    // header counts on one .long line being found. If none is found, or several
                    // are, the data count line is missing or repeated.
                    outputFile.Add (regex.Replace(inputline,"$1"));  // copy the argument as is
                }
            }

            if (outputline != "") {                              // if some output was produced in the segment section:
                currentLine = currentLine + outputline;
                // The post-increment compares the old count, so the fifth element (count 4) closes
                // the line and the counter restarts at 0. Elements left over when the input ends
                // are written as a last line after the loop.
                if (no_outputline_elements++ == 4) {          // close the data line with the checksum word after five data items
                    // Two's complement of the 16-bit sum of the five data words, so data plus
                    // checksum adds to 0 mod 65536. Example: words 0x0001 and 0x0002 give sum 3
                    // and checksum 0xFFFD.
                    chksum = -chksum & 65535;
                    outputline = Helpers.Hex16 (chksum);
                    currentLine = currentLine + outputline;
                    chksum = 0;
                    dataLines.Add (currentLine);
                    currentLine = "";
                    no_outputline_elements = 0;
                }
            }
        }
    }
    source.Close ();
    if (no_outputline_elements > 0) {                    // a last line of fewer than five data items is filled up with zero words
        while (no_outputline_elements++ < 5)
            currentLine = currentLine + "0000";
        dataLines.Add (currentLine + Helpers.Hex16 (-chksum & 65535));
    }

    // The output file is only created after the whole input has been read, so an abort on a bad
    // line leaves no partial file behind.
    destination = new StreamWriter (File.Create (args [3]));
    foreach(string el in outputFile){                    // output the header to the file
        destination.WriteLine (el);
    }
    foreach(string el in dataLines){                    // output the data lines to the file
        destination.WriteLine (el);
    }
    destination.Flush ();
    destination.Close ();
    return false;
}

/// <summary>
/// Region numbers follow the order of the region starts in the source. Lines starting with '#' are
/// skipped before parsing. Always returns false.
/// </summary>
public static bool Make_Regionnames(
    string[] args) {
    /* destination is a header file containing all defines for the regions
     destination1 contains all text defines for the sizes of the regions
     destination2 contains a table of all first elements of the regions, in groups of five
     destination3 contains the defines for the internal configuration regions */ 
    string defineCumulative         = "0";
    int no_regions                  = 0;
    int max                         = 0; // the biggest region (in variables)
    int min                         = 0;
    string identifier               = "";
    bool inBody                     = false;
    bool cont                       = false;
    int configstart0                = 0;
    int configstart1                = 0;
    int configstart2                = 0;
    int configstart3                = 0;
    int configstart4                = 0;
    int configstart5                = 0;
    int configstart6                = 0;
    int configstart7                = 0;
    int configstart8                = 0;
    int configstart9                = 0;
    string filenameD                = args [1];
    source                          = new StreamReader (File.OpenRead (args [2]));
    destination                     = new StreamWriter (File.Create (args [3]));
    destination1                    = new StreamWriter (File.Create (args [4]));
    destination2                    = new StreamWriter (File.Create (args [5]));
    destination3                    = new StreamWriter (File.Create (args [6]));

    // The parser must be set up from the definition file before any line is parsed.
    Parser.init(filenameD);

    destination2.WriteLine ("{");
    destination2.Write (defineCumulative);
    destination2.WriteLine (",");


    while (!source.EndOfStream) {
        var localliston = source.ReadLine ().Trim ();
        if (!localliston.StartsWith ("#")) {
            var res = Parser.Parse (localliston);
            if (res != null) {
                // The end of a region is handled before the start on the same line, so the old
                // identifier, max and min are written before they are reset.
                if (res.IsRegionend) {
                    destination1.Flush ();
                    // (max-min)/5 is the number of HMI words before the body start, divided by
                    // five. Example: 30 words in the region with 20 in the body gives kFirstEntry
                    // 2 and kLen 6.
                    destination1.WriteLine ("#define kFirstEntry_"+identifier+" "+((max-min)/5).ToString());
                    destination1.WriteLine ("#define kLen_"+identifier+" "+(max/5).ToString());
                    destination1.Flush ();

                    // The table gets a running C expression, not a computed number. Example: after
                    // two regions of 10 and 15 words it reads "0 + 2 + 3".
                    defineCumulative = defineCumulative+" + " + (max/5).ToString();
                    destination2.Flush ();
                    destination2.Write (defineCumulative);
                    destination2.WriteLine (",");
                    // the last element must have a line break (coding style) (do not check this..., conditions must be changed then)
                    if ((no_regions+1)%5 == 0) {
                        destination2.Write ("},");
                        cont = true;
                    } else {
                        cont = false;
                    }
                    destination2.Flush ();


                }
                if (res.IsBodystart) {
                    inBody = true;
                }
                if (res.IsRegionstart) {
                    max = 0;            // clear the previous size of table
                    min = 0;
                    inBody = false;  // write only to " off" if it was "on"
                    // The check uses no_regions before the increment below, so it matches the
                    // brace closed at the end of the previous region and opens the next group.
                    if (((no_regions+1)%5)==0)
                        destination2.WriteLine ("{");
                    destination2.Flush ();
                    identifier = res.Arguments (0);
                    destination.Flush ();
                    destination.WriteLine ("#define k" + identifier + " " + no_regions.ToString ());
                    destination.Flush ();
                    // If a config region name does not occur, its define stays 0, which is also
                    // the number of the first region.
                    if(identifier=="RegionInternalConfig1")
                        configstart0 = no_regions;
                    if(identifier=="RegionInternalConfig2")
                        configstart1 = no_regions;
                    if(identifier=="RegionInternalConfig3")
                        configstart2 = no_regions;
                    if(identifier=="RegionInternalConfig4")
                        configstart3 = no_regions;
                    if(identifier=="RegionInternalConfig5")
                        configstart4 = no_regions;
                    if(identifier=="RegionInternalConfig6")
                        configstart5 = no_regions;
                    if(identifier=="RegionInternalConfig7")
                        configstart6 = no_regions;
                    if(identifier=="RegionInternalConfig8")
                        configstart7 = no_regions;
                    if(identifier=="RegionInternalConfig9")
                        configstart8 = no_regions;
                    if(identifier=="RegionInternalConfig10")
                        configstart9 = no_regions;

                    no_regions++;
                }

                // Every parsed line adds its words, including the region start line. This runs
                // after the start resets max and min, so the start line's words count toward the
                // new region.
                max = max + res.NoOfHMIWords;
                // min only collects words from lines after the body start, so max-min is the count
                // of words before the body.
                if (inBody)
                    min = min + res.NoOfHMIWords;
            }
        }
    }

    destination.WriteLine ("#define kNoOfRegions " + no_regions.ToString ());
    destination.Flush ();

    // An open last group is padded with "0," up to five entries. Example: 7 regions give 8 values;
    // k=3, so two zeros are added.
    if (!cont) {
        int k = ((no_regions+1)%5);
        if (k==0)
            k = 5;
        for (int j = k+1; j <= 5; j++) {
            destination2.Write ("0,");
        }
        destination2.WriteLine ("/* fill up to reach five elements */");
        destination2.WriteLine ("},");
    } else
        destination2.WriteLine ();

    destination2.Flush ();

    destination3.WriteLine ("#define kHmiConfig1    " + configstart0.ToString ());
    destination3.WriteLine ("#define kHmiConfig2    " + configstart1.ToString ());
    destination3.WriteLine ("#define kHmiConfig3    " + configstart2.ToString ());
    destination3.WriteLine ("#define kHmiConfig4    " + configstart3.ToString ());
    destination3.WriteLine ("#define kHmiConfig5    " + configstart4.ToString ());
    destination3.WriteLine ("#define kHmiConfig6    " + configstart5.ToString ());
    destination3.WriteLine ("#define kHmiConfig7    " + configstart6.ToString ());
    destination3.WriteLine ("#define kHmiConfig8    " + configstart7.ToString ());
    destination3.WriteLine ("#define kHmiConfig9    " + configstart8.ToString ());
    destination3.WriteLine ("#define kHmiConfig10   " + configstart9.ToString ());
    
   
    source.Close ();
    destination.Flush ();
    destination.Close ();
    destination1.Flush ();
    destination1.Close ();
    destination2.Flush ();
    destination2.Close ();
    destination3.Flush ();
    destination3.Close ();
    return false;
}

// loads the database without resolving external entities
private static XDocument LoadDatabase (string filename) {
    var settings = new XmlReaderSettings ();
    settings.DtdProcessing = DtdProcessing.Parse;
    // With no resolver, external entities and DTDs are not fetched. The DTD is still parsed, and
    // the text expanded from entities is capped at 10,000,000 characters.
    settings.XmlResolver = null;
    settings.MaxCharactersFromEntities = 10000000;
    settings.IgnoreWhitespace = true;
    settings.CloseInput = true;
    // CloseInput makes disposing the reader also close the file stream it was opened on.
    using (var reader = XmlReader.Create (File.OpenRead (filename), settings)) {
        return XDocument.Load (reader);
    }
}

public static bool make_languageResources(string version,string languagelist,string filenameDatabase,List<string> targetfilenames,int MaxDescriptBytes,string[] layout_excludes) {

// load the datastructure filename
    var languages = languagelist.Split (new char[]{ ':' }, System.StringSplitOptions.RemoveEmptyEntries);
    var noOflanguages = languages.Count ();

    // Each language in the colon-separated list needs exactly one target file, paired by position.
    // Empty parts are dropped before counting.
    if (noOflanguages != targetfilenames.Count()){
        System.Console.WriteLine("ERROR: -languageResources : parameters inconsistent");
        return true;
    }

    XDocument HMIDatabase = null;
    try {
        HMIDatabase = LoadDatabase (filenameDatabase);
    } catch  {
        System.Console.WriteLine("Invalid xml file  -->aborted");
        return true;
    }

// scan languages ( they can differ from product to product)   
    var Descriptionnames = HMIDatabase.Element("mainlist").Element("dataset").Element("text").Elements ().Where(trElement => trElement.Name.ToString().Contains("descript_")).Select(trElement => trElement.Name.ToString().Remove(0, "descript_".Length));

// all over the languages in a loop
    for (int no_language = 0; no_language < noOflanguages; no_language++) {
        var language = languages [no_language];
        string name_descriptor = "descript_" + language;
        string name_format = "format_00";
        string name_unit = "unit_00";
        var DestinationFile = new StreamWriter (File.Create (targetfilenames [no_language]));
        DestinationFile.WriteLine ("TEXTRESOURCE");
        DestinationFile.WriteLine (version);
        DestinationFile.WriteLine ("Format: 4 lines header, followed by groups of repeated {index, descript,format,unit}");
        DestinationFile.WriteLine(language);
        var mainlistenumerator = HMIDatabase.Element ("mainlist").Elements ("dataset").GetEnumerator ();
        // The do/while reads Current before checking MoveNext, so the database must hold at least
        // one dataset.
        mainlistenumerator.MoveNext ();
        do {
            var index = mainlistenumerator.Current.Element ("index").Value;           
            var outputIndex = Helpers.GetINT (index,-1);
            var name = mainlistenumerator.Current.Element ("name").Value;               // info, not used yet
            var layout = mainlistenumerator.Current.Element ("layout").Value;               // with the layout other rules can be enforced

            // Only indices that parse to a value above 0 are written. Non-numeric indices give -1
            // and are skipped.
            if (outputIndex > 0) {                                                           // to remove the "Beschreibung" thing in the first line
                var textenumerator = mainlistenumerator.Current.Elements ("text").GetEnumerator ();
                textenumerator.MoveNext ();                                                  // find all correct text patterns 

                DestinationFile.WriteLine (index);
                // Name matching is by substring, and only the first matching element is written.
                // If no element matches, the line is missing and the groups of four lines shift.
                foreach (XElement subelement in textenumerator.Current.Elements ().Where(el => el.Name.ToString().Contains(name_descriptor))) {
                    var Text = subelement.Value;	                                        // this is the designated element
                    // Language "00" and layouts listed in layout_excludes are not length-checked.
                    // Otherwise a text of MaxDescriptBytes UTF-8 bytes or more only gives a
                    // warning and is still written.
                    if ((language != "00" && (!layout_excludes.Contains (layout)))){
                        var Textinbytes = Encoding.UTF8.GetBytes (Text);
                        var Textinbytescount = Textinbytes.Count ();
                        if ((Textinbytescount) >= MaxDescriptBytes) {
                            System.Console.WriteLine ("WARNING: Index " + index + ", <" + language + "> : Text has " + Textinbytescount.ToString () + " bytes, longer than allowed " + MaxDescriptBytes.ToString () + "-1");
                        }
                    }
                    DestinationFile.WriteLine (Text);
                    break;
                }
                foreach (XElement subelement in textenumerator.Current.Elements ().Where(el => el.Name.ToString().Contains(name_format))) {
                    DestinationFile.WriteLine (subelement.Value);
                    break;
                 }
                foreach (XElement subelement in textenumerator.Current.Elements ().Where(el => el.Name.ToString().Contains(name_unit))) {
                    DestinationFile.WriteLine (subelement.Value);
                    break;
                }                   

            }
        } while (mainlistenumerator.MoveNext());        
        DestinationFile.Close ();
    }
    return false;
}

    /*-indexnames. Generate a header file indices.h*/
public static bool make_indexnames(string filenameDatabase,string FileNameIndices) {
// load the datastructure filename
		XDocument HMIDatabase = null;
		try {
				HMIDatabase = LoadDatabase (filenameDatabase);
		} catch  {
        System.Console.WriteLine("Invalid xml file  -->aborted");
        return true;
    }

    var mainlistenumerator = HMIDatabase.Element ("mainlist").Elements ("dataset").GetEnumerator ();

    var FrameFile = new StreamWriter (File.Create(FileNameIndices));
    FrameFile.WriteLine ("/*automatically produced file */");
    mainlistenumerator.MoveNext ();
    do {
        var index = mainlistenumerator.Current.Element ("index").Value;
        var outputIndex = Helpers.GetINT (index,-1);
        var name = mainlistenumerator.Current.Element ("name").Value;
        // Only datasets whose index parses to a value above 0 get a define.
        if (outputIndex > 0) {
            FrameFile.WriteLine ("#define kIdx" + name + " " + index);
        }
    } while (mainlistenumerator.MoveNext());  
    FrameFile.Flush();
    FrameFile.Close();
    return false;
}

public static bool Make_Languages (string[] args ) {
        /* create a text file for each language and a header file that contains the indices */

    var versionspec = args [1];
    string path_to_databasefile = args [2];
    string filename_for_text = args [3];
    string targetfile_extension = args [4];
    string filename_for_index = args [5];
    StreamWriter FrameFile;

// load the datastructure filename
		XDocument HMIDatabase = null;
		try {
				HMIDatabase = LoadDatabase (path_to_databasefile);
		} catch {
        System.Console.WriteLine("Invalid xml file  -->aborted");
        return true;
    }

// get the languages (they differ from product to product)
    var Descriptionnames = HMIDatabase.Element("mainlist").Element("dataset").Element("text").Elements ().Where(trElement => trElement.Name.ToString().Contains("descript_")).Select(trElement => trElement.Name.ToString().Remove(0, "descript_".Length));

    var mainlistenumerator = HMIDatabase.Element ("mainlist").Elements ("dataset").GetEnumerator ();
    var Factories = new LinkedList<StreamWriter> ();
    try {
        // create text files for all languages
        foreach (var language in Descriptionnames) {
            // One file per descript_ element of the first dataset, in document order. Later
            // datasets must list their descriptions in that same order, because writers are taken
            // by position.
            Factories.AddLast (new StreamWriter (File.Create (filename_for_text + "_" + language + "." + targetfile_extension)));
        }
        // create the frame (i.e.: the indices) in one file
        FrameFile = new StreamWriter (File.Create(filename_for_index));
        FrameFile.WriteLine ("/*automatically produced file */");
        
    } catch {
            System.Console.WriteLine("Cannot create resource files  -->aborted");
            foreach (var Factory in Factories)
                Factory.Close ();
            return true;
    }

// write the header of each text file
    var languageenumerator = Descriptionnames.GetEnumerator ();
    foreach (var Factory in Factories) {
        languageenumerator.MoveNext ();
        Factory.WriteLine ("TEXTRESOURCE");
        Factory.WriteLine (versionspec);
        Factory.WriteLine ("Format: 4 lines header, followed by groups of repeated {index, descript,format,unit}");
        Factory.WriteLine (languageenumerator.Current);
        Factory.Flush ();
    }

    int outputIndex;
    // Fixed size 200, so more than 200 descriptions in the "_0.100" dataset overflow the array.
    // "." marks a language that dataset gives no description for.
    var designatedDescriptions = new string[200];
    for(int j=0;j<200;j++)
        designatedDescriptions[j] = ".";

// now scann the main list and create the output files
    mainlistenumerator.MoveNext ();
    do {
        var numberOfFactories = Factories.Count();
        var index = mainlistenumerator.Current.Element ("index").Value;           
        var name = mainlistenumerator.Current.Element ("name").Value;

        // The "_0.100" dataset chooses, per language position, whether ',' or '.' is used as the
        // decimal separator. It is only used by datasets that come after it.
        if(index == "_0.100"){
            var textenumerator = mainlistenumerator.Current.Elements ("text").GetEnumerator ();   //find all text patterns (multiple language)
            textenumerator.MoveNext ();
            var texts = textenumerator.Current.Elements ().Where (el => el.Name.ToString ().Contains ("descript_"));
            int position = 0;        
            foreach (XElement subelement in texts) {
                designatedDescriptions[position++] = subelement.Value;
            }

        }

        outputIndex = Helpers.GetINT (index,-1);
        if (outputIndex > 0) {
            var textenumerator = mainlistenumerator.Current.Elements ("text").GetEnumerator ();   //find all text patterns (multiple language)
            textenumerator.MoveNext ();
            var texts = textenumerator.Current.Elements ();
// Text description
            var factory = Factories.GetEnumerator();
            // A dataset with more descript_ elements than there are files makes MoveNext fail, and
            // Current is then invalid. With fewer elements, some files miss the index and text
            // lines.
            foreach (XElement subelement in texts.Where(el => el.Name.ToString ().Contains ("descript_")))  {
                factory.MoveNext(); // get next language sink 
                factory.Current.WriteLine (index);
                factory.Current.WriteLine (subelement.Value);
                factory.Current.Flush();
            }


// format
            var pattern_format = "";
            var pattern_format_suppress_separator = "";                
            var pattern_format_separator = "";

            var format = texts.Where(el => el.Name.ToString ().Contains ("format_"));
            foreach (XElement subelement in format) {
                pattern_format = subelement.Value;
                pattern_format_suppress_separator = pattern_format.Replace (",", ".");
                pattern_format_separator = pattern_format.Replace (".", ",");
                break;
            }
            var factory1 = Factories.GetEnumerator();
            for (int i = 0; i < numberOfFactories; i++) {
                factory1.MoveNext();
                // "." gives the format with ',' changed to '.'; any other value gives the format
                // with '.' changed to ','.
                if(designatedDescriptions[i]==".")
                    factory1.Current.WriteLine(pattern_format_suppress_separator);
                else
                    factory1.Current.WriteLine(pattern_format_separator);                        
                factory1.Current.Flush();
            }
            
// unit
            var pattern_unit = "";
            var unit = texts.Where(el => el.Name.ToString ().Contains ("unit_"));
            foreach (XElement subelement in unit) {
                pattern_unit = subelement.Value;
                break;
            }
            factory1 = Factories.GetEnumerator();
            for (int i = 0; i < numberOfFactories; i++) {
                factory1.MoveNext();
                factory1.Current.WriteLine(pattern_unit);
                factory1.Current.Flush();
            }                
            // The index define is written only for datasets with a positive index, the same ones
            // that get text entries.
            FrameFile.WriteLine ("#define kIdx" + name + " " + index);
        
        }

    } while (mainlistenumerator.MoveNext());

    foreach (var Factory in Factories) {
        Factory.Flush();
        Factory.Close();
    }
    FrameFile.Flush();
    FrameFile.Close();
    return false;
}

// Generate the defines for Bitfields out of a mouse-converted "Database file" and an generated Bitfieldsdefintion file

public static bool Make_Bitfielddefs (string[] args) {
    // get the data:

    var bitfields = new ArrayList ();                           // contains the Bitfields
    source = new StreamReader (File.OpenRead (args [1]));       // from file : Bitfielddefinitons
                                                                   
    int i = -1;
    while (!source.EndOfStream) {
        var inline = (source.ReadLine ());
        if (inline.StartsWith ("BITFI:")) {                     // a new Bitfield element is found                                     
            // A missing or unreadable IDX gives 0.
            var index = Helpers.GetINT (Helpers.extract (inline, "IDX"), 0);                // this MUST be present; if not the result will be 0 (INVALID)
            bitfields.Add (new Bitfield (index));
            i++;
        }
        if (inline.StartsWith ("FIELD:")) {                     // a new Field element is found
            var field = new Field (Helpers.GetINT (Helpers.extract (inline, "NOOFBITS"), 0), Helpers.GetINT (Helpers.extract (inline, "BITPOS"), 0), Helpers.extractString (inline, "GROUP", "#: "));
            var repeat = Helpers.GetINT (Helpers.extract (inline, "REP"), 0);
            // REP sets how many ALTERNn keys are read, numbered from 0 to REP-1.
            for (int j = 0; j < repeat; j++) {
                field.add (Helpers.extractString (inline, "ALTERN" + j.ToString (), "#: "));
            }
            ((Bitfield)bitfields [i]).add (field);
        }
    }
    source.Close ();

    var FileDB = new Database (args [2]);                       // Database File with text lookup

    destination = new StreamWriter (File.Create (args [3]));    // file dedstination
    foreach (Bitfield bf in bitfields) {
        destination.WriteLine ();
        var name = FileDB.find (bf.order.ToString ());
        destination.WriteLine ("/***************** HMI_BITFIELD, index=" + bf.order.ToString () + ", name=" + name + " */");
        foreach (Field fl in bf.Fields) {
            var group = FileDB.find (fl.group);
            destination.WriteLine ("/*  GROUP="+group+" */");
            destination.WriteLine ("#define BF_" + name + "_" + group + "_Pos    " + fl.BitPos.ToString ());
            destination.WriteLine ("#define BF_" + name + "_" + group + "_Len    " + fl.NoOfBits.ToString ());
            int alternative = 0;
            // A field with fewer than two alternatives gets generic Alt_0 and Alt_1 defines
            // instead of named ones.
            if (fl.Alternatives.Count < 2) {
                destination.WriteLine ("#define BF_" + name + "_" + group + "_Alt_0  0");
                destination.WriteLine ("#define BF_" + name + "_" + group + "_Alt_1  1");
            } else {
                foreach (string alt in fl.Alternatives) {
                    var altername = FileDB.find (alt);
                    destination.WriteLine ("#define BF_" + name + "_" + group + "_Alt_" + altername + "    " + alternative.ToString ());
                    alternative++;
                }
            }
        }
    }
    destination.Flush ();
    destination.Close ();

    return false;
}


// Generate the defines for Enums out of a mouse-converted "Database file" and an generated Enumsdefintion file

public static bool Make_Enumdefs (string[] args) {    
    // get the data:

    var mainlist = new ArrayList ();          // contains the mainlist
    var DDSlist = new ArrayList ();           // contains the DDS elements
    var Enumslist = new ArrayList ();         // contains the ENUMs elements
    
    source = new StreamReader (File.OpenRead (args [1]));       // from file : Enumdefinitons 
                                                                   
    var  noelements = 0;                                   // counter is needed to verify the correct sequence of entries and to find corresponding entries (sorted)
    string line;
    while (!source.EndOfStream) {
        line = (source.ReadLine ()).Trim ();
        if (line.StartsWith ("INDEX:")) {                  // a new mainlist element is found 
            mainlist.Add (new Mainlistelement (line));                                     
            noelements++;
        }
        if (line.StartsWith ("DDS:")) {                     // a new DDS element is found
            DDSlist.Add (new DDSElement (line));                                     
            noelements++;
        }
        if (line.StartsWith ("ENUM:")) {                     // a new Enum element is found
            Enumslist.Add (new EnumElement (line));                                     
            noelements++;
        }
    }
    source.Close ();


    var FileDB = new Database (args [2]);                       // Database File with text lookup




    destination = new StreamWriter (File.Create (args [3]));    // file dedstination


    // all over the mainlist
    int index_prev = 0;
    for (int i = 0; i < mainlist.Count; i++) {      
        Mainlistelement mainlistelement = ((Mainlistelement)mainlist [i]);
        // Same ordering rule as the database list: indices must be strictly ascending and start
        // above 0.
        if (index_prev >= mainlistelement.index) {
            System.Console.WriteLine("main list data not in ascending order. -->aborting");
            destination.Close ();
            return true;
        }
        index_prev = mainlistelement.index;
     
        int dds_ref = mainlistelement.LinkDDS;            // get the cross link to a DDS element
        if (dds_ref != -1) {                              // if there is a DDS reference (the DDS is not empty)
            // scann through the DDS elements
            bool found = false;
            for (int j = 0; j < DDSlist.Count; j++) {    // scann through the DDS elements
                DDSElement DDSelement = (DDSElement)DDSlist [j];
                if (DDSelement.LinkDDS == dds_ref) {     // if it is the right one ..
                    found = true;
                    // DDS types other than enum-int and enum-bool count as found but produce no
                    // defines.
                    switch (DDSelement.type) {
                        case "DDSEnumInt": {          // HMI_Enum_Int has been found
                                // now searching for the corresponding DDS Enum
                                bool found1 = false;
                                int k = 0;
                                while (k < Enumslist.Count) {
                                    EnumElement Enumelement = (EnumElement)Enumslist [k];
                                    if (Enumelement.LinkDDS == dds_ref) {     // if it is the right one ..
                                        found1 = true;
                                        var name = FileDB.find (mainlistelement.index.ToString ());
                                        destination.WriteLine ();
                                        destination.WriteLine ("/* HMI_ENUM, Integer, index=" + mainlistelement.index.ToString () + ", name=" + name + "*/");
                                        // Each alternative's number is its position in the enum's
                                        // index list. Repeat must not be larger than the length of
                                        // that list.
                                        for (int l = 0; l < Enumelement.Repeat; l++) {
                                            var altername = FileDB.find (Enumelement.indices [l].ToString ());
                                            destination.WriteLine ("#define EN_" + name + "_Alt_" + altername + "    " + l.ToString ());
                                        }
                                        break;
                                    }
                                    k++;
                                }                       
                                if (!found1) {
                                    System.Console.WriteLine("DDS linked to a non existing enum. -->aborting");
                                    destination.Close ();
                                    return true;
                                }
                                break;
                            }
                        case "DDSEnumBool": {  // HMI_Enum_Bool has been found
                                var name = FileDB.find (mainlistelement.index.ToString ());
                                destination.WriteLine ();
                                destination.WriteLine ("/* HMI_ENUM, Boolean, index=" + mainlistelement.index.ToString () + ", name=" + name + "*/");
                                // A boolean DDS always gives exactly two alternatives, numbered 0
                                // and 1, from its first two indices.
                                for (int k = 0; k < 2; k++) {
                                    var altername = FileDB.find (DDSelement.indices [k].ToString ());
                                    destination.WriteLine ("#define EN_" + name + "_Alt_" + altername + "    " + k.ToString ());
                                }
                                break;
                            }
                    }                          
                    break;
                }
            }
            if (!found) {
                System.Console.WriteLine("main list linked to a non existing DDS "+dds_ref.ToString()+". -->aborting");   
                destination.Close ();
                return true;
            }
        }
    }
    destination.Flush ();
    destination.Close ();
    return false;
}

}
}
