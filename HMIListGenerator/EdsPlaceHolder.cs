/*
 * Turns a "name=value" argument into a placeholder token wrapped in angle brackets plus its
 * replacement text, and declares two exception types, one for malformed arguments.
 */
using System;

namespace HMIListGenerator
{
    public class EdsPlaceHolderException : Exception
    {
        public EdsPlaceHolderException(string message)
            : base(message)
        {
        }

    }

    class EdsPlaceHolder
    {
        public string PlaceHolder;
        public string Replacement;

        public EdsPlaceHolder(string arg)
        {
            // Exactly one '=' is required, so "a=b=c" or "a" throws; "Temp=25" gives "<Temp>" and
            // "25".
            string[] components = arg.Split('=');
            if (components.Length != 2)
            {
                throw new EdsPlaceHolderException("Element " + arg + " is wrong");
            }
            PlaceHolder = '<' + components[0] + '>';
            Replacement = components[1];
        }
    }

    public class EdsFileCreatorException : Exception
    {
        public EdsFileCreatorException(string message)
            : base(message)
        {
        }

    }
}
