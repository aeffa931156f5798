using System;

namespace Renlelia.Types.LineSegments
{
	/// <summary>
	/// Base of the segments of a line: text and line segments.
	/// </summary>
	[Serializable]
	public abstract class Segment
	{
	}
}
