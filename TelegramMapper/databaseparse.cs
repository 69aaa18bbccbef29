/*
 * Reads a text file with one tag per line into a dictionary keyed by numeric index, then answers
 * exact lookups and prefix searches on it. The constructor keeps the most recent index, name,
 * unit, format and 00 description it has read, and stores one record each time a <descript_US>
 * line arrives, so that tag must come last in each entry. Dataset uses findDescript to label index
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace TelegramMapper
{
  /// <summary>
  /// A search hit: the dictionary key plus the same four-element array the dictionary holds.
  /// </summary>
  public class IndexAndText
  {
    public string index;
    public string[] text;
  }

  public class Database
  {
    /// <summary>
    /// Maps an index string to { descript_US, descript_00, format_00, unit_00 }. Only keys that
    /// parse as Int32 are stored.
    /// </summary>
    Dictionary<string, string[]> NumericIndices = null;

    public Database(string filename)
    {
      NumericIndices = new Dictionary<string, string[]>();

      string index = "";
      string name = "";
      string unit_00 = "";
      string format_00 = "";
      string descript_00 = "";

      using (var databasefile = new StreamReader(File.OpenRead(filename)))
      while (!databasefile.EndOfStream)
      {
        // A tag and its closing tag must share one trimmed line, and the value is the text between
        // them. Values are not reset between entries, so an entry that lacks a tag takes that
        // value from the entry before it.
        string line = databasefile.ReadLine().Trim();

        if (line.StartsWith("<index>"))
        {
          index = line.Substring("<index>".Length);

          int iend = index.Length;
          // Drops the last 8 characters, which is the length of </index>, so "<index>1234</index>"
          // gives "1234". Each tag below cuts the length of its own closing tag in the same way.
          index = index.Remove(iend - 8);
        }

        if (line.StartsWith("<name>"))
        {
          name = line.Substring("<name>".Length);

          int iend = name.Length;
          name = name.Remove(iend - 7);
        }

        if (line.StartsWith("<unit_00>"))
        {
          unit_00 = line.Substring("<unit_00>".Length);

          int iend = unit_00.Length;
          unit_00 = unit_00.Remove(iend - 10);
        }

        if (line.StartsWith("<format_00>"))
        {
          format_00 = line.Substring("<format_00>".Length);

          int iend = format_00.Length;
          format_00 = format_00.Remove(iend - 12);
        }


        if (line.StartsWith("<descript_00>"))
        {
          descript_00 = line.Substring("<descript_00>".Length);

          int iend = descript_00.Length;
          descript_00 = descript_00.Remove(iend - 14);
        }

        if (line.StartsWith("<descript_US>"))
        {
          string descript_US = line.Substring("<descript_US>".Length);

          int iend = descript_US.Length;
          descript_US = descript_US.Remove(iend - 14);

          int testnummer = 0;
          // Non-numeric indices are skipped. A numeric index that appears twice makes
          // Dictionary.Add throw.
          if (Int32.TryParse(index, out testnummer) == true)
          {
            NumericIndices.Add(index, new string[] { descript_US, descript_00, format_00, unit_00 });
          }
        }


      }
    }


    public string[] findDescript(string index)
    {
      string[] result = new string[] { "", "", "", "" };
      if (NumericIndices.TryGetValue(index, out result) == true)
      {
        return result;
      }
      // On a miss, callers that print elements 1 to 3 show "NOTFOUND []".
      return new string[] { "NOTFOUND", "NOTFOUND", "", "" };
    }

    public List<IndexAndText> find_per_Descript_00_start(string stringstart)
    {
      List<IndexAndText> result = new List<IndexAndText>();
      string searchString = stringstart.ToLower();
      // Matches the start of descript_00, ignoring case. A search string shorter than two
      // characters returns an empty list.
      if (stringstart.Length > 1)
      {
        foreach (var entry in NumericIndices)
        {
          string searched_from_00 = entry.Value[1].ToLower();

          if (searched_from_00.StartsWith(searchString))
          {
            result.Add(new IndexAndText
              {
                index = entry.Key,
                text = entry.Value
              });
          }
        }
      }
      return result;
    }




  }
}
