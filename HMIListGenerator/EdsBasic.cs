using System;
using System.Collections;
namespace HMIListGenerator
{
    /// <summary>
    /// Shared placeholder substitution for EDS generation.
    /// </summary>
    class EdsBasic
    {
        public EdsBasic() { }

        // Substitutes "arg" with its replacement from "ReplaceList" if any replacements are specified in the arg.
        // For example, if arg = "abc%parameter%def" and ReplaceList is a list containing one EdsPlaceHolder with
        // PlaceHolder = "%parameter%" and Replacement = "123", then ReplacePlaceHolder(..) returns
        // "abc123def". A call when arg = "%unknown%" returns %unknown% since there is no replacement string in
        // the list for %unknown%.
        public string ReplacePlaceHolder(string arg, ArrayList ReplaceList)
        {
            // Replacements run in list order, so a replacement that holds a later placeholder is
            // replaced again.
            foreach (EdsPlaceHolder e in ReplaceList)
            {
                arg = arg.Replace(e.PlaceHolder, e.Replacement);
            }
            return arg;
        }
    }
}
