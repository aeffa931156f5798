namespace Renlelia.GUI.Controls
{
	/// <summary>Checkbox fields enumeration</summary>
	/// <remarks>
	/// Values can be included as flags,
	/// combine values using '|', exclude using '^'\
	/// check inclusion using '&amp;'
	/// </remarks>
	[System.Flags]
	public enum CheckButtonBorders
	{
		/// <summary>No borders selected</summary>
		None = 0,
		
		/// <summary>Border on left side</summary>
		Left = 1,
		/// <summary>Border on right side</summary>
		Right = 2,
		/// <summary>Border on left and right sides</summary>
		LeftRight = 3,
		
		/// <summary>Border on upper side</summary>
		Top = 4,
		/// <summary>Border on upper and left sides</summary>
		LeftTop = 5,
		/// <summary>Border on upper and right sides</summary>
		RightTop = 6,
		/// <summary>Border on upper, left and right sides</summary>
		LeftRightTop = 7,
		
		/// <summary>Border on downside</summary>
		Bottom = 8,
		/// <summary>Border on downside and left sides</summary>
		LeftBottom = 9,
		/// <summary>Border on downside and right sides</summary>
		RightBottom = 10,
		/// <summary>Border on downside, left and right sides</summary>
		LeftRightBottom = 11,
			
		/// <summary>Border on downside and upper sides</summary>
		TopBottom = 12,
		/// <summary>Border on downside, upper and left sides</summary>
		LeftTopBottom = 13,
		/// <summary>Border on downside, upper and right sides</summary>
		RightTopBottom = 14,
		/// <summary>Border on all sizes</summary>
		All = 15
	}

	/// <summary>Cell fields enumeration</summary>
	/// <remarks>
	/// Values can be included as flags,
	/// combine values using '|', exclude using '^'\
	/// check inclusion using '&amp;'
	/// </remarks>
	[System.Flags]
	public enum Borders
	{
		/// <summary>No borders selected</summary>
		None = 0,
		/// <summary>Border at left side</summary>
		Left = 1,
		/// <summary>Border at right side</summary>
		Right = 2,
		/// <summary>Border at upper side</summary>
		Top = 4,
		/// <summary>Border at downside</summary>
		Bottom = 8,
		/// <summary>Diagonal '/'</summary>
		NESWDiagonal = 16,
		/// <summary>Diagonal '\'</summary>
		NWSEDiagonal = 32,
		/// <summary>Internal horizontal lines</summary>
		InternalHorizontal = 64,
		/// <summary>Internal vertical lines</summary>
		InternalVertical = 128		
	};
}
