/*
 * Keeps a two-way lookup between byte charset numbers and integer code pages, filled once by the
 * static constructor from a fixed table. CharsetByCodepage and CodepageByCharset each read one of
 * the two dictionaries, and an unknown key throws KeyNotFoundException. The two maps are not exact
 * inverses, because the constructor adds one code page entry directly after the table.
 */
using System.Collections.Generic;

namespace Renlelia.Formats.RTF
{
    public static class CharsetCodepageConverter
    {
        /// <summary>
        /// Code page to charset; several code pages may map to the same charset, so this map can
        /// hold more keys than cs2cp.
        /// </summary>
        static Dictionary<int, byte> cp2cs = new Dictionary<int, byte>();
        static Dictionary<byte, int> cs2cp = new Dictionary<byte, int>();

        /// <summary>
        /// A repeated key overwrites the earlier entry in that dictionary, so the last call for a
        /// given charset or code page wins.
        /// </summary>
        static private void add(byte charset, int codepage)
        {
            cp2cs[codepage] = charset;
            cs2cp[charset] = codepage;
        }

        static CharsetCodepageConverter()
        {
            add(0, 1252);
            add(1, 0);
            add(2, 42);
            add(77, 10000);
            add(78, 10001);
            add(79, 10003);
            add(80, 10008);
            add(81, 10002);
            add(83, 10005);
            add(84, 10004);
            add(85, 10006);
            add(86, 10081);
            add(87, 10021);
            add(88, 10029);
            add(89, 10007);
            add(128, 932);
            add(129, 949);
            add(130, 1361);
            add(134, 936);
            add(136, 950);
            add(161, 1253);
            add(162, 1254);
            add(163, 1258);
            add(177, 1255);
            add(178, 1256);
            add(186, 1257);
            add(204, 1251);
            add(222, 874);
            add(238, 1250);
            add(254, 437);
            add(255, 850);
            // UTF-8, the system code page under Mono, is known as the default charset 1, while
            // charset 1 still maps back to code page 0.
            cp2cs[65001] = 1;
        }

        /// <summary>
        /// For example, both 0 and 65001 give charset 1 here, while CodepageByCharset(1) gives 0.
        /// </summary>
        public static byte CharsetByCodepage(int codepage)
        {
            return cp2cs[codepage];
        }

        public static int CodepageByCharset(byte charset)
        {
            return cs2cp[charset];
        }
    }
}
