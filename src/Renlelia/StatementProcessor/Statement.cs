using System;

namespace Renlelia.StatementProcessor
{
	/// <summary>
	/// Описывает обработчик объектов
	/// </summary>
	/// <remarks>Обработка объекта должна выполняться в переопределенном методе <see cref="Process"/></remarks>
	public abstract class Statement : Object<object>
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		protected Statement()
			: base(null)
		{
		}

		/// <summary>
		/// Обработчик объекта
		/// </summary>
		/// <param name="context">Контекст, содержащий метод, в котором выполняется обработка объекта</param>
		/// <returns>Обработанный объект</returns>
		public abstract Object Process(Context context);

		/// <summary>
		/// Set by derived parsers to the exact consumed source text; Train uses its length to
		/// advance.
		/// </summary>
		private string code;
		/// <summary>
		/// Возвращает исходное выражение обработчика
		/// </summary>
		public virtual string Code
		{
			get
			{
				return this.code;
			}
			protected set
			{
				this.code = value;
			}
		}
		/// <summary>
		/// Возвращает текстовое представление обработчика
		/// </summary>
		/// <returns><see cref="System.Type"/>обработчика</returns>
		public override string ToString()
		{
			// Prints the runtime type name, not Code or the value.
			return GetType().ToString();
		}
	}
}
