/*
 * Defines the five entry kinds, each with the GUI label that Dataset switches on and the short
 * token that starts its line in a layout file, together with lookups between the two names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TelegramMapper
{
  public class typesInfo
  {
    public string nameForGUI;
    public string nameForFILE;

    public typesInfo(string nameForEnum_, string nameForFile_)
    {
      nameForGUI = nameForEnum_;
      nameForFILE = nameForFile_;
    }


    }

  /// <summary>
  /// The constants are the GUI labels. Dataset compares nameForGUI against them, so changing one
  /// also changes what the GUI lists.
  /// </summary>
  static public class TypesEnum
  {
    public const string CONSTANT = "Constant";
    public const string ANALOGMAN = "AM Value";
    public const string LOGICSMAN = "LM Values";
    public const string INDEX = "Index";
    public const string SEPARATOR = "Separator line";

    public static string[] GUIenum()
    {
      string[] outList = new string[mainlist.Count()];
      for (int i = 0; i < mainlist.Count(); i++)
      {
        outList[i] = mainlist[i].nameForGUI;
      }
      return outList;
    }

    public static typesInfo infoFromGUI(string GUIname)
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

    public static typesInfo infoFromFILE(string FILEname)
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

    private static List<typesInfo> mainlist = new List<typesInfo>
    {
        new typesInfo(CONSTANT, "C"),
        new typesInfo(ANALOGMAN, "A"),
        new typesInfo(LOGICSMAN, "L"),
        new typesInfo(INDEX, "I"),
        new typesInfo(SEPARATOR, "#SEPARATOR"),
    };

  }

}
