using System;

namespace Renlelia.Types.LineSegments
{
	[Serializable]
	public class TextSegment : Segment
	{
		/// <summary>
		/// Размер шрифта печати
		/// </summary>
		double fontSize;
		public double FontSize { get { return fontSize; } set { fontSize = value; } }

		/// <summary>
		/// Текст
		/// </summary>
		string _string;
		public string Text { get { return _string; } set { _string = value; } }

		/// <summary>
		/// Коэффициент масштабирования по X. По умолчанию, равен нулю.
		/// </summary>
		double scaleX;
		/// <summary>
		/// Zero is the default. The code here does not show what zero means.
		/// </summary>
		public double ScaleX { get { return scaleX; } set { scaleX = value; } }
		/// <summary>
		/// Угол наклона шрифта.
		/// </summary>
		double oblique;
		public double Oblique { get { return oblique; } set { oblique = value; } }

		/// <summary>
		/// Возвращает или задает горизонтальное выравнивание текста.
		/// </summary>
		HorizontalAlignment horizontalAlign;
		public HorizontalAlignment HorizontalAlign { get { return horizontalAlign; } set { horizontalAlign = value; } }

		/// <summary>
		/// Возвращает или задает вертикальное выравнивание текста.
		/// </summary>
		VerticalAlignment verticalAlign;
		public VerticalAlignment VerticalAlign { get { return verticalAlign; } set { verticalAlign = value; } }
  
		public TextSegment()
            : base()
        {
			// Defaults are no scale, size 17, empty text and no slant.
			scaleX = 0;
			fontSize = 17;
			_string = "";
			oblique = 0;
		}
	}
}
