/*
 * Tests the statement processor. An Operation parses its code when it is constructed, so syntax
 * errors throw ArgumentException there, and Process then evaluates it against a Context. Names the
 * context does not hold are passed to UnknownEntityRequest handlers, which may set e.Result; Echo
 * answers each name with its own text, which makes the cells of a range visible. The tests cover
 * priority and grouping, calls and element access, ranges, fields looked up on an owner object,
 * logical operators and the type of remainder results.
 */
using System;
using Renlelia.StatementProcessor;
using Xunit;

namespace Tests
{
	public class ExpressionTests
	{
		/// <summary>
		/// A null context is replaced by a new empty one, so expressions without names need no
		/// setup.
		/// </summary>
		private static string Eval(string code, Context context = null)
		{
			return new Operation(code).Process(context ?? new Context()).ToString();
		}

		// A context that answers every unknown name with that name's text.
		private static Context Echo()
		{
			Context context = new Context();
			context.UnknownEntityRequest += (sender, e) => e.Result = new Renlelia.StatementProcessor.Object(e.EntityName);
			return context;
		}

		[Fact]
		public void ArithmeticFollowsPriorityAndGroups()
		{
			Assert.Equal("7", Eval("1+2*3"));
			Assert.Equal("9", Eval("(1+2)*3"));
			Assert.Equal("1024", Eval("2^10"));
			Assert.Equal("-1", Eval("1-2"));
			Assert.Equal("ab", Eval("\"a\"+\"b\""));
			Assert.Equal("True", Eval("1<2"));
			Assert.Equal("False", Eval("!(1==1)"));
			// Equal priorities group from the left however long the chain, and a sign binds to
			// its own operand wherever it stands.
			Assert.Equal("-8", Eval("1-2-3-4"));
			// ((64/4)/2)/2 = 4, whereas grouping from the right would give 64/(4/(2/2)) = 16.
			Assert.Equal("4", Eval("64/4/2/2"));
			// The minus before 3 is a sign, so the expression is read as 2 + (-3) - 4 = -5.
			Assert.Equal("-5", Eval("2+-3-4"));
			Assert.Equal("-10", Eval("(-5)*2"));
			Assert.Equal("0", Eval("-(1+2)+3"));
			// ! of the empty string is True, and ! of a non-empty string is False.
			Assert.Equal("True", Eval("!(\"\")"));
			Assert.Equal("False", Eval("!(\"a\")"));
		}

		[Fact]
		public void SyntaxErrorsAndUnknownNames()
		{
			Assert.Throws<ArgumentException>(() => new Operation("1+"));
			// A single = is rejected as an operator; comparison is written ==.
			Assert.Throws<ArgumentException>(() => new Operation("1 = 2"));
			// An unknown name with no handler does not throw; it evaluates to an object whose text
			// is "undefined".
			Assert.Equal("undefined", Eval("nobody"));
		}

		[Fact]
		public void CallsTrainsAndElements()
		{
			Context context = new Context();
			// A StatementFunction wraps a delegate over the argument array. This one returns the
			// number of arguments, so f(1;2;3) is 3, and the sign in f(-1; 2) stays part of the
			// first argument.
			context.GetEntity("f").Value = new StatementFunction(args => args.Length);
			Assert.Equal("3", Eval("f(1;2;3)", context));
			Assert.Equal("2", Eval("f(-1; 2)", context));
			// A parenthesised list separated by ";" forms an array indexed from zero, and indexing
			// a string gives its character as text.
			Assert.Equal("2", Eval("(1;2;3)[1]"));
			Assert.Equal("b", Eval("\"abc\"[1]"));
		}

		[Fact]
		public void RangeGivesEveryCellRowByRow()
		{
			// A1:B2 expands to every cell, row by row: A1, B1, then A2, B2. Spaces around ":" are
			// allowed, and X3 : X5 gives three cells.
			Renlelia.StatementProcessor.Object result = new Operation("A1:B2").Process(Echo());
			Renlelia.StatementProcessor.Object[] cells = (Renlelia.StatementProcessor.Object[])result.Value;
			Assert.Equal(new[] { "A1", "B1", "A2", "B2" }, Array.ConvertAll(cells, x => x.ToString()));
			Assert.Equal(3, ((Renlelia.StatementProcessor.Object[])new Operation("X3 : X5").Process(Echo()).Value).Length);
			// Inside a call, the range ends at the closing parenthesis.
			Context context = new Context();
			// COUNT reads its single argument as the range's array, so 2 columns by 2 rows gives
			// 4.
			context.GetEntity("COUNT").Value = new StatementFunction(args => ((Renlelia.StatementProcessor.Object[])args[0].Value).Length);
			context.UnknownEntityRequest += (sender, e) => e.Result = new Renlelia.StatementProcessor.Object(e.EntityName);
			Assert.Equal("4", Eval("COUNT(A1:B2)", context));
		}

		[Fact]
		public void RangeWithoutSecondCellThrows()
		{
			// The second end must be a cell name: both a missing end and a bare number after ":"
			// are rejected.
			Assert.Throws<ArgumentException>(() => new Operation("A1:"));
			Assert.Throws<ArgumentException>(() => new Operation("A1:5"));
		}

		[Fact]
		public void FieldsAreAskedFromTheOwnerObject()
		{
			// For a.b, the context is asked for a and answers with owner. b is then asked of
			// owner's own UnknownEntityRequest, not of the context, so the result carries owner's
			// "field " text.
			Renlelia.StatementProcessor.Object owner = new Renlelia.StatementProcessor.Object(1);
			owner.UnknownEntityRequest += (sender, e) => e.Result = new Renlelia.StatementProcessor.Object("field " + e.EntityName);
			Context context = new Context();
			context.UnknownEntityRequest += (sender, e) => e.Result = owner;
			Assert.Equal("field b", Eval("a.b", context));
			Assert.Equal("field b", Eval("(a).b", context));
		}

		[Fact]
		public void LogicalAndOr()
		{
			Assert.Equal("True", Eval("(1<2) && (2<3)"));
			Assert.Equal("False", Eval("(1>2) || (2>3)"));
			// Single | and & also accept numbers: 0 | 2 gives True and 1 & 0 gives False.
			Assert.Equal("True", Eval("0 | 2"));
			Assert.Equal("False", Eval("1 & 0"));
		}

		[Fact]
		public void ModuleFollowsDivisionTypes()
		{
			Assert.Equal("1", Eval("7%3"));
			// % keeps its operands' type: 7%3 stays the integer 1, while 7.5%2 gives 1.5. Two int
			// values give an int, and an integer remainder by zero throws DivideByZeroException.
			Assert.Equal("1.5", Eval("7.5%2"));
			Context context = new Context();
			context.GetEntity("seven").Value = 7;
			context.GetEntity("zero").Value = 0;
			Assert.IsType<int>(new Operation("seven%seven").Process(context).Value);
			Assert.Throws<DivideByZeroException>(() => new Operation("seven%zero").Process(context));
		}
	}
}
