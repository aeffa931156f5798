/*
 * Exercises the data source classes through their cells. Each test builds a SimpleDataSource from
 * an owner, a record count and an item count, writes BackValue text and reads the computed
 * FrontValue. Text starting with "=" is expected to be evaluated as a formula, and other text is
 * shown as written. One test answers UnknownEntityRequest so that a formula can name another cell
 * and record a dependency on it. Other tests cover a proxy that overrides single cells of a host,
 * its binary round trip, and the bounds rules of Records.CopyTo.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Renlelia.DataSources;
using Xunit;

namespace Tests
{
	public class DataSourceTests
	{
		/// <summary>
		/// The owner has no members. It is marked [Serializable] because the proxy test writes a
		/// data source built with it through BinaryFormatter, which requires that mark on every
		/// type it reaches.
		/// </summary>
		[Serializable]
		private class Owner : IDataSourceOwner { }

		/// <summary>
		/// The record index comes first and the item index second, so Cell(s, 1, 0) is the first
		/// item of the second record.
		/// </summary>
		private static DataSource.Item Cell(DataSource source, int record, int item)
		{
			return source.Records[record].Items[item];
		}

		[Fact]
		public void FormulaCellsAreComputed()
		{
			SimpleDataSource source = new SimpleDataSource(new Owner(), 2, 2);
			Cell(source, 0, 0).BackValue = "=1+2";
			// Arguments are separated by ";" and PI is a named value, so ROUND(PI*2;2) rounds
			// 6.283… to two places and shows "6.28".
			Cell(source, 0, 1).BackValue = "=ROUND(PI*2;2)";
			Cell(source, 1, 0).BackValue = "plain";
			Assert.Equal("3", Cell(source, 0, 0).FrontValue);
			Assert.Equal("6.28", Cell(source, 0, 1).FrontValue);
			Assert.Equal("plain", Cell(source, 1, 0).FrontValue);
		}

		[Fact]
		public void BuiltInFunctions()
		{
			SimpleDataSource source = new SimpleDataSource(new Owner(), 1, 1);
			DataSource.Item cell = Cell(source, 0, 0);
			// The expected 0.5 shows that SIN reads its argument in degrees. The result is
			// compared to 10 decimal places because the text of a double can carry rounding noise.
			cell.BackValue = "=SIN(30)";
			Assert.Equal(0.5, double.Parse(cell.FrontValue), 10);
			cell.BackValue = "=ROUND(2.6)";
			Assert.Equal("3", cell.FrontValue);
			cell.BackValue = "=SQRT(16)";
			Assert.Equal("4", cell.FrontValue);
			cell.BackValue = "=IF(1>2;\"yes\";\"no\")";
			Assert.Equal("no", cell.FrontValue);
			// SPLIT yields an array and [1] picks the second element, counting from zero, so
			// splitting "a,b" on "," gives "b".
			cell.BackValue = "=SPLIT(\"a,b\";\",\")[1]";
			Assert.Equal("b", cell.FrontValue);
			cell.BackValue = "=true & false";
			Assert.Equal("False", cell.FrontValue);
		}

		[Fact]
		public void BadFormulaShowsError()
		{
			SimpleDataSource source = new SimpleDataSource(new Owner(), 1, 1);
			Cell(source, 0, 0).BackValue = "=1+";
			// A formula that does not parse does not throw from the setter; the cell's front value
			// becomes text starting with "#ERROR:".
			Assert.StartsWith("#ERROR:", Cell(source, 0, 0).FrontValue);
		}

		[Fact]
		public void DependantsFollowTheCellsTheyReferTo()
		{
			SimpleDataSource source = new SimpleDataSource(new Owner(), 1, 2);
			DataSource.Item a = Cell(source, 0, 0);
			DataSource.Item b = Cell(source, 0, 1);
			// The source asks this handler for names it does not know, and only "A1" is answered.
			// Calling AddDependency on the item being computed ties b to a, which is what lets b
			// go stale when a changes.
			source.UnknownEntityRequest += (sender, e) =>
			{
				if (e.EntityName == "A1")
				{
					e.ProcessingItem.AddDependency(a);
					e.Result = new Renlelia.StatementProcessor.Object(double.Parse(a.FrontValue));
				}
			};
			a.BackValue = "=2";
			b.BackValue = "=A1*10";
			Assert.Equal("20", b.FrontValue);
			// Rewriting a marks b as invalid, and reading b.FrontValue recomputes it as 3*10 = 30.
			a.BackValue = "=3";
			Assert.False(b.IsValidFrontValue);
			Assert.Equal("30", b.FrontValue);
			// b already depends on a, so making a depend on b would close a cycle, and a cell may
			// not depend on itself; both are refused with ArgumentException.
			Assert.Throws<ArgumentException>(() => a.AddDependency(b));
			Assert.Throws<ArgumentException>(() => a.AddDependency(a));
		}

		[Fact]
		public void ProxyOverridesWithoutTouchingTheHost()
		{
			SimpleDataSource host = new SimpleDataSource(new Owner(), 2, 1);
			Cell(host, 0, 0).BackValue = "host";
			// The proxy starts by showing the host's cells. OverrideItem(0, 0) gives it its own
			// cell at record 0, item 0, while the untouched cells stay the host's own objects, as
			// Assert.Same checks.
			DataSourceProxy proxy = new DataSourceProxy(host);
			Assert.Equal("host", Cell(proxy, 0, 0).FrontValue);
			proxy.OverrideItem(0, 0);
			Cell(proxy, 0, 0).BackValue = "proxy";
			Assert.Equal("proxy", Cell(proxy, 0, 0).FrontValue);
			Assert.Equal("host", Cell(host, 0, 0).FrontValue);
			Assert.Same(Cell(host, 1, 0), Cell(proxy, 1, 0));

			// A proxy with overridden cells can be saved and read back.
			using (MemoryStream stream = new MemoryStream())
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, proxy);
				// The stream is rewound first, or Deserialize would start reading at the end.
				stream.Position = 0;
				Assert.Equal("proxy", Cell((DataSourceProxy)formatter.Deserialize(stream), 0, 0).FrontValue);
			}
		}

		[Fact]
		public void RecordsCopyToNeedsRoomAfterTheIndex()
		{
			// There are three records of one item each. Copying at index 2 fills array[2] to
			// array[4] and leaves the slots before it null. At index 3 the last record would land
			// at 5, past the end, and an array of two slots cannot hold three records, so both
			// calls throw.
			SimpleDataSource source = new SimpleDataSource(new Owner(), 3, 1);
			DataSource.Record[] array = new DataSource.Record[5];
			source.Records.CopyTo(array, 2);
			Assert.Null(array[1]);
			Assert.Same(source.Records[2], array[4]);
			Assert.Throws<ArgumentOutOfRangeException>(() => source.Records.CopyTo(array, 3));
			Assert.Throws<ArgumentOutOfRangeException>(() => source.Records.CopyTo((Array)new object[2], 0));
		}
	}
}
