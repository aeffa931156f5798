using System.Globalization;
using System.Text;

namespace Renlelia.Formats.RTF
{
    /// <summary>
    /// RTF-plain text
    /// </summary>
    public sealed class Plain : Fragment
    {
        private string text;

        /// <summary>
        /// Gets and sets Plain text, as usual
        /// </summary>
        /// <remarks>Spaces and tabs, contained in such text, are preserved.</remarks>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Creates new class copy with independent data storages
        /// </summary>
        /// <returns>Created copy</returns>
        public override object Clone()
        {
            return new Plain(this.text) { Parent = this.Parent };
        }

        /// <summary>Default class constructor</summary>
        public Plain()
        {
            // Starts empty so toString can read text.Length without a null check.
            this.text = "";
        }

        /// <summary>Constructor</summary>
        /// <param name="rtfText">Data to be compiled to RTF</param>
        public Plain(string rtfText)
        {
            // Goes through the Text setter, so a null argument is stored and a later ToString call
            // would fail on text.Length.
            this.Text = rtfText;
        }

        /// <summary>
        /// Compiles all contained data in RTF text
        /// </summary>
        /// <returns>Compiled Renlelia class data in RTF text</returns>
        /// <remarks>Tabs and Spaces replaced by commands.</remarks>
        public override string ToString() { return this.toString(false, false); }

        /// <summary>
        /// Compiles all contained data in RTF text
        /// </summary>
        /// <param name="processWhiteSpaces">Indicates that tabs and spaces should be preserved as is, or replaced by <c>\tab</c> and <c>\par</c></param>
        /// <returns>Compiled Renlelia class data in RTF text</returns>
        public string ToString(bool processWhiteSpaces) { return this.toString(false, processWhiteSpaces); }
        
        private string toString(bool dontProtect, bool processWhiteSpaces)
        {
            StringBuilder sb = new StringBuilder();
            Encoding encoding = null;
            // Set after a control word such as \tab or \par so the next plain character gets a
            // separating space and is not read as part of that word.
            bool space = false;
            for (int i = 0; i < this.text.Length; i++)
            {
                switch (text[i])
                {
                    case '\t':
                        if (!processWhiteSpaces)
                            goto default;
                        sb.Append(@"\tab");
                        space = true;
                        continue;
                    case '\n':
                        if (!processWhiteSpaces)
                            goto default;
                        sb.Append(@"\par");
                        // Treats "\n\r" as one line break, giving a single \par.
                        if (text.Length > i + 1 && text[i + 1] == '\r')
                            i++;
                        space = true;
                        continue;
                    case '\r':
                        if (!processWhiteSpaces)
                            goto default;
                        sb.Append(@"\par");
                        // Treats "\r\n" as one line break, giving a single \par.
                        if (text.Length > i + 1 && text[i + 1] == '\n')
                            i++;
                        space = true;
                        continue;
                    case '{':
                    case '}':
                    case '\\':
                        // Braces and backslash are RTF syntax and get a leading backslash unless
                        // protection is turned off; a pending separating space goes first.
                        if (space)
                        {
                            sb.Append(" ");
                            space = false;
                        }
                        if (!dontProtect)
                            sb.Append('\\');
                        goto default;
                    case '\xa0':
                        // A no-break space becomes an ordinary space, after the separating space
                        // of a control word.
                        if (space)
                            sb.Append(' ');
                        sb.Append(' ');
                        break;
                    default:
                        if (text[i] > 127 || text[i] < ' ')
                        {
                            if (encoding == null)
                                encoding = Encoding;
                            char ch = text[i];
                            ushort val = 0;
                            int r;
                            unsafe
                            {
                                r = encoding.GetBytes(&ch, 1, (byte*)&val, sizeof(ushort));
                            }
                            if (r == 1 && (val > 127 || val < ' '))
                            {
                                sb.Append(@"\'");
                                sb.Append(val.ToString("x2", CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                sb.Append(@"\u");
                                sb.Append(((ushort)text[i]).ToString(CultureInfo.InvariantCulture));
                                sb.Append('?');
                            }
                        }
                        else
                        {
                            if (space)
                            {
                                sb.Append(" ");
                            }
                            sb.Append(text[i]);
                        }
                        break;
                }
                // Reached only through break; the continue paths skip it so their space flag stays
                // set for the next character.
                space = false;
            }
            return sb.ToString();
        }
    }
}
