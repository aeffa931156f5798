/*
 * Tests the shared types: the font cache, FontDescriptor copies and equality, the settable array
 * base and its ValueUpdated event, and the rich-text form of an embedded object. ArrayOf adapts a
 * plain array to CustomArrayWithSeter by giving Count and element access; its setValue calls the
 * base setValue before storing the value.
 */
using System;
using System.Drawing;
using Renlelia.GUI;
using Renlelia.Types;
using Renlelia.Types.Generics;
using Xunit;

namespace Tests
{
	public class TypesTests
	{
		// A settable array over a plain array, as a program would give to a header strip.
		public class ArrayOf<T> : CustomArrayWithSeter<T>
		{
			private T[] items;
			public ArrayOf(params T[] items) { this.items = items; }
			public override int Count { get { return items.Length; } }
			protected override T getValue(int index) { return items[index]; }
			protected override void setValue(int index, T value) { base.setValue(index, value); items[index] = value; }
		}

		[Fact]
		public void DefaultFontIsCachedOnce()
		{
			Font font = FontCacher.GetFont(new FontDescriptor());
			// A default FontDescriptor yields a 9-point font, and asking again returns the same
			// instance, which is also listed in CachedFonts.
			Assert.Equal(9, font.Size);
			Assert.Same(font, FontCacher.GetFont(new FontDescriptor()));
			Assert.Contains(font, FontCacher.CachedFonts);
			Assert.Equal(0, Renlelia.Formats.RTF.CharsetCodepageConverter.CodepageByCharset(1));
		}

		[Fact]
		public void FontDescriptorFromAFont()
		{
			using (Font font = new Font(FontFamily.GenericSerif, 12, FontStyle.Bold))
			{
				FontDescriptor descriptor = new FontDescriptor(font);
				Assert.Equal(FontStyle.Bold, descriptor.Style);
				// A clone equals its source, and a default descriptor differs from one made from a
				// 12-point bold serif font.
				Assert.True(descriptor.Equals(descriptor.Clone()));
				Assert.False(descriptor.Equals(new FontDescriptor()));
			}
		}

		[Fact]
		public void SettableArrayTellsAboutValues()
		{
			ArrayOf<string> array = new ArrayOf<string>("a", "b");
			SetValueEventArgs<string> updated = null;
			array.ValueUpdated += (sender, e) => updated = e;
			array[1] = "c";
			Assert.Equal(1, updated.Index);
			Assert.Equal("c", array[1]);
			string[] copy = new string[3];
			array.CopyTo(copy, 1);
			// CopyTo at index 1 fills copy[1] and copy[2] and leaves copy[0] null. At index 2 the
			// second element would land at 3, past the end, so it throws.
			Assert.Equal(new[] { null, "a", "c" }, copy);
			Assert.Throws<ArgumentOutOfRangeException>(() => array.CopyTo(copy, 2));

			// A handler may replace the value it is told about, once.
			int raised = 0;
			array.ValueUpdated += (sender, e) =>
			{
				// raised++ == 0 is true only on the first call, so later writes are left
				// unchanged. The upper-cased "D" is what gets stored, and updated sees it too,
				// which shows both handlers receive the same args object, raised once.
				if (raised++ == 0)
					e.Value = e.Value.ToUpper();
			};
			array[0] = "d";
			Assert.Equal("D", array[0]);
			Assert.Equal("D", updated.Value);
			Assert.Equal(1, raised);
		}

		[Fact]
		public void EmbeddedObjectIsWrittenAsRichText()
		{
			McEmbed embed = new McEmbed();
			embed.Type = "pic";
			embed.Fields["w"] = "10";
			embed.Value = "v";
			// Type becomes an \mc control word, each field becomes an ignorable {\*\mc…} group,
			// and the value goes into {\mcval …}. Size<int> is written as width x height.
			Assert.Equal(@"{\mcembed\mcpic{\*\mcw 10}{\mcval v}}", embed.ToString());
			Assert.Equal("2x3", new Size<int>(2, 3).ToString());
		}
	}
}
