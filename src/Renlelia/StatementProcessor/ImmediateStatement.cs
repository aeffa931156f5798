/*
 * Holds a fixed value: processing ignores the context and returns it, and Code and ToString both
 * give the value's ToString. IsConst is always true, and both setters throw, so the value and the
 * flag stay fixed after construction.
 */
using System;

namespace Renlelia.StatementProcessor
{
    public sealed class ImmediateStatement : Statement
    {
        private bool isConst;
        protected override bool IsConst
        {
            get { return isConst; }
            set { throw new InvalidOperationException(); }
        }
        public ImmediateStatement(Object value)
        {
            Value = value; isConst = true;
        }
        public override Object Process(Context context)
        {
            return Value as Object;
        }
        public override String Code
        {
            get { return Value.ToString(); }
            protected set { throw new FieldAccessException(); }
        }
        public override String ToString()
        {
            return Value.ToString();
        }
    }
}
