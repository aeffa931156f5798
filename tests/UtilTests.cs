/*
 * Tests helpers in Util: letter names for indexes, number parsing that accepts either decimal mark
 * or falls back to a default, and natural ordering of strings with digits.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Xunit;

namespace Tests
{
	public class UtilTests
	{
		[Fact]
		public void LettersAndNumbers()
		{
			// Letters count from zero like spreadsheet columns: A is 0, Z is 25, AA is 26 and AB
			// is 27.
			Assert.Equal("AB", Util.ConvertIndex(27));
			Assert.Equal(27, Util.ConvertIndex("AB"));
			Assert.Equal("Z", Util.ConvertIndex(25));
			Assert.Equal("AA", Util.ConvertIndex(26));
			Assert.Equal(0, Util.ConvertIndex("A"));
			Assert.Throws<ArgumentNullException>(() => Util.ConvertIndex(null));
		}

		[Fact]
		public void TolerantParsing()
		{
			// Both a comma and a point are read as the decimal mark, and text that cannot be
			// parsed gives the default.
			Assert.Equal(1.5, Util.ToDoubleEx("1,5"));
			Assert.Equal(1.5, Util.ToDoubleEx("1.5"));
			Assert.Equal(7, Util.ToDoubleEx("x", 7.0));
			Assert.Equal(12, Util.ToInt32Ex("12", 0));
			Assert.Equal(3, Util.ToInt32Ex("x", 3));
		}

		[Fact]
		public void NaturalOrder()
		{
			List<string> items = new List<string> { "item10", "item2", "", "item1a" };
			items.Sort(new NaturalComparer());
			Assert.Equal(new[] { "", "item1a", "item2", "item10" }, items);
			// Digit runs compare by number rather than by text, so 1000000000 is greater than
			// 999999999; the empty string sorts first.
			Assert.True(Util.CompareStrDigit("v1000000000", "v999999999") > 0);
			Assert.Equal(4, Util.FirstOrDefault(new[] { 1, 4, 6 }, x => x > 3, -1));
			Assert.Equal(-1, Util.FirstOrDefault(new[] { 1 }, x => x > 3, -1));
		}
	}
}
