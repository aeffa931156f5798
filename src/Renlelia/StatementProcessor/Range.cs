using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Renlelia.StatementProcessor
{
	/// <summary>
	/// A rectangle of cells such as A1:B2, read at the start of code.
	/// </summary>
	public sealed class Range : Statement
	{
		private int firstColumn;
		private int firstRow;
		private int lastColumn;
		private int lastRow;

		/// <summary>
		/// Reads the range at the start of code; Code is what it consumed.
		/// </summary>
		/// <param name="code">Code that starts with a range</param>
		public Range(string code)
		{
			if (code == null)
				throw new ArgumentNullException("code");
			Match m = Regex.Match(code, @"^\s*([A-Z]+)(\d+)\s*:\s*([A-Z]+)(\d+)");
			if (!m.Success)
				throw new ArgumentException("Invalid range description");

			int column1 = Pelvira.Util.ConvertIndex(m.Groups[1].Value);
			int column2 = Pelvira.Util.ConvertIndex(m.Groups[3].Value);
			int row1 = int.Parse(m.Groups[2].Value);
			int row2 = int.Parse(m.Groups[4].Value);
			firstColumn = Math.Min(column1, column2);
			lastColumn = Math.Max(column1, column2);
			firstRow = Math.Min(row1, row2);
			lastRow = Math.Max(row1, row2);
			Code = m.Value;
		}

		/// <summary>
		/// Gives the entities of every cell of the rectangle, row by row.
		/// </summary>
		/// <param name="context">Context that holds the cells</param>
		/// <returns>Object whose value is the array of cells</returns>
		public override Object Process(Context context)
		{
			List<Object> cells = new List<Object>();
			for (int row = firstRow; row <= lastRow; row++)
				for (int column = firstColumn; column <= lastColumn; column++)
					cells.Add(context.GetEntity(Pelvira.Util.ConvertIndex(column) + row));

			return new Object(cells.ToArray());
		}

		/// <summary>
		/// Returns the range text, such as A1:B2
		/// </summary>
		public override string ToString()
		{
			return Pelvira.Util.ConvertIndex(firstColumn) + firstRow + ":" + Pelvira.Util.ConvertIndex(lastColumn) + lastRow;
		}
	}
}
