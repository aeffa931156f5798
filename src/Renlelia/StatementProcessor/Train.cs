using System;
using System.Collections.Generic;

namespace Renlelia.StatementProcessor
{
	/// <summary>
	/// Описывает поток объектов
	/// </summary>
	public sealed class Train : Statement
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		/// <param name="values">Элементы потока объектов</param>
		public Train(object[] values)
		{
			// Each raw value is wrapped as an immediate statement that returns it unchanged.
			if (values == null)
				throw new ArgumentNullException();

			statements = new ImmediateStatement[values.Length];
			for (int i = 0; i < statements.Length; i++)
				statements[i] = new ImmediateStatement(new Object(values[i]));
		}

		private Statement[] statements;
		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		/// <param name="code">Код, представляющий поток объектов</param>
		public Train(string code)
		{
			if (code == null)
				throw new ArgumentNullException("code");
			// Empty code throws IndexOutOfRangeException here instead of ArgumentException.
			if (code[0] != '(')
				throw new ArgumentException();

			List<Statement> temp = new List<Statement>();
			int i = 1;
			// True while the last separator was ';' with nothing after it; "()" leaves it true and
			// is rejected as missing an element.
			bool e = true;
			while (code[i] != ')')
			{
				temp.Add(new Operation(code.Substring(i)));
				// Advances by the parsed operation's Code length, so Operation must report exactly
				// the characters it consumed.
				i += temp[temp.Count - 1].Code.Length;

				// Running off the end without ')' throws IndexOutOfRangeException.
				for (; char.IsWhiteSpace(code[i]); i++) ;
				if (code[i] != ';' && code[i] != ')')
					throw new ArgumentException("invalid char '" + code[i] + "' in train definition");
				else if (e = (code[i] == ';'))
					i++;
			}
			if (e)
				throw new ArgumentException("Missing element in train defenition");
			if (code[i] != ')')
				throw new ArgumentException("invalid char '" + code[i] + "' in train definition");

			statements = temp.ToArray();
			// Keeps only the text through the closing parenthesis; anything after it is left for
			// the caller.
			Code = code.Substring(0, i + 1);
		}

		/// <summary>
		/// Обрабатывает поток объеков
		/// </summary>
		/// <param name="context">Контекст, содержащий метод, в котором выполняется обработка объекта</param>
		/// <returns>Обработанный объект</returns>
		public override Object Process(Context context)
		{
			// Elements are evaluated in order against the same context and gathered into one
			// array-valued object.
			Object[] result = new Object[statements.Length];
			for (int i = 0; i < statements.Length; i++)
				result[i] = statements[i].Process(context);

			return new Object(result);
		}

		/// <summary>
		/// Возвращает строку, описывающую данный экземпляр
		/// </summary>
		/// <returns>Строковое представление</returns>
		public override string ToString()
		{
			string result = "(";
			for (int i = 0; i < statements.Length; i++)
				result += statements[i].ToString() + (i + 1 != statements.Length ? ";" : "");

			return result + ")";
		}
	}
}
