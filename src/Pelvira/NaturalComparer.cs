using System;
using System.Collections.Generic;

namespace Pelvira
{
    /// <summary>
    /// Сравнение строк с учётом чисел
    /// </summary>
    public class NaturalComparer : IComparer<String>
    {
        /// <summary>
        /// Digit runs compare as whole runs, so "item2" sorts before "item10".
        /// </summary>
        public Int32 Compare(String s1, String s2)
        {
            return Util.CompareStrDigit(s1, s2);
        }
    }
}
