/*
 * Converts a line-oriented XML parameter database into several outputs: C sources and headers for
 * a device database, a service interface definition (SID) XML, a CSV list of writable parameters,
 * a localization XML and a converted XML. The database readers assume one tag per line. A dataset
 * begins and ends with lines equal to <dataset> and </dataset>, and findAndAssign copies each
 * <tag>value</tag> line into the matching field of an OldXMLDatabaseelement. Preprocessor and
 * Replace each write a new XML file, dropping datasets whose permit condition is false or
 * substituting #define values, and the generators can then read that file. Generators collect
 * their output in string lists and write files only after the whole database has been read. Each
 * permit string is copied as a preprocessor line, and a matching #endif closes every conditional
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using System.Xml.Serialization;

namespace HMIListGenerator
{
    /// <summary>
    /// Every member is static and there are no fields, so nothing is shared between calls. Each
    /// public method opens, fully writes and closes its own files.
    /// </summary>
    public static class OldXMLTools
    {

      /// <summary>
      /// Turns three XML entities back into characters. The replacements run in order with
      /// &amp;amp; first, and any other entity, such as &amp;quot;, is left as it is.
      /// </summary>
      public static string HandleHTMLEscapes(string inp)
      {
        inp=inp.Replace("&amp;","&");
        inp=inp.Replace("&lt;","<");
        inp=inp.Replace("&gt;",">");
        return inp;
      }

      /// <summary>
      /// Encodes a text as the body of a C string literal made of \xNN escapes: a length byte equal
      /// to the UTF-8 byte count plus one, then the bytes, then \x00. For "AB" the result is
      /// \x03\x41\x42\x00, and an empty string gives \x01\x00. The prefix is formatted with at
      /// least two hex digits, so a text of 255 or more bytes yields a three-digit escape.
      /// makeDatabase joins three of these per language inside one quoted literal.
      /// </summary>
      private static string HexTheString(string txt)
      {
        // Escapes are resolved first, so "&amp;" counts as one byte in the length prefix.
        txt = OldXMLTools.HandleHTMLEscapes(txt);
        string res;
        byte[] s = Encoding.UTF8.GetBytes(txt);
        res = "\\x"+string.Format("{0:X02}",s.Count<byte>()+1);
        foreach (byte x in s)
        {
          res+="\\x"+string.Format("{0:X02}",x);
        }
        res+="\\x00";
        return res;
      }

      /// <summary>
      /// Copies the inner text of a line of the exact form &lt;descript&gt;value&lt;/descript&gt;
      /// into result. Any other line leaves result untouched, so a field keeps its earlier value
      /// until its own tag appears, and a repeated tag overwrites it. The StartsWith test is only a
      /// quick filter: "&lt;name" also prefixes "&lt;namespace1&gt;", but the anchored pattern
      /// rejects that line. The greedy (.*) takes everything up to the last closing tag on the
      /// line.
      /// </summary>
      private static void findAndAssign(string line, string descript, ref string result)
      {
        if (line.StartsWith("<"+descript))
        {
          Regex r;
          r=new System.Text.RegularExpressions.Regex("^<"+descript+">(.*)</"+descript+">$");
          if (r.IsMatch(line))
          {
            result=r.Replace(line,"$1");
          }
        }
      }

      /// <summary>
      /// Writes the C macros that expose one element under a name built from category, block and
      /// field. For example, PARAMETER, NO000123 and IN give the suffix PARAMETERxNO000123xIN. When
      /// a permit exists, the whole group sits between the permit line and a closing #endif, so all
      /// of its macros vanish together when the condition is false.
      /// </summary>
      private static void vWriteVarNames(string pwcGAPCategory, string pwcGAPBlockName, string pwcGAPField, OldXMLDatabaseelement element, StreamWriter fileToWrite)
      {
        if (element.permit!="")
        {
          fileToWrite.WriteLine(HandleHTMLEscapes(element.permit));
        }

        string upper = HandleHTMLEscapes(element.varname);
        // A dotted variable name keeps only its first two segments, so "a.b.c" is emitted as a.b.
        // Empty segments are dropped first, so a name whose only dot is at its start or end leaves
        // one segment and makes ParamAddress[1] throw.
        if (upper.Contains('.'))
        {
          string[] ParamAddress = upper.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
          fileToWrite.WriteLine("#define mVarname_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+" "+ParamAddress[0]+"."+ParamAddress[1]);
          fileToWrite.WriteLine("#define mIndex_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+" "+element.index);
        }
        else
        {
          fileToWrite.WriteLine("#define mVarname_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+" "+upper);
          fileToWrite.WriteLine("#define mIndex_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+" "+element.index);
        }
        // For Multi and Group elements the minimum value is emitted under the mask macro. The DDS
        // code in this class also passes minimum as the mask of an enumeration.
        if (element.type=="Multi")
        {
          fileToWrite.WriteLine("#define kMultiMask_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+" "+element.minimum);
        }
        if (element.type=="Group")
        {
          fileToWrite.WriteLine("#define kGroupMask_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+" "+element.minimum);
        }
        // Only Long and Ulong get a type marker (_sl or _ul). Every other type emits none.
        if (element.type=="Long")
        {
          fileToWrite.WriteLine("#define kType_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+"_sl 1");
        }
        if (element.type=="Ulong")
        {
          fileToWrite.WriteLine("#define kType_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+"_ul 1");
        }
        if (element.source=="ROM")
        {
          fileToWrite.WriteLine("#define kSource_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+"_ROM 1");
        }
        // Elements without an upper-case G in their flags are marked _nowrite. The test is
        // case-sensitive, so a lower-case g does not count.
        if (!(element.flags.Contains('G')))
        {
          fileToWrite.WriteLine("#define kSource_"+pwcGAPCategory+"x"+pwcGAPBlockName+"x"+pwcGAPField+"_nowrite 1");
        }
        if (element.permit!="")
        {
          fileToWrite.WriteLine("#endif");
        }

      }
        //=======================================================================



      public static void makeDatabase(string XMLdatabasename, string databaseCorename, string namesfilename, string macrofilename)
      {
        //first read the XML content
        List<OldXMLDatabaseelement> elements = new List<OldXMLDatabaseelement>();

        // Reads the database line by line. dataSet is replaced at each <dataset>, and the finished
        // object is kept at </dataset> unless its index starts with "_". Such entries therefore
        // never reach any of the three outputs below.
        StreamReader fileTOread=new StreamReader(File.OpenRead(XMLdatabasename));
        OldXMLDatabaseelement dataSet=new OldXMLDatabaseelement();
        string line;
        while (!(fileTOread.EndOfStream))
        {
          line=fileTOread.ReadLine().Trim();
          if (line=="<dataset>")
          {
            dataSet=new OldXMLDatabaseelement();
            continue;
          }
          else if (line=="</dataset>")
          {
            if (!(dataSet.index.StartsWith("_")))
            {
              elements.Add(dataSet);
            }
            continue;
          }
          //ab hier nur Inhalte
          findAndAssign(line,"index",ref dataSet.index);
          findAndAssign(line,"name",ref dataSet.name);
          findAndAssign(line,"varname",ref dataSet.varname);
          findAndAssign(line,"source",ref dataSet.source);
          findAndAssign(line,"type",ref dataSet.type);
          findAndAssign(line,"level",ref dataSet.level);
          findAndAssign(line,"flags",ref dataSet.flags);
          findAndAssign(line,"default",ref dataSet.default_);
          findAndAssign(line,"minimum",ref dataSet.minimum);
          findAndAssign(line,"maximum",ref dataSet.maximum);
          findAndAssign(line,"extra",ref dataSet.extra);
          findAndAssign(line,"GAPCategory",ref dataSet.GAPCategory);
          findAndAssign(line,"GAPBlockName",ref dataSet.GAPBlockName);
          findAndAssign(line,"GAPField",ref dataSet.GAPField);
          findAndAssign(line,"permit",ref dataSet.permit);
          findAndAssign(line,"descript_DE",ref dataSet.descript_DE);
          findAndAssign(line,"format_DE",ref dataSet.format_DE);
          findAndAssign(line,"unit_DE",ref dataSet.unit_DE);
          findAndAssign(line,"descript_US",ref dataSet.descript_US);
          findAndAssign(line,"format_US",ref dataSet.format_US);
          findAndAssign(line,"unit_US",ref dataSet.unit_US);
        }
        fileTOread.Close();

        //then generate a list of names, which shall be an enumeration with a constant value
        StreamWriter namesfile=new StreamWriter(File.Create(namesfilename));
        // Each kept element becomes #define kIdx<name> <index>. The enumeration arrays in the core
        // file refer to elements through these kIdx macros.
        namesfile.WriteLine("//" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " automatically generated file");
        foreach (OldXMLDatabaseelement element in elements)
        {
          if (!(element.index.StartsWith("_")))
          {
            namesfile.WriteLine("#define kIdx"+element.name+" "+element.index);
          }
        }
        namesfile.Close();

        //then generate the macros for all variable names
        StreamWriter macrofile=new StreamWriter(File.Create(macrofilename));
        macrofile.WriteLine("//" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " automatically generated file");
        foreach (OldXMLDatabaseelement element in elements)
        {
          if (!(element.index.StartsWith("_")))
          {
            //first for PARAMETER, then for the Office
            string paraindex=element.index;
            // Pads the index to six digits with leading zeros, so index 123 gives NO000123.
            // PadLeft never truncates, so a longer index is kept whole.
            paraindex = "NO" + paraindex.PadLeft(6,'0');
            vWriteVarNames("PARAMETER",paraindex,"IN",element,macrofile);
            // The second macro set is written only when all three GAP fields are filled. A partial
            // triple adds nothing.
            if ((element.GAPCategory != "") && (element.GAPBlockName != "") && (element.GAPField != ""))
            {
              vWriteVarNames(element.GAPCategory,element.GAPBlockName,element.GAPField,element,macrofile);
            }

          }
        }
        macrofile.Close();

        //Generate a files which are included into the microprocessor database
        List<string> db_sourcefile = new List<string>();

        // db_sourcefile holds the header. The lists are later written in a fixed order: header,
        // texts, DDS records, array opening, array entries, then the TheDatabase struct. Texts and
        // DDS records come first because the array entries take their addresses, and C needs them
        // declared before use.
        db_sourcefile.Add("//" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " automatically generated file");
        db_sourcefile.Add("");
        db_sourcefile.Add("#include \"DataServer.h\"");
        db_sourcefile.Add("#include \"ToBeIncludedForDatabase.h\" //file defined in project");
        db_sourcefile.Add("");

        // Zero is the variable that NIL-sourced elements are bound to in the loop below, so reads
        // of such indices return 0.
        db_sourcefile.Add("const INTEGER Zero = 0; // a variable permanently zero used for dummy read access of database NIL indices");

        List<string> db_texts=new List<string>();
        db_texts.Add("//all used texts");

        List<string> db_DS=new List<string>();
        List<string> db_DDS=new List<string>();
        List<string> db_HandlesArray=new List<string>();
        // db_Last receives the array entries and, after the loop, the closing brace.
        // db_HandlesArray receives only the array's opening lines, which are added after the loop.
        // The write order, not the fill order, puts the opening first.
        List<string> db_Last=new List<string>();

        {
          // HMIPointsInDatabase is kept as a C expression rather than a number, because a
          // conditional entry counts only when its permit holds. It starts at "0" and gains one
          // term per element, for example "0+1+1+((X)?1:0)". The same text sizes the array and
          // fills the count field.
          string HMIPointsInDatabase="0";
          // curr_index is the position in the generated array and ties each entry to its DDS_n and
          // text_n objects. It increases for every element, conditional or not.
          int curr_index=0;

          string s;

          bool isTemplated;
          foreach (OldXMLDatabaseelement element in elements)
          {
            s="";
            bool isLong=false;
            bool isUnsigned=false;
            // Maps the element type to the runtime datatype and to the long and unsigned flags.
            // Multi is the only type that gets an enumeration DDS, and Text is the only string
            // type.
            switch (element.type)
            {
              case "Ushort":
                s="T_INTEGER";
                isLong=false; isUnsigned=true;
                break;
              case "Short":
                  s="T_INTEGER";
                  isLong=false; isUnsigned=false;
                  break;
              case "Ulong":
                  s="T_INTEGER";
                  isLong=true; isUnsigned=true;
                  break;
              case "Long":
                  s="T_INTEGER";
                  isLong=true; isUnsigned=false;
                  break;
              case "Multi":
                  s="T_ENUM_INTEGER";
                  isLong=false; isUnsigned=true;
                  break;
              case "BitFields":
                  s="T_INTEGER";
                  isLong=false; isUnsigned=true;
                  break;
              case "Cosphi":
                  s="T_INTEGER";
                  isLong=false; isUnsigned=false;
                  break;
              case "Text":
                  s="T_STRING";
                  isLong=false; isUnsigned=false;
                  break;
              default:
                  // An unknown type puts this #error text into the datatype slot, so the generated
                  // C file stops compiling at that entry. The DDS switch has no case for it, so no
                  // DDS_n is emitted either.
                  s="#error unreckognized <type> in the database XML";
                  break;
            }
            // A NIL source turns the element into a read-only integer bound to the constant Zero
            // with level 0, whatever its type. isLong and isUnsigned still follow the original
            // type. The element object in the list is changed in place.
            if (element.source=="NIL")
            {
              s="T_INTEGER";
              element.level="0";
              element.flags+="R";
              element.varname="Zero";
            }
            isTemplated=true;
            // Elements without W get default 0, minimum 0 and maximum 9999 wherever those fields
            // are empty, and they keep FLAG_Default. For a writable element only an empty default
            // is filled with 0, and that element then loses FLAG_Default. A writable entry
            // therefore carries the flag only when the XML gives a default.
            if (!(element.flags.Contains("W")))
            {
              if (element.default_=="")
              {
                element.default_="0";
              }
              if (element.minimum=="")
              {
                element.minimum="0";
              }
              if (element.maximum=="")
              {
                element.maximum="9999";
              }
            }
            else
            {
              if (element.default_=="")
              {
                element.default_="0";
                isTemplated=false;
              }
            }

            if (element.permit=="")
            {
              HMIPointsInDatabase+="+1";
            }
            else
            {
              // Substring(4) drops the first four characters of the permit line, so "#if (A)"
              // contributes "+(((A))?1:0)". A permit shorter than four characters makes Substring
              // throw.
              HMIPointsInDatabase+="+(("+HandleHTMLEscapes(element.permit).Substring(4)+")?1:0)";
            }

            if (element.permit!="")
            {
              db_Last.Add(HandleHTMLEscapes(element.permit));
            }
            db_Last.Add("  {   // item position "+curr_index.ToString());
            db_Last.Add("    "+element.index+", //index");
            db_Last.Add("    "+s+", //datatype");
            // The read level is the element's level only when the C flag is set, and 0 otherwise.
            // The write level is always the element's level.
            if (element.flags.Contains("C"))
            {
              db_Last.Add("    "+element.level+", //codelevel read");
            }
            else
            {
              db_Last.Add("    0, //codelevel read");
            }
            db_Last.Add("    "+element.level+", //codelevel write");
            // Builds a C bitwise-or expression from the flags. For example, a readable, writable
            // Ushort from Para with a default yields "( 0 | FLAG_W| FLAG_R| FLAG_UNSIGNED|
            // FLAG_Default| FLAG_NVRAM| 0 )". The leading and trailing 0 keep the expression valid
            // when no flag applies.
            db_Last.Add("    ( 0 "
              +(element.flags.Contains("W")?"| FLAG_W":"")
              +(element.flags.Contains("R")?"| FLAG_R":"")
              +(isUnsigned?"| FLAG_UNSIGNED":"")
              +(isLong?"| FLAG_LONG":"")
              +(isTemplated?"| FLAG_Default":"")
              +(element.source.Trim()=="Para"?"| FLAG_NVRAM":"")
              +(element.type=="Cosphi"?"| FLAG_COSPHI":"")
              +"| 0 ), //flags");
            // The entry names DDS_n and text_n with the same curr_index as the text and DDS lists,
            // so all three lists must advance in step.
            db_Last.Add("    &DDS_"+curr_index.ToString()+",");
            db_Last.Add("    text_"+curr_index.ToString());
            db_Last.Add("  },");
            if (element.permit!="")
            {
              db_Last.Add("#endif");
            }
            db_Last.Add("");

            db_texts.Add("//text for database index "+element.index+" : "+element.name);
            if (element.permit!="")
            {
              db_texts.Add(HandleHTMLEscapes(element.permit));
            }
            // Each text_n holds the German texts and then the US texts. Each language gives three
            // length-prefixed strings (description, format and unit) made by HexTheString, with
            // the raw texts echoed in a comment line above.
            db_texts.Add("const char text_"+curr_index.ToString()+"[] =");
            db_texts.Add("//DE: \""+element.descript_DE+"\" \""+element.format_DE+"\" \""+element.unit_DE+"\"");
            db_texts.Add("\""+OldXMLTools.HexTheString(element.descript_DE)+OldXMLTools.HexTheString(element.format_DE)+OldXMLTools.HexTheString(element.unit_DE)+"\"");
            db_texts.Add("//US: \""+element.descript_US+"\" \""+element.format_US+"\" \""+element.unit_US+"\"");
            db_texts.Add("\""+OldXMLTools.HexTheString(element.descript_US)+OldXMLTools.HexTheString(element.format_US)+OldXMLTools.HexTheString(element.unit_US)+"\"");
            db_texts.Add(";");
            if (element.permit!="")
            {
              db_texts.Add("#endif");
            }
            db_texts.Add("");

            db_DDS.Add("//details for database index "+element.index+", "+element.name);
            if (element.permit!="")
            {
              db_DDS.Add(HandleHTMLEscapes(element.permit));
            }
            // The DDS layout follows s rather than element.type. After the NIL override, an
            // originally Multi element therefore gets a plain DDSInteger that points at Zero.
            switch (s)
            {
              case "T_INTEGER":
                db_DDS.Add("const DDSInteger DDS_"+curr_index.ToString()+" =");
                db_DDS.Add("{");
                db_DDS.Add("  (INTEGER*)&"+element.varname+", //variable address");
                db_DDS.Add("  "+element.default_+", //default");
                db_DDS.Add("  "+element.minimum+", //minimum");
                db_DDS.Add("  "+element.maximum+", //maximum");
                db_DDS.Add("};");
                break;
              case "T_ENUM_INTEGER":
                db_DDS.Add("const INTEGER Enum_DDS_"+curr_index.ToString()+"[] ={");
                // For Multi, extra is a comma list of element names, each referenced through its
                // kIdx macro from the names file. Split(',') keeps empty entries and does not trim
                // them.
                foreach (string substring in element.extra.Split(','))
                {
                  db_DDS.Add("  kIdx"+substring+",");
                }
                db_DDS.Add("};");
                db_DDS.Add("const DDSEnumInt DDS_"+curr_index.ToString()+" =");
                db_DDS.Add("{");
                db_DDS.Add("  (INTEGER*)&"+element.varname+", //variable address");
                db_DDS.Add("  "+element.default_+", //default");
                db_DDS.Add("  0, //minimum");
                // The stored maximum holds the number of alternatives and is written as
                // "maximum-1", so maximum 3 becomes the text 3-1. The minimum field is reused as
                // the mask.
                db_DDS.Add("  "+element.maximum+"-1, //maximum");
                db_DDS.Add("  "+element.minimum+", //mask");
                db_DDS.Add("  0, //default translation index");
                db_DDS.Add("  Enum_DDS_"+curr_index.ToString()+", //enumeration");
                db_DDS.Add("};");
                break;
              case "T_STRING":
                db_DDS.Add("const DDSString DDS_"+curr_index.ToString()+"[] =");
                db_DDS.Add("{");
                db_DDS.Add("  &"+element.varname+", //variable address");
                db_DDS.Add("  \""+element.default_+"\" //default");
                db_DDS.Add("};");
                break;
            }
            if (element.permit!="")
            {
              db_DDS.Add("#endif");
            }
            db_DDS.Add("");

            ++curr_index;

          }

          // Closes the array whose opening lines are collected in db_HandlesArray after this loop.
          db_Last.Add("};");

          db_HandlesArray.Add("//main list of database elements");

          // The array size is the same conditional sum as the point count, so the size always
          // matches the number of entries compiled in.
          db_HandlesArray.Add("const HandleArrayElement GeneratedHandleArray["+HMIPointsInDatabase+"] =");
          db_HandlesArray.Add("{");
          db_DS.Add("const DatabaseServerAttributes TheDatabase =");
          db_DS.Add("{");
          db_DS.Add("  GeneratedHandleArray,   //array with all HMI points");
          db_DS.Add("  ("+HMIPointsInDatabase+"), //number of HMI points");
          // staHMI_List is not produced by this generator. The C project has to define it for the
          // file to link.
          db_DS.Add("  (short*)staHMI_List,   //the list of all HMI screens");
          db_DS.Add("};");

        }

        //==============================================================
        //==============================================================
        //Finally write the outputfiles
        {
          // Each block is followed by an empty line. File.Create overwrites any existing file.
          StreamWriter file_all = new StreamWriter(File.Create(databaseCorename));

          foreach (string str in db_sourcefile)
          {
            file_all.WriteLine(str);
          }
          file_all.WriteLine();

          foreach (string str in db_texts)
          {
            file_all.WriteLine(str);
          }
          file_all.WriteLine();

          foreach (string str in db_DDS)
          {
            file_all.WriteLine(str);
          }
          file_all.WriteLine();

          foreach (string str in db_HandlesArray)
          {
            file_all.WriteLine(str);
          }
          file_all.WriteLine();

          foreach (string str in db_Last)
          {
            file_all.WriteLine(str);
          }
          file_all.WriteLine();

          foreach (string str in db_DS)
          {
            file_all.WriteLine(str);
          }
          file_all.WriteLine();


          file_all.Close();
        }
      }

      /// <summary>
      /// Reads #define lines from a C header into "NAME:VALUE" strings and hands them to the list
      /// overload. "#define kA 5" has exactly three tokens and gives "kA:5". Any other token count
      /// keeps only the name, so "#define kB" gives "kB:" and "#define kC 1 + 2" gives "kC:". Only
      /// spaces separate tokens, and a line must begin with "#define " after trimming.
      /// </summary>
      public static bool Preprocessor(string XMLdatabasename, string XMLdatabasename_target, string definesfile)
      {
        List<string> defines = new List<string>();
        StreamReader fileTOread;

        fileTOread=new StreamReader(File.OpenRead(definesfile));

        while (!fileTOread.EndOfStream)
        {
          string line=fileTOread.ReadLine().Trim();
          if (line.StartsWith("#define "))
          {
            string[] define;
            define=line.Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries);
            if (define.Count()==3)
            {
              defines.Add(define[1]+":"+define[2]);
            }
            else
            {
              defines.Add(define[1]+":");
            }
          }
        }
        fileTOread.Close();
        return Preprocessor(XMLdatabasename, XMLdatabasename_target, defines);
      }

      /// <summary>
      /// Copies the XML to the target, dropping each dataset whose permit the ExpressionParser
      /// built from the defines evaluates as false. Lines outside datasets are copied at once and
      /// unchanged. The lines of a dataset, from &lt;dataset&gt; to &lt;/dataset&gt;, are buffered
      /// and written together only when the dataset closes still valid. Returns true whenever no
      /// exception occurs.
      /// </summary>
      public static bool Preprocessor(string XMLdatabasename, string XMLdatabasename_target, List<string> defines)
      {
        //first define a ExpressionParser
        ExpressionParser ep=new ExpressionParser(defines);

        StreamReader fileTOread;
        fileTOread=new StreamReader(File.OpenRead(XMLdatabasename));

        StreamWriter fileTOwrite;
        fileTOwrite=new StreamWriter(File.Create(XMLdatabasename_target));

        List<string> savedlines = new List<string>();
        bool insideDataset=false;
        bool isvalid=true;
        //der Einfachheit halber müssen pro Datenset die permits am Anfang kommen!!
        while (!fileTOread.EndOfStream)
        {
          string line = fileTOread.ReadLine();
          if (insideDataset == false)
          {
            if (line.Trim() == "<dataset>")
            {
              insideDataset=true;
              // Validity is reset for each dataset, so a dataset without a permit line is always
              // kept.
              isvalid = true;
              savedlines = new List<string>();
              savedlines.Add(line);
            }
            else
            {
              fileTOwrite.WriteLine(line);
            }
          }
          else
          {
            // The permit line itself is buffered and kept in the output, so later generators still
            // wrap the surviving entry in its conditional.
            savedlines.Add(line);
            if (line.Trim() == "</dataset>")
            {
              if (isvalid)
              {
                foreach (string sline in savedlines)
                {
                  fileTOwrite.WriteLine(sline);
                }   
              }
              insideDataset=false;
            }
            else if (line.Trim().StartsWith("<permit>"))
            {
              string str=line.Trim();
              Regex r;
              r=new System.Text.RegularExpressions.Regex("<permit>(.*)</permit>");
              string evalstring=r.Replace(str,"$1").Trim();
              // An empty condition leaves the dataset valid. With several permit lines, the last
              // evaluated one decides.
              if (evalstring!="")
              {
                isvalid = ep.evaluate(evalstring);
              }
            }
          }
        }

        // A dataset still open when the input ends is never written.
        fileTOread.Close();
        fileTOwrite.Close();
        return true;
      }

      /// <summary>
      /// Normalizes a number for the SID file. A value with a 0x prefix becomes its decimal text,
      /// so " 0x1F " gives "31"; anything else comes back trimmed and lower-cased. Convert.ToUInt32
      /// throws FormatException on invalid hex digits and OverflowException above 0xFFFFFFFF.
      /// </summary>
      private static string hextodez(string value)
      {
        value=value.Trim();
        value=value.ToLower();
        if (value.StartsWith("0x"))
        {
          value=Convert.ToUInt32(value,16).ToString();
        }
        return value;
      }

      /// <summary>
      /// Returns the Servlink handle as the fixed base 2215641088 plus the index, so index 5 gives
      /// "2215641093". The CANopen multiplexor is always "00000000". The sum is computed in long,
      /// so no int index can overflow it.
      /// </summary>
      private static string[] getSIDHandles(int index)
      {
        string[] result = new string[2]{"",""};

        long h = 2215641088;
        h+=index;

        result[0]=h.ToString();
        result[1]="00000000";

        return result;
      }

      /// <summary>
      /// Removes the first escaped break marker it finds, testing &lt;WBR1&gt;, then &lt;WBR&gt;,
      /// then &lt;BR&gt;, and returns at once. Only one marker is removed per call, so
      /// "A&amp;lt;BR&amp;gt;B&amp;lt;BR&amp;gt;C" becomes "A B&amp;lt;BR&amp;gt;C". Both halves
      /// are trimmed, so spaces around the marker vanish.
      /// </summary>
      public static string RemoveObtanixBreaksAndShorten(string inp)
      {
        int pos = inp.IndexOf("&lt;WBR1&gt;");
        if (pos>=0)
        {
          // For example "Out&lt;WBR&gt;put" becomes "Output", and "Line&lt;BR&gt;two" becomes
          // "Line two".
          string part1 = inp.Remove(pos).Trim();
          // 12 is the length of "&lt;WBR1&gt;"; the offsets 11 and 10 below match the other two
          // markers in the same way.
          string part2 = inp.Substring(pos+12).Trim();
          inp=part1+part2;
          return inp;
        }
        pos = inp.IndexOf("&lt;WBR&gt;");
        if (pos>=0)
        {
          string part1 = inp.Remove(pos).Trim();
          string part2 = inp.Substring(pos+11).Trim();
          inp=part1+part2;
          return inp;
        }
        pos = inp.IndexOf("&lt;BR&gt;");
        if (pos>=0)
        {
          string part1 = inp.Remove(pos).Trim();
          string part2 = inp.Substring(pos+10).Trim();
          inp=part1+" "+part2;
          return inp;
        }
        return inp;
      }

      /// <summary>
      /// Reads every dataset into a list, including those whose index starts with "_", with
      /// namespaces, layout, comment and all language fields. A field keeps its initial value when
      /// its tag is missing. Unlike the other readers, this one also collects comments that span
      /// several lines.
      /// </summary>
      public static List<OldXMLDatabaseelement> GetAllDatabasecontent(string XMLdatabasename)
      {
        List<OldXMLDatabaseelement> result = new List<OldXMLDatabaseelement>();
        StreamReader fileTOread=new StreamReader(File.OpenRead(XMLdatabasename));
        OldXMLDatabaseelement dataSet=new OldXMLDatabaseelement();
        // iscommentsection stays true from a <comment> line without its closing tag until a line
        // ending in </comment>.
        bool iscommentsection=false;
        while (!(fileTOread.EndOfStream))
        {
          string line=fileTOread.ReadLine().Trim();
          if (line=="<dataset>")
          {
            dataSet=new OldXMLDatabaseelement();
            continue;
          }
          else if (line=="</dataset>")
          {
            result.Add(dataSet);
            continue;
          }
          //ab hier nur Inhalte
          findAndAssign(line,"index",ref dataSet.index);
          findAndAssign(line,"name",ref dataSet.name);
          findAndAssign(line,"varname",ref dataSet.varname);
          findAndAssign(line,"source",ref dataSet.source);
          findAndAssign(line,"type",ref dataSet.type);
          findAndAssign(line,"level",ref dataSet.level);
          findAndAssign(line,"flags",ref dataSet.flags);
          findAndAssign(line,"default",ref dataSet.default_);
          findAndAssign(line,"minimum",ref dataSet.minimum);
          findAndAssign(line,"maximum",ref dataSet.maximum);
          findAndAssign(line,"extra",ref dataSet.extra);
          findAndAssign(line,"permit",ref dataSet.permit);
          findAndAssign(line,"GAPCategory",ref dataSet.GAPCategory);
          findAndAssign(line,"GAPBlockName",ref dataSet.GAPBlockName);
          findAndAssign(line,"GAPField",ref dataSet.GAPField);
          findAndAssign(line,"namespace1",ref dataSet.namespace1);
          findAndAssign(line,"namespace2",ref dataSet.namespace2);
          findAndAssign(line,"namespace3",ref dataSet.namespace3);
          findAndAssign(line,"layout",ref dataSet.layout);
          findAndAssign(line,"descript_00",ref dataSet.descript_00);
          findAndAssign(line,"format_00",ref dataSet.format_00);
          findAndAssign(line,"unit_00",ref dataSet.unit_00);
          findAndAssign(line,"descript_DE",ref dataSet.descript_DE);
          findAndAssign(line,"format_DE",ref dataSet.format_DE);
          findAndAssign(line,"unit_DE",ref dataSet.unit_DE);
          findAndAssign(line,"descript_US",ref dataSet.descript_US);
          findAndAssign(line,"format_US",ref dataSet.format_US);
          findAndAssign(line,"unit_US",ref dataSet.unit_US);
          findAndAssign(line,"descript_JP",ref dataSet.descript_JP);
          findAndAssign(line,"format_JP",ref dataSet.format_JP);
          findAndAssign(line,"unit_JP",ref dataSet.unit_JP);
          findAndAssign(line,"descript_PT",ref dataSet.descript_PT);
          findAndAssign(line,"format_PT",ref dataSet.format_PT);
          findAndAssign(line,"unit_PT",ref dataSet.unit_PT);
          findAndAssign(line,"descript_CN",ref dataSet.descript_CN);
          findAndAssign(line,"format_CN",ref dataSet.format_CN);
          findAndAssign(line,"unit_CN",ref dataSet.unit_CN);
          findAndAssign(line,"descript_RU",ref dataSet.descript_RU);
          findAndAssign(line,"format_RU",ref dataSet.format_RU);
          findAndAssign(line,"unit_RU",ref dataSet.unit_RU);
          findAndAssign(line,"descript_TR",ref dataSet.descript_TR);
          findAndAssign(line,"format_TR",ref dataSet.format_TR);
          findAndAssign(line,"unit_TR",ref dataSet.unit_TR);
          findAndAssign(line,"descript_ES",ref dataSet.descript_ES);
          findAndAssign(line,"format_ES",ref dataSet.format_ES);
          findAndAssign(line,"unit_ES",ref dataSet.unit_ES);
          findAndAssign(line,"descript_KR",ref dataSet.descript_KR);
          findAndAssign(line,"format_KR",ref dataSet.format_KR);
          findAndAssign(line,"unit_KR",ref dataSet.unit_KR);
          findAndAssign(line,"descript_FR",ref dataSet.descript_FR);
          findAndAssign(line,"format_FR",ref dataSet.format_FR);
          findAndAssign(line,"unit_FR",ref dataSet.unit_FR);
          findAndAssign(line,"descript_NL",ref dataSet.descript_NL);
          findAndAssign(line,"format_NL",ref dataSet.format_NL);
          findAndAssign(line,"unit_NL",ref dataSet.unit_NL);
          findAndAssign(line,"descript_IT",ref dataSet.descript_IT);
          findAndAssign(line,"format_IT",ref dataSet.format_IT);
          findAndAssign(line,"unit_IT",ref dataSet.unit_IT);
          findAndAssign(line,"descript_SE",ref dataSet.descript_SE);
          findAndAssign(line,"format_SE",ref dataSet.format_SE);
          findAndAssign(line,"unit_SE",ref dataSet.unit_SE);
          findAndAssign(line,"descript_PL",ref dataSet.descript_PL);
          findAndAssign(line,"format_PL",ref dataSet.format_PL);
          findAndAssign(line,"unit_PL",ref dataSet.unit_PL);
          // Lines are trimmed before they are joined, so indentation inside a comment is lost.
          // Inner lines are joined with "\n": "<comment>a", "b", "c</comment>" yields "a\nb\nc". A
          // single-line "<comment>x</comment>" yields "x".
          if (iscommentsection)
          {
            if (line.EndsWith("</comment>"))
            {
              line=line.Remove(line.Length-"</comment>".Length);
              dataSet.comment+=line;
              iscommentsection=false;
            }
            else
            {
              dataSet.comment+=line+"\n";
            }
          }
          else
          {
            if (line.StartsWith("<comment>"))
            {
              line=line.Substring("<comment>".Length);
              if (line.EndsWith("</comment>"))
              {
                line=line.Remove(line.Length-"</comment>".Length);
                dataSet.comment =line;
              }
              else
              {
                dataSet.comment =line+"\n";
                iscommentsection=true;
              }
            }
          }
          findAndAssign(line,"comment",ref dataSet.comment);
        }
        fileTOread.Close();
        return result;
      }

      /// <summary>
      /// Builds a SID XML file from the database. It makes a hint table, enumerations for T-flagged
      /// Multi elements and data items for T-flagged elements, then writes them after fixed
      /// security items whose handles come from the password, random-number and code-level indices
      /// passed in. Returns true whenever no exception occurs.
      /// </summary>
      public static bool makeSID(string XMLdatabasename, string SIDFilename, string SidName, string SidSpecifiction, string IdxPassword, string idxRandomnumber, string idxCodelevel)
      {
        List<OldXMLDatabaseelement> XMLContent=OldXMLTools.GetAllDatabasecontent(XMLdatabasename);

        // Maps each trimmed element name to its US description with break markers removed. The map
        // supplies enumeration labels and namespace titles.
        Dictionary<string, string> sortedhints = new Dictionary<string, string>();

        foreach (OldXMLDatabaseelement element in XMLContent)
        {
          string name=element.name.Trim();
          string hint=element.descript_US.Trim();

          hint=OldXMLTools.RemoveObtanixBreaksAndShorten(hint);

          string previoushint;
          // The first element with a given name wins. Later duplicates only print a warning, so
          // their descriptions never serve as hints.
          if (!sortedhints.TryGetValue(name, out previoushint))
          {
            sortedhints.Add(name,hint);
          }
          else
          {
            Console.WriteLine("Warning: dataset with name <"+name+" is two times here");
          }
        }

        List<string> enumlines = new List<string>();

        foreach (OldXMLDatabaseelement element in XMLContent)
        {
          if (element.flags.Contains("T"))
          {
            if (element.type=="Multi")   //has to be enumerated
            {
              string idx=element.index.Trim();
              // Empty entries are removed here, so the Value positions count only non-empty names.
              string[] values=element.extra.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
              enumlines.Add("        <Enumeration Name=\"ENUM_"+idx+"\" Else=\"!!!\">");
              // Alternatives are written from last to first, but Value is each name's position in
              // extra, so "Off,On" gives On=1 before Off=0. Each label is the description of the
              // named element. A name without a hint is left out, and the others keep their
              // positions.
              for (int pos = values.Count()-1; pos>=0; pos--)
              {
                string key=values[pos].Trim();
                string hint;
                if (sortedhints.TryGetValue(key,out hint))
                {
                  enumlines.Add("                "+"<Element Name=\""+hint+"\" Value=\""+pos.ToString()+"\"/>");
                }
              }
              enumlines.Add("        </Enumeration>");
            }
          }
        }

        List<string> sidlines = new List<string>();
        foreach (OldXMLDatabaseelement element in XMLContent)
        {
          string format_US = element.format_US.Trim();
          string index=element.index.Trim();
          string source=element.source.Trim();
          string descript_US = element.descript_US.Trim();
          descript_US = OldXMLTools.RemoveObtanixBreaksAndShorten(descript_US);
          string flags = element.flags.Trim();
          string default_=element.default_.Trim();
          string minimum=element.minimum.Trim();
          string maximum=element.maximum.Trim();
          string level = element.level.Trim();
          string name = element.name.Trim();
          string type = element.type.Trim();
          string unit_US = element.unit_US.Trim();
          string namespace1=element.namespace1.Trim();
          string namespace2=element.namespace2.Trim();
          string namespace3=element.namespace3.Trim();
          string extra=element.extra;

          // Data items are made only for elements with T in their flags, an index not starting
          // with "_" and a source other than NIL.
          if (flags.Contains("T") && !(index.StartsWith("_")) && source!="NIL")
          {
            string p_namespace1="";
            string p_namespace2="";
            string p_namespace3="";
            string tmphint;
            // Each namespace field names another element whose description becomes the namespace
            // title. An unknown name prints a warning, and that level is skipped.
            if (namespace1!="")
            {
              if (sortedhints.TryGetValue(namespace1, out tmphint))
              {
                p_namespace1=tmphint;
              }
              else
              {
                Console.WriteLine("Warning: namespace with name <"+namespace1+" not found");
              }
            }
            if (namespace2!="")
            {
              if (sortedhints.TryGetValue(namespace2, out tmphint))
              {
                p_namespace2=tmphint;
              }
              else
              {
                Console.WriteLine("Warning: namespace with name <"+namespace2+" not found");
              }
            }
            if (namespace3!="")
            {
              if (sortedhints.TryGetValue(namespace3, out tmphint))
              {
                p_namespace3=tmphint;
              }
              else
              {
                Console.WriteLine("Warning: namespace with name <"+namespace3+" not found");
              }
            }

            string decinsertinfo = "";
            // The text from the first dot in format_US selects a scale: "##0.00" gives ".00" and
            // so 0.01. Only one to four zeros are recognized, and anything else leaves the element
            // a plain integer.
            if (format_US.Contains("."))
            {
              string postpoint=format_US.Substring(format_US.IndexOf('.'));
              switch (postpoint)
              {
                case ".0":
                  decinsertinfo="0.1";
                  break;
                case ".00":
                  decinsertinfo="0.01";
                  break;
                case ".000":
                  decinsertinfo="0.001";
                  break;
                case ".0000":
                  decinsertinfo="0.0001";
                  break;
              }
            }

            // A scaled element produces two items. A hidden integer, named by the element name,
            // holds the raw value, and a Float item further down applies the scale to it. The
            // hidden item is not placed inside any namespace.
            if (decinsertinfo!="")
            {
              // Handling with decimalpoints can only be done with some priviledges

              string hiddensecurity = flags.Contains("W")?"HiddenWrite":"HiddenRead";
              // Ushort, Multi, Short and Cosphi are 16-bit, and every other type, including
              // BitFields on this path, is declared 32-bit. Short, Long and Cosphi are signed.
              string sesize = type=="Ushort"||type=="Multi"||type=="Short"||type=="Cosphi"?"16":"32";
              string sesigned = type=="Short"||type=="Long"||type=="Cosphi"?"true":"false";
              string[] serializationhandles = getSIDHandles(Helpers.GetINT(index, 0));
              string servlinkhandle=serializationhandles[0];
              string multinumber=serializationhandles[1];

              sidlines.Add("        <DataItem Name=\""+name.Trim()+"\" Access=\""+hiddensecurity+"\">");
              sidlines.Add("                <Integer Size=\""+sesize+"\" IsSigned=\""+sesigned+"\"/>");
              sidlines.Add("                <CommunicationProperties>");
              sidlines.Add("                        <Servlink Handle=\""+servlinkhandle+"\" />");
              sidlines.Add("                        <CANopen Multiplexor=\""+multinumber+"\" />");
              sidlines.Add("                </CommunicationProperties>");
              // Limits and security are written only for writable elements. A Cosphi range is
              // fixed to -99..100 instead of the stored minimum and maximum.
              if (flags.Contains("W"))
              {
                sidlines.Add("                <InitialValue>"+default_+"</InitialValue>");
                sidlines.Add("                <Minimum>");
                if (type=="Cosphi")
                {
                  sidlines.Add("                        <Constant>-99</Constant>");
                }
                else
                {
                  sidlines.Add("                        <Constant>"+minimum+"</Constant>");
                }
                sidlines.Add("                </Minimum>");
                sidlines.Add("                <Maximum>");
                if (type=="Cosphi")
                {
                  sidlines.Add("                        <Constant>100</Constant>");
                }
                else
                {
                  sidlines.Add("                        <Constant>"+maximum+"</Constant>");
                }
                sidlines.Add("                </Maximum>");
                if (flags.Contains("C"))
                {
                  // Levels may be stored in hex; hextodez writes them in decimal, so level 0x10
                  // becomes 16.
                  sidlines.Add("                <Security Operation=\"Read\" Level=\""+OldXMLTools.hextodez(level)+"\"/>");
                }
                else
                {
                  sidlines.Add("                <Security Operation=\"Read\" Level=\"0\"/>");
                }
                sidlines.Add("                <Security Operation=\"Write\" Level=\""+OldXMLTools.hextodez(level)+"\"/>");
              }
              sidlines.Add("        </DataItem>");
            }

            if (decinsertinfo=="")
            {
              string standardsecurity="";
              if (flags.Contains("W"))
              {
                // A writable element gets ReadWrite only when it has a default and comes from
                // Para; otherwise it is DeviceOnlyWrite. Elements without W are ReadOnly.
                standardsecurity = default_=="" || source!="Para"?"DeviceOnlyWrite":"ReadWrite";
              }
              else
              {
                standardsecurity = "ReadOnly";
              }
              // On this path BitFields is also 16-bit. Text reuses sesize as the MaximumSize of
              // 20.
              string sesize = type=="Ushort"||type=="Multi"||type=="Short"||type=="BitFields"||type=="Cosphi"?"16":"32";
              if (type=="Text")
              {
                sesize="20";
              }
              string sesigned = type=="Short"||type=="Long"||type=="Cosphi"?"true":"false";
              // Multi items reference the enumeration written above by the same ENUM_<index> name.
              // Their range becomes 0 to one below the stored maximum, so a stored 4 gives 0..3.
              string enumerationname = type=="Multi"?" Enumeration=\"ENUM_"+index+"\"":"";
              minimum=type=="Multi"?"0":minimum;
              maximum=type=="Multi"?(Helpers.GetINT(maximum,1)-1).ToString():maximum;

              // Hex conversion runs after the Multi adjustment, so both limits reach the file in
              // decimal.
              minimum= OldXMLTools.hextodez(minimum);
              maximum= OldXMLTools.hextodez(maximum);

              string[] serializationhandles = getSIDHandles(Helpers.GetINT(index, 0));
              string servlinkhandle=serializationhandles[0];
              string multinumber=serializationhandles[1];

              // Namespaces open from outer to inner here and close in reverse after the item,
              // which keeps the XML correctly nested.
              if (p_namespace1!="")
              {
                sidlines.Add("        <Namespace Name=\""+p_namespace1+"\">");
              }
              if (p_namespace2!="")
              {
                sidlines.Add("        <Namespace Name=\""+p_namespace2+"\">");
              }
              if (p_namespace3!="")
              {
                sidlines.Add("        <Namespace Name=\""+p_namespace3+"\">");
              }

              // extra is read as pairs of a mask and a field name. Each complete pair adds one
              // Field whose Position counts the pairs, so the second pair sits at position 1, and
              // Size is always 1. The label is the US description of every element whose name
              // equals the field name: two such elements give two Fields at one position, none
              // gives no Field. BitFields items get no Security lines.
              if (type=="BitFields")
              {
                //Wenn eine Sonderbehandlung für Bitfields gebraucht wird, dann findet sich hier der Ansatzpunkt
                int size = 1;
                sidlines.Add("        <DataItem Name=\""+index+" "+descript_US+"\" Access=\""+standardsecurity+"\">");
                sidlines.Add("                <BitFields Size=\""+sesize+"\" IsSigned=\""+sesigned+"\""+enumerationname+">");
                int pos=0;
                int bitnumber=0;
                string[] buffer=new string[2];
                foreach (string substring in extra.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries))
                {
                  // A trailing odd entry stays in the buffer and is ignored.
                  buffer[pos++]=substring;
                  if (pos>=2)
                  {
                    //search the hint for the dataname of the Field
                    foreach (OldXMLDatabaseelement fitem in XMLContent)
                    {
                        string key = fitem.name;
                        if (key==buffer[1])
                        {
                          string hint = fitem.descript_US;
                          sidlines.Add("                         <Field Name=\""+hint+"\" Position=\""+bitnumber+"\" Size=\""+size+"\"/>");
                        }
                    }
                    ++bitnumber;
                    pos=0;
                  }
                }
                sidlines.Add("                </BitFields>");
                sidlines.Add("                <CommunicationProperties>");
                sidlines.Add("                        <Servlink Handle=\""+servlinkhandle+"\" />");
                sidlines.Add("                        <CANopen Multiplexor=\""+multinumber+"\" />");
                sidlines.Add("                </CommunicationProperties>");
                sidlines.Add("        </DataItem>");
              }
              else
              {
                if (type=="Text")
                {
                  // Text items carry no limits, and an initial value only when a default exists.
                  sidlines.Add("        <DataItem Name=\""+index+" "+descript_US+"\" Access=\""+standardsecurity+"\">");
                  sidlines.Add("                <String MaximumSize=\""+sesize+"\" Encoding=\"UTF-8\"/>");
                  sidlines.Add("                <CommunicationProperties>");
                  sidlines.Add("                        <Servlink Handle=\""+servlinkhandle+"\" />");
                  sidlines.Add("                        <CANopen Multiplexor=\""+multinumber+"\" />");
                  sidlines.Add("                </CommunicationProperties>");
                  if (default_!="")
                  {
                    sidlines.Add("                <InitialValue>"+default_+"</InitialValue>");
                  }
                }
                else
                {
                  sidlines.Add("        <DataItem Name=\""+index+" "+descript_US+"\" Access=\""+standardsecurity+"\">");
                  sidlines.Add("                <Integer Size=\""+sesize+"\" IsSigned=\""+sesigned+"\""+enumerationname+"/>");
                  sidlines.Add("                <CommunicationProperties>");
                  sidlines.Add("                        <Servlink Handle=\""+servlinkhandle+"\" />");
                  sidlines.Add("                        <CANopen Multiplexor=\""+multinumber+"\" />");
                  sidlines.Add("                </CommunicationProperties>");
                  // Integer items always list their unit. Limits appear only for writable
                  // elements, and the initial value only when a default exists.
                  sidlines.Add("                <Units>"+unit_US+"</Units>");
                  if (flags.Contains("W"))
                  {
                    if (default_!="")
                    {
                      sidlines.Add("                <InitialValue>"+default_+"</InitialValue>");
                    }
                    sidlines.Add("                <Minimum>");
                    sidlines.Add("                        <Constant>"+minimum+"</Constant>");
                    sidlines.Add("                </Minimum>");
                    sidlines.Add("                <Maximum>");
                    sidlines.Add("                        <Constant>"+maximum+"</Constant>");
                    sidlines.Add("                </Maximum>");
                  }
                }
                // Security lines are written for both Text and integer items, with the read level
                // tied to the C flag as in the hidden item above.
                if (flags.Contains("C"))
                {
                  sidlines.Add("                <Security Operation=\"Read\" Level=\""+OldXMLTools.hextodez(level)+"\"/>");
                }
                else
                {
                  sidlines.Add("                <Security Operation=\"Read\" Level=\"0\"/>");
                }
                sidlines.Add("                <Security Operation=\"Write\" Level=\""+OldXMLTools.hextodez(level)+"\"/>");
                sidlines.Add("        </DataItem>");
              }
              if (p_namespace3!="")
              {
                sidlines.Add("        </Namespace>");
              }
              if (p_namespace2!="")
              {
                sidlines.Add("        </Namespace>");
              }
              if (p_namespace1!="")
              {
                sidlines.Add("        </Namespace>");
              }
            }
            else
            {
              //insertioncode = FIRST1.SECOND0.THIRD0 0.1
              //until now there is no privilege depending behaviour seen for this kind of insertion
              //privilege depending insertion codes would lead to other defines which have to be added
              //here.
              string standardsecurity=flags.Contains("W")?"ReadWrite":"ReadOnly";

              if (p_namespace1!="")
              {
                sidlines.Add("        <Namespace Name=\""+p_namespace1+"\">");
              }
              if (p_namespace2!="")
              {
                sidlines.Add("        <Namespace Name=\""+p_namespace2+"\">");
              }
              if (p_namespace3!="")
              {
                sidlines.Add("        <Namespace Name=\""+p_namespace3+"\">");
              }

              // The visible scaled item uses handles 0 and the Expression "<name> <scale> 0", for
              // example "Speed 0.1 0". That expression refers to the hidden raw item written above
              // under the same name.
              sidlines.Add("        <DataItem Name=\""+index+" "+descript_US+"\" Access=\""+standardsecurity+"\">");
              sidlines.Add("                <Float Precision=\"Single\"/>");
              sidlines.Add("                <CommunicationProperties>");
              sidlines.Add("                        <Servlink Handle=\"0\" />");
              sidlines.Add("                        <CANopen Multiplexor=\"0\" />");
              sidlines.Add("                </CommunicationProperties>");
              sidlines.Add("                <Units>"+unit_US+"</Units>");
              sidlines.Add("                <Expression>"+name+" "+decinsertinfo+" 0</Expression>");
              sidlines.Add("        </DataItem>");

              if (p_namespace3!="")
              {
                sidlines.Add("        </Namespace>");
              }
              if (p_namespace2!="")
              {
                sidlines.Add("        </Namespace>");
              }
              if (p_namespace1!="")
              {
                sidlines.Add("        </Namespace>");
              }

            }
          }
        }

        //Nun ist die SID Datei soweit aufgebaut wie wir sie haben wollen
        StreamWriter sid_lines=new StreamWriter(File.Create(SIDFilename));

        {
          // The file is written in one pass: header, then the security protocol, then all
          // enumerations, then all data items. Every ENUM_ name is therefore defined before any
          // item uses it.
          sid_lines.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
          sid_lines.WriteLine("<ServiceInterfaceDefinition xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"Sid17.xsd\" Identifier=\""+SidName+"\" Specification=\""+SidSpecifiction+"\" ApplicationDescription=\"\">");
          sid_lines.WriteLine("\t<NonVolatileProtocol Type=\"None\"/>");
          sid_lines.WriteLine("\t<SecurityProtocol-ServlinkDA>");
          sid_lines.WriteLine("\t\t<PasswordDataItem Name=\"PasswordDataItem\" Access=\"DeviceOnlyWrite\">");
          sid_lines.WriteLine("\t\t<Integer Size=\"16\" IsSigned=\"false\"/>");
          sid_lines.WriteLine("\t\t<CommunicationProperties>");
          // The password, random-number and code-level items take their handles from index strings
          // supplied by the caller, read through Helpers.GetINT.
          string[] serializationhandles = getSIDHandles(Helpers.GetINT(IdxPassword, 0));
          string servlinkhandle=serializationhandles[0];
          string multinumber=serializationhandles[1];
          sid_lines.WriteLine("\t\t\t<Servlink Handle=\""+servlinkhandle+"\" />");
          sid_lines.WriteLine("\t\t\t<CANopen Multiplexor=\""+multinumber+"\" />");
          sid_lines.WriteLine("\t\t</CommunicationProperties>");
          sid_lines.WriteLine("\t\t<Minimum>");
          // The password range is fixed to 0..9999, independent of the database.
          sid_lines.WriteLine("\t\t\t<Constant>0</Constant>");
          sid_lines.WriteLine("\t\t</Minimum>");
          sid_lines.WriteLine("\t\t<Maximum>");
          sid_lines.WriteLine("\t\t\t<Constant>9999</Constant>");
          sid_lines.WriteLine("\t\t</Maximum>");
          sid_lines.WriteLine("\t\t</PasswordDataItem>");

          sid_lines.WriteLine("\t\t<RandomDataItem Name=\"RandomDataItem\" Access=\"ReadOnly\">");
          sid_lines.WriteLine("\t\t<Integer Size=\"16\" IsSigned=\"false\"/>");
          sid_lines.WriteLine("\t\t<CommunicationProperties>");
          serializationhandles = getSIDHandles(Helpers.GetINT(idxRandomnumber, 0));
          servlinkhandle=serializationhandles[0];
          multinumber=serializationhandles[1];
          sid_lines.WriteLine("\t\t\t<Servlink Handle=\""+servlinkhandle+"\" />");
          sid_lines.WriteLine("\t\t\t<CANopen Multiplexor=\""+multinumber+"\" />");
          sid_lines.WriteLine("\t\t</CommunicationProperties>");
          sid_lines.WriteLine("\t\t</RandomDataItem>");
          sid_lines.WriteLine("\t\t<LevelDataItem Name=\"LevelDataItem\" Access=\"ReadOnly\">");
          sid_lines.WriteLine("\t\t<Integer Size=\"16\" IsSigned=\"false\"/>");
          sid_lines.WriteLine("\t\t<CommunicationProperties>");
          serializationhandles = getSIDHandles(Helpers.GetINT(idxCodelevel, 0));
          servlinkhandle=serializationhandles[0];
          multinumber=serializationhandles[1];
          sid_lines.WriteLine("\t\t\t<Servlink Handle=\""+servlinkhandle+"\" />");
          sid_lines.WriteLine("\t\t\t<CANopen Multiplexor=\""+multinumber+"\" />");
          sid_lines.WriteLine("\t\t</CommunicationProperties>");
          sid_lines.WriteLine("\t\t</LevelDataItem>");
          sid_lines.WriteLine("\t</SecurityProtocol-ServlinkDA>");
          sid_lines.WriteLine("    <SettingsPolicies AllowPartial=\"true\" />");
          foreach (string line in enumlines)
          {
            sid_lines.WriteLine(line);
          }
          foreach (string line in sidlines)
          {
            sid_lines.WriteLine(line);
          }
          sid_lines.WriteLine("</ServiceInterfaceDefinition>");
        }
        sid_lines.Close();

        return true;
      }

      /// <summary>
      /// Copies the XML to the target and substitutes #define values inside lines that start with
      /// one of the tags in elementslist. Only three-token defines take part, so "#define kMax 100"
      /// pairs kMax with 100. Returns true whenever no exception occurs.
      /// </summary>
      public static bool Replace(string XMLdatabasename, string definesfile, string targetfilename , string elementslist)
      {
        //first read out all defines from the definesfile
        List<string[]> replaces = new List<string[]>();

        //read the definesfile
        StreamReader fileTOread=new StreamReader(File.OpenRead(definesfile));

        while (!fileTOread.EndOfStream)
        {
          string line=fileTOread.ReadLine().Trim();
          if (line.StartsWith("#define "))
          {
            string[] define;
            define=line.Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries);
            if (define.Count()==3)
            {
              replaces.Add(new string[2]{define[1].Trim(), define[2].Trim()});
            }
          }
        }
        fileTOread.Close();

        //then read out the typenames that refer to elements which shall be changed
        List<string> elementslistlist = new List<string>();
        foreach (string substr in elementslist.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries))
        {
          // The comma list is turned into opening tags, so "default,minimum" checks for
          // "<default>" and "<minimum>".
          elementslistlist.Add("<"+substr.Trim()+">");
        }

        //Work line by line through the source and copy the content into the target.
        StreamReader sourcefile;
        sourcefile=new StreamReader(File.OpenRead(XMLdatabasename));

        StreamWriter targetfile;
        targetfile=new StreamWriter(File.Create(targetfilename));

        while (!sourcefile.EndOfStream)
        {
          string current=sourcefile.ReadLine();
          string checkstring=current.Trim();
          // Once a line matches a listed tag it is processed and the loop stops. Lines that start
          // with no listed tag pass through unchanged, with their indentation.
          foreach (string typestring in elementslistlist)
          {
            if (checkstring.StartsWith(typestring))
            {
              //replace potential defines
              foreach (string[] replacepair in replaces)
              {
                // Replacement is textual, not by token, and runs in the order of the defines file.
                // With kA→5, "kAB" becomes "5B", and a later pair can match text produced by an
                // earlier one.
                current=current.Replace(replacepair[0],replacepair[1]);
              }
              break;
            }
          }
          //Now write the complete line into the target
          targetfile.WriteLine(current);
        }
        targetfile.Close();
        sourcefile.Close();
        return true;
      }

      //this function generates a textlist which contains all parameters which are
      //writeable by the later Software
      public static bool Parameterlist(string XMLdatabasename, string targetfilename)
      {
        //first read the XML content
        List<OldXMLDatabaseelement> elements = new List<OldXMLDatabaseelement>();

        // Reads the database the same way as makeDatabase, dropping indices that start with "_"
        // and keeping only DE and US texts.
        StreamReader fileTOread=new StreamReader(File.OpenRead(XMLdatabasename));
        OldXMLDatabaseelement dataSet=new OldXMLDatabaseelement();
        string line;
        while (!(fileTOread.EndOfStream))
        {
          line=fileTOread.ReadLine().Trim();
          if (line=="<dataset>")
          {
            dataSet=new OldXMLDatabaseelement();
            continue;
          }
          else if (line=="</dataset>")
          {
            if (!(dataSet.index.StartsWith("_")))
            {
              elements.Add(dataSet);
            }
            continue;
          }
          //ab hier nur Inhalte
          findAndAssign(line,"index",ref dataSet.index);
          findAndAssign(line,"name",ref dataSet.name);
          findAndAssign(line,"varname",ref dataSet.varname);
          findAndAssign(line,"source",ref dataSet.source);
          findAndAssign(line,"type",ref dataSet.type);
          findAndAssign(line,"level",ref dataSet.level);
          findAndAssign(line,"flags",ref dataSet.flags);
          findAndAssign(line,"default",ref dataSet.default_);
          findAndAssign(line,"minimum",ref dataSet.minimum);
          findAndAssign(line,"maximum",ref dataSet.maximum);
          findAndAssign(line,"extra",ref dataSet.extra);
          findAndAssign(line,"GAPCategory",ref dataSet.GAPCategory);
          findAndAssign(line,"GAPBlockName",ref dataSet.GAPBlockName);
          findAndAssign(line,"GAPField",ref dataSet.GAPField);
          findAndAssign(line,"permit",ref dataSet.permit);
          findAndAssign(line,"descript_DE",ref dataSet.descript_DE);
          findAndAssign(line,"format_DE",ref dataSet.format_DE);
          findAndAssign(line,"unit_DE",ref dataSet.unit_DE);
          findAndAssign(line,"descript_US",ref dataSet.descript_US);
          findAndAssign(line,"format_US",ref dataSet.format_US);
          findAndAssign(line,"unit_US",ref dataSet.unit_US);
        }
        fileTOread.Close();

        //We found all parameters
        StreamWriter genfile=new StreamWriter(File.Create(targetfilename));

        // The header names ten columns, in the same order as the Write calls below.
        genfile.WriteLine("index, name, flags, source, type, level, default, min, max, text");
        foreach (OldXMLDatabaseelement element in elements)
        {
          // Only elements whose index Helpers.GetINT reads as greater than zero and whose flags
          // contain W are listed.
          if (Helpers.GetINT(element.index, -1)>0)
          {
            if (element.flags.Contains("W"))
            {
              //write that into the file
              genfile.Write(element.index+", ");
              genfile.Write(element.name+", ");
              genfile.Write(element.flags+", ");
              genfile.Write(element.source+", ");
              genfile.Write(element.type+", ");
              genfile.Write(element.level+", ");
              genfile.Write(element.default_+", ");
              genfile.Write(element.minimum+", ");
              genfile.Write(element.maximum+", ");
              // The description is the only quoted column. Break markers are removed and commas
              // become spaces, so it cannot split the row; the other columns are written as they
              // are.
              genfile.WriteLine("\""+OldXMLTools.RemoveObtanixBreaksAndShorten(element.descript_US).Replace(","," ")+"\"");
            }
          }
        }

        genfile.Close();
        return true;
      }

      /// <summary>
      /// Writes a LocalizationDefinition XML with one &lt;data&gt; block per dataset, including "_"
      /// indices, and an English/German translation entry for each text. idx runs across the whole
      /// file: an element with a unit uses two consecutive numbers, so the first element takes 0
      /// and 1 and the next starts at 2.
      /// </summary>
      public static void Localization(string XMLdatabasename, string targetfilename, string wishedlanguages)
      {
        string[] langlist = wishedlanguages.Split(new char[]{':'});

        List<string> data = new List<string>();
        List<string> translist = new List<string>();

        List<OldXMLDatabaseelement> datalist = OldXMLTools.GetAllDatabasecontent(XMLdatabasename);

        // Starts at -1 because it is incremented before its first use, so the first element gets
        // 0.
        int index=-1;
        foreach (OldXMLDatabaseelement element in datalist)
        {
          string id = element.index;
          string descript_US=OldXMLTools.RemoveObtanixBreaksAndShorten(element.descript_US).Trim();
          string descript_DE=OldXMLTools.RemoveObtanixBreaksAndShorten(element.descript_DE).Trim();
          string unit_US=element.unit_US.Trim();

          index++;

          //first the general information
          string namepart="descript_";
          data.Add("    <data index=\""+id+"\">");
          data.Add("      <element idx=\""+index.ToString()+"\" source=\""+namepart+"\">"+descript_US+"</element>");
          // An empty US description becomes a single space only in the translation entry, and so
          // does its German text. The <data> element above was already written with the empty
          // text.
          if (descript_US=="")
          {
            descript_US=" ";
            descript_DE=" ";
          }

          translist.Add("    <element idx=\""+index.ToString()+"\" index=\""+id+"\">");
          translist.Add("      <en>"+descript_US+"</en>");
          translist.Add("      <de>"+descript_DE+"</de>");
          translist.Add("    </element>");

          // A unit gets its own idx only when it is not empty. Its German text repeats the US
          // unit.
          if (unit_US!="")
          {
            namepart="unit_";
            ++index;
            data.Add("      <element idx=\""+index.ToString()+"\" source=\""+namepart+"\">"+unit_US+"</element>");

            translist.Add("    <element idx=\""+index.ToString()+"\" index=\""+id+"\">");
            translist.Add("      <en>"+unit_US+"</en>");
            translist.Add("      <de>"+unit_US+"</de>");
            translist.Add("    </element>");
          }
          data.Add("    </data>");
        }
        {
          StreamWriter outfile=new StreamWriter(File.Create(targetfilename));
          outfile.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
          outfile.WriteLine("<LocalizationDefinition>");
          outfile.WriteLine("  <Indexes>");
          foreach (string str in data)
          {
            outfile.WriteLine(str);
          }
          outfile.WriteLine("  </Indexes>");
          outfile.WriteLine("  <Translations>");
          foreach (string str in translist)
          {
            outfile.WriteLine(str);
          }
          outfile.WriteLine("  </Translations>");
          outfile.WriteLine("</LocalizationDefinition>");
          outfile.Close();
        }

      }

      /// <summary>
      /// Rewrites the database in the DatabaseSchema.xsd layout. Each dataset, including "_" ones,
      /// is wrapped in a DatabaseElement, and the text its asString returns for the locale list is
      /// written out. Returns true whenever no exception occurs.
      /// </summary>
      public static bool Make_ConvertedXML(string source, string target)
      {
        List<OldXMLDatabaseelement> DatenBlock=OldXMLTools.GetAllDatabasecontent(source);

        // localelist has 17 codes. formats below has 19 slots: the first 15 are descriptions in
        // the order of the first 15 codes, and the rest are empty.
        List<string> localelist = new List<string>(new string[]{"00","DE","US","JP","PT","CN","RU","TR","ES","KR","FR","NL","IT","SE","PL","SK","FI"});

        StreamWriter outfile=new StreamWriter(File.Create(target));
        outfile.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        outfile.WriteLine("<mainlist xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"DatabaseSchema.xsd\">");
        foreach (OldXMLDatabaseelement element in DatenBlock)
        {
          string[] formats=new string[19]{HandleHTMLEscapes(element.descript_00),HandleHTMLEscapes(element.descript_DE),HandleHTMLEscapes(element.descript_US),HandleHTMLEscapes(element.descript_JP),HandleHTMLEscapes(element.descript_PT),HandleHTMLEscapes(element.descript_CN),HandleHTMLEscapes(element.descript_RU),HandleHTMLEscapes(element.descript_TR),HandleHTMLEscapes(element.descript_ES),HandleHTMLEscapes(element.descript_KR),HandleHTMLEscapes(element.descript_FR),HandleHTMLEscapes(element.descript_NL),HandleHTMLEscapes(element.descript_IT),HandleHTMLEscapes(element.descript_SE),HandleHTMLEscapes(element.descript_PL),"","","",""};
          // Name, comment and the descriptions are unescaped; layout, format_US and unit_US are
          // passed as read.
          DatabaseElement elem = new DatabaseElement(element.index,HandleHTMLEscapes(element.name),element.layout,HandleHTMLEscapes(element.comment),element.format_US,element.unit_US,formats);
          outfile.Write(elem.asString(localelist));
        }
        outfile.WriteLine("</mainlist>");
        outfile.Close();

        return true;

      }

      /// <summary>
      /// Encodes a text as a comma list of UTF-8 byte constants for a C array, preceded by the byte
      /// count plus one and followed by a terminating 0. Each UTF-16 unit is encoded on its own,
      /// with 1, 2 or 3 bytes. For example, "Aé" gives "4,  0x41,0xc3,0xa9,  0,".
      /// </summary>
      private static string _StringToList(string strng)
      {
        string bytes = "";

        int count = 0;
        foreach (char c in strng.ToCharArray())
        {
          var utfVal = (int)c;

          if (utfVal < 0x80)
          {   // 1-byte
              bytes+="0x"+utfVal.ToString("x2")+",";
              count++;
          }
          else if (utfVal < 0x800)
          { 
              // 2-bytes
              int b2 = ((utfVal >> 6) | 0xC0);
              int b1 = ((utfVal & 0x3F) | 0x80);
              bytes+="0x"+b2.ToString("x2")+","+"0x"+b1.ToString("x2")+",";
              count+=2;
          }
          else
          {
              // 3-bytes
              int b3 = ((utfVal >> 12) | 0xE0);
              int b2 = (((utfVal >> 6) & 0x3F) | 0x80);
              int b1 = ((utfVal & 0x3F) | 0x80);
              bytes+="0x"+b3.ToString("x2")+","+"0x"+b2.ToString("x2")+","+"0x"+b1.ToString("x2")+",";
              count+=3;
          }
        }

        return (count+1).ToString()+",  "+bytes+"  0,";
      }

      /// <summary>
      /// Generates the C sources for the device database from the XML, each into its own file:
      /// texts, enumeration arrays, the handle array, DDS records, index names, extern
      /// declarations, equation externs, enumeration and bitfield defines, and GAP macros. Every
      /// element whose index does not start with "_" is handled in one pass that appends to all
      /// lists at once. count is its array position, so DDS_n, Enum_DDS_n and ucText_n match the
      /// nth handle entry. All files are written at the end, and the method returns false.
      /// </summary>
      public static bool extractFromOldDB(
        string mode,
      	string file_database,
      	string file_texts,
        string file_enums, string file_handles, string file_DDS,
        string file_names, string file_declarations, string file_GAPdefinitions,
        string file_equations, string file_enumdefs, string file_bitfielddefs
        )
      {
        //Hier kommen die Klassen rein, die in PGX bei einem Doppelklick auf eine Variable mit
        //CreateAndFillDialoguetemplateList erzeugt werden...
        //Trigger ist das active Field in der Variablentabelle, die hierfür übergeben wird.
        //Ist eine andere Darstellung gefordert, dann ändert man nichts hier im Preprozessor, sondern
        //das entsprechend im PGX!!
        List<string> formatlist=new List<string>(new string[]
            {
              "Ushort",
              "Short",
              "Uchar",
              "Ulong",
              "Long",
              "Cosphi",
              "BitFields",
              "Pushbutton",
              "Alarm",
              "Analogman",
              "State",
              "ShortState",
              "UshortState",
              "Logic",
              "Hex",
              "Analog"
            }
        );

        // Multi and Group share the DDSEnumInt and enumeration handling; Group also gets
        // FLAG_ISGROUP.
        List<string> multiformatlist=new List<string>(new string[]
            {
              "Multi",
              "Group"
            }
        );

        // Only BitFields gets BF_ position, length and alternative defines.
        List<string> bitfieldlist = new List<string>(new string[]{"BitFields"});

        List<string> longformatlist=new List<string>(new string[]
            {
              "Ulong",
              "Long",
              "Hex"
            }
        );

        // Types in this list get FLAG_BYTE.
        List<string> onebytelist=new List<string>(new string[]
            {
              "Char",
              "Uchar"
            }
        );

        List<string> unsignedformat=new List<string>(new string[]
        {
          "Uchar",
          "Ushort",
          "Ulong",
          "Alarm",
          "Analogman",
          "State",
          "ShortState",
          "UshortState",
          "Logic",
          "Analog"
        });

        //indicates which format is read only
        List<string> readonlyformat=new List<string>(new string[]
        {
          "Analog"
        });

        //Her starts the conversion

        List<string> file_texts_list = new List<string>();
        List<string> file_enums_list = new List<string>();
        List<string> file_handles_list = new List<string>();
        List<string> file_DDS_list = new List<string>();
        List<string> file_names_list = new List<string>();
        List<string> file_declarations_list = new List<string>();
        List<string> file_GAPdefinitions_list = new List<string>();
        List<string> file_equations_list = new List<string>();
        List<string> file_enumdefs_list = new List<string>();
        List<string> file_bitfielddefs_list = new List<string>();

        //first read the whole old database into memory
        List<OldXMLDatabaseelement> alldatabaseelements = OldXMLTools.GetAllDatabasecontent(file_database);

        file_handles_list.Add("const HandleArrayElement GeneratedHandleArray[] = {");
        // count increases for every kept element, even one without a DDS, so array positions and
        // object suffixes stay aligned.
        int count = 0; //this is the count of valid database elements.

        //then look for each element what has to be createn
        foreach (OldXMLDatabaseelement dbelement in alldatabaseelements)
        {
          string index = dbelement.index;
          if (index.StartsWith("_")) continue;

          string name  = dbelement.name.Trim();
          string varname=OldXMLTools.HandleHTMLEscapes(dbelement.varname).Trim();
          string source=dbelement.source.Trim();
          string type  =dbelement.type.Trim();
          string level =dbelement.level.Trim();
          // Empty level, default, minimum and maximum all become "0". Unlike makeDatabase, an
          // empty maximum gives 0 here, not 9999.
          if (level=="")
          {
            level="0";
          }
          string flags =dbelement.flags.Trim();
          string default_=dbelement.default_.Trim();
          if (default_=="")
          {
            default_="0";
          }
          string min = dbelement.minimum.Trim();
          if (min=="")
          {
            min="0";
          }
          string max = dbelement.maximum.Trim();
          if (max=="")
          {
            max="0";
          }
          string extra=dbelement.extra.Trim();
          
          string permit = OldXMLTools.HandleHTMLEscapes(dbelement.permit).Trim();
          if (permit!="")
          {
            file_names_list.Add(permit);
          }
          // Index names are written for every kept element, each inside its permit block when it
          // has one.
          file_names_list.Add("#define kIdx"+name+" "+index);
          if (permit!="")
          {
            file_names_list.Add("#endif");
          }

          string kqualifier="";
          string karray="";
          // Analog values are declared const, and Text variables are declared as arrays.
          if (readonlyformat.Contains(type))
          {
            kqualifier="const ";
          }
          if (type=="Text")
          {
            karray="[]";
          }

          if (type!="" && varname!="" && varname!="")
          {
            // An extern is written only for a plain identifier; names containing '.', '(' or '['
            // are skipped. Logic and Analogman get struct externs in the equations file instead.
            // The C type name is kDat_Typ followed by the XML type, for example kDat_TypUshort.
            if (!(varname.Contains(".")) && (!(varname.Contains(".")) && (!(varname.Contains("("))) && (!(varname.Contains("["))) && (!(type=="Logic")) && (!(type=="Analogman"))))
            {
              if (permit!="")
              {
                file_declarations_list.Add(permit);
              }
              file_declarations_list.Add("extern "+kqualifier+"kDat_Typ"+type+" "+varname+karray+";");
              if (permit!="")
              {
                file_declarations_list.Add("#endif");
              }
            }
          }

          bool isimplemented=true;

          file_DDS_list.Add("//index: "+index+" Name: "+name);
          if (permit!="")
          {
            file_DDS_list.Add(permit);
          }
          // The DDS variant follows the type lists: integer types get DDSInteger, Multi and Group
          // get DDSEnumInt plus an enumeration array, Text gets DDSString, and Logman gets
          // DDSLogman.
          if (formatlist.Contains(type))
          {
            file_DDS_list.Add("const DDSInteger DDS_"+count.ToString()+" =");
            file_DDS_list.Add("{");
            file_DDS_list.Add("  (INTEGER*) &"+varname+",  //address");
            file_DDS_list.Add("  "+default_+",  //default");
            file_DDS_list.Add("  "+min+",  //minimum");
            file_DDS_list.Add("  "+max+",  //maximum");
            file_DDS_list.Add("};");
          }
          else if (multiformatlist.Contains(type))
          {
            file_DDS_list.Add("const DDSEnumInt DDS_"+count.ToString()+" =");
            file_DDS_list.Add("{");
            file_DDS_list.Add("  (INTEGER*) &"+varname+",  //address");
            file_DDS_list.Add("  "+default_+",  //default");
            file_DDS_list.Add("  0,  //minimum");
            // As in makeDatabase, the stored maximum is the number of alternatives and the minimum
            // serves as the bitmask.
            file_DDS_list.Add("  "+max+" - 1,  //maximum");
            file_DDS_list.Add("  "+min+",      //bitmask");
            file_DDS_list.Add("  0, //default translation index");
            file_DDS_list.Add("  Enum_DDS_"+count.ToString()+" //enumeration");
            file_DDS_list.Add("};");

            //here  we have to write the corresponding enumeration also to the file
            if (permit!="")
            {
              file_enums_list.Add(permit);
            }
            file_enums_list.Add("const unsigned short Enum_DDS_"+count.ToString()+"[] = {  //indices for enumeration");
            // Entries are trimmed, and empty ones are kept.
            foreach (string substring in extra.Split(new char[]{','},StringSplitOptions.None))
            {
              file_enums_list.Add("  kIdx"+substring.Trim()+",");
            }
            file_enums_list.Add("};");
            if (permit!="")
            {
              file_enums_list.Add("#endif");
            }
          }
          else if (type=="Text")
          {
            file_DDS_list.Add("const DDSString DDS_"+count.ToString()+" =");
            file_DDS_list.Add("{");
            file_DDS_list.Add("  (STRNG*) &"+varname+",  //address");
            file_DDS_list.Add("  \""+default_+"\",  //default");
            file_DDS_list.Add("};");
          }
          else if (type=="Logman")
          {
            file_DDS_list.Add("const DDSLogman DDS_"+count.ToString()+" =");
            file_DDS_list.Add("{");
            file_DDS_list.Add("  (void*) &"+varname+",  //address");
            // Logman DDS records get a placeholder default and three NULL loglist inputs.
            file_DDS_list.Add("  \"??? \\todo ??\",  //default");
            file_DDS_list.Add("  NULL, //Loglist input for logic index 1");
            file_DDS_list.Add("  NULL, //Loglist input for logic index 2");
            file_DDS_list.Add("  NULL  //Loglist input for logic index 3");
            file_DDS_list.Add("};");
          }
          else if (type=="Complex")
          {
            // Complex and empty types get no DDS record, and their handle entry gets NULL instead
            // of &DDS_n.
            isimplemented=false;
          }
          else if (type=="")
          {
            isimplemented=false;
          }
          else
          {
            // Any other type writes a ???? marker into the DDS file, which the C compiler rejects.
            file_DDS_list.Add("???? ");
          }
          if (permit!="")
          {
            file_DDS_list.Add("#endif");
          }
          file_DDS_list.Add("");

          if (permit!="")
          {
            file_handles_list.Add(permit);
          }
          file_handles_list.Add("  {");
          file_handles_list.Add("    "+index+", //index");
          //DataType
          if (formatlist.Contains(type) || multiformatlist.Contains(type))
          {
            file_handles_list.Add("    T_INTEGER, //data type");
          }
          else if (type == "Text")
          {
            file_handles_list.Add("    T_STRING, //data type");
          }
          else if (type == "Logman")
          {
            file_handles_list.Add("    T_LOGMAN, //data type");
          }
          else if (type == "Complex")
          {
            file_handles_list.Add("    T_INTEGER, //\todo");
          }
          else if (type=="")
          {
            file_handles_list.Add("    T_INTEGER, //\todo");
          }
          else
          {
            file_handles_list.Add("    T_INTEGER, //\todo");
          }
          //CodelevelRead
          file_handles_list.Add("    0, //CodeLevelRead");
          //CodelevelWrite
          file_handles_list.Add("    "+level+", //CodeLevelWrite");

          //Flags
          string handleflags="( 0 ";
          // Flags come from the letters M, E, R and W plus the type lists. For a Group with flags
          // "RW" the result is "( 0 | FLAG_R | FLAG_W | FLAG_ISGROUP  )".
          if (flags.Contains("M"))
          {
            handleflags+="| FLAG_M ";
          }
          if (flags.Contains("E"))
          {
            handleflags+="| FLAG_E ";
          }
          if (flags.Contains("R"))
          {
            handleflags+="| FLAG_R ";
          }
          if (flags.Contains("W"))
          {
            handleflags+="| FLAG_W ";
          }
          if (unsignedformat.Contains(type))
          {
            handleflags+="| FLAG_UNSIGNED ";
          }
          if (longformatlist.Contains(type))
          {
            handleflags+="| FLAG_LONG ";
          }
          if (onebytelist.Contains(type))
          {
            handleflags+="| FLAG_BYTE ";
          }
          if (type=="Group")
          {
            handleflags+="| FLAG_ISGROUP ";
          }
          handleflags+=" )";
          file_handles_list.Add("    "+handleflags+", //Flags");
          if (isimplemented)
          {
            file_handles_list.Add("    &DDS_"+count.ToString()+", //DDS address");
          }
          else
          {
            file_handles_list.Add("    NULL, //no DDS");
          }

          // ucText_n refers to the text array built just below with the same count.
          file_handles_list.Add("    ucText_"+count.ToString()+", //associated text (different from PGX)");

          file_handles_list.Add("  },");
          if (permit!="")
          {
            file_handles_list.Add("#endif");
          }

          file_texts_list.Add("const unsigned char ucText_"+count.ToString()+"[] = {  //index: "+index+" Name: "+name);
          // Eleven languages are emitted in this fixed order. Each sits in a #if on kAllLanguages
          // & kLanguage_XX block, so the firmware build chooses the compiled languages.
          List<string[]> langtexts= new List<string[]>();
          langtexts.Add(new string[]{"DE",dbelement.descript_DE,dbelement.format_DE,dbelement.unit_DE});
          langtexts.Add(new string[]{"US",dbelement.descript_US,dbelement.format_US,dbelement.unit_US});
          langtexts.Add(new string[]{"JP",dbelement.descript_JP,dbelement.format_JP,dbelement.unit_JP});
          langtexts.Add(new string[]{"PT",dbelement.descript_PT,dbelement.format_PT,dbelement.unit_PT});
          langtexts.Add(new string[]{"CN",dbelement.descript_CN,dbelement.format_CN,dbelement.unit_CN});
          langtexts.Add(new string[]{"RU",dbelement.descript_RU,dbelement.format_RU,dbelement.unit_RU});
          langtexts.Add(new string[]{"TR",dbelement.descript_TR,dbelement.format_TR,dbelement.unit_TR});
          langtexts.Add(new string[]{"ES",dbelement.descript_ES,dbelement.format_ES,dbelement.unit_ES});
          langtexts.Add(new string[]{"FR",dbelement.descript_FR,dbelement.format_FR,dbelement.unit_FR});
          langtexts.Add(new string[]{"IT",dbelement.descript_IT,dbelement.format_IT,dbelement.unit_IT});
          langtexts.Add(new string[]{"PL",dbelement.descript_PL,dbelement.format_PL,dbelement.unit_PL});

          foreach (string[] substrList in langtexts)
          {
            string lang=substrList[0];
            file_texts_list.Add("  #if ( kAllLanguages & kLanguage_"+lang+" )");
            // Each language contributes three length-prefixed byte lists (description, format and
            // unit) in one unsigned char array.
            file_texts_list.Add("    "+OldXMLTools._StringToList(OldXMLTools.HandleHTMLEscapes(substrList[1])));
            file_texts_list.Add("    "+OldXMLTools._StringToList(OldXMLTools.HandleHTMLEscapes(substrList[2])));
            file_texts_list.Add("    "+OldXMLTools._StringToList(OldXMLTools.HandleHTMLEscapes(substrList[3])));
            file_texts_list.Add("  #endif");
          }
          file_texts_list.Add("};");

          string expression="";
          // Logic, Analogman and Logman variables are declared as structs in the equations file;
          // other types write nothing there.
          switch (type)
          {
            case "Logic":
              expression="extern const struct tDigitalRouter "+varname+";";
              break;
            case "Analogman":
              expression="extern const struct tAnalogman_Equation "+varname+";";
              break;
            case "Logman":
              expression="extern const struct tLogman_Equation "+varname+";";
              break;
          }


          if (expression!="")
          {
            if (permit!="")
            {
              file_equations_list.Add(permit);
            }
            file_equations_list.Add(expression);
            if (permit!="")
            {
              file_equations_list.Add("#endif");
            }
          }

          // Each non-empty alternative becomes #define EN_<name>_Alt_<alt> n, numbered from 0. For
          // an element Mode with extra "Off,On" this gives EN_Mode_Alt_Off 0 and EN_Mode_Alt_On 1.
          if (multiformatlist.Contains(type))
          {
            if (permit!="")
            {
              file_enumdefs_list.Add(permit);
            }
            file_enumdefs_list.Add("/* Enumeration, index ="+index+", name="+name+" */");

            int enumindex=0;
            foreach (string substr in extra.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries))
            {
              file_enumdefs_list.Add("#define EN_"+name+"_Alt_"+substr.Trim()+"  "+(enumindex++).ToString());
            }
            if (permit!="")
            {
              file_enumdefs_list.Add("#endif");
            }
            file_enumdefs_list.Add("");
          }

          if (bitfieldlist.Contains(type))
          {
            file_bitfielddefs_list.Add("");
            if (permit!="")
            {
              file_bitfielddefs_list.Add(permit);
            }
            file_bitfielddefs_list.Add("/* BitFields, index ="+index+", name="+name+" */");
            // Spaces are removed, the text is split at commas, and comma-split pieces inside
            // parentheses are joined back. "0x03,Mode(Off=0,On=1),0x04,Flag" becomes
            // ["0x03","Mode(Off=0,On=1)","0x04","Flag"].
            string bf_string=extra.Trim();
            bf_string=bf_string.Replace(" ","");
            string[] bf_elements=bf_string.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            List<string> bf_elements2=new List<string>();
            bool inside=false;
            string bf_joined="";
            foreach (string elem in bf_elements)
            {
              if (inside)
              {
                bf_joined=bf_joined+","+elem.Trim();
                if (elem.IndexOf(")")>=0)
                {
                  bf_elements2.Add(bf_joined.Trim());
                  inside=false;
                  bf_joined="";
                }
              }
              else
              {
                if (elem.IndexOf("(")>=0 && elem.IndexOf(")")<0)
                {
                  bf_joined=elem.Trim();
                  inside=true;
                }
                else
                {
                  bf_elements2.Add(elem.Trim());
                }

              }
            }

            // The list is read as mask and field pairs. A trailing odd item is skipped, so five
            // items give two pairs.
            for (int bf_cnt=0; bf_cnt<(bf_elements2.Count()/2*2); bf_cnt+=2)
            {
              string bf_mask=bf_elements2[bf_cnt].Trim();
              string bf_field=bf_elements2[bf_cnt+1].Trim();
              // The code uses the first result of Helpers.getBitgroupinfo as the start bit and the
              // second as the length of the mask.
              int[] bf_numbers = Helpers.getBitgroupinfo(Helpers.GetINT(bf_mask, 0));
              int bf_startbit=bf_numbers[0];
              int bf_length=bf_numbers[1];

              if (bf_field.IndexOf("(")>=0)
              {
                Regex r;
                // Splits a field such as "Mode(Off=0,On=1)" into its name and its parenthesized
                // list. A field that does not match this shape emits nothing.
                r = new Regex("^([^\\(\\)]+)(\\(.+\\))\\s*$");
                if (r.IsMatch(bf_field))
                {
                  string msgname=r.Replace(bf_field,"$1");
                  file_bitfielddefs_list.Add("/* GROUP="+msgname+" */");
                  file_bitfielddefs_list.Add("#define BF_"+name+"_"+msgname+"_Pos  "+bf_startbit.ToString());
                  file_bitfielddefs_list.Add("#define BF_"+name+"_"+msgname+"_Len  "+bf_length.ToString());
                  string enumstring=r.Replace(bf_field,"$2");
                  // Removes the outer parentheses, leaving "Off=0,On=1".
                  enumstring=enumstring.Substring(1,enumstring.Length-2);
                  string[] enumerations=enumstring.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
                  foreach (string enu in enumerations)
                  {
                    // The part after '=' becomes the macro suffix and the part before it the
                    // value, so "Off=0" gives "#define BF_<name>_Mode_Alt_0  Off". An entry
                    // without '=' makes Remove(-1) throw.
                    int eq = enu.IndexOf("=");
                    string enunam=enu.Remove(eq).Trim();
                    string enuval=enu.Substring(eq+1).Trim();
                    file_bitfielddefs_list.Add("#define BF_"+name+"_"+msgname+"_Alt_"+enuval+"  "+enunam);
                  }
                }
              }
              else
              {
                // A field without alternatives is treated as one bit with values 0 and 1.
                string msgname=bf_field;
                file_bitfielddefs_list.Add("/* GROUP="+msgname+" */");
                file_bitfielddefs_list.Add("#define BF_"+name+"_"+msgname+"_Pos  "+bf_startbit.ToString());
                file_bitfielddefs_list.Add("#define BF_"+name+"_"+msgname+"_Len  "+bf_length.ToString());
                file_bitfielddefs_list.Add("#define BF_"+name+"_"+msgname+"_Alt_0  0");
                file_bitfielddefs_list.Add("#define BF_"+name+"_"+msgname+"_Alt_1  1");
              }
            }
            if (permit!="")
            {
              file_bitfielddefs_list.Add("#endif");
            }
          }
          ++count;
        }
        file_handles_list.Add("};");

        //now write all existing streams to the harddrive
        {
          //write all existing Streams down:
          StreamWriter file_texts_stream = File.CreateText(file_texts);
          // File.CreateText overwrites each target with UTF-8 text.
          foreach (string str in file_texts_list)
          {
            file_texts_stream.WriteLine(str);
          }
          file_texts_stream.Close();

          StreamWriter file_enums_stream = File.CreateText(file_enums);
          foreach (string str in file_enums_list)
          {
            file_enums_stream.WriteLine(str);
          }
          file_enums_stream.Close();

          StreamWriter file_handles_stream = File.CreateText(file_handles);
          foreach (string str in file_handles_list)
          {
            file_handles_stream.WriteLine(str);
          }
          file_handles_stream.Close();

          StreamWriter file_DDS_stream = File.CreateText(file_DDS);
          foreach (string str in file_DDS_list)
          {
            file_DDS_stream.WriteLine(str);
          }
          file_DDS_stream.Close();

          //Datei name.h bzw declarations.h sind nur wichtig bei <2.2 mit mehreren Programmobjekten
          //Mit 2.2 sind alle Programmobjecte von 0 aus zu erreichen
          StreamWriter file_names_stream = File.CreateText(file_names);
          // The names, declarations, enumdefs and bitfielddefs files get include guards; texts,
          // enums, handles, DDS and equations do not.
          file_names_stream.WriteLine("#ifndef _wgc_tmp_names_header");
          file_names_stream.WriteLine("#define _wgc_tmp_names_header");
          file_names_stream.WriteLine("");
          foreach (string str in file_names_list)
          {
            file_names_stream.WriteLine(str);
          }
          file_names_stream.WriteLine("");
          file_names_stream.WriteLine("#endif //ifndef _wgc_tmp_names_header");
          file_names_stream.Close();

          StreamWriter file_declarations_stream = File.CreateText(file_declarations);
          file_declarations_stream.WriteLine("#ifndef _wgc_tmp_declarations_header");
          file_declarations_stream.WriteLine("#define _wgc_tmp_declarations_header");
          file_declarations_stream.WriteLine("");
          foreach (string str in file_declarations_list)
          {
            file_declarations_stream.WriteLine(str);
          }
          file_declarations_stream.WriteLine("");
          file_declarations_stream.WriteLine("#endif //ifndef _wgc_tmp_declarations_header");
          file_declarations_stream.Close();

          StreamWriter file_equations_stream = File.CreateText(file_equations);
          foreach (string str in file_equations_list)
          {
            file_equations_stream.WriteLine(str);
          }
          file_equations_stream.Close();

          StreamWriter file_enumdefs_stream = File.CreateText(file_enumdefs);
          file_enumdefs_stream.WriteLine("#ifndef _wgc_tmp_enumdefs_header");
          file_enumdefs_stream.WriteLine("#define _wgc_tmp_enumdefs_header");
          file_enumdefs_stream.WriteLine("");
          foreach (string str in file_enumdefs_list)
          {
            file_enumdefs_stream.WriteLine(str);
          }
          file_enumdefs_stream.WriteLine("");
          file_enumdefs_stream.WriteLine("#endif //ifndef _wgc_tmp_enumdefs_header");
          file_enumdefs_stream.Close();

          StreamWriter file_bitfielddefs_stream = File.CreateText(file_bitfielddefs);
          file_bitfielddefs_stream.WriteLine("#ifndef _wgc_tmp_bitfielddefs_header");
          file_bitfielddefs_stream.WriteLine("#define _wgc_tmp_bitfielddefs_header");
          file_bitfielddefs_stream.WriteLine("");
          foreach (string str in file_bitfielddefs_list)
          {
            file_bitfielddefs_stream.WriteLine(str);
          }
          file_bitfielddefs_stream.WriteLine("");
          file_bitfielddefs_stream.WriteLine("#endif //ifndef _wgc_tmp_bitfielddefs_header");
          file_bitfielddefs_stream.Close();
          
          // Writes the same PARAMETER and GAP macros as makeDatabase, over all elements whose
          // index does not start with "_".
          StreamWriter namesfile=new StreamWriter(File.Create(file_GAPdefinitions));
          namesfile.WriteLine("//" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " automatically generated file");
          foreach (OldXMLDatabaseelement element in alldatabaseelements)
          {
            if (!(element.index.StartsWith("_")))
            {
              //first for PARAMETER, then for the Office
              string paraindex=element.index;
              paraindex = "NO" + paraindex.PadLeft(6,'0');
              vWriteVarNames("PARAMETER",paraindex,"IN",element,namesfile);
              if ((element.GAPCategory != "") && (element.GAPBlockName != "") && (element.GAPField != ""))
              {
                vWriteVarNames(element.GAPCategory,element.GAPBlockName,element.GAPField,element,namesfile);
              }

            }
          }
          namesfile.Close();

          
        }

        // Returns false even after every file has been written.
        return false;
      }
    };

}
