/*
 * Serializable segment adding only a color, stored in a plain backing field.
 */
using System;
using System.Drawing;

namespace Renlelia.Types.LineSegments
{
    [Serializable]
	public sealed class LineSegment : Segment
	{
		Color color;
		public Color Color { get { return color; } set { color = value; } }

		public LineSegment()
			: base()
		{
		}
	}
}
