using System;
using System.Collections.Generic;

namespace Renlelia.DataSources
{
	/// <summary>
	/// Прокси источника данных
	/// </summary>
	[Serializable]
	public class DataSourceProxy: DataSource
	{
		/// <summary>
		/// Переопределенные записи источника данных
		/// </summary>
		private _RecordsOverrides overrides;

		/// <summary>
		/// Хост данного источника данных
		/// </summary>
		public DataSource Host { get; private set; }

		/// <summary>
		/// Записи данных
		/// </summary>
		public override RecordCollection Records { get { return overrides; } }

		/// <summary>
		/// Пустой конструктор
		/// </summary>
		private DataSourceProxy()
			: base(null)
		{ overrides = new _RecordsOverrides(this); }

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		/// <param name="host">Хост</param>
		public DataSourceProxy(DataSource host)
			: base(host.Owner)
		{
			// Owner comes from the host, so the proxy shares it.
			Host = host;
			overrides = new _RecordsOverrides(this);
		}

		#region Nested types

		/// <summary>
		/// Row count always follows the host; overridden rows replace host rows by index, all
		/// others are read live from the host.
		/// </summary>
		[Serializable]
		private class _RecordsOverrides: RecordCollection
		{
			public Dictionary<Int32, Record> overrides { get; set; }

			public DataSourceProxy Parent { get; private set; }

			public override Int32 Count { get { return Parent.Host.Records.Count; } }

			protected override Record getValue(Int32 index)
			{
				// Negative indices are not checked here; they reach the host collection.
				if (index >= Count)
					throw new ArgumentOutOfRangeException("index");
				Record ovr = null;
				if (overrides.TryGetValue(index, out ovr))
					return ovr;
				return Parent.Host.Records[index];
			}

			public _RecordsOverrides(DataSourceProxy parent)
			{
				Parent = parent;
				overrides = new Dictionary<Int32, Record>();
			}
		}

		/// <summary>
		/// Built with an empty base array; all reads go through overrides or the host row.
		/// </summary>
		[Serializable]
		private class _ItemsOverrides: ItemCollection
		{
			public Dictionary<Int32, Item> overrides { get; set; }

			public ItemCollection Host { get; private set; }


			public override Int32 Count { get { return Host.Count; } }

			protected override Item getValue(Int32 index)
			{
				if (index >= Count)
					throw new ArgumentOutOfRangeException("index");
				Item ovr = null;
				if (overrides.TryGetValue(index, out ovr))
					return ovr;
				return Host[index];
			}

			public _ItemsOverrides(ItemCollection host)
				: base(0, null)
			{
				Host = host;
				overrides = new Dictionary<int, Item>();
			}
		}


		#endregion

		#region Методы переопределения строк и ячеек

		/// <summary>
		/// Переопределяет строку по индексу
		/// </summary>
		/// <param name="index">Индекс переопределяемой строки</param>
		public void OverrideRecord(Int32 index)
		{
			// Creates a row wrapper over the host row with no cells replaced yet; calling again
			// keeps existing overrides.
			if (!overrides.overrides.ContainsKey(index))
				overrides.overrides[index] = new Record(new _ItemsOverrides(Host.Records[index].Items));
		}

		/// <summary>
		/// Переопределяет ячейку по индексу
		/// </summary>
		/// <param name="recordIndex">Индекс строки</param>
		/// <param name="itemIndex">Индекс ячейки</param>
		public void OverrideItem(Int32 recordIndex, Int32 itemIndex)
		{
			if (!IsRecordOverride(recordIndex))
				OverrideRecord(recordIndex);

			// The overridden cell is a clone of the current host cell, holding its values but no
			// dependency links.
			if (!((overrides.overrides[recordIndex].Items as _ItemsOverrides).overrides.ContainsKey(itemIndex)))
				(overrides.overrides[recordIndex].Items as _ItemsOverrides).overrides[itemIndex] = overrides.overrides[recordIndex].Items[itemIndex].Clone() as Item;
		}

		/// <summary>
		/// Проверяет, переопределена ли строка
		/// </summary>
		/// <param name="index">Индекс строки</param>
		/// <returns><b>true</b>, если строка переопределена</returns>
		public Boolean IsRecordOverride(Int32 index)
		{
			// Only rows made by OverrideRecord or OverrideItem count; cell overrides always imply
			// a row override.
			return overrides.overrides.ContainsKey(index);
		}

		#endregion
	}
}
