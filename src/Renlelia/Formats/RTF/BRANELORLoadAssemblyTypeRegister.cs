/*
 * Parses RTF text into a tree. A Node is a brace group whose ordered children are Tag control
 * words, Plain text runs and nested Nodes, each linked back to its group through Parent.
 * Node.parse reads the string once, buffering characters and flushing each finished fragment. It
 * recurses at every '{' and uses the nested group's sourceLength to skip past it. Tag lookups
 * climb the tree, so a fragment sees the control words written before it in its own group and in
 * each enclosing group. PlainTextFragments turns a group into readable text, while InsertFragment,
 * RemoveFragment, RemoveAllTags and Append edit the child list and clear the cached arrays.
 */
namespace Renlelia.Formats.RTF
{
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Base for every piece of the tree; its only state is the owning group, which the parser and
    /// Node's editing methods set.
    /// </summary>
    public abstract class Fragment : ICloneable
    {
        private Node parent;

        public abstract object Clone();

        /// <summary>
        /// A fragment with no group falls back to Encoding.Default.
        /// </summary>
        protected virtual System.Text.Encoding Encoding
        {
            get
            {
                if (parent != null)
                {
                    return parent.Encoding;
                }
                else
                {
                    return System.Text.Encoding.Default;
                }
            }
        }

        public Node Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        protected Fragment()
        {

        }

        /// <summary>
        /// Returns the nearest Tag named tagName at this fragment's position. It first looks for
        /// the closest one at or before this fragment in its group; if there is none, it asks the
        /// group itself one level up. The result is null at the root. Only direct siblings are
        /// checked, not tags inside earlier nested groups.
        /// </summary>
        public Tag GetActualTag(string tagName)
        {
            if (Parent != null)
            {
                var frags = Parent.Fragments;

                if (frags != null)
                {
                    // Finds this fragment's own position. If the fragment is not in the list, i
                    // ends at -1 and the backward scan is skipped. The scan starts at that
                    // position, so a Tag asking for its own name returns itself.
                    int i = frags.Length - 1;
                    for (; i >= 0; i--)
                    {
                        if (frags[i] == this)
                        {
                            break;
                        }
                    }
                    for (; i >= 0; i--)
                    {
                        if (frags[i] is Tag && (frags[i] as Tag).Name == tagName)
                        {
                            return frags[i] as Tag;
                        }
                    }
                }

                return Parent.GetActualTag(tagName);
            }

            return null;
        }

        /// <summary>
        /// Lists the control words in effect at this fragment, one per name. It starts from the
        /// enclosing group's set and then adds each Tag that comes before this fragment in the
        /// group, where a later Tag replaces an earlier one of the same name. The root gives null,
        /// which a child treats as an empty set.
        /// </summary>
        public virtual Tag[] GetActualTags()
        {
            if (Parent != null)
            {
                var frags = Parent.Fragments;
                var list = new List<Tag>(Parent.GetActualTags() ?? new Tag[0]);

                if (frags != null)
                {
                    for (int i = 0; i < frags.Length; i++)
                    {
                        if (frags[i] == this)
                        {
                            break;
                        }

                        if (frags[i] is Tag)
                        {
                            list.RemoveAll(x => x.Name == (frags[i] as Tag).Name);
                            list.Add(frags[i] as Tag);
                        }
                    }
                }

                return list.ToArray();
            }

            return null;
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// A brace group. Its child list is changed only by the parser and the methods below, and reads
    /// go through the cached array snapshots.
    /// </summary>
    public sealed class Node : Fragment
    {
        /// <summary>
        /// Kind of fragment the parser is collecting in its buffer; None means it is between
        /// fragments.
        /// </summary>
        enum _FragType
        {
            None,
            Plain,
            Space,
            Tag
        }

        /// <summary>
        /// Number of source characters the group took, both braces included; the enclosing parse
        /// adds it to its index to skip the group.
        /// </summary>
        private int sourceLength;

        private List<Fragment> fragments;
        /// <summary>
        /// Array copy of fragments, built on the first read of Fragments. Each edit of the list
        /// sets it to null, so the next read copies the list again.
        /// </summary>
        private Fragment[] cachedFragments;
        /// <summary>
        /// Result of the last PlainTextFragments build; it is reused only while cachedFragments is
        /// also non-null.
        /// </summary>
        private Plain[] cachedPlainFragments;
        // Code page in force while this group is parsed; a nested group starts with it.
        private System.Text.Encoding encoding;

        /// <summary>
        /// Uses the ansicpg tag found by GetActualTag, which searches from this group's place in
        /// its parent upward and not inside the group itself. If none is found, the lookup repeats
        /// on the parent and ends at Encoding.Default.
        /// </summary>
        protected override System.Text.Encoding Encoding
        {
            get
            {
                var tag = GetActualTag("ansicpg");
                if (tag == null)
                {
                    if (Parent != null)
                    {
                        return Parent.Encoding;
                    }
                    else
                    {
                        return System.Text.Encoding.Default;
                    }
                }
                else
                {
                    return System.Text.Encoding.GetEncoding(tag.Parameter);
                }
            }
        }

        public Fragment[] Fragments
        {
            get
            {
                // Both the list and the snapshot are created on demand, so Fragments never returns
                // null.
                return cachedFragments ?? (cachedFragments = (fragments ?? (fragments = new List<Fragment>())).ToArray());
            }
        }

        /// <summary>
        /// Builds the readable text of this group as Plain fragments, descends into nested groups,
        /// and caches the resulting array.
        /// </summary>
        public Plain[] PlainTextFragments
        {
            get
            {
                if (cachedFragments != null && cachedPlainFragments != null)
                {
                    return cachedPlainFragments;
                }

                if (fragments.Count > 0)
                {
                    // A group whose first child is a Tag named "*" gives no text at all.
                    if (!(fragments[0] is Tag) || (fragments[0] as Tag).Name != "*")
                    {
                        var list = new List<Plain>();
                        var dict = new Dictionary<string, Tag>();
                        var pending = new Dictionary<string, Tag>();
                        bool ignoreSpace = false;
                        int end = fragments.Count;
                        // Trailing tag delimiters are not text. A final single space after a Tag
                        // is dropped first, then a final par tag, so a group that ends in a par
                        // tag followed by a space gets no line break at its end.
                        if (fragments.Count > 1 && fragments[end - 1] is Plain && fragments[end - 2] is Tag &&
                            (fragments[end - 1] as Plain).Text == " ")
                        {
                            end--;
                        }
                        if (fragments[end - 1] is Tag && (fragments[end - 1] as Tag).Name == "par")
                        {
                            end--;
                        }
                        for (int i = 0; i < end; i++)
                        {
                            if (fragments[i] is Plain)
                            {
                                // ignoreSpace drops only the one space that directly follows a
                                // Tag, since that space just ends the control word. Spaces
                                // anywhere else are kept.
                                if (!ignoreSpace || (fragments[i] as Plain).Text != " ")
                                {
                                    // While any entry is pending, text is suppressed, both here
                                    // and for nested groups.
                                    if (pending.Count == 0)
                                        list.Add(fragments[i] as Plain);
                                }

                                ignoreSpace = false;
                            }
                            else if (fragments[i] is Node)
                            {
                                if (pending.Count == 0)
                                    list.AddRange((fragments[i] as Node).PlainTextFragments);

                                ignoreSpace = false;
                            }
                            else if (fragments[i] is Tag)
                            {
                                ignoreSpace = true;
                                var t = fragments[i] as Tag;
                                switch (t.Name)
                                {
                                    // A par tag adds a line break even while other text is
                                    // suppressed.
                                    case "par":
                                        {
                                            var pl = new Plain(Environment.NewLine);
                                            pl.Parent = t.Parent;
                                            list.Add(pl);
                                        }
                                        break;
                                    // The first of these tags seen mutes all later text in this
                                    // group. They are never taken out of pending, so the muting
                                    // lasts until the group ends.
                                    case "colortbl":
                                    case "fonttbl":
                                    case "stylesheet":
                                    case "pict":
                                    case "info":
                                        if (!dict.ContainsKey(t.Name))
                                        {
                                            pending.Add(t.Name, t);
                                            dict.Add(t.Name, t);
                                        }
                                        break;
                                    // A v tag first ends any earlier v. Only a v with an empty
                                    // StringParameter starts muting again, so a v with a parameter
                                    // simply ends the muting.
                                    case "v":
                                        if (dict.ContainsKey(t.Name))
                                        {
                                            pending.Remove(t.Name);
                                            dict.Remove(t.Name);
                                        }
                                        if (t.StringParameter == "")
                                        {
                                            pending.Add(t.Name, t);
                                            dict.Add(t.Name, t);
                                        }
                                        break;
                                    // Other tags are only recorded by name, the newest replacing
                                    // the older, and do not change the output.
                                    default:
                                        if (dict.ContainsKey(t.Name))
                                        {
                                            dict.Remove(t.Name);
                                        }
                                        dict.Add(t.Name, t);
                                        break;
                                }
                            }
                        }

                        return cachedPlainFragments = list.ToArray();
                    }
                }

                // The empty result is cached too, so a group with no text is not scanned again.
                return cachedPlainFragments = new Plain[0];
            }
        }

        public string PlainText
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                var pl = PlainTextFragments;
                for (int i = 0; i < pl.Length; i++)
                    sb.Append(pl[i].Text);
                return sb.ToString();
            }
        }

        public Node() : base()
        {
            this.fragments = new List<Fragment>();
        }

        /// <summary>
        /// Every overload calls parse with no parent. Unless given, index is 0, exceptSafe is false
        /// so errors throw, and validate is true.
        /// </summary>
        public static Node Parse(string rtfText)
        {
            return parse(rtfText, 0, null, false, true);
        }

        public static Node Parse(string s, int index)
        {
            return parse(s, index, null, false, true);
        }

        public static Node Parse(string rtfText, bool exceptSafe)
        {
            return parse(rtfText, 0, null, exceptSafe, true);
        }

        public static Node Parse(string rtfText, int index, bool exceptSafe)
        {
            return parse(rtfText, index, null, exceptSafe, true);
        }

        public static Node Parse(string rtfText, int index, bool exceptSafe, bool validate)
        {
            return parse(rtfText, index, null, exceptSafe, validate);
        }

        /// <summary>
        /// Reads one group starting at the '{' at index and returns it with sourceLength set.
        /// parent is used only for linking and for the starting code page. exceptSafe turns most
        /// errors into a null result.
        /// </summary>
        private static Node parse(string s, int index, Node parent, bool exceptSafe, bool validate)
        {
            if (exceptSafe)
            {
                // With exceptSafe, a null string or an index at or past the end gives null instead
                // of an exception.
                if (s == null || s.Length <= index)
                {
                    return null;
                }
            }

            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            // The group must start exactly at index; no leading characters are skipped.
            if (s[index] != '{')
            {
                if (exceptSafe)
                {
                    return null;
                }
                else
                {
                    throw new FormatException("Invalid character");
                }
            }

            var frags = new List<Fragment>();
            int initIndex = index;
            index++;

            var node = new Node();
            node.Parent = parent;

            var sb = new StringBuilder();

            _FragType type = _FragType.None;

            // Local code page used to decode \'hh escapes, the parent's in a nested group. It is
            // updated as soon as an "ansicpg" tag is read.
            Encoding enc = parent != null ? parent.encoding : System.Text.Encoding.Default;

            // Flushes the buffered characters as one fragment of the current type, then resets the
            // buffer and sets the type to None. It returns false only when validation rejects the
            // fragment, and parse then returns null even without exceptSafe.
            Func<bool> cb = null;
            cb = () =>
            {
                // Under validate, flushing anything other than a Tag fails, so text placed before
                // the rtf tag rejects the group.
                if (validate && type != _FragType.Tag)
                {
                    return false;
                }

                if (sb.Length > 0)
                {
                    switch (type)
                    {
                        case _FragType.Tag:
                            {
                                var t = Tag.Parse(sb.ToString());
                                frags.Add(t);
                                t.Parent = node;

                                if (t.Name == "ansicpg")
                                {
                                    enc = System.Text.Encoding.GetEncoding(t.Parameter);
                                }
                                else if (t.Name == "rtf" && validate)
                                {
                                    // Under validate, an rtf tag must be the first fragment of the
                                    // group. Once it is, validate is switched off and the rest of
                                    // the group is not checked.
                                    if (frags.Count != 1)
                                    {
                                        if (exceptSafe)
                                            return false;
                                        else
                                            throw new FormatException("Invalid first root tag");
                                    }
                                    else
                                    {
                                        validate = false;
                                    }
                                }
                            }
                            break;
                        case _FragType.Plain:
                        case _FragType.Space:
                            {
                                var p = new Plain(sb.ToString());
                                p.Parent = node;
                                frags.Add(p);
                            }
                            break;
                    }

                    sb.Length = 0;
                }

                type = _FragType.None;
                return true;
            };

            // flag ends the loop at the closing brace. The loop's index++ still runs, so index
            // ends one past the '}'.
            bool flag = true;
            int ignoreLength = 0;

            for (; flag; index++)
            {
                // Running out of characters before the closing '}' throws, or gives null with
                // exceptSafe.
                if (s.Length <= index)
                {
                    if (exceptSafe)
                    {
                        return null;
                    }
                    else
                    {
                        throw new ArgumentException("Неожиданный конец строки");
                    }
                }

                char c = s[index];

                // Line breaks are not content: runs of CR and LF are skipped. Inside a tag they
                // act as a delimiting space; index is stepped back so the character after the
                // break is read again. A break at the end gives '\0', and the next round ends
                // the string.
                if (c == '\n' || c == '\r')
                {
                    do
                    {
                        c = ++index < s.Length ? s[index] : '\0';
                    } while (c == '\n' || c == '\r');

                    if (type == _FragType.Tag)
                    {
                        c = ' ';
                        index--;
                    }
                }

                switch (c)
                {
                    case '{':
                        if (type != _FragType.None)
                        {
                            if (!cb())
                            {
                                return null;
                            }
                        }
                        node.encoding = enc;
                        // Nested groups are parsed with exceptSafe and validate both off, so their
                        // errors throw whatever this call was given.
                        var newNode = parse(s, index, node, false, false);
                        frags.Add(newNode);
                        // Example: a nested "{ab}" at index 10 has sourceLength 4. index becomes
                        // 13, the '}', and continue's index++ then moves it to 14, the first
                        // character after the group.
                        index += newNode.sourceLength - 1;
                        continue;
                    case '}':
                        flag = false;
                        continue;
                    // '|' gets no special handling and is read below as ordinary text.
                    case '|':
                        break;
                    case '\\':
                        {
                            // An escaped brace or backslash becomes a literal character and enters
                            // the buffer below like any other text.
                            var next = s[index + 1];
                            switch (next)
                            {
                                case '{':
                                case '}':
                                case '\\':
                                    c = next;
                                    index++;
                                    break;
                                case '\'':
                                    {
                                        // The two hex digits form one byte, which is decoded with
                                        // the current code page. index += 3 together with the
                                        // loop's ++ skips all four characters of the escape.
                                        var byt = s[index + 2] + "" + s[index + 3];
                                        c = enc.GetChars(new byte[] { byte.Parse(byt, NumberStyles.HexNumber) })[0];
                                        index += 3;
                                    }
                                    break;
                                default:
                                    {
                                        // Any other character after a backslash starts a control
                                        // word. The previous fragment is flushed, only the
                                        // backslash is buffered, and continue leaves the letters
                                        // that follow to later rounds.
                                        if (type != _FragType.None)
                                        {
                                            if (!cb())
                                            {
                                                return null;
                                            }
                                        }
                                        type = _FragType.Tag;
                                        sb.Append('\\');
                                        continue;
                                    }
                            }
                        }
                        break;
                }

                if (type == _FragType.Tag && sb.Length > 0)
                {
                    // A control word ends when its numeric parameter ends (a digit followed by a
                    // non-digit), at any character that is not a letter, a digit or one of * - _ :
                    // ~, or at any non-ASCII character. Example: in "\fs24x", the 'x' after '4'
                    // ends the word "\fs24", and 'x' then starts plain text.
                    if ((char.IsDigit(sb[sb.Length - 1]) && !char.IsDigit(c)) ||
                       (!char.IsLetterOrDigit(c) && c != '*' && c != '-' && c != '_' && c != ':' && c != '~' || c > '\u007F'))
                    {
                        if (!cb())
                        {
                            return null;
                        }
                        else
                        {
                            type = _FragType.None;
                        }
                    }

                    // A whitespace delimiter becomes its own single-space Plain fragment instead
                    // of being buffered, and the loop moves on.
                    if (char.IsWhiteSpace(s[index]))
                    {
                        type = _FragType.None;
                        var pl = new Plain(" ");
                        pl.Parent = node;
                        frags.Add(pl);
                        continue;
                    }
                }

                if (type == _FragType.None)
                {
                    type = _FragType.Plain;
                }

                // Spaces and other text go into separate fragments: each switch between a run of
                // spaces and a run of other characters flushes the buffer. Example: "ab  c"
                // becomes "ab", "  " and "c".
                if (type == _FragType.Plain && c == ' ')
                {
                    if (sb.Length != 0 && !cb())
                    {
                        return null;
                    }
                    type = _FragType.Space;
                }
                else if (type == _FragType.Space && c != ' ')
                {
                    if (sb.Length != 0 && !cb())
                    {
                        return null;
                    }
                    type = _FragType.Plain;
                }

                if (ignoreLength != 1)
                {
                    sb.Append(c);
                }

                if (ignoreLength > 0)
                {
                    ignoreLength--;
                }

                if (type == _FragType.Tag)
                {
                    switch (c)
                    {
                        // These characters are added to the word and end it at once, so "\*" is a
                        // complete tag on its own.
                        case '*':
                        case '_':
                        case ':':
                        case '~':
                            if (!cb())
                            {
                                return null;
                            }
                            else
                            {
                                type = _FragType.None;
                            }
                            break;
                    }
                }
            }

            // Flushes whatever was still buffered when the '}' arrived.
            if (type != _FragType.None)
            {
                if (!cb())
                {
                    return null;
                }
            }

            node.fragments = frags;
            // Counts from the '{' through the '}', since index already stands one past the brace.
            node.sourceLength = index - initIndex;
            return node;
        }

        /// <summary>
        /// Inserts frag at index, where an index past the end means append, and makes this group
        /// its parent. PlainTextFragments reuses its cache only while the cleared snapshot exists.
        /// </summary>
        public void InsertFragment(int index, Fragment frag)
        {
            if (index > fragments.Count)
            {
                index = fragments.Count;
            }
            fragments.Insert(index, frag);
            frag.Parent = this;
            cachedFragments = null;
        }

        public void RemoveFragment(int index)
        {
            // An index at or past the end is ignored.
            if (index >= fragments.Count)
            {
                return;
            }

            if (fragments[index] is Plain)
            {
                cachedPlainFragments = null;
            }
            fragments[index].Parent = null;
            fragments.RemoveAt(index);
            cachedFragments = null;
        }

        public void RemoveFragment(Fragment frag)
        {
            if (frag == null)
            {
                throw new ArgumentNullException("frag");
            }

            // frag's Parent is cleared only if it was a child, but both caches are cleared either
            // way.
            if (fragments.Remove(frag))
            {
                frag.Parent = null;
            }
            cachedFragments = null;
            cachedPlainFragments = null;
        }

        /// <summary>
        /// Removes every Tag named name from this group and its nested groups, each together with
        /// the single-space Plain that follows it.
        /// </summary>
        public void RemoveAllTags(string name)
        {
            bool lastPar = name == "par";
            for (int i = 0; i < fragments.Count; )
            {
                if (fragments[i] is Tag && (fragments[i] as Tag).Name == name)
                {
                    fragments.RemoveAt(i);
                    if (i < fragments.Count && fragments[i] is Plain && (fragments[i] as Plain).Text == " ")
                    {
                        fragments.RemoveAt(i);
                    }
                    cachedPlainFragments = null;
                    cachedFragments = null;
                }
                else
                {
                    if (fragments[i] is Node)
                    {
                        (fragments[i] as Node).RemoveAllTags(name);
                        // The plain text of this group holds that of the nested one.
                        cachedPlainFragments = null;
                    }
                    i++;
                }

                // For "par", the scan stops when only the last fragment is left unexamined, so a
                // final par in each group stays. Example: [par, " ", "x", par] becomes ["x", par].
                if (lastPar && i + 1 == fragments.Count)
                {
                    return;
                }
            }
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var f in Fragments)
            {
                sb.Append(f.ToString());
            }

            // Child text is written between braces, so a group prints back as a group.
            return "{" + sb + "}";
        }

        /// <summary>
        /// Deep copy: each child is cloned and re-parented to the copy. The copy has no Parent, and
        /// its sourceLength and code page are not copied.
        /// </summary>
        public override object Clone()
        {
            var res = new Node();
            res.fragments = new List<Fragment>(fragments.Count);

            for (int i = 0; i < fragments.Count; i++)
            {
                var f = fragments[i].Clone() as Fragment;
                f.Parent = res;
                res.fragments.Add(f);
            }

            return res;
        }

        /// <summary>
        /// Merges node's fragments into this group as clones and skips control words that would
        /// only repeat state already set. tags holds, for each tag name except par, the last
        /// StringParameter seen: first over this group's own fragments, then updated by each tag
        /// that is appended.
        /// </summary>
        public void Append(Node node)
        {
            // Any exception is swallowed, and an empty group is one such case. Because fragments
            // is replaced only at the end, a failure leaves this group unchanged.
            try
            {
                var tags = new Dictionary<string, string>();

                var list = new List<Fragment>();

                for (int i = 0; i < fragments.Count; i++)
                {
                    list.Add(fragments[i].Clone() as Fragment);
                    list[list.Count - 1].Parent = this;
                    if (fragments[i] is Tag && (fragments[i] as Tag).Name != "par")
                    {
                        var tag = fragments[i] as Tag;
                        tags[tag.Name] = tag.StringParameter;
                    }
                }

                // The old end loses a trailing delimiter space after a Tag, then a trailing par,
                // so the appended content continues the last paragraph instead of starting a new
                // one.
                if (list[list.Count - 1] is Plain && (list[list.Count - 1] as Plain).Text == " " && list[list.Count - 2] is Tag)
                {
                    list.RemoveAt(list.Count - 1);
                }
                if (list[list.Count - 1] is Tag && (list[list.Count - 1] as Tag).Name == "par")
                {
                    list.RemoveAt(list.Count - 1);
                }

                for (int i = 0; i < node.fragments.Count; i++)
                {
                    var v = node.fragments[i];
                    if (v is Tag && (v as Tag).Name != "par")
                    {
                        // A tag whose name and StringParameter match the current state adds
                        // nothing. It is skipped together with the space after it, so if this
                        // group ends with \b and node starts with \b plus a space, node's text
                        // follows directly.
                        if (tags.ContainsKey((v as Tag).Name) && tags[(v as Tag).Name] == (v as Tag).StringParameter)
                        {
                            if (node.fragments.Count > i + 1 && node.fragments[i + 1] is Plain && (node.fragments[i + 1] as Plain).Text == " ")
                            {
                                i++;
                            }

                            continue;
                        }

                        // up and dn exclude each other: setting one forgets the other, so a later
                        // repeat of the forgotten one is kept.
                        switch ((v as Tag).Name)
                        {
                            case "up":
                                tags.Remove("dn");
                                break;
                            case "dn":
                                tags.Remove("up");
                                break;
                        }

                        tags[(v as Tag).Name] = (v as Tag).StringParameter;
                    }

                    // Text, nested groups and new tags are appended as clones, so node itself is
                    // not changed.
                    list.Add(v.Clone() as Fragment);
                    list[list.Count - 1].Parent = this;
                }

                fragments = list;
                cachedFragments = null;
                cachedPlainFragments = null;
            }
            catch
            {
            }
        }
    }
}
