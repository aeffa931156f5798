using System;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using Renlelia.Formats.RTF;

namespace Renlelia.GUI
{
	/// <summary>
	/// Описатель шрифта.
	/// </summary>
	[Serializable]
	public class FontDescriptor : ICloneable, IEquatable<FontDescriptor>
	{
		/// <summary>
		/// Возвращает размер шрифта по-умолчанию.
		/// </summary>
		public static float DefaultFontSize
		{
			get { return 9f; }
		}

		/// <summary>
		/// Возвращает или записывает имя семейства шрифтов.
		/// </summary>
		public string FamilyName { get; set; }
		/// <summary>
		/// Возвращает или записывает высоту шрифта.
		/// </summary>
		public float Size { get; set; }
		/// <summary>
		/// Возвращает или записывает стиль шрифта.
		/// </summary>
		public FontStyle Style { get; set; }
		/// <summary>
		/// Возвращает или записывает единицы измерения размера.
		/// </summary>
		public GraphicsUnit Unit { get; set; }
		/// <summary>
		/// Возвращает или задает набор символов шрифта.
		/// </summary>
		public byte CharSet { get; set; }
		/// <summary>
		/// Возвращает или записывает значение, принимающее истинное значение если шрифт является вертикальным
		/// и ложное - в противном случае.
		/// </summary>
		public bool VerticalFont { get; set; }

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public FontDescriptor()
		{
			FamilyName = FontFamily.GenericSansSerif.Name;
			Size = DefaultFontSize;
			Style = FontStyle.Regular;
			Unit = GraphicsUnit.Point;

			// Определяем набор символов шрифта по текущей кодировке.
			CharSet = CharsetCodepageConverter.CharsetByCodepage(Encoding.Default.CodePage);

			VerticalFont = false;
		}
		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		/// <param name="prototype">Шрифт, по которому необходимо заполнить свойства данного экземпляра.</param>
		/// <exception cref="System.ArgumentNullException">Переданный параметр равен null.</exception>
		public FontDescriptor(Font prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype");
			}

			FamilyName = prototype.FontFamily.Name;
			Size = prototype.Size;
			Style = prototype.Style;
			Unit = prototype.Unit;
			CharSet = prototype.GdiCharSet;
			VerticalFont = prototype.GdiVerticalFont;
		}
		/// <summary>
		/// Создает копию текущего экземпляра.
		/// </summary>
		/// <see cref="System.ICloneable.Clone"/>
		public object Clone()
		{
			return new FontDescriptor
			{
				FamilyName = FamilyName,
				Size = Size,
				Style = Style,
				Unit = Unit,
				CharSet = CharSet,
				VerticalFont = VerticalFont
			};
		}

		#region IEquatable<FontDescriptor> Members

		public override bool Equals(object obj)
		{
			FontDescriptor other = obj as FontDescriptor;
			// A null or foreign-typed object returns false.
			return other != null && Equals(other);
		}
		public bool Equals(FontDescriptor other)
		{
			// Null is never equal.
			if (other == null)
			{
				return false;
			}

			// Быстрая проверка на равенство ссылок.
			if (ReferenceEquals(this, null) && ReferenceEquals(other, null))
			{
				return true;
			}

			if (!ReferenceEquals(this, null) || !ReferenceEquals(other, null))
			{
				if (ReferenceEquals(this, null) || ReferenceEquals(other, null))
				{
					return false;
				}
			}

			// Size is a float compared exactly, so sizes that differ only by rounding are unequal.
			return FamilyName == other.FamilyName &&
				Size == other.Size &&
				Style == other.Style &&
				Unit == other.Unit &&
				CharSet == other.CharSet &&
				VerticalFont == other.VerticalFont;
		}

		#endregion

		/// <summary>
		/// A null family hashes like the generic sans-serif name. Hashes are summed, which can
		/// overflow and wrap without error in the default unchecked context.
		/// </summary>
		public override int GetHashCode()
		{
			return
				(FamilyName ?? FontFamily.GenericSansSerif.Name).GetHashCode() +
				Size.GetHashCode() +
				Style.GetHashCode() +
				Unit.GetHashCode() +
				CharSet.GetHashCode() +
				VerticalFont.GetHashCode();
		}
	}
}
