/*
 * Holds one entry of a telegram layout and converts it between a text line, a list-view row and
 * HTML table rows. ParseLine reads a saved line into a Dataset. The constructor then runs correct,
 * which fills a missing type, size or endianness with a default and collects warnings, and
 * asFileLine writes the entry back in the form ParseLine reads. All three renderers switch on the
 * type's GUI name. A separator entry carries a null endianness, and no separator branch reads it.
 * Index entries get their labels from the shared database in ParseManagers.theDatabase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TelegramMapper
{
public class Dataset
{
  public typesInfo theType = null;
  public endiannessInfo theEndiannness = null;
  public sizesInfo theSize = null;
  /// <summary>
  /// Its meaning depends on the type: the constant text, the AM file code, the LM bit list joined
  /// by underscores, or the database index.
  /// </summary>
  public string theValue = null;
  public string Factor = null;
  public string Offset = null;
  public string Comment = null;
  /// <summary>
  /// Messages ending in semicolons, appended by correct and shown in the last list-view column.
  /// </summary>
  public string Warning = null;

  public Dataset(typesInfo theType_, endiannessInfo theEndiannness_,
  sizesInfo theSize_, string theValue_, string Factor_, string Offset_, string Comment_)
  {
    theType = theType_;
    theEndiannness = theEndiannness_;
    theSize = theSize_;
    theValue = theValue_;
    Factor = Factor_;
    Offset = Offset_;
    Comment = Comment_;
    Warning = "";
    // Passing false keeps the empty Warning just set. Because defaults are filled in here, every
    // renderer sees a non-null type, and every non-separator entry also has a non-null size and
    // endianness.
    correct(false);
  }

  /// <summary>
  /// Builds an eight-column row: blank, type, value, scaling, size, endianness, comment and
  /// warning. A type outside the five cases returns null.
  /// </summary>
  public ListViewItem AsViewable()
  {
    ListViewItem result = null;

    string replacement = "";
    switch (theType.nameForGUI)
    {
      case TypesEnum.CONSTANT:
        result = new ListViewItem(new string[] {"",
         theType.nameForGUI,
         theValue,
         " ",
         theSize.nameForGUI,
         theEndiannness.nameForGUI,
         Comment, Warning});
        break;
      case TypesEnum.ANALOGMAN:
        result = new ListViewItem(new string[] {"",
         theType.nameForGUI,
         ManagerValuesEnum.AMInfoFromFILE(theValue).nameForGUI,
         "* " + Factor + " + " + Offset,
         theSize.nameForGUI,
         theEndiannness.nameForGUI,
         Comment, Warning});
        break;
      case TypesEnum.LOGICSMAN:
        result = new ListViewItem(new string[] {"",
         theType.nameForGUI,
         theValue,
         " ",
         theSize.nameForGUI,
         theEndiannness.nameForGUI,
         Comment, Warning});
        break;
      case TypesEnum.INDEX:
        string[] found = ParseManagers.theDatabase.findDescript(theValue);
        // A record whose descript_00, format_00 and unit_00 are "Speed", "F1" and "rpm" shows
        // "Speed [F1rpm]". Format and unit are joined with no space.
        replacement = found[1] + " [" + found[2] + found[3] + "]";
        result = new ListViewItem(new string[] {"",
         theType.nameForGUI,
         theValue + ": " + replacement,
         "* " + Factor + " + " + Offset,
         theSize.nameForGUI,
         theEndiannness.nameForGUI,
         Comment, Warning});
        break;
      case TypesEnum.SEPARATOR:
        result = new ListViewItem(new string[] {"",
         "-----",
         Comment,
         "-----","","","","" });
        break;
    }

    return result;
  }

  /// <summary>
  /// Appends one table row to document through HTMLmake, with address in the first cell. An LM
  /// entry also appends one sub-row for each bit.
  /// </summary>
  public void asHTML(List<string> document, int address)
  {
    switch (theType.nameForGUI)
    {
      case TypesEnum.CONSTANT:
        HTMLmake.TableLine(document, new List<string>{
         address.ToString(),
         theEndiannness.nameForGUI,
         theSize.nameForGUI,
         theType.nameForGUI,
         theValue,
         Comment});
        break;
      case TypesEnum.ANALOGMAN:
        HTMLmake.TableLine(document, new List<string>{
         address.ToString(),
         theEndiannness.nameForGUI,
         theSize.nameForGUI,
         theType.nameForGUI,
         ManagerValuesEnum.AMInfoFromFILE(theValue).nameForGUI
         + " * " + Factor + " + " + Offset,
         Comment});
        break;
      case TypesEnum.LOGICSMAN:
        HTMLmake.TableLine(document, new List<string>{
         address.ToString(),
         theEndiannness.nameForGUI,
         theSize.nameForGUI,
         theType.nameForGUI,
         "BITLIST",
         Comment});
        // The LM value must split into exactly 16 codes separated by underscores. Any other count
        // leaves only the BITLIST row.
        string[] Values = theValue.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        if (Values.Count() != 16)
        {
          //not enough information, do nothing more
        }
        else
        {
          for (int i = 0; i < 16; i++)
          {
            // Codes are stored highest bit first, so bit #00 reads the last code: for i = 0 the
            // index is 15. The invalid marker prints "---", and a code not in the LM list prints
            // "INVALID".
            if (Values[15 - i] == ManagerValuesEnum.Info_invalid.nameForFILE)
            {
              HTMLmake.Table_4_2Line(document, new List<string>{
               "",
               "#" + i.ToString("00") + ": " + "---"});
            }
            else
            {
              ManagerValuesInfo interpreted = ManagerValuesEnum.LMInfoFromFILE(Values[15 - i]);
              HTMLmake.Table_4_2Line(document, new List<string>{
               "",
               "#" + i.ToString("00") + ": " + interpreted.nameForGUI});
            }
          }
        }
        break;
      case TypesEnum.INDEX:
        string[] found = ParseManagers.theDatabase.findDescript(theValue);
        string replacement = found[1] + " [" + found[2] + found[3] + "]";
        HTMLmake.TableLine(document, new List<string>{
         address.ToString(),
         theEndiannness.nameForGUI,
         theSize.nameForGUI,
         theType.nameForGUI,
         "index(" + theValue + ") " + replacement + " * " + Factor + " + " + Offset,
         Comment});
        break;
      case TypesEnum.SEPARATOR:
        HTMLmake.Table_6_Line_invers(document, Comment);
        break;
    }
  }

  /// <summary>
  /// Writes the line form that ParseLine reads back: fields separated by spaces, left-aligned and
  /// padded to fixed widths, followed by " #comment" when a comment exists. A type outside the five
  /// cases gives an empty string.
  /// </summary>
  public string asFileLine()
  {
    string result = "";
    switch (theType.nameForGUI)
    {
      case TypesEnum.CONSTANT:
        // Each width is a minimum, so value "100" is padded to ten characters, while a longer
        // field such as littleEndian is never cut.
        string format1 = "{0,-1} {1,-10} {2,-4} {3,-4} {4}";
        var arguments1 = new object[]{
          theType.nameForFILE,
          theValue,
          theSize.nameForFILE,
          theEndiannness.nameForFILE,
          (Comment!="")?(" #"+Comment):(""),
          };
        result = string.Format(format1, arguments1);
        break;


      case TypesEnum.ANALOGMAN:
        // The AM value is cut to the length of the invalid marker "xx.xx", five characters, and
        // written with a leading underscore that ParseLine strips again. A shorter value leaves
        // the line empty.
        if (theValue.Length >= ManagerValuesEnum.Info_invalid.nameForFILE.Length)
        {

          string theValueTrimmed = theValue.Substring(0, ManagerValuesEnum.Info_invalid.nameForFILE.Length);

          string format2 = "{0,-1} {1,-6} {2,-10} {3,-10} {4,-4} {5,-4} {6}";
          var arguments2 = new object[]{
            theType.nameForFILE,
            "_" + theValueTrimmed,
            Factor,
            Offset,
            theSize.nameForFILE,
            theEndiannness.nameForFILE,
            (Comment!="")?(" #"+Comment):(""),
            };
          result = string.Format(format2, arguments2);
        }
        break;


      case TypesEnum.LOGICSMAN:
        string format3 = "{0,-1} {1,-96} {2,-4} {3,-4} {4}";
        var arguments3 = new object[]{
          theType.nameForFILE,
          theValue,
          theSize.nameForFILE,
          theEndiannness.nameForFILE,
          (Comment!="")?(" #"+Comment):(""),
          };
        result = string.Format(format3, arguments3);
        break;


      case TypesEnum.INDEX:
        string format4 = "{0,-1} {1,-5} {2,-10} {3,-10} {4,-4} {5,-4} {6}";
        var arguments4 = new object[]{
          theType.nameForFILE,
          theValue,
          Factor,
          Offset,
          theSize.nameForFILE,
          theEndiannness.nameForFILE,
          (Comment!="")?(" #"+Comment):(""),
          };
        result = string.Format(format4, arguments4);
        break;
      

      case TypesEnum.SEPARATOR:
        // No padding here: the separator text follows its token after one space, which matches the
        // separator branch of ParseLine.
        result = theType.nameForFILE + " " + Comment;
        break;
    }
    return result;
  }


  /// <summary>
  /// Returns null for an empty line, an unknown first token or too few tokens. An unknown size or
  /// endianness token becomes null here, and the constructor then replaces it with a default and a
  /// warning.
  /// </summary>
  public static Dataset ParseLine(string line)
    {
      Dataset result = null;
      string Value = "";
      sizesInfo Size;
      endiannessInfo Endiannness;
      string Comment = "";
      string Factor = "";
      string Offset = "";

      //take the comment if present
      int positionComment = line.IndexOf('#');
      // Everything after the first '#' becomes the comment, trimmed, and a '#' at the very end
      // leaves it empty. The comment words also stay in parts, but only the leading tokens are
      // read.
      if (positionComment >= 0)
      {
        if (positionComment + 1 < line.Length)
        {
          Comment = line.Substring(positionComment + 1).Trim();
        }
      }

      //split the line into data words
      string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      // Splitting on runs of spaces means the padding written by asFileLine does not shift the
      // token positions.
      if (parts.Count() == 0)
      {
        return null;
      }

      //switch on which type the line must have
      if (parts[0] == TypesEnum.infoFromGUI(TypesEnum.CONSTANT).nameForFILE)
      {
        // A constant line needs type, value, size and endianness, e.g. "C 100 int16 littleEndian".
        if (parts.Count() < 4)
        {
          return null;
        }
        Value = parts[1];
        Size = TypesSizes.infoFromFILE(parts[2]);
        Endiannness = TypesEndianness.infoFromFILE(parts[3]);
        result = new Dataset(TypesEnum.infoFromGUI(TypesEnum.CONSTANT), Endiannness,
         Size, Value, Factor, Offset, Comment);
      }


      if (parts[0] == TypesEnum.infoFromGUI(TypesEnum.ANALOGMAN).nameForFILE)
      {
        if (parts.Count() < 6)
        {
          return null;
        }
        // Drops the underscore that asFileLine puts before the AM code.
        Value = parts[1].Substring(1);
        Factor = parts[2];
        Offset = parts[3];
        Size = TypesSizes.infoFromFILE(parts[4]);
        Endiannness = TypesEndianness.infoFromFILE(parts[5]);
        result = new Dataset(TypesEnum.infoFromGUI(TypesEnum.ANALOGMAN), Endiannness,
        Size, Value, Factor, Offset, Comment);
      }


      if (parts[0] == TypesEnum.infoFromGUI(TypesEnum.LOGICSMAN).nameForFILE)
      {
        if (parts.Count() < 4)
        {
          return null;
        }
        Value = parts[1];
        Size = TypesSizes.infoFromFILE(parts[2]);
        Endiannness = TypesEndianness.infoFromFILE(parts[3]);
        result = new Dataset(TypesEnum.infoFromGUI(TypesEnum.LOGICSMAN), Endiannness,
        Size, Value, Factor, Offset, Comment);
      }


      if (parts[0] == TypesEnum.infoFromGUI(TypesEnum.INDEX).nameForFILE)
      {
        if (parts.Count() < 6)
        {
          return null;
        }
        // An index line carries index, factor, offset, size and endianness, e.g. "I 1234 0.1 0
        // uint16 bigEndian".
        Value = parts[1];
        Factor = parts[2];
        Offset = parts[3];
        Size = TypesSizes.infoFromFILE(parts[4]);
        Endiannness = TypesEndianness.infoFromFILE(parts[5]);
        result = new Dataset(TypesEnum.infoFromGUI(TypesEnum.INDEX), Endiannness,
        Size, Value, Factor, Offset, Comment);
      }


      if (parts[0] == TypesEnum.infoFromGUI(TypesEnum.SEPARATOR).nameForFILE)
      {
        // The separator text is the whole line minus its first token, so "#SEPARATOR  Header A  "
        // gives "Header A". The comment found above is not used here.
        line = line.Trim();
        line = line.Substring(parts[0].Count()).Trim();
        // Separators get a null endianness and Emptysize, and correct leaves both as they are.
        result = new Dataset(TypesEnum.infoFromGUI(TypesEnum.SEPARATOR), null,
        TypesSizes.Emptysize, "", "", "", line);
      }



      return result;
    }





    /// <summary>
    /// Replaces a null type with Constant. For non-separators it replaces a null endianness or size
    /// with the first list entry (Little endian, int16) and appends a warning for each. Then it
    /// appends the value, factor and offset checks that belong to the type, taken from the
    /// user-control classes.
    /// </summary>
    private bool correct(bool resetWarning)
    {
      bool incorrect = false;

      if (resetWarning)
      { Warning = ""; }

      if (theType == null)
      {
        theType = TypesEnum.infoFromGUI(TypesEnum.CONSTANT);
        Warning = Warning + "Type incorrect, set to default;";
      }
      if (theType.nameForGUI != TypesEnum.SEPARATOR)
      {
        if (theEndiannness == null)
        {
          theEndiannness = TypesEndianness.infoFromGUI(TypesEndianness.GUIenum().First());
          Warning = Warning + "Endiannness incorrect, set to default;";
        }

        if (theSize == null)
        {
          theSize = TypesSizes.infoFromGUI(TypesSizes.GUIenum().First());
          Warning = Warning + "Size incorrect, set to default;";
        }

        switch (theType.nameForGUI)
        {
          case TypesEnum.CONSTANT:
            Warning = Warning + UserControl_Constant.check_Value(theValue, theSize);
            break;
          case TypesEnum.ANALOGMAN:
            Warning = Warning + UserControl_Analogmanager.check_Value(theValue);
            Warning = Warning + UserControl_Analogmanager.check_Factor(Factor);
            Warning = Warning + UserControl_Analogmanager.check_Offset(Offset);
            break;
          case TypesEnum.LOGICSMAN:
            Warning = Warning + UserControl_Logicmanager.check_Value(theValue);
            break;
          case TypesEnum.INDEX:
            Warning = Warning + UserControl_Index.check_Value(theValue);
            Warning = Warning + UserControl_Index.check_Factor(Factor);
            Warning = Warning + UserControl_Index.check_Offset(Offset);
            break;
        }
      }
      return incorrect;
    }
  }
}
