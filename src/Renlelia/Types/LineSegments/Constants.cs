using System;

namespace Renlelia.Types.LineSegments
{
    /// <summary>
    /// Horizontal alignment
    /// </summary>
    [Serializable]
    public enum HorizontalAlignment : int
    {
        /// <summary>Left</summary>
        Left = 0,
        /// <summary>Center</summary>
        Center = 1,
        /// <summary>Right</summary>
        Right = 2
    }

    /// <summary>
    /// Vertical alignment
    /// </summary>
    [Serializable]
    public enum VerticalAlignment : int
    {
        /// <summary>Top</summary>
        Top = 0,
        /// <summary>Center</summary>
        Center = 1,
        /// <summary>Bottom</summary>
        Bottom = 2
    }
}
