/*
 * Holds one dataset's fields and renders them as an escaped XML dataset block, with a check that
 * reports which fields are missing. The descript array is sized and walked by Languages.Names, so
 * slot i pairs with the language name at position i, and slot 0 is written as descript_00.
 * checkCompleteness reports null fields. asString needs every field it writes to be non-null,
 * because makeHTML calls Replace on its argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HMIListGenerator
{
    public class DatabaseElement
    {
        public string index;
        public string name;
        public string layout;
        public string comment;
        public string format_00;
        public string unit_00;
        public string[] descript;
        public string status;

        /// <summary>
        /// Copies the first Languages.Names.Length strings into a new array, so later changes to
        /// descript_ do not affect this element, and any extra entries are ignored.
        /// </summary>
        public DatabaseElement(string index_, string name_, string layout_, string comment_, string format_00_, string unit_00_, string[] descript_)
        {
            // descript_ must have at least Languages.Names.Length entries.
            descript = new string[Languages.Names.Length];
            index=index_;
            name = name_;
            layout=layout_;
            comment=comment_;
            format_00=format_00_;
            unit_00=unit_00_;
            for (int i = 0; i < Languages.Names.Length; i++)
            {
                descript[i] = descript_[i];
            }
        }

        /// <summary>
        /// only flags format errors
        /// </summary>
        /// <returns></returns>
        public string checkCompleteness()
        {
            string result = "";
            // A missing index returns at once. Every other missing field adds a comma-terminated
            // message, and an empty result means complete.
            if (index == null)
            {
                result = "<index> field missing";
                return result;
            }
            if (name == null)
            {
                result += "<name> field missing,";
            }
            if (layout == null)
            {
                result += "<layout> field missing,";
            }
            if (comment == null)
            {
                result += "<comment> field missing,";
            }
            if (format_00 == null)
            {
                result += "<format_00> field missing,";
            }
            if (unit_00 == null)
            {
                result += "<unit_00> field missing,";
            }

            for (int i = 0; i < Languages.Names.Length; i++)
            {
                if (descript[i] == null)
                {
                    // Tag names are built from the language list: descript_ plus the name at
                    // position i.
                    result = result + "<descript_"+Languages.Names[i]+"> field missing,";
                }
            }

            return result;
        }

        /// <summary>
        /// Ampersand is replaced first so the later entities are not escaped twice.
        /// </summary>
        public string makeHTML(string inp)
        {
            // e.g. "a<b&c" becomes "a&lt;b&amp;c"; replacing & afterwards would turn &lt; into
            // &amp;lt;.
            inp = inp.Replace("&", "&amp;");
            inp = inp.Replace("<", "&lt;");
            inp = inp.Replace(">", "&gt;");
            return inp;
        }
        /// <summary>
        /// Works on escaped text: WBR marks are dropped and BR becomes a space.
        /// </summary>
        public string RemoveObtanixBreaks(string inp)
        {
            inp = inp.Replace("&lt;WBR1&gt;", "");
            inp = inp.Replace("&lt;WBR&gt;", "");
            inp = inp.Replace("&lt;BR&gt;", " ");
            return inp;
        }

        /// <summary>
        /// Builds one XML dataset; a null list writes all languages, otherwise only listed ones,
        /// and descript_00 is always written.
        /// </summary>
        public string asString(List<string> wishedLanguages)
        {
            // Lines end in CRLF and are indented two spaces per level; descript_00 sits before
            // format_00 and unit_00 inside the text element.
            string result =
                "  <dataset>\r\n" +
                "    <index>" + makeHTML(index) + "</index>\r\n" +
                "    <name>" + makeHTML(name) + "</name>\r\n" +
                "    <layout>" + makeHTML(layout) + "</layout>\r\n" +
                "    <text>\r\n" +
                "      <descript_00>" + makeHTML(descript[0]) + "</descript_00>\r\n" + 
                "      <format_00>" + makeHTML(format_00) + "</format_00>\r\n" +
                "      <unit_00>" + makeHTML(unit_00) + "</unit_00>\r\n";
            if (wishedLanguages == null)
            {
                // Starting at 1 keeps slot 0 from being written a second time.
                for (int i = 1; i < Languages.Names.Length; i++)
                {
                    result = result + "      <descript_" + Languages.Names[i] + ">" + makeHTML(descript[i]) + "</descript_" + Languages.Names[i] + ">\r\n";
                }
            }
            else
            {
                for (int i = 1; i < Languages.Names.Length; i++)
                {
                    string lang = Languages.Names[i];
                    // Language names are matched case-sensitively against Languages.Names.
                    if (wishedLanguages.Contains(lang))
                        result = result + "      <descript_" + Languages.Names[i] + ">" + makeHTML(descript[i]) + "</descript_" + Languages.Names[i] + ">\r\n";
                }
            }

            // comment is written after the text element closes.
            result = result +
                "    </text>\r\n" +
                "    <comment>" + makeHTML(comment) + "</comment>\r\n" +
                "  </dataset>\r\n";
            return result;
        }




    }
}
