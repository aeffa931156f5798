using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Renlelia.Formats.RTF;

namespace Renlelia.Types
{
	/// <summary>
	/// Представляет встраиваемый объект.
	/// </summary>
	[Serializable]
	public class McEmbed
	{
		/// <summary>
		/// Словарь с данными.
		/// </summary>
		private Dictionary<string, string> fields;
		/// <summary>
		/// Тип объекта.
		/// </summary>
		private string type;
		/// <summary>
		/// Значение.
		/// </summary>
		private string value;

		/// <summary>
		/// Возвращает словарь с данными.
		/// </summary>
		public Dictionary<string, string> Fields
		{
			get { return fields; }
		}
		/// <summary>
		/// Возвращает или записывает тип.
		/// </summary>
		public string Type
		{
			get { return type; }
			set { type = value; }
		}
		/// <summary>
		/// Возвращает или записывает значение встраиваемого объекта.
		/// </summary>
		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public McEmbed()
		{
			fields = new Dictionary<string, string>();
			type = null;
		}
		/// <summary>
		/// Возвращает строковое представление объекта.
		/// </summary>
		/// <returns>Строковое представление объекта.</returns>
		/// <remarks>Встраиваемый объект представляется в виде кода RTF.</remarks>
		public override string ToString()
		{
			var sb = new StringBuilder("{\\mcembed");

			// Тип
			if (!string.IsNullOrEmpty(type))
			{
				sb.Append("\\mc");
				sb.Append(type);
			}

			// Данные
			foreach (var pair in fields)
			{
				sb.Append("{\\*\\mc");
				sb.Append(pair.Key);
				sb.Append(' ');
				sb.Append(pair.Value);
				sb.Append("}");
			}

			// Значение
			if (!string.IsNullOrEmpty(value))
			{
				sb.Append("{\\mcval ");
				sb.Append(value);
				sb.Append("}");
			}

			sb.Append("}");

			return sb.ToString();
		}
	}
}
