/*
 * Fixed table of language codes whose array positions serve as numeric indices; IndexOf returns
 * the position of an exact, case-sensitive match, or -1.
 */
using System;

namespace HMIListGenerator
{
    public static class Languages
    {
        public static string[] Names = { "00", "DE", "US", "JP", "PT", "CN", "RU", "TR", "ES", "KR", "FR", "NL", "IT", "SE", "PL", "SK", "FI", "S1", "S2" };
        public static int IndexOf(string name)
        {
            for (int i = 0; i < Names.Length; i++)
            {
                if (Names[i].Equals(name))
                { return i;}
            }
            return -1;
        }
    }
}
