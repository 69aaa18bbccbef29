/*
 * Builds the AM and LM value lists from text collections in ParseManagers, and maps the short
 * codes stored in layout files back to their labels. init must run before the lists or lookups are
 * used, because the lists stay null until then. A code that matches nothing maps to Info_invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TelegramMapper
{
  public class ManagerValuesInfo
  {
    public string nameForGUI;
    public string nameForFILE;

    public ManagerValuesInfo(string nameForEnum_, string nameForFile_)
    {
      nameForGUI = nameForEnum_;
      nameForFILE = nameForFile_;
    }
  }

  static public class ManagerValuesEnum
  {
    static List<ManagerValuesInfo> theAMEnum = null;
    static List<ManagerValuesInfo> theLMEnum = null;

    public static bool init()
    {
      theAMEnum = new List<ManagerValuesInfo>();
      foreach (string amTXTitem in ParseManagers.AMtexts)
      {
        // The file code is the first five characters of the text. A text shorter than five
        // characters throws, and when two texts share a prefix, lookups return the earlier one.
        theAMEnum.Add(new ManagerValuesInfo(amTXTitem, amTXTitem.Substring(0, 5)));
      }

      theLMEnum = new List<ManagerValuesInfo>();
      foreach (string LMTXTitem in ParseManagers.LMtexts)
      {
        theLMEnum.Add(new ManagerValuesInfo(LMTXTitem, LMTXTitem.Substring(0, 5)));
      }
      return true;
    }


    public static string[] AMenum()
    {
      string[] outList = new string[theAMEnum.Count()];
      for (int i = 0; i < theAMEnum.Count(); i++)
      {
        outList[i] = theAMEnum[i].nameForGUI;
      }
      return outList;
    }

    public static string[] LMenum()
    {
      string[] outList = new string[theLMEnum.Count()];
      for (int i = 0; i < theLMEnum.Count(); i++)
      {
        outList[i] = theLMEnum[i].nameForGUI;
      }
      return outList;
    }

    public static ManagerValuesInfo AMInfoFromFILE(string FILEname)
    {
      foreach (var item in theAMEnum)
      {
        if (item.nameForFILE == FILEname)
        {
          return item;
        }
      }
      return Info_invalid;
    }

    /// <summary>
    /// Returns the first AM entry, and throws if the list is empty.
    /// </summary>
    public static ManagerValuesInfo AMInfo_default()
    {
      return (theAMEnum[0]);
    }

    public static ManagerValuesInfo LMInfoFromFILE(string FILEname)
    {
      foreach (var item in theLMEnum)
      {
        if (item.nameForFILE == FILEname)
        {
          return item;
        }
      }
      return Info_invalid;
    }

    public static ManagerValuesInfo LMInfo_default()
    {
      return (theLMEnum[0]);
    }



    /// <summary>
    /// Marks unknown or unset codes. Dataset uses its five-character file name to cut AM values and
    /// to spot unused LM bits.
    /// </summary>
    public static ManagerValuesInfo Info_invalid = new ManagerValuesInfo("INVALID", "xx.xx");

  }

}
