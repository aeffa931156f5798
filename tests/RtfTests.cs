/*
 * Tests the RTF node model. Node.Parse turns RTF text into a tree of nodes, tags and plain
 * fragments; PlainText joins the visible text, and ToString writes RTF back. The tests cover
 * code-page escapes, appending, cloning, removing tags and fragments, finding the tags in force at
 * a fragment, escaping of special characters, and the two error modes of parsing.
 */
using System;
using Renlelia.Formats.RTF;
using Xunit;

namespace Tests
{
	public class RtfTests
	{
		[Fact]
		public void ParsesPlainTextWithItsCodePage()
		{
			// The \' escapes are read through the code page set by \ansicpg1251. After \b0, one
			// space ends the control word, so "  world" leaves a single space.
			Node node = Node.Parse(@"{\rtf1\ansi\ansicpg1251\b \'cf\'f0\'e8\b0  world\par}");
			Assert.Equal("При world", node.PlainText);
			Assert.Equal(1251, CharsetCodepageConverter.CodepageByCharset(204));
			// A nested group reads its escapes through the code page of the document.
			Assert.Equal("При", Node.Parse(@"{\rtf1\ansi\ansicpg1251{\b \'cf\'f0\'e8}}").PlainText);
		}

		[Fact]
		public void EditsAndWritesBack()
		{
			Node node = Node.Parse(@"{\rtf1\b one\par}");
			// Appending joins both texts as "onetwo", and the expected output keeps a single \b
			// and a single \par.
			node.Append(Node.Parse(@"{\rtf1\b two\par}"));
			Assert.Equal(@"{\rtf1\b onetwo\par}", node.ToString());

			// Removing \b from the clone leaves the original's tags in place.
			Node copy = (Node)node.Clone();
			copy.RemoveAllTags("b");
			Assert.DoesNotContain(@"\b", copy.ToString());
			Assert.Contains(@"\b", node.ToString());

			// Inserting at fragment index 1 puts "new " ahead of the existing text, and removing
			// index 1 takes it out again.
			copy.InsertFragment(1, new Plain("new "));
			Assert.StartsWith("new ", copy.PlainText);
			copy.RemoveFragment(1);
			Assert.False(copy.PlainText.StartsWith("new "));

			// Removing tags inside a nested group shows in the plain text of the whole document.
			Node hidden = Node.Parse(@"{\rtf1 a{\v b}}");
			// \v hides the nested b from PlainText, though ToString keeps it. RemoveAllTags also
			// reaches the nested group, which makes b visible.
			Assert.Equal(@"{\rtf1 a{\v b}}", hidden.ToString());
			Assert.Equal("a", hidden.PlainText);
			hidden.RemoveAllTags("v");
			Assert.Equal("ab", hidden.PlainText);
		}

		[Fact]
		public void TagsInForceAreFound()
		{
			Node node = Node.Parse(@"{\rtf1\fs20 a{\fs30 b}}");
			Node inner = (Node)Array.Find(node.Fragments, x => x is Node);
			Plain b = inner.PlainTextFragments[0];
			// GetActualTag finds the fs in force: 30 inside the inner group and 20 outside it.
			// GetActualTags also includes the enclosing rtf tag.
			Assert.Equal(30, b.GetActualTag("fs").Parameter);
			Assert.Equal(20, node.PlainTextFragments[0].GetActualTag("fs").Parameter);
			Assert.Contains(b.GetActualTags(), x => x.Name == "rtf");
		}

		[Fact]
		public void EscapingAndErrors()
		{
			Assert.Equal(@"a\{b\}\\c", new Plain("a{b}\\c").ToString());
			// ToString(true) also writes a tab as \tab and a newline as \par.
			Assert.Equal(@"a\tab \{\par \}", new Plain("a\t{\n}").ToString(true));
			Assert.Equal(@"\fs-24", Tag.Parse(@"\fs-24").ToString());
			Assert.Equal(-24, Tag.Parse(@"\fs-24").Parameter);
			// Tag.Parse needs the leading backslash.
			Assert.Throws<FormatException>(() => Tag.Parse("fs"));
			// With true, malformed input gives null instead of a FormatException, both for text
			// outside any group and for a group that is never closed.
			Assert.Null(Node.Parse("hello", true));
			Assert.Null(Node.Parse("{\\rtf1 a\n", true));
			Assert.Throws<FormatException>(() => Node.Parse("hello"));
		}
	}
}
