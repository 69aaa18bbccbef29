/*
 * Builds an HTML page as a list of text lines, where each method appends the lines for one piece
 * of markup to the caller's list. A caller starts with mainHeader, adds headings and tables, and
 * ends with mainFooter, so the tags only nest correctly when that order is kept. Tables open with
 * startTable, which writes the header row, then take data rows and close with endTable. The styles
 * set in the page head give every table and cell a black border and give header cells a green
 * background.
 */
using System.Collections.Generic;

namespace TelegramMapper
{
    static class HTMLmake
    {
        /// <summary>
        /// Opens the document and its head, and embeds the page title and table styles. It ends
        /// after the opening body tag, so all later content lands inside the body until mainFooter
        /// closes it.
        /// </summary>
        public static void mainHeader(List<string> list, string title)
        {
            list.Add("<!DOCTYPE html>");
            list.Add("<html lang=\"de\">");
            list.Add("  <head>");
            list.Add("    <meta charset=\"utf-8\">");
            list.Add("    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">");
            list.Add("    <title>"+title+ "</title>");

            list.Add("<style>");
            list.Add("table, td { border: 2px solid black; border-collapse: collapse;}");
            list.Add("th        { border: 2px solid black; border-collapse: collapse; background-color: #4CAF50; color: white;}");
            list.Add("</style>");

            list.Add("  </head>");
            list.Add("  <body>");
        }

        public static void mainFooter(List<string> list)
        {
            list.Add("  </body>");
            list.Add("</html>");
        }

        /// <summary>
        /// Writes one heading line whose tag comes from level, so a level of 2 gives h2 tags around
        /// the text. The text is inserted as given.
        /// </summary>
        public static void header(List<string> list, int level, string text)
        {
            list.Add("<h" + level.ToString() + ">" + text+ "</h"+ level.ToString() + ">");
        }

        /// <summary>
        /// Opens a table and writes one header row with a th cell for each element. The row and
        /// table stay open, so data rows must follow and endTable must close it.
        /// </summary>
        public static void startTable(List<string> list, List<string> elements)
        {
            list.Add("<table>");
            list.Add("  <tr>");
            foreach (string element in elements)
            {
                list.Add("    <th>"+element+"</th>");
            }
            list.Add("  </tr>");
        }

        public static void endTable(List<string> list)
        {
            list.Add("</table>");
        }

        /// <summary>
        /// Writes one data row with a td cell for each element, in list order.
        /// </summary>
        public static void TableLine(List<string> list, List<string> elements)
        {
            list.Add("  <tr>");
            foreach(string element in elements)
            {
                list.Add("    <td>" + element + "</td>");
            }
            list.Add("  </tr>");
        }

        /// <summary>
        /// Writes a row of two cells that span 4 and 2 columns, 6 columns in all. Only elements[0]
        /// and elements[1] are read, so the list needs at least two entries.
        /// </summary>
        public static void Table_4_2Line(List<string> list, List<string> elements)
        {
            list.Add("  <tr>");
            list.Add("    <td colspan=\"4\">" + elements[0] + "</td>");
            list.Add("    <td colspan=\"2\">" + elements[1] + "</td>");
            list.Add("  </tr>");
        }

        /// <summary>
        /// Writes a single cell spanning 6 columns in white text on black, giving a full-width band
        /// across a six-column table.
        /// </summary>
        public static void Table_6_Line_invers(List<string> list, string element)
        {
            list.Add("  <tr style=\"color: #FFF; background: black;\"  >");
            list.Add("    <td colspan=\"6\">" + element + "</td>");
            list.Add("  </tr>");
        }

    }
}
