using System;

namespace Renlelia.StatementProcessor
{
	/// <summary>
	/// Базовый класс для всех объектов (значений), возвращаемых
	/// процессором языка расчета минимального размера и
	/// объема работ.
	/// </summary>
	[Serializable]
	public class Object : Object<object>
	{
		/// <summary>
		/// Создает пустой объект.
		/// </summary>
		public Object()
			: base()
		{
		}
		/// <summary>
		/// Создает инициализированный объект.
		/// </summary>
		/// <param name="value">Инициализирующее значение.</param>
		public Object(object value)
			: base(value)
		{
		}

		// Операторы приведения
		public static implicit operator Object(int source)
		{
			return new Object(source);
		}
		public static implicit operator Object(string source)
		{
			return new Object(source);
		}
		public static implicit operator Object(double source)
		{
			return new Object(source);
		}
		public static implicit operator Object(bool source)
		{
			return new Object(source);
		}
		public static implicit operator Object(StatementFunction source)
		{
			return new Object(source);
		}
	}
}
