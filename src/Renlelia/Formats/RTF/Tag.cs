/*
 * Represents one RTF control word: a backslash, a name and an optional signed number. Parse splits
 * the text into the name and the trailing digits, with an optional minus. The parameter is kept
 * both as an Int32 and as its original text, and ToString joins them back so that text comes out
 * unchanged.
 */
using System;

namespace Renlelia.Formats.RTF
{
    public sealed class Tag : Fragment
    {
        private String name;
        /// <summary>
        /// Имя тега без параметра
        /// </summary>
        public String Name
        {
            get { return name; }
            private set { name = value; }
        }

        private Int32 parameter;
        /// <summary>
        /// Параметр
        /// </summary>
        public Int32 Parameter
        {
            get { return parameter; }
            set
            {
                parameter = value;
                // Setting the number replaces the text with its invariant form; for example, -12
                // becomes "-12".
                strprm = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private String strprm;
        /// <summary>
        /// Строковый вид параметра
        /// </summary>
        public String StringParameter
        {
            get { return strprm; }
            set
            {
                // Only digits and '-' pass, in any position. An empty string also passes and gives
                // parameter 0 with empty text, which is how a tag without a number is stored.
                for (Int32 i = value.Length - 1; i >= 0; --i)
                {
                    if(!Char.IsDigit(value[i]) && value[i] != '-')
                        throw new ArgumentException("Value mast be number");
                }
                Int32 prm = 0;
                // The TryParse result is not checked. Text that passes the character check but
                // does not parse, such as "1-2" or "-", leaves parameter 0 while the text is kept
                // as given.
                Int32.TryParse(value, out prm);
                parameter = prm;
                strprm = value;
            }
        }

        private  Tag()
        {
            
        }

        /// <summary>
        /// Получение тэга из строки
        /// </summary>
        /// <param name="s">Строка</param>
        /// <returns>Тэг</returns>
        public static Tag Parse(String s) 
        {
            if (String.IsNullOrEmpty(s))
                throw new ArgumentException("s");
            if (s[0] != '\\')
                throw new FormatException("First symbol mast be \\");
            //Отделяем имя от параметра
            Int32 i = s.Length;

            while (Char.IsDigit(s[i - 1])) --i;
            // A single minus just before the digits belongs to the parameter. For example,
            // "\fi-360" gives the name "fi" and parameter -360, and "\par" gives the name "par"
            // with empty parameter text.
            if (s[i - 1] == '-') --i;
            Tag t = new Tag();
            // i now points at the first parameter character, so the name is the text between the
            // backslash and that point.
            t.Name = s.Substring(1, i - 1);
            s = s.Substring(i, s.Length - i);

            t.StringParameter = s;

            return t;
        }

        /// <summary>
        /// Получить строковое преставление текущего тэга
        /// </summary>
        /// <returns>Строковое преставление текущего тэга</returns>
        public override string ToString()
        {
            return "\\" + Name + strprm;
        }

        public override object Clone()
        {
            // The parameter text is set through StringParameter, so the clone's number is parsed
            // again from that text.
            return new Tag() { name = name, StringParameter = strprm, Parent = Parent };
        }

        public override int GetHashCode()
        {
            // Only the name is hashed, so tags that differ only in their parameter share a hash.
            return name.GetHashCode();
        }
    }
}
