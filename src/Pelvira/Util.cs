using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pelvira
{
    /// <summary>
    /// Утилитный класс
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// 65 is the code of 'A'; letter indices work in base 26.
        /// </summary>
        const Int32 alphaBase = 65;
        const Int32 alphaSize = 26;

        /// <summary>
        /// Инициализация Invariant с разделителем ','. 
        /// </summary>
        private static NumberFormatInfo InitializeInVInfo()
        {
            // InvariantInfo is read-only, so a clone is changed to use a comma decimal separator.
            NumberFormatInfo NFI = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
            //кастомная настройка
            NFI.NumberDecimalSeparator = ",";
            return NFI;
        }
        /// <summary>
        /// Преобразует строку в double, используя парсинг string parameter, 
        /// если не удалось, вернет 0(ноль).
        /// </summary>
        /// <param name="str">Входная строка</param>
        /// <returns>double</returns>
        public static double ToDoubleEx(String str)
        {
            return ToDoubleEx(str, (double)0);
        }

        /// <summary>
        /// Преобразует строку в double, используя парсинг string parameter, 
        /// если не удалось, вернет curVal.
        /// </summary>
        /// <param name="str">Входная строка</param>
        /// <param name="curVal">Текущее значение объекта</param>
        /// <returns>double</returns>
        public static Double ToDoubleEx(String str, Double curVal)
        {
            Double retVal = curVal;
            if (!Double.TryParse(str, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out retVal))
            {
                if (!Double.TryParse(str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out retVal))
                {
                    if (!Double.TryParse(str, NumberStyles.Float, CultInfo, out retVal))
                    {
                        // A failed TryParse writes 0 into retVal, so curVal has to be restored
                        // here.
                        retVal = curVal;
                    }
                }
            }
            return retVal;
        }

        static NumberFormatInfo CultInfo = InitializeInVInfo();

        /// <summary>
        /// Преобразует строку в double, используя парсинг string parameter, 
        /// если не удалось, вернет curVal.
        /// </summary>
        /// <param name="str">Входная строка</param>
        /// <param name="curVal">Текущее значение объекта</param>
        /// <returns>double</returns>
        public static Double ToDoubleEx(String str, Object curVal)
        {
            // curVal must hold a boxed Double; any other boxed type or null throws at this cast.
            Double curValDouble = (Double)curVal;
            return ToDoubleEx(str, curValDouble);
        }

        /// <summary>
        /// Преобразует строку в double, используя парсинг string parameter, 
        /// если не удалось, вернет curVal.
        /// </summary>
        /// <param name="str">Входная строка</param>
        /// <returns>double</returns>
        public static Boolean ToDoubleEx(String str, out Double curVal)
        {
            Boolean success = Double.TryParse(str, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out curVal);
            if (!success)
            {
                success = Double.TryParse(str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out curVal);
                if (!success)
                {
                    success = Double.TryParse(str, NumberStyles.Float, CultInfo, out curVal);
                }
            }
            return success;
        }
        /// <summary>
        /// Преобразует строку в целое с знаком, используя парсинг string parameter, 
        /// если не удалось, вернет curVal.
        /// </summary>
        /// <param name="str">Входная строка</param>
        /// <param name="curVal">Текущее значение объекта</param>
        /// <returns>int</returns>
        public static Int32 ToInt32Ex(String str, Int32 curVal)
        {
            Int32 retVal = curVal;
            // Integer parsing uses the current culture only, with no fallbacks.
            if (!Int32.TryParse(str, out retVal))
            {
                retVal = curVal;
            }
            return retVal;
        }

        /// <summary>
        /// Преобразует объект в целое с знаком, используя парсинг string parameter, 
        /// если не удалось, вернет curVal.
        /// </summary>
        /// <param name="str">Входная строка</param>
        /// <param name="curVal">Текущее значение объекта</param>
        /// <returns>int</returns>
        public static Int32 ToInt32Ex(String str, Object curVal)
        {
            // curVal must hold a boxed Int32; any other boxed type or null throws at this cast.
            Int32 curValDouble = (Int32)curVal;
            Int32 retVal = curValDouble;
            if (!Int32.TryParse(str, out retVal))
            {
                retVal = curValDouble;
            }
            return retVal;
        }



        /// <summary>
        /// Сравнение строки с цифрами
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static Int32 CompareStrDigit(String s1, String s2)
        {
            //если строки равны и = null то вернём 0
            if (String.IsNullOrEmpty(s1) && String.IsNullOrEmpty(s2))
            {
                return 0;
            }

            //если строка 1 == null и строка 2 != null, то вернём -1
            if (String.IsNullOrEmpty(s1))
            {
                return -1;
            }

            //если строка 2 == null и строка 1 != null, то вернём 1
            if (String.IsNullOrEmpty(s2))
            {
                return 1;
            }

            int i1 = 0, i2 = 0;
            while (i1 < s1.Length && i2 < s2.Length)
            {
                // When both sides have digits at the current positions, the whole runs are
                // compared. A longer run ranks higher, and runs of equal length compare digit by
                // digit, so "a9" < "a10". Runs are compared as text, so no run is too long.
                if (Char.IsDigit(s1[i1]) && Char.IsDigit(s2[i2]))
                {
                    int start1 = i1, start2 = i2;
                    while (i1 < s1.Length && Char.IsDigit(s1[i1])) { i1++; }
                    while (i2 < s2.Length && Char.IsDigit(s2[i2])) { i2++; }
                    int compare = i1 - start1 != i2 - start2 ? (i1 - start1) - (i2 - start2) : String.CompareOrdinal(s1, start1, s2, start2, i1 - start1);
                    if (compare < 0) { return -1; }
                    if (compare > 0) { return 1; }
                }
                else
                {
                    // Other characters compare by character code.
                    if (s1[i1] < s2[i2]) { return -1; }
                    if (s1[i1] > s2[i2]) { return 1; }
                    i1++;
                    i2++;
                }
            }
            // Reached when one string runs out first or every part tied; String.Compare decides,
            // so "ab" precedes "abc".
            return String.Compare(s1, s2);
        }

        public static List<T> ToList<T>(IEnumerable<T> a)
        {
            List<T> ret = new List<T>();
            foreach (T t in a)
            {
                ret.Add(t);
            }
            return ret;
        }

        /// <summary>
        /// Ищет первый или стандартный
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="predicate"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        public static TSource FirstOrDefault<TSource>(IEnumerable<TSource> source, Func<TSource, bool> predicate, TSource def)
        {
            foreach (TSource cur in source)
            {
                if (predicate(cur))
                {
                    return cur;
                }
            }
            return def;
        }

        /// <summary>
        /// Получить числовое значение алфавитного индекса
        /// </summary>
        /// <param name="index">Индекс(например AA)</param>
        /// <returns>Числовой эквивалент индекса</returns>
        public static Int32 ConvertIndex(String index)
        {
            if (null == index)
            {
                throw new ArgumentNullException("index");
            }
            Int32 rez = 0;
            for (int i = 0; i < index.Length; i++)
            {
                rez *= alphaSize;
                if (index[i] - alphaBase < 0 || index[i] - alphaBase >= alphaSize)
                {
                    throw new ArgumentOutOfRangeException("Invalid string char. All chars mast be from " + 'A' + " to " + 'Z' + ".");
                }
                // Every letter but the last counts one-based, which is why "AA" follows "Z"
                // instead of equalling "A".
                rez += (index[i] - alphaBase) + ((((i < index.Length - 1) && (index.Length > 1))) ? 1 : 0);
            }
            return rez;
        }

        /// <summary>
        /// Получить алфавитный эквивалент числового значения
        /// </summary>
        /// <param name="index">Числовое значение</param>
        /// <returns>Алфавитный индекс</returns>
        public static String ConvertIndex(Int32 index)
        {
            String rez = (index == 0) ? ((Char)'A').ToString() : "";
            while (index > 0)
            {
                if (rez.Length >= 1)
                {
                    // After the first letter the remaining value is one-based, so it drops by one
                    // before each higher letter.
                    index -= 1;
                }
                rez = (Char)((index % alphaSize) + alphaBase) + rez;
                index /= alphaSize;
            }
            return rez;
        }
    }
}
