/*
 * Declares an exception type that adds no members of its own, so catch blocks can single it out by
 * type.
 */
using System;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace HMIListGenerator
{
    public class SubNumberDidNotExist : Exception
    {
        public SubNumberDidNotExist() { }
        public SubNumberDidNotExist(String message) : base(message) { }
        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        public SubNumberDidNotExist(String message, Exception inner) : base(message, inner) { }
    }
}
