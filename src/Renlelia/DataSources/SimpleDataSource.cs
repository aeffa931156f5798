using System;

namespace Renlelia.DataSources
{
	/// <summary>
	/// Представляет источник данных, основанный на списке значений.
	/// </summary>
	[Serializable]
	public sealed class SimpleDataSource : DataSource
	{
		/// <summary>
		/// Количество записей.
		/// </summary>
		private int rows;
		/// <summary>
		/// Количество полей в записи.
		/// </summary>
		private int columns;
		/// <summary>
		/// Значения полей.
		/// </summary>
		private Item[,] items;
		[NonSerialized]
		private DataSource.RecordCollection records;

		public override DataSource.RecordCollection Records
		{
			// Built on first access and not serialized, so it is rebuilt after deserialization.
			// The records call back into items rather than copying them.
			get
			{
				// Отложенная инициализация.
				return records ??
					(records = new DataSource.RecordCollection(rows, x =>
					{
						return new DataSource.Record(
							new DataSource.ItemCollection(columns, y =>
							{
								// x is the record index in 0..rows-1 and y is the field index in
								// 0..columns-1.
								return items[x, y];
							})
						);
					}
					));
			}
		}

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		/// <param name="owner">Владелец источника данных.</param>
		/// <param name="recordsCount">Количество записей.</param>
		/// <param name="recordSize">Количество полей в записи.</param>
		public SimpleDataSource(IDataSourceOwner owner, int recordsCount, int recordSize)
			: base(owner)
		{
			rows = recordsCount;
			columns = recordSize;
			// Every cell is pre-filled with an Item owned by this source, so the grid has no null
			// entries. Negative counts throw.
			items = new Item[recordsCount, recordSize];
			for (var i = 0; i < recordsCount; i++)
			{
				for (var j = 0; j < recordSize; j++)
				{
					items[i, j] = new Item(this);
				}
			}
		}
	}
}
