/*
 * Describes the numeric sizes an entry can use, each with a GUI name, a file name, an integer
 * range, a float flag and a width, and looks them up by either name in a fixed list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TelegramMapper
{
  public class sizesInfo
  {
    public string nameForGUI;
    public string nameForFILE;
    public Int64 minimum;
    public Int64 maximum;
    public bool isFloat;
    /// <summary>
    /// Width in bytes: 2 for the 16-bit sizes, and 4 for the 32-bit sizes and single.
    /// </summary>
    public int size;

    public sizesInfo(string nameForEnum_, string nameForFile_,
      Int64 minimum_, Int64 maximum_,
      bool isFloat_, int size_)
    {
      nameForGUI = nameForEnum_;
      nameForFILE = nameForFile_;
      minimum = minimum_;
      maximum = maximum_;
      isFloat = isFloat_;
      size = size_;
    }
  }

  static class TypesSizes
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

    public static sizesInfo infoFromGUI(string GUIname)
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

    /// <summary>
    /// Returns null for an unknown token, which Dataset.correct then replaces with the first entry,
    /// int16, and a warning.
    /// </summary>
    public static sizesInfo infoFromFILE(string FILEname)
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

    private static List<sizesInfo> mainlist = new List<sizesInfo>
    {
        new sizesInfo("int16", "int16", -32768, 32767, false, 2),
        new sizesInfo("uint16", "uint16", 0, 65535, false, 2),
        new sizesInfo("int32", "int32", -2147483648, 2147483647, false, 4),
        new sizesInfo("uint32", "uint32", 0, 4294967295, false, 4),
        new sizesInfo("single", "single", 0, 0, true, 4),
    };

    /// <summary>
    /// Emptysize is not in the list, so no lookup finds it and GUIenum never offers it. ParseLine
    /// gives it to separator entries.
    /// </summary>
    public static sizesInfo Emptysize = new sizesInfo("-", "-", 0, 0, false, 0);

  }


}
