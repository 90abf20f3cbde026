/*
 * Compares objects by their string form in natural order through StrCmpLogicalW, so digit runs
 * compare as numbers: file2 sorts before file10.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NLog;

namespace DravoLio.Utilities.Helpers
{
    public class SortHelper : System.Collections.IComparer
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        static extern int StrCmpLogicalW(String param1, String param2);

        #region Implementation of IComparer

        /// <summary>
        /// A null sorts before any value, and two nulls are equal. Otherwise the sign from
        /// StrCmpLogicalW on the two ToString texts is the result.
        /// </summary>
        public int Compare(object name1, object name2)
        {
            if (name1 == null && name2 == null)
                return 0;
            if (name1 == null)
                return -1;
            if (name2 == null)
                return 1;
            return StrCmpLogicalW(name1.ToString(), name2.ToString());
        }

        #endregion
    }
}
