/*
 * Tests Script, which compiles its source in the given language at construction, so compile errors
 * throw ArgumentException there. Its public static fields serve as parameters, set before Invoke
 * and read after it.
 */
using System;
using Renlelia.Scripting;
using Xunit;

namespace Tests
{
	public class ScriptTests
	{
		[Fact]
		public void ScriptRunsWithParameters()
		{
			Script script = new Script("public static int X; public static int Y; Main(){ Y = X*2; }", Language.CSharp);
			script.SetParameter("X", 21);
			script.Invoke(null);
			Assert.Equal(42, script.GetParameter("Y"));
		}

		[Fact]
		public void ScriptWithAnErrorThrows()
		{
			ArgumentException error = Assert.Throws<ArgumentException>(() => new Script("Main(){ int x = ; }", Language.CSharp));
			Assert.Contains("error", error.Message);
			Assert.Throws<ArgumentException>(() => new Script("", Language.VBNet));
		}
	}
}
