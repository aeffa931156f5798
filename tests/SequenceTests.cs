/*
 * ByElements returns a sequence that continues the given terms, indexed from zero, or null when
 * the terms do not fit its pattern.
 */
using System;
using Renlelia.Sequences;
using Xunit;

namespace Tests
{
	public class SequenceTests
	{
		[Fact]
		public void FibonacciIsRecognisedAndContinued()
		{
			// The terms continue with 8 and then 13, which lands at index 5.
			Assert.Equal("13", FibonacciSequence.ByElements(new[] { "1", "2", "3", "5" })[5]);
			Assert.Null(FibonacciSequence.ByElements(new[] { "1", "2", "4" }));
		}

		[Fact]
		public void GeometricIsRecognisedAndContinued()
		{
			Assert.Equal("54", GeometricSequence.ByElements(new[] { "2", "6", "18" })[3]);
			Assert.Null(GeometricSequence.ByElements(new[] { "2", "6", "20" }));
		}
	}
}
