/*
 * Pairs each endianness label shown in the GUI with the token written to layout files, and looks
 * up either one in a fixed list of two entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TelegramMapper
{
  public class endiannessInfo
  {
    public string nameForGUI;
    public string nameForFILE;

    public endiannessInfo(string nameForEnum_, string nameForFile_)
    {
      nameForGUI = nameForEnum_;
      nameForFILE = nameForFile_;
    }
  }

  static class TypesEndianness
  {
    public static string[] GUIenum()
    {
      string[] outList = new string[mainlist.Count()];
      for (int i = 0; i < mainlist.Count(); i++)
      {
        outList[i] = mainlist[i].nameForGUI;
      }
      return outList;
    }

    /// <summary>
    /// Searches the list for an exact, case-sensitive label and returns null when none matches.
    /// </summary>
    public static endiannessInfo infoFromGUI(String GUIname)
    {
      foreach (var item in mainlist)
      {
        if (item.nameForGUI == GUIname)
        {
          return item;
        }
      }
      return null;
    }

    public static endiannessInfo infoFromFILE(string FILEname)
    {
      foreach (var item in mainlist)
      {
        if (item.nameForFILE == FILEname)
        {
          return item;
        }
      }
      return null;
    }



    /// <summary>
    /// Order matters: GUIenum returns this order, and Dataset.correct uses the first entry, Little
    /// endian, as the default.
    /// </summary>
    private static List<endiannessInfo> mainlist = new List<endiannessInfo>
    {
        new endiannessInfo("Little endian", "littleEndian"),
        new endiannessInfo("Big endian", "bigEndian"),
    };










  }


}
