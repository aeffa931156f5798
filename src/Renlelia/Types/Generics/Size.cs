using System;

namespace Renlelia.Types.Generics
{
	/// <summary>
	/// Обобщенный размер
	/// </summary>
	/// <typeparam name="T">Тип значений ширины и высоты</typeparam>
	[Serializable]
	public class Size<T>
	{
		/// <summary>
		/// Ширина
		/// </summary>
		private T width;

		/// <summary>
		/// Высота
		/// </summary>
		private T height;

		/// <summary>
		/// Ширина
		/// </summary>
		public virtual T Width
		{
			get { return width; }
			set { width = value; }
		}

		/// <summary>
		/// Высота
		/// </summary>
		public virtual T Height
		{
			get { return height; }
			set { height = value; }
		}

		/// <summary>
		/// Создает размер со значениями по умолчанию
		/// </summary>
		public Size()
		{
			// Both dimensions start at default(T), e.g. 0 for numbers, null for reference types.
			width = height = default(T);
		}

		/// <summary>
		/// Создает размер с заданными шириной и высотой
		/// </summary>
		/// <param name="width">Ширина</param>
		/// <param name="height">Высота</param>
		public Size(T width, T height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Возвращает строковое представление размера
		/// </summary>
		public override String ToString()
		{
			// Produces text such as "640x480"; null values become empty text.
			return String.Concat(width, "x", height);
		}
	}
}
