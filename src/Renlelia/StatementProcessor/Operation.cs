/*
 * Parses expression text into a tree of Operation nodes and evaluates that tree against a Context.
 * The constructor first reads one operand: a literal, a name, or a parenthesised group. It then
 * reads any chain of calls, field accesses, indexes or a range, applies a leading sign, and, if a
 * binary operator follows, parses the whole rest of the text recursively as the right operand.
 * Because of that recursion a chain first comes out nested to the right, so the constructor
 * rotates it when the two operators' masked ranks allow. Each node stores in Code the exact text
 * it consumed, and parents use that length to advance. Process walks the tree recursively,
 * unwrapping nested Object values and applying typed arithmetic, comparison, logic, indexing,
 * lookups and calls, while ToString prints a node back as text.
 */
using System;
using System.Text.RegularExpressions;

namespace Renlelia.StatementProcessor
{
    /// <summary>
    /// Операция
    /// </summary>
    public sealed class Operation: Statement
    {
        #region Data

        /// <summary>
        /// Имя операции
        /// </summary>
        private string operation;

        /// <summary>
        /// Первый операнд
        /// </summary>
        private Statement first;

        /// <summary>
        /// Второй операнд
        /// </summary>
        private Statement second;

        /// <summary>
        /// Тип операции
        /// </summary>
        private Operations type;

        #endregion

        #region Properties
        /// <summary>
        /// Первый операнд
        /// </summary>
        public Statement First
        {
            get
            {
                return first;
            }
            // Setters are private but usable on any instance inside this class, which is how the
            // constructor rewires child nodes in place during rotation; outside code only reads
            // the tree.
            private set
            {
                first = value;
            }
        }

        /// <summary>
        /// Второй операнд
        /// </summary>
        public Statement Second
        {
            get
            {
                return second;
            }
            private set
            {
                second = value;
            }
        }

        /// <summary>
        /// Тип операции
        /// </summary>
        public Operations Type
        {
            get
            {
                return type;
            }
            // Type is written only inside this class and only when a binary operator or a specific
            // node kind is built; a node for which none was chosen keeps default(Operations).
            private set
            {
                type = value;
            }
        }
        #endregion

		/// <summary>
		/// Builds an empty node for the parser's own rewiring. The frame above this constructor on
		/// the stack must be a method declared in Operation, otherwise FieldAccessException is
		/// thrown, so only this class can create bare nodes.
		/// </summary>
		private Operation()
		{
			System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
			if (st.GetFrame(1).GetMethod().DeclaringType != typeof(Operation))
			{
				throw new System.FieldAccessException();
			}
		}

		/// <summary>
		/// Разбор кода программы
		/// </summary>
		/// <param name="code">Исходный код</param>
		public Operation(string code):
            this(code, false)
        {

        }

        /// <summary>
        /// Разбор кода программы
        /// </summary>
        /// <param name="code">Исходный код</param>
        /// <param name="onlyFirst">Если true, то учитывает только первый операнд</param>
        private Operation(string code, bool onlyFirst)
        {
            // i is the read position in code. At the end, code.Substring(0, i) becomes Code, so
            // every branch must leave i just past what it consumed, or parents will skip or reread
            // text.
            int i=0;

            // value or variable
            Regex rx = new Regex(@"^\s*([\!\+-]?(?:(?:[_\$a-zA-Z][_\$a-zA-Z\d]*)|(?:(?:\d+(?:[\.,]\d*)?)|(?:[\.,]\d+)))|(?:""(?:[^""\\]|(?:\\\\)|(?:\\""))*""))");
            // In the pattern, group 1 is one of two forms. The first is an optional !, + or -
            // followed by a name or a number: a name starts with a letter, underscore or $, and a
            // number uses . or , as its separator. The second is a double-quoted string in which a
            // backslash may only precede another backslash or a quote. A sign cannot precede a
            // quoted string. Group 0 also holds the leading whitespace.
            Match m = rx.Match(code);
            // unary holds a leading sign to apply once the operand and its postfix steps are read;
            // '\0' means no sign.
            char unary = '\0';
            if (!m.Success)
            {
				// With no plain value at the start, the text must open with a parenthesis, either
				// as a sign directly before '(' or as '(' followed by an optional + or -. Any
				// other start raises ArgumentException.
				m = Regex.Match(code, @"^\s*(?:(?:[\!\+-]?\()|(?:\([\+-]?))");
				if (m.Success)
				{
					// pc is the whole matched prefix, sign included. Its length is the offset at
					// which the inner expression starts.
					string pc = m.Groups[0].Value;
					// The first character after any whitespace may be a sign.
					char sign = pc.TrimStart()[0];
					// Only the sign-before-parenthesis form records a sign; in the form starting
					// with '(' the first character is '(' itself and unary stays '\0'.
					if (sign == '-' || sign == '+' || sign == '!')
					{
						unary = sign;
					}

					// The inner expression is parsed from just past the prefix. It stops at ')',
					// ']', ';' or the end, so its Code ends before the closing parenthesis,
					// trailing whitespace included.
					Statement s = new Operation(code.Substring(pc.Length), false);
					// If the inner parse stopped right at a ';', the parenthesis holds several
					// expressions, so Train is built from the whole text, parenthesis included,
					// and the prefix length is dropped. For "(a; b)" the inner parse reads "a",
					// the next character is ';', and Train receives "(a; b)".
					if (s.Code.Length + pc.Length < code.Length && code[s.Code.Length + pc.Length] == ';')
					{
						s = new Train(code);
						pc = "";
						--i;
					}
					// The group is wrapped in a node whose Type is never set. Process passes
					// straight through to the content, and ToString prints it in parentheses. Its
					// Code is the inner text, without the parentheses.
					First = new Operation();
					(First as Operation).First = s;
					(First as Operation).Code = s.Code;
					// The position after the group is the inner Code plus the prefix, then
					// whitespace and one ')' are skipped. For "-(a+b)*c" the prefix "-(" has
					// length 2 and the inner Code "a+b" has length 3, so i is 5, and the ')' moves
					// it to 6, where the loop below finds '*'.
					i = First.Code.Length+pc.Length;
					if (code.Length > i)
					{
						for (; Char.IsWhiteSpace(code[i]); ++i) ;

						if (code[i] == ')')
							++i;
					}
					// Code gets a provisional value here. It is set again from the final i once
					// the operators have been read.
					Code = code.Substring(0, i);
				}
				else
					throw new ArgumentException("Invalid value format");
            }
            else
            {
                string s = m.Groups[1].Value;
                // A sign is cut from the token. i counts the whole match, sign included, so Code
                // covers all that was read.
                if (s[0] == '-' || s[0] == '+' || s[0] == '!')
                {
                    unary = s[0];
                    s = s.Substring(1);
                }
                i = m.Groups[0].Length;
                // A name becomes a lookup node with no owner; Process then asks the context for
                // the entity of that name. A quoted string or a number never passes this test,
                // because it starts with a quote, a digit, '.' or ','.
                if (Regex.IsMatch(s, @"^\s*[_\$a-zA-Z][_\$a-zA-Z\d]*"))
                {
                    First = new Operation();
                    (First as Operation).First = null;
                    (First as Operation).Second = new ImmediateStatement(s);
                    (First as Operation).Type = Operations.GetField;
                }
                else
                {
                    double d = 0;
                    // Every number literal is stored as a double. The text is tried first as
                    // written, then with '.' turned into ',', then with ',' turned into '.', each
                    // time under the current culture. The first attempt that succeeds wins, so
                    // both separators can be read whatever the culture.
                    if (Double.TryParse(s, out d) || Double.TryParse(s.Replace('.', ','), out d) || Double.TryParse(s.Replace(',', '.'), out d))
                    {
                        First = new ImmediateStatement(d);
                    }
                    else if (s[0] == '"')
                    {
                        // A string literal loses its outer quotes, then a double backslash becomes
                        // one backslash and a backslash-quote becomes a quote. The source text
                        // "a\"b" therefore yields the value a"b.
                        First = new ImmediateStatement((s.Substring(1, s.Length - 2)).Replace(@"\\", @"\").Replace(@"\""", @""""));
                    }
                    else
                        throw new ArgumentException("Invalid value format \"" + s + "\"");
                }
            }
            // train keeps the loop running after a postfix step (call, field, index, range), so
            // a.b[0](x) is read left to right, each step wrapping the node built so far. next
            // records that a binary operator was found, so a right operand must follow.
            bool train;
            bool next=false;
            // With onlyFirst set, the whole postfix and operator loop is skipped and only the
            // first operand is kept.
            if (!onlyFirst)
            do
            {
                // Skipped whitespace counts as read. Trailing spaces before a stop character
                // therefore end up inside Code, and a caller finds that stop character right at
                // the end of Code.
                while (i < code.Length && Char.IsWhiteSpace(code[i]))
                    i++;

                train = false;
                // ';', ')' and ']' end this expression and are left unread for the caller, whether
                // that is Train, a parenthesised group or an index. The end of the text ends it
                // too, and in all these cases no binary Type is set.
                if (i < code.Length && code[i] != ';' && code[i] != ')' && code[i] != ']')
                {
                    // operation holds the operator text that ToString prints. Only <= and >=
                    // append their second character; a call or index clears the text again.
                    operation = code[i].ToString();
                    switch (code[i])
                    {
                        // Binary operators only set Type and next, and they leave i on the
                        // operator's last character. train stays false, so the loop ends and the
                        // right operand is parsed after the sign has been applied.
                        case '+':
                            next = true;
                            Type = Operations.Addition;
                            break;

                        case '-':
                            next = true;
                            Type = Operations.Subtraction;
                            break;
                        case '*':
                            next = true;
                            Type = Operations.Multiplication;
                            break;
                        case '/':
                            next = true;
                            Type = Operations.Division;
                            break;
                        case '^':
                            next = true;
                            Type = Operations.Degree;
                            break;
                        case '&':
                            // & and && both give And, and | and || both give Or. With the doubled
                            // form, i moves onto the second character, while operation keeps a
                            // single character.
                            if (code[i + 1] == '&') ++i;
                            next = true;
                            Type = Operations.And;
                            break;
                        case '|':
							if (code[i + 1] == '|') ++i;
                            next = true;
                            Type = Operations.Or;
                            break;
                        case '%':
                            next = true;
                            Type = Operations.Module;
                            break;
                        // < and > look one character ahead for '=' to choose the inclusive form,
                        // and then step i onto it.
                        case '<':
                            next = true;
                            if (code[i+1] == '=')
                            {
                                ++i;
                                Type = Operations.LessOrEqual;
                                operation += '=';
                            }
                            else
                                Type = Operations.Less;
                            break;
                        case '>':
                            next = true;
                            if (code[i+1] == '=')
                            {
                                ++i;
                                Type = Operations.MoreOrEqual;
                                operation += '=';
                            }
                            else
                                Type = Operations.More;
                            break;
                        // In operator position, ! is valid only as the start of !=; any other
                        // following character raises ArgumentException naming that pair.
                        case '!':
                            ++i;

                            operation += code[i];
                            if (code[i] == '=')
                                Type = Operations.NotEqual;
                            else
                                throw new ArgumentException("invalid operator \"" + operation + "\"");
                            next = true;
                            break;
                        // A lone = is refused with ArgumentException; only == forms Equal.
                        case '=':
                            next = true;
                            if (code[i + 1] == '=')
                            {
                                ++i;
                                Type = Operations.Equal;
                            }
                            else
                                throw new ArgumentException("invalid operator \"=" + code[i + 1] + "\"");

                            break;
                        // A '(' after an operand is a call. The node built so far becomes the
                        // callee, and Train is built from the text starting at the '('. i moves by
                        // Train's Code length, which is measured from that '('.
                        case '(':
                            Statement callee = First;
                            First = new Operation();
                            (First as Operation).First = callee;
                            (First as Operation).Type = Operations.Call;
                            (First as Operation).Second = new Train(code.Substring(i));
                            train = true;
                            i += (First as Operation).Second.Code.Length;
                            // The '(' stored above as this node's operator text is cleared,
                            // because the call belongs to the new inner node and not to this one.
                            operation = "";
                            break;
                        // Field access. The name is matched with the value pattern rx, so it may be
                        // a quoted string as well as an identifier, and then has to start with a
                        // letter or a quote. Whitespace before it is skipped.
                        case '.':
                            // i steps past '.'. The name is matched on the rest of the text, so
                            // the whole match length, including whitespace before the name, is
                            // added to i afterwards.
                            ++i;
                            m = rx.Match(code.Substring(i));
                            string fieldname = m.Groups[1].Value;
                            
                            // A signed match such as -x, or a number such as 12, starts with
                            // neither a letter nor a quote and raises ArgumentException.
                            if (!Char.IsLetter(fieldname[0]) && fieldname[0]!='"')
                                throw new ArgumentException("invalid field name "+fieldname);
                            // A quoted field name is unescaped like a string literal, so it may
                            // contain spaces or other characters that a plain name cannot.
                            if (fieldname[0] == '"')
                            {
                                fieldname = (fieldname.Substring(1, fieldname.Length - 2)).Replace(@"\\", @"\").Replace(@"\""", @"""");
                            }
                            // The node built so far becomes the owner. Process evaluates the owner
                            // and asks the resulting Object for the named entity.
                            Statement owner = First;
                            First = new Operation();
                            (First as Operation).First = owner;
                            (First as Operation).operation = ".";
                            (First as Operation).Second = new ImmediateStatement(fieldname);
                            (First as Operation).Type = Operations.GetField;
                            i += m.Groups[0].Value.Length;
                            train = true;
                            break;
                        // The index is parsed from just past '['. That inner parse stops at ']',
                        // which must be the very next character and is then skipped. For "a[i+1]"
                        // the index Code is "i+1", and i ends just past the ']'.
                        case '[':
                            ++i;
                            Statement array = First;
                            First = new Operation();
                            (First as Operation).First = array;
                            (First as Operation).Type = Operations.GetElement;
                            (First as Operation).Second = new Operation(code.Substring(i));
                            train = true;
                            i += (First as Operation).Second.Code.Length;
                            // As for a call, the '[' stored as this node's operator text is
                            // cleared.
                            operation = "";
                            if (code[i] != ']')
                                throw new ArgumentException("invalid last char of index operator");
                            ++i;
                            break;
                        // A range needs First to be an Operation, such as a name, field, element,
                        // call or parenthesised group, and not a number or string literal. Range
                        // is built from the whole text, so its Code length, counted from the
                        // start, becomes i directly.
                        case ':':
                            if (!(First is Operation))
                                throw new ArgumentException("Invalid range description");
                            train = true;
                            First = new Range(code);

                            i = (First as Range).Code.Length;
                            break;
                        // Any other character raises ArgumentException carrying the unread rest of
                        // the text.
                        default:
                            throw new ArgumentException(code.Substring(i));
                    }
                }
            } while (train);
            // The sign is applied after the postfix steps and before any binary operator, so -a.b
            // negates the field's value and -a*b groups as (-a)*b. A ! wraps the operand in a Not
            // node. A - builds a Subtraction with no First, which Process evaluates as 0 minus the
            // operand. A + changes nothing.
            Statement operand = First;
            switch (unary)
            {
                case '!':
                    First = new Operation();
                    (First as Operation).First = operand;
                    (First as Operation).Type = Operations.Not;
                    break;
                case '-':
                    First = new Operation();
                    (First as Operation).First = null;
                    (First as Operation).Second = operand;
                    (First as Operation).Type = Operations.Subtraction;
                    (First as Operation).operation = "-";
                    break;
                default:
                    break;
            }
            // The do-while steps off the operator's last character before skipping whitespace.
            // Text that ends there, as in "a +", raises ArgumentException.
            if (next)
            {
                do
                {
                    i++;
                } while (i < code.Length && Char.IsWhiteSpace(code[i]));

                if (i == code.Length)
                    throw new ArgumentException("unexpected end of line");
                
                // The right operand is the entire rest of the text, parsed recursively. A chain
                // therefore first arrives right-nested: a-b-c arrives here as a-(b-c).
                Second = new Operation(code.Substring(i));
                i += Second.Code.Length;
                // When the right side's Type is None, its wrapper is dropped and its First becomes
                // the operand directly, so the tree gains no pass-through level.
                if ((Second as Operation).Type == Operations.None)
                {
                    Second = (Second as Operation).First;
                }
                else
                    // если приоритет операции второго операнда выше, чем приоритет текущей операции, то
                    if (((Second as Operation).Type & (Operations)0xf0)<= (Type & (Operations)0xf0))
                {
                    // This is the rotation. Only the bits 0xf0 selects are compared, so types that
                    // share those bits rank alike. With this node holding a op1 (b op2 c), the
                    // right node is reused as a op1 b and becomes First, c becomes Second, and
                    // this node takes op2 and its text. For a-b-c, a-(b-c) turns into (a-b)-c. The
                    // old values are saved first because they are overwritten in place.
                    Statement eF = First;
                    Statement eS = (Second as Operation).First;
                    Statement eSS = (Second as Operation).Second;
                    Operations etype = Type;
                    Operations esType = (Second as Operation).Type;
                    string eo = operation;
                    string eso = (Second as Operation).operation;

                    // строим дерево операции
                    (Second as Operation).First = eF;
                    (Second as Operation).Second = eS;
                    (Second as Operation).Type = etype;
                    (Second as Operation).operation = eo;
                    operation = eso;

                    First = Second;
                    Second = eSS;
                    Type = esType;

                    // The left part takes the same turn while its right operand is again an
                    // operation of equal or lower priority, so 1-2+3-4 is ((1-2)+3)-4.
                    for (Operation l = First as Operation; l.Second is Operation && (l.Second as Operation).First != null &&
                        (l.Second as Operation).Type != Operations.None && ((l.Second as Operation).Type & (Operations)0xf0) <= (l.Type & (Operations)0xf0); l = l.First as Operation)
                    {
                        // Each step repeats the rotation one level down. l holding x op1 (y op2 z)
                        // becomes (x op1 y) op2 z, with the right node r reused as the new left
                        // child, and the walk then moves to that child. A right operand with no
                        // First, such as a negation or a plain name lookup, stops the walk, as
                        // does a None node.
                        Operation r = l.Second as Operation;
                        Statement rS = r.Second;
                        Operations rType = r.Type;
                        string ro = r.operation;
                        r.Second = r.First;
                        r.First = l.First;
                        r.Type = l.Type;
                        r.operation = l.operation;
                        l.First = r;
                        l.Second = rS;
                        l.Type = rType;
                        l.operation = ro;
                    }

                    (First as Operation).Code = First.ToString();
                    // Second's Code, like First's before it, is rebuilt from ToString, because the
                    // rotation moved operands between nodes and their stored Code no longer
                    // matches them.
                    if (Second is Operation)
                        (Second as Operation).Code = Second.ToString();
                }
            }
            // Code is the exact prefix consumed, trailing whitespace included. Callers add its
            // length to their own position, so it has to match what was really read.
            Code = code.Substring(0, i);
        }

        /// <summary>
        /// Обработка кода
        /// </summary>
        /// <param name="context">Контекст</param>
        /// <returns>Объект результата операции</returns>
        public override Object Process(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            // Dispatch on Type. Operands are evaluated recursively, First before Second, and both
            // are evaluated for every binary type. Plain int, double, bool or string results are
            // returned as they are and converted implicitly to Object. Object here is the
            // interpreter's value class; System.Object is written object.
            switch (Type)
            {
                // A node with no operator, such as a parenthesised group or a lone operand,
                // returns its operand's result unchanged.
                case Operations.None:
                    return First.Process(context);

                case Operations.Addition:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        // Each binary case unwraps both values first. An Object gives its Value
                        // and an Object[] gives its first element, repeated until a plain value
                        // remains, so an operand holding an array of one wrapped 5 takes part as
                        // 5.
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        // A bool counts as 1 or 0, and a pair of bools and ints stays int, so true
                        // + true gives the int 2. Any float or double gives a double. A bool
                        // before a string gives the bool's ToString, True or False, followed by
                        // the string.
                        if (fv is bool)
                            if (sv is bool)
                                return ((bool)fv ? 1 : 0) + ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                    return ((bool)fv ? 1 : 0) + (int)sv;
                                else
                                    if (sv is float)
                                        return (double)((float)((bool)fv ? 1 : 0) + (float)sv);
                                    else
                                        if (sv is double)
                                            return (double)((bool)fv ? 1 : 0) + (double)sv;
                                        else
                                            if (sv is string)
                                                return (string)(fv.ToString() + (string)sv);
                        if (fv is int)
                            if (sv is bool)
                                return (int)fv + ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (int)fv + (int)sv;
                            else
                                if (sv is float)
                                return (double)((float)(int)fv + (float)sv);
                            else
                                if (sv is double)
                                return (double)(int)fv + (double)sv;
                        // float plus float is added in float precision and only then converted to
                        // double; float plus double is computed in double.
                        if (fv is float)
                            if (sv is bool)
                                return (double)((float)fv + ((bool)sv ? 1 : 0));
                            else
                                if (sv is int)
                                return (double)((float)fv + (int)sv);
                            else
                                if (sv is float)
                                return (double)((float)fv + (float)sv);
                            else
                                if (sv is double)
                                return (float)fv + (double)sv;

                        if (fv is double)
                            if (sv is bool)
                                return (double)fv + ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (double)fv + (int)sv;
                            else
                                if (sv is float)
                                return (double)fv + (float)sv;
                            else
                                if (sv is double)
                                return (double)fv + (double)sv;


                        // A string on the left with a number or bool on the right is concatenated,
                        // the bool written as true or false. Two strings, or a number on the left
                        // with a string on the right, fall through to the text path below.
                        if (fv is string)
                            if (sv is bool)
                                return fv + ((bool)sv ? "true" : "false");
                            else
                                if (sv is int)
                                return (string)fv + (int)sv;
                            else
                                if (sv is float)
                                return (string)fv + (float)sv;
                            else
                                if (sv is double)
                                return (string)fv + (double)sv;


                        // Both sides become text through their Object's ToString, with a null
                        // operand replaced by the string undefined first. If either text parses as
                        // an RTF node, the other is wrapped in {\rtf ...} and parsed as well, then
                        // appended to the first, giving RTF text. Otherwise the two texts are
                        // joined plainly.
                        string fc = (f ?? "undefined").ToString();
                        Formats.RTF.Node ffc = Formats.RTF.Node.Parse(fc, true);
                        string sc = (s ?? "undefined").ToString();
                        Formats.RTF.Node fsc = Formats.RTF.Node.Parse(sc, true);

                        if (ffc != null || fsc != null)
                        {
                            if (ffc == null)
                                ffc = Formats.RTF.Node.Parse(@"{\rtf "+fc+"}");
                            if (fsc == null)
                                fsc = Formats.RTF.Node.Parse(@"{\rtf " + sc + "}");

                            ffc.Append(fsc);
                            return ffc.ToString();
                        }
                       
                        return fc+sc;
                    }

                case Operations.Subtraction:
                    {
                        // First is null for a unary minus, so 0 is used as the left value: -5 is
                        // evaluated as 0 - 5.
                        Object f = First != null ? First.Process(context) : new Object(0);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        // The type rules match those of addition: a bool counts as 1 or 0, ints
                        // with ints or bools stay int, and a float or double gives a double. Any
                        // pair not listed, strings included, gives NaN.
                        if (fv is bool)
                            if (sv is bool)
                                return ((bool)fv ? 1 : 0) - ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return ((bool)fv ? 1 : 0) - (int)sv;
                            else
                                if (sv is float)
                                return (double)((float)((bool)fv ? 1 : 0) - (float)sv);
                            else
                                if (sv is double)
                                return (double)((bool)fv ? 1 : 0) - (double)sv;

                        if (fv is int)
                            if (sv is bool)
                                return (int)fv - ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (int)fv - (int)sv;
                            else
                                if (sv is float)
                                return (double)((float)(int)fv - (float)sv);
                            else
                                if (sv is double)
                                return (double)(int)fv - (double)sv;

                        if (fv is float)
                            if (sv is bool)
                                return (double)((float)fv - ((bool)sv ? 1 : 0));
                            else
                                if (sv is int)
                                return (double)((float)fv - (int)sv);
                            else
                                if (sv is float)
                                return (double)((float)fv - (float)sv);
                            else
                                if (sv is double)
                                return (float)fv - (double)sv;

                        if (fv is double)
                            if (sv is bool)
                                return (double)fv - ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (double)fv - (int)sv;
                            else
                                if (sv is float)
                                return (double)fv - (float)sv;
                            else
                                if (sv is double)
                                return (double)fv - (double)sv;

                        return (double)Double.NaN;
                    }

                case Operations.Multiplication:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        // The numeric rules are those of addition: true * 3 gives the int 3 and 2
                        // * 0.5 gives 1.0.
                        if (fv is bool)
                            if (sv is bool)
                                return ((bool)fv ? 1 : 0) * ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return ((bool)fv ? 1 : 0) * (int)sv;
                            else
                                if (sv is float)
                                return (double)((float)((bool)fv ? 1 : 0)* (float)sv);
                            else
                                if (sv is double)
                                return (double)((bool)fv ? 1 : 0)* (double)sv;

                        if (fv is int)
                            if (sv is bool)
                                return (int)fv * ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (int)fv * (int)sv;
                            else
                                if (sv is float)
                                return (double)((float)(int)fv * (float)sv);
                            else
                                if (sv is double)
                                return (double)(int)fv * (double)sv;

                        if (fv is float)
                            if (sv is bool)
                                return (double)((float)fv * ((bool)sv ? 1 : 0));
                            else
                                if (sv is int)
                                return (double)((float)fv * (int)sv);
                            else
                                if (sv is float)
                                return (double)((float)fv * (float)sv);
                            else
                                if (sv is double)
                                return (float)fv * (double)sv;

                        if (fv is double)
                            if (sv is bool)
                                return (double)fv * ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (double)fv * (int)sv;
                            else
                                if (sv is float)
                                return (double)fv * (float)sv;
                            else
                                if (sv is double)
                                return (double)fv * (double)sv;


                        // Multiplying a string by anything gives NaN, as does any pair not handled
                        // above.
                        if (fv is string)
                            if (sv is bool)
                                return (double)Double.NaN;
                            else
                                if (sv is int)
                                return (double)Double.NaN;
                            else
                                if (sv is float)
                                return (double)Double.NaN;
                            else
                                if (sv is double)
                                return (double)Double.NaN;

                        return (double)Double.NaN;
                    }
                case Operations.Division:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        // A pair of bools and ints uses integer division, so a zero divisor, false
                        // included, throws DivideByZeroException; true / true gives 1.
                        if (fv is bool)
                            if (sv is bool)
                                return ((bool)fv ? 1 : 0) / ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return ((bool)fv ? 1 : 0) / (int)sv;
                            else
                                if (sv is float)
                                return (double)((float)((bool)fv ? 1 : 0) / (float)sv);
                            else
                                if (sv is double)
                                return (double)((bool)fv ? 1 : 0) / (double)sv;

                        // int divided by int truncates, so 7 / 2 gives 3 when both are ints.
                        // Number literals are doubles, though, so 7 / 2 written in source gives
                        // 3.5; ints come from results such as true + true.
                        if (fv is int)
                            if (sv is bool)
                                return (int)fv / ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (int)fv / (int)sv;
                            else
                                if (sv is float)
                                return (double)((float)(int)fv / (float)sv);
                            else
                                if (sv is double)
                                return (double)(int)fv / (double)sv;

                        if (fv is float)
                            if (sv is bool)
                                return (double)((float)fv / ((bool)sv ? 1 : 0));
                            else
                                if (sv is int)
                                return (double)((float)fv / (int)sv);
                            else
                                if (sv is float)
                                return (double)((float)fv / (float)sv);
                            else
                                if (sv is double)
                                return (float)fv / (double)sv;

                        // Any float or double takes part in floating division, so a zero divisor
                        // gives infinity or NaN instead of throwing: 1.0 / 0 gives positive
                        // infinity.
                        if (fv is double)
                            if (sv is bool)
                                return (double)fv / ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (double)fv / (int)sv;
                            else
                                if (sv is float)
                                return (double)fv / (float)sv;
                            else
                                if (sv is double)
                                return (double)fv / (double)sv;

                        if (fv is string)
                            if (sv is bool)
                                return (double)Double.NaN;
                            else
                                if (sv is int)
                                return (double)Double.NaN;
                            else
                                if (sv is float)
                                return (double)Double.NaN;
                            else
                                if (sv is double)
                                return (double)Double.NaN;

                        return (double)Double.NaN;
                    }

                case Operations.Degree:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        // Every numeric pair goes through Math.Pow and gives a double, with bools
                        // counted as 1 or 0: 2 ^ 3 gives 8.0. Strings and other values give NaN.
                        if (fv is bool)
                            if (sv is bool)
                                return Math.Pow((bool)fv ? 1 : 0, (bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return Math.Pow((bool)fv ? 1 : 0, (int)sv);
                            else
                                if (sv is float)
                                return Math.Pow((bool)fv ? 1 : 0, (float)sv);
                            else
                                if (sv is double)
                                return Math.Pow((bool)fv ? 1 : 0, (double)sv);

                        if (fv is int)
                            if (sv is bool)
                                return Math.Pow((int)fv, (bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return Math.Pow((int)fv, (int)sv);
                            else
                                if (sv is float)
                                return Math.Pow((int)fv, (float)sv);
                            else
                                if (sv is double)
                                return Math.Pow((int)fv, (double)sv);

                        if (fv is float)
                            if (sv is bool)
                                return Math.Pow((float)fv, (bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return Math.Pow((float)fv, (int)sv);
                            else
                                if (sv is float)
                                return Math.Pow((float)fv, (float)sv);
                            else
                                if (sv is double)
                                return Math.Pow((float)fv, (double)sv);

                        if (fv is double)
                            if (sv is bool)
                                return Math.Pow((double)fv, (bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return Math.Pow((double)fv, (int)sv);
                            else
                                if (sv is float)
                                return Math.Pow((double)fv, (float)sv);
                            else
                                if (sv is double)
                                return Math.Pow((double)fv, (double)sv);

                        if (fv is string)
                            if (sv is bool)
                                return (double)Double.NaN;
                            else
                                if (sv is int)
                                return (double)Double.NaN;
                            else
                                if (sv is float)
                                return (double)Double.NaN;
                            else
                                if (sv is double)
                                return (double)Double.NaN;

                        return (double)Double.NaN;
                    }

                case Operations.Less:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        // Numbers and bools compare by value, with bools counted as 1 or 0 and
                        // mixed types promoted, so true < 2 is true.
                        if (fv is bool)
                            if (sv is bool)
                                return ((bool)fv ? 1 : 0) < ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return ((bool)fv ? 1 : 0) < (int)sv;
                            else
                                if (sv is float)
                                return ((bool)fv ? 1 : 0) < (float)sv;
                            else
                                if (sv is double)
                                return ((bool)fv ? 1 : 0) < (double)sv;

                        if (fv is int)
                            if (sv is bool)
                                return (int)fv < ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (int)fv < (int)sv;
                            else
                                if (sv is float)
                                return (int)fv < (float)sv;
                            else
                                if (sv is double)
                                return (int)fv < (double)sv;

                        if (fv is float)
                            if (sv is bool)
                                return (float)fv < ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (float)fv < (int)sv;
                            else
                                if (sv is float)
                                return (float)fv < (float)sv;
                            else
                                if (sv is double)
                                return (float)fv < (double)sv;

                        if (fv is double)
                            if (sv is bool)
                                return (double)fv < ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (double)fv < (int)sv;
                            else
                                if (sv is float)
                                return (double)fv < (float)sv;
                            else
                                if (sv is double)
                                return (double)fv < (double)sv;

                        if (fv is string)
                            if (sv is bool)
                                return false;
                            else
                                if (sv is int)
                                return false;
                            else
                                if (sv is float)
                                return false;
                            else
                                if (sv is double)
                                return false;

                        // Every other pair, including two strings and a number on the left with a
                        // string on the right, compares the ToString texts with string.Compare,
                        // which uses the current culture.
                        return string.Compare(fv.ToString(), sv.ToString()) < 0;
                    }

                case Operations.More:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        if (fv is bool)
                            if (sv is bool)
                                return ((bool)fv ? 1 : 0) > ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return ((bool)fv ? 1 : 0) > (int)sv;
                            else
                                if (sv is float)
                                return ((bool)fv ? 1 : 0) > (float)sv;
                            else
                                if (sv is double)
                                return ((bool)fv ? 1 : 0) > (double)sv;

                        if (fv is int)
                            if (sv is bool)
                                return (int)fv > ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (int)fv > (int)sv;
                            else
                                if (sv is float)
                                return (int)fv > (float)sv;
                            else
                                if (sv is double)
                                return (int)fv > (double)sv;

                        if (fv is float)
                            if (sv is bool)
                                return (float)fv > ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (float)fv > (int)sv;
                            else
                                if (sv is float)
                                return (float)fv > (float)sv;
                            else
                                if (sv is double)
                                return (float)fv > (double)sv;

                        if (fv is double)
                            if (sv is bool)
                                return (double)fv > ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (double)fv > (int)sv;
                            else
                                if (sv is float)
                                return (double)fv > (float)sv;
                            else
                                if (sv is double)
                                return (double)fv > (double)sv;

                        // As for Less, a string on the left with a number or bool on the right
                        // gives false; the other pairs compare text.
                        if (fv is string)
                            if (sv is bool)
                                return false;
                            else
                                if (sv is int)
                                return false;
                            else
                                if (sv is float)
                                return false;
                            else
                                if (sv is double)
                                return false;

                        return string.Compare(fv.ToString(), sv.ToString()) > 0;
                    }
                case Operations.NotEqual:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        // Numbers of different types are promoted before the test, so 1 != 1.0 is
                        // false, and true != 1 is false because true counts as 1.
                        if (fv is bool)
                            if (sv is bool)
                                return !(((bool)fv ? 1 : 0) == ((bool)sv ? 1 : 0));
                            else
                                if (sv is int)
                                return !(((bool)fv ? 1 : 0) == (int)sv);
                            else
                                if (sv is float)
                                return !(((bool)fv ? 1 : 0) == (float)sv);
                            else
                                if (sv is double)
                                return !(((bool)fv ? 1 : 0) == (double)sv);

                        if (fv is int)
                            if (sv is bool)
                                return !((int)fv == ((bool)sv ? 1 : 0));
                            else
                                if (sv is int)
                                return !((int)fv == (int)sv);
                            else
                                if (sv is float)
                                return !((int)fv == (float)sv);
                            else
                                if (sv is double)
                                return !((int)fv == (double)sv);

                        if (fv is float)
                            if (sv is bool)
                                return !((float)fv == ((bool)sv ? 1 : 0));
                            else
                                if (sv is int)
                                return !((float)fv == (int)sv);
                            else
                                if (sv is float)
                                return !((float)fv == (float)sv);
                            else
                                if (sv is double)
                                return !((float)fv == (double)sv);

                        if (fv is double)
                            if (sv is bool)
                                return !((double)fv == ((bool)sv ? 1 : 0));
                            else
                                if (sv is int)
                                return !((double)fv == (int)sv);
                            else
                                if (sv is float)
                                return !((double)fv == (float)sv);
                            else
                                if (sv is double)
                                return !((double)fv == (double)sv);

                        // A string on the left with a number or bool on the right always counts as
                        // not equal.
                        if (fv is string)
                            if (sv is bool)
                                return true;
                            else
                                if (sv is int)
                                return true;
                            else
                                if (sv is float)
                                return true;
                            else
                                if (sv is double)
                                return true;

                        // The remaining pairs are unequal when their ToString texts differ under
                        // string.Compare.
                        return string.Compare(fv.ToString(), sv.ToString()) != 0;
                    }
                case Operations.LessOrEqual:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        if (fv is bool)
                            if (sv is bool)
                                return ((bool)fv ? 1 : 0) <= ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return ((bool)fv ? 1 : 0) <= (int)sv;
                            else
                                if (sv is float)
                                return ((bool)fv ? 1 : 0) <= (float)sv;
                            else
                                if (sv is double)
                                return ((bool)fv ? 1 : 0) <= (double)sv;

                        if (fv is int)
                            if (sv is bool)
                                return (int)fv <= ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (int)fv <= (int)sv;
                            else
                                if (sv is float)
                                return (int)fv <= (float)sv;
                            else
                                if (sv is double)
                                return (int)fv <= (double)sv;

                        if (fv is float)
                            if (sv is bool)
                                return (float)fv <= ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (float)fv <= (int)sv;
                            else
                                if (sv is float)
                                return (float)fv <= (float)sv;
                            else
                                if (sv is double)
                                return (float)fv <= (double)sv;

                        if (fv is double)
                            if (sv is bool)
                                return (double)fv <= ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (double)fv <= (int)sv;
                            else
                                if (sv is float)
                                return (double)fv <= (float)sv;
                            else
                                if (sv is double)
                                return (double)fv <= (double)sv;

                        // A string on the left with a number or bool on the right gives false, as
                        // in the strict comparisons.
                        if (fv is string)
                            if (sv is bool)
                                return false;
                            else
                                if (sv is int)
                                return false;
                            else
                                if (sv is float)
                                return false;
                            else
                                if (sv is double)
                                return false;

                        // The text comparison decides for the remaining pairs; equal texts, and a
                        // left text that sorts first, give true.
                        return !(string.Compare(fv.ToString(), sv.ToString()) == 1);
                    }
                case Operations.MoreOrEqual:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        if (fv is bool)
                            if (sv is bool)
                                return ((bool)fv ? 1 : 0) >= ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return ((bool)fv ? 1 : 0) >= (int)sv;
                            else
                                if (sv is float)
                                return ((bool)fv ? 1 : 0) >= (float)sv;
                            else
                                if (sv is double)
                                return ((bool)fv ? 1 : 0) >= (double)sv;

                        if (fv is int)
                            if (sv is bool)
                                return (int)fv >= ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (int)fv >= (int)sv;
                            else
                                if (sv is float)
                                return (int)fv >= (float)sv;
                            else
                                if (sv is double)
                                return (int)fv >= (double)sv;

                        if (fv is float)
                            if (sv is bool)
                                return (float)fv >= ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (float)fv >= (int)sv;
                            else
                                if (sv is float)
                                return (float)fv >= (float)sv;
                            else
                                if (sv is double)
                                return (float)fv >= (double)sv;

                        if (fv is double)
                            if (sv is bool)
                                return (double)fv >= ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (double)fv >= (int)sv;
                            else
                                if (sv is float)
                                return (double)fv >= (float)sv;
                            else
                                if (sv is double)
                                return (double)fv >= (double)sv;

                        if (fv is string)
                            if (sv is bool)
                                return false;
                            else
                                if (sv is int)
                                return false;
                            else
                                if (sv is float)
                                return false;
                            else
                                if (sv is double)
                                return false;

                        // For the remaining pairs the result is true unless the left text sorts
                        // before the right one.
                        return !(string.Compare(fv.ToString(), sv.ToString()) < 0);
                    }

                case Operations.Equal:
                    {
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        // Bools count as 1 or 0 and numbers are promoted, so true == 1 is true and
                        // 2 == 2.0 is true.
                        if (fv is bool)
                            if (sv is bool)
                                return ((bool)fv ? 1 : 0) == ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return ((bool)fv ? 1 : 0) == (int)sv;
                            else
                                if (sv is float)
                                return ((bool)fv ? 1 : 0) == (float)sv;
                            else
                                if (sv is double)
                                return ((bool)fv ? 1 : 0) == (double)sv;

                        if (fv is int)
                            if (sv is bool)
                                return (int)fv == ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (int)fv == (int)sv;
                            else
                                if (sv is float)
                                return (int)fv == (float)sv;
                            else
                                if (sv is double)
                                return (int)fv == (double)sv;

                        if (fv is float)
                            if (sv is bool)
                                return (float)fv == ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (float)fv == (int)sv;
                            else
                                if (sv is float)
                                return (float)fv == (float)sv;
                            else
                                if (sv is double)
                                return (float)fv == (double)sv;

                        if (fv is double)
                            if (sv is bool)
                                return (double)fv == ((bool)sv ? 1 : 0);
                            else
                                if (sv is int)
                                return (double)fv == (int)sv;
                            else
                                if (sv is float)
                                return (double)fv == (float)sv;
                            else
                                if (sv is double)
                                return (double)fv == (double)sv;

                        // A string on the left with a number or bool on the right is never equal,
                        // whatever the texts.
                        if (fv is string)
                            if (sv is bool)
                                return false;
                            else
                                if (sv is int)
                                return false;
                            else
                                if (sv is float)
                                return false;
                            else
                                if (sv is double)
                                return false;

                        // Other pairs compare as text. A double on the left with a string on the
                        // right is therefore equal when the texts match: 5 == "5" gives true,
                        // since the double 5 prints as 5.
                        return (string.Compare(fv.ToString(), sv.ToString()) == 0);
                    }
                case Operations.Not:
                    {
                        // Only First is read; the parser builds Not nodes without a Second.
                        Object f = First.Process(context);
                        object fv = f.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        // A bool is negated, and a number gives true exactly when it is zero, a
                        // string when it is empty, any other value when it is null.
                        if (fv is bool)
                            return !(bool)fv;
                        if (fv is int)
                            return (int)fv == 0;
                        if (fv is float)
                            return (float)fv == 0;
                        if (fv is double)
                            return (double)fv == 0;
                        if (fv is string)
                            return string.IsNullOrEmpty((string)fv);
                        return fv == null;
                    }

                case Operations.Module:
                case Operations.And:
                case Operations.Or:
                    {
                        // Both operands are evaluated before either is tested, so And and Or never
                        // skip the right side, and any effects of evaluating it always happen.
                        Object f = First.Process(context);
                        Object s = Second.Process(context);
                        object fv = f.Value;
                        object sv = s.Value;
                        // unwrap
                        while (fv is Object || fv is Object[])
                        {
                            if (fv is Object)
                                fv = (fv as Object).Value;
                            else
                                fv = (fv as Object[])[0];

                        }
                        while (sv is Object || sv is Object[])
                        {
                            if (sv is Object)
                                sv = (sv as Object).Value;
                            else
                                sv = (sv as Object[])[0];
                        }

                        // And and Or take a bool as it is and a number as true when it is not zero.
                        if (Type != Operations.Module)
                        {
                            bool fb = fv is bool ? (bool)fv : Convert.ToDouble(fv) != 0;
                            bool sb = sv is bool ? (bool)sv : Convert.ToDouble(sv) != 0;
                            return Type == Operations.And ? fb && sb : fb || sb;
                        }

                        // The remainder follows the type rules of division: a bool counts 1 or 0,
                        // int with int stays int and throws DivideByZeroException on a zero
                        // divisor, float or double gives a double.
                        if (fv is bool)
                            fv = (bool)fv ? 1 : 0;
                        if (sv is bool)
                            sv = (bool)sv ? 1 : 0;
                        // Both ints give an int remainder, 7 % 3 gives 1. Mixed numbers use
                        // double: 5.5 % 2 gives 1.5. The sign follows the left operand, so -7 % 3
                        // gives -1.
                        if (fv is int && sv is int)
                            return (int)fv % (int)sv;
                        if ((fv is int || fv is float || fv is double) && (sv is int || sv is float || sv is double))
                            return Convert.ToDouble(fv) % Convert.ToDouble(sv);

                        // Strings and any other values give NaN.
                        return (double)Double.NaN;
                    }

                case Operations.GetElement:
                    if (First == null)
                        throw new ArgumentException("Can't get array element from null");
                    {
                        // The container is unwrapped only through nested Object values, so an
                        // Object[] found here is taken as the array itself, not as its first
                        // element.
                        Object ar = First.Process(context);
                        object a = ar.Value;
                        for (; a is Object; a = (a as Object).Value) ;
                        if (a is string)
                        {
                            // A string is indexed by the index value's text, parsed as a double
                            // under the current culture and truncated. The character comes back as
                            // a one-letter string: "abc"[1] gives "b", and so does an index of
                            // 1.9.
                            return (string)(a as string)[(int)double.Parse(Second.Process(context).Value.ToString())].ToString();
                        }
                        if (a is object[])
                        {
                            // For an array, the index Value is read without unwrapping. A bool
                            // gives 1 or 0, a double is truncated toward zero, an int is used as
                            // it is, and anything else is parsed from its text, with 0 when
                            // parsing fails. The element comes back wrapped in a new Object.
                            int i = 0;
                            Object v = Second.Process(context);
                            if (v.Value is bool)
                                i = ((bool)v.Value) ? 1 : 0;
                            else
                                if (v.Value is double)
                                i = (int)(double)v.Value;
                            else
                                if (v.Value is int)
                                i = (int)v.Value;
                            else
                            {
                                double d = 0;
                                double.TryParse(v.Value.ToString(), out d);
                                i = (int)d;
                            }
                            return new Object((a as object[])[i]);
                        }
                        else
                            throw new ArgumentException(a + " is not array");
                    }

                case Operations.GetField:
                    // With no owner, the name is looked up in the context. Otherwise the owner is
                    // evaluated and the name is looked up on the resulting Object. Either way
                    // Second's Value is cast to string as the name.
                    if (First == null)
                        return context.GetEntity((string)Second.Process(context).Value);
                    else
                        return First.Process(context).GetEntity((string)Second.Process(context).Value);

                case Operations.Call:
                    // The callee must evaluate to a StatementFunction, or
                    // InvalidOperationException is thrown. The arguments are Second's Value taken
                    // as Object[]; a Value of another type becomes null through the as cast, the
                    // same as having no Second.
                    Object func = First.Process(context);
                    if (!(func.Value is StatementFunction))
                        throw new InvalidOperationException(func + " not callable");
                    if (Second != null)
                        return (func.Value as StatementFunction).Invoke(Second.Process(context).Value as Object[]);
                    else
                        return (func.Value as StatementFunction).Invoke(null);

                // Any Type not handled above, with None handled as a pass-through, throws
                // InvalidOperationException.
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Prints the node as source-like text. Operation children print themselves recursively,
        /// while other children pass through WrapInQuotes.
        /// </summary>
        public override string ToString()
        {
            // Bare text stays unquoted when it is non-empty and has no space. Empty text, text
            // with a space, and any non-Operation child of a field access with an owner are
            // quoted. A quoted field name is read back by the '.' branch, which accepts quoted
            // names.
            Func<string, string> WrapInQuotes=x =>
            {
                if (Type != Operations.GetField || First == null)
                {
                    if (x != "" && x.IndexOf(' ') == -1)
                        return x;
                }
                return '"'+x+'"';
            };
            // A node without an operator prints its operand inside parentheses, which the parser
            // reads back as a group.
            if (Type == Operations.None)
            {
                return "(" + (First != null ? First.ToString() : "") + ")";
            }
            string ret="";
            // A Not node prints ! directly before its operand, with no space.
            if (Type == Operations.Not)
            {
                ret = "!";
            }
            if (First != null)
            {
                if (!(First is Operation))
                    ret += WrapInQuotes(First.ToString());
                else
                    ret += First.ToString();
            }

            // The operator text is written between spaces only when a right operand exists. A
            // unary minus has no First, so it begins with the spaced operator. Call and index
            // nodes have no operator text and print none.
            if (operation != null && Second != null)
                ret += " " + operation + " ";

            // An index node prints its index in brackets right after the array, as in a[i].
            if (Type == Operations.GetElement)
                ret += "[";

            if (Second != null)
            {
                if (!(Second is Operation))
                    ret += WrapInQuotes(Second.ToString());
                else
                    ret += Second.ToString();
            }

            if (Type == Operations.GetElement)
                ret += "]";
            // A result of exactly () becomes an empty string.
            if (ret != "()")
                return ret;
            else
                return "";
        }
    }
}
