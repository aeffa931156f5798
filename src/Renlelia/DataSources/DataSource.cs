using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Renlelia.StatementProcessor;
using Renlelia.Types.Generics;

namespace Renlelia.DataSources
{
	/// <summary>
	/// Base for a sheet of records whose cells may hold formulas; each instance owns a private
	/// calculation context layered over an optional shared one.
	/// </summary>
	[Serializable]
	public abstract class DataSource
	{
		#region Nested types

		/// <summary>
		/// Коллекция записей источника данных
		/// </summary>
		[Serializable]
		public class RecordCollection: CustomArrayWithoutSeter<Record>
		{
			/// <summary>
			/// Создает новую коллекцию записей источника данных
			/// </summary>
			/// <param name="count">Количество записей в созданной коллекции</param>
			/// <param name="initializator">Функция для инициализации</param>
			public RecordCollection(Int32 count, Func<Int32, Record> initializator)
			{
				// The array is filled once here and never replaced, so Count is fixed for the life
				// of the collection.
				records = new Record[count];
				for (Int32 i = 0; i < count; ++i)
					records[i] = initializator(i);
			}

			/// <summary>
			/// Количество записей в коллекции
			/// </summary>
			public override Int32 Count { get { return records.Length; } }

			#region Внутренняя реализация

			/// <summary>
			/// Пустой конструктор
			/// </summary>
			protected RecordCollection() { }

			/// <summary>
			/// Массив элементов коллекции
			/// </summary>
			private Record[] records;

			/// <summary>
			/// Получает элемент коллекции по индексу
			/// </summary>
			/// <param name="index">Номер элемента коллекции</param>
			/// <returns>Элемент коллекции</returns>
			protected override Record getValue(Int32 index)
			{ return records[index]; }

			#endregion // Внутренняя реализация
		}

		/// <summary>
		/// Запись источника данных
		/// </summary>
		[Serializable]
		public class Record
		{
			/// <summary>
			/// Пустой конструктор
			/// </summary>
			private Record() { throw new FieldAccessException(); }

			/// <summary>
			/// Создает новую запись источника данных
			/// </summary>
			public Record(ItemCollection items) { Items = items; }

			/// <summary>
			/// Коллекция записей в строке
			/// </summary>
			public virtual ItemCollection Items { get; private set; }
		}

		/// <summary>
		/// Коллекция записей в строке
		/// </summary>
		[Serializable]
		public class ItemCollection: CustomArrayWithoutSeter<Item>
		{
			/// <summary>
			/// Создает новую коллекцию элементов записи источника данных
			/// </summary>
			/// <param name="count">Количество элементов в коллекции</param>
			/// <param name="initializator">Функция для инициализации элементов коллекции</param>
			public ItemCollection(Int32 count, Func<Int32, Item> initializator)
			{
				// Size is fixed at construction; a count of zero gives an empty row, which the
				// proxy's item overrides rely on.
				items = new Item[count];
				for (Int32 i = 0; i < count; ++i)
					items[i] = initializator(i);
			}

			/// <summary>
			/// Количество элементов в коллекции
			/// </summary>
			public override Int32 Count { get { return items.Length; } }

			#region Внутренняя реализация

			/// <summary>
			/// Массив элементов коллекции
			/// </summary>
			private Item[] items;

			/// <summary>
			/// Получает элемент коллекции по индексу
			/// </summary>
			/// <param name="index">Номер получения</param>
			/// <returns>Полученный элемент коллекции</returns>
			protected override Item getValue(Int32 index)
			{ return items[index]; }

			#endregion // Внутренняя реализация
		}

		/// <summary>
		/// Элемент записи источника данных
		/// </summary>
		[Serializable]
		public class Item: ICloneable
		{
			/// <summary>
			/// Создает экземпляр элемента записи источника данных
			/// </summary>
			/// <param name="parent">Источник данных, которому принадлежит создаваемый элемент записи</param>
			public Item(DataSource parent)
			{
				// Both dependency lists start empty; a cell with no formula has no links until
				// AddDependency is called.
				Parent = parent;
				dependFor = new List<Item>();
				dependOf = new List<Item>();
			}

			/// <summary>
			/// Источник данных, к которому привязан данный элемент
			/// </summary>
			public DataSource Parent { get; private set; }

			/// <summary>
			/// Возвращает матрицу значимости элементов
			/// (элементы, от которых зависит содержимое данного элемента)
			/// </summary>
			public Item[] DependedOf { get { return dependOf.ToArray(); } }

			/// <summary>
			/// Обработчик события, возникающего при изменении внешнего значения ячейки (после перерасчета)
			/// </summary>
			public event EventHandler FrontValueUpdated;

			/// <summary>
			/// Добавляет зависимость между двумя ячейками
			/// </summary>
			/// <param name="item">Ячейка, от которой должна зависеть данная</param>
			public virtual void AddDependency(Item item)
			{
				// The cycle check walks the whole dependency chain, so adding links is linear in
				// the depth of the graph.
				if (item == null)
					throw new ArgumentNullException();
				// Rejects self-reference and any link that would close a loop, since Recalc and
				// InvalidateFrontValue recurse along these lists.
				if (this == item || item.DependentOf(this))
					throw new ArgumentException("Циклическая ссылка");

				// Duplicate links are ignored, so calling this twice for the same pair is
				// harmless.
				if (dependOf.IndexOf(item) == -1)
					dependOf.Add(item);
				if (item.dependFor.IndexOf(this) == -1)
					item.dependFor.Add(this);
			}

			/// <summary>
			/// Проверяет, зависит ли ячейка от заданной
			/// </summary>
			/// <param name="item">Ячейка</param>
			/// <returns>
			/// <b>true</b>, если значение ячейки от указанной зависит,
			/// <b>false</b> - в противном случае
			/// </returns>
			public virtual Boolean DependentOf(Item item)
			{
				// Depth-first search with no visited set; it terminates only because AddDependency
				// never lets a cycle form.
				for (Int32 i = 0; i < dependOf.Count; ++i)
				{
					if (dependOf[i] == item)
						return true;
					Boolean res = dependOf[i].DependentOf(item);
					if (res)
						return true;
				}
				return false;
			}

			/// <summary>
			/// Внешнее значение элемента (после обработки внутреннего значения)
			/// </summary>
			public virtual String FrontValue
			{
				get
				{
					// Recalculation is lazy: the formula runs on first read after an invalidation,
					// not on write.
					if (!isValidFrontValue)
						Recalc();
					return frontValue;
				}
				set
				{
					// The event fires only on an actual change, so a recalculation that gives the
					// same text raises nothing.
					if (value != frontValue)
					{
						frontValue = value;
						if (FrontValueUpdated != null)
							FrontValueUpdated(this, new EventArgs());
					}
				}
			}

			/// <summary>
			/// Внутреннее значение ячейки
			/// </summary>
			public virtual String BackValue
			{
				get { return backValue; }
				set
				{
					if (backValue != value)
					{
						// A new back value drops all incoming links; they must be added again for
						// the new formula.
						isValidFrontValue = false;
						for (Int32 i = 0; i < dependOf.Count; i++)
							dependOf[i].dependFor.Remove(this);
						dependOf.Clear();

						// Dependants are invalidated before the value is stored, so any reader of
						// them recalculates against the new value.
						InvalidateFrontValue();
						backValue = value;
					}
				}
			}

			/// <summary>
			/// Помечает, что значения элемента могут быть неактуальными
			/// </summary>
			public virtual void InvalidateFrontValue()
			{
				// Recursion reaches every transitive dependant; it is bounded only because cycles
				// are refused.
				isValidFrontValue = false;
				for (Int32 i = 0; i < dependFor.Count; ++i)
					dependFor[i].InvalidateFrontValue();
			}

			/// <summary>
			/// Проверяет, является ли внешнее значение элемента актуальным
			/// </summary>
			public virtual Boolean IsValidFrontValue { get { return isValidFrontValue; } }

			/// <summary>
			/// Перевычисляет внешнее значение элемента
			/// </summary>
			public virtual void Recalc()
			{
				// Вычисление внешнего значения
				if (!String.IsNullOrEmpty(backValue) && backValue[0] == '=' && backValue.Length > 1)
				{
					// Only text starting with '=' and longer than one character is evaluated; a
					// lone "=" or plain text is shown as is.
					UnknownEntityRequestEventHandler uerea = null;
					try
					{
						// The context is shared by all cells of the source, so evaluation and
						// handler wiring are serialised on it.
						lock (Parent.context)
						{
							if (Parent.UnknownEntityRequest != null)
							{
								var t = this;
								DataSourceUnknownEntityRequestEventArgs tt = null;
								// The handler detaches itself while forwarding, so a source
								// handler that triggers another lookup does not re-enter it; it is
								// reattached afterwards.
								uerea = (sender, e) =>
								{
									tt = new DataSourceUnknownEntityRequestEventArgs(t, e);
									Parent.context.UnknownEntityRequest -= uerea;
									Parent.UnknownEntityRequest(sender, tt);
									Parent.context.UnknownEntityRequest += uerea;
									tt = null;
								};
								Parent.context.UnknownEntityRequest += uerea;
							}

							FrontValue = (new Operation(backValue.Substring(1))).Process(Parent.context).ToString();
						}
					}
					catch (Exception ex)
					{
						// Any evaluation failure becomes cell text, so reading FrontValue does not
						// throw for a bad formula.
						FrontValue = "#ERROR: " + (ex.InnerException ?? ex).Message;
					}
					finally
					{
						// Detached in finally so a failed evaluation leaves no extra handler on
						// the shared context.
						if (uerea != null)
							Parent.context.UnknownEntityRequest -= uerea;
					}
				}
				else
					FrontValue = backValue;

				// Статус валидности
				isValidFrontValue = true;

				// Пометка зависимых ячеек как неактуальных
				for (Int32 i = 0; i < dependFor.Count; ++i)
					dependFor[i].isValidFrontValue = false;
			}

			/// <summary>
			/// Флаг правильности внешнего значения
			/// </summary>
			private Boolean isValidFrontValue;

			/// <summary>
			/// Внешнее значение элемента
			/// </summary>
			private String frontValue;

			/// <summary>
			/// Внутреннее значение элемента
			/// </summary>
			private String backValue;

			/// <summary>
			/// Элементы, значения которых зависят от данного
			/// </summary>
			private List<Item> dependFor;

			/// <summary>
			/// Элементы, от значений которых зависит данный
			/// </summary>
			private List<Item> dependOf;

			/// <summary>
			/// Признак доступности элемента только для чтения
			/// </summary>
			public virtual Boolean IsReadOnly { get { return false; } }

			#region ICloneable Members

			/// <summary>
			/// Копирует текущий элемент записи источника данных
			/// </summary>
			public System.Object Clone()
			{
				// The copy has no dependency links and no event subscribers; it shares the parent
				// source.
				return new Item(Parent)
				{
					backValue = backValue,
					frontValue = frontValue,
					isValidFrontValue = isValidFrontValue
				};
			}

			#endregion // ICloneable Members
		} // class Item
		#endregion // Nested types

		/// <summary>
		/// Обработчик события, возникающего при запросе кода в ячейке с обработанной сущностью
		/// </summary>
		public event DataSourceUnknownEntityRequestEventHandler UnknownEntityRequest;

		/// <summary>
		/// Контекст вычислений источника данных
		/// </summary>
		private _Context context;

		/// <summary>
		/// Записи данных
		/// </summary>
		public abstract RecordCollection Records { get; }

		/// <summary>
		/// Объект-владелец источника
		/// </summary>
		/// <remarks>
		/// Не может быть изменен вне содержимого конструктора
		/// </remarks>
		public IDataSourceOwner Owner { get; private set; }

		/// <summary>
		/// Пустой конструктор
		/// </summary>
		private DataSource() { }

		/// <summary>
		/// Конструктор с обязательным указателем на создателя
		/// </summary>
		/// <param name="parent">Объект, создавший источник данных</param>
		protected DataSource(IDataSourceOwner parent)
		{
			// Context is set to null here to build the private context with all built-in functions
			// and no prototype.
			Owner = parent;
			Context = null;
		}

		/// <summary>
		/// Контекст источника данных
		/// </summary>
		/// <seealso cref="StatementProcessor.Object"/>
		/// <seealso cref="StatementProcessor.Context"/>
		/// <seealso cref="StatementProcessor.UnknownEntityRequestEventHandler"/>
		public virtual StatementProcessor.Context Context
		{
			// Callers see the prototype when one is set; the private context with built-ins is
			// returned only when none is.
			get { return (context.Prototype ?? context); }
			set
			{
				// After the first call only the prototype is swapped; built-ins are never
				// registered twice.
				if (context != null)
					context.Prototype = value;
				else
				{
					context = new _Context(value);
					context.GetEntity("PI").Value = Math.PI;

					// Every trigonometric input is taken in degrees: SIN(30) computes
					// sin(30/180·π) = 0.5.
					context.GetEntity("SQRT").Value = new StatementFunction(x => Math.Sqrt(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0)));
					context.GetEntity("SIN").Value = new StatementFunction(x => Math.Sin(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0) / 180 * Math.PI));
					context.GetEntity("COS").Value = new StatementFunction(x => Math.Cos(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0) / 180 * Math.PI));
					context.GetEntity("TAN").Value = new StatementFunction(x => Math.Tan(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0) / 180 * Math.PI));
					context.GetEntity("TG").Value = new StatementFunction(x => Math.Tan(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0) / 180 * Math.PI));

					// Inverse functions return degrees: ASIN(1) gives 90.
					context.GetEntity("ASIN").Value = new StatementFunction(x => (Math.Asin(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0)) * 180 / Math.PI));
					context.GetEntity("ACOS").Value = new StatementFunction(x => (Math.Acos(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0)) * 180 / Math.PI));
					context.GetEntity("ATG").Value = new StatementFunction(x => (Math.Atan(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0)) * 180 / Math.PI));

					context.GetEntity("STR").Value = new StatementFunction(x => x[0].Value.ToString());
					// NUM and INT pass the argument through unchanged when it does not parse; INT
					// truncates toward zero, 2.7 gives 2.
					context.GetEntity("NUM").Value = new StatementFunction(x => { Double l; return Double.TryParse(x[0].Value.ToString(), out l) ? (StatementProcessor.Object)l : x[0]; });
					context.GetEntity("INT").Value = new StatementFunction(x => { Double l; return Double.TryParse(x[0].Value.ToString(), out l) ? (StatementProcessor.Object)((Int32)l) : x[0]; });

					context.GetEntity("RND").Value = new StatementFunction(x =>
					{
						if (x.Length == 0)
							return Double.NaN;
						if (x.Length < 2)
							return Math.Round(Convert.ToDouble(x[0].Value));

						Int32 l = 0;
						Int32.TryParse(x[1].ToString(), out l);
						Double o = Double.NaN;
						if (x[0].Value is Double)
							o = (Double)x[0].Value;
						else
							Double.TryParse(x[0].Value.ToString(), out o);
						// p = 10^digits, so RND(3.14159, 2) gives round(314.159)/100 = 3.14;
						// rounding is to even per Math.Round.
						Double p = Double.Parse("1e+" + l);
						return Math.Round(o * p) / p;
					});
					context.GetEntity("ROUND").Value = context.GetEntity("RND").Value;

					context.GetEntity("RANDOM").Value = new StatementFunction(x =>
					{
						// Without a numeric argument the upper bound is Int32.MaxValue; the result
						// is in [0, bound).
						Int32 l = Int32.MaxValue;
						Double m = 0;
						if (x.Length > 0 && Double.TryParse(x[0].Value.ToString(), out m))
							l = (Int32)m;
						// Seeded from the clock on every call, so calls within the same tick can
						// return equal values.
						Random r = new Random((Int32)DateTime.Now.Ticks);
						return r.Next(l);
					});

					context.GetEntity("MIN").Value = new StatementFunction(x =>
					{
						// MIN and MAX compare only the first two arguments; if either is not
						// numeric the first is returned.
						if (x.Length < 1) return 0d;
						if (x.Length == 1) return x[0];
						Double l = 0d, m = 0d;
						if (Double.TryParse(x[0].Value.ToString(), out l) && Double.TryParse(x[1].Value.ToString(), out m))
							return Math.Min(l, m);
						return x[0];
					});
					context.GetEntity("MAX").Value = new StatementFunction(x =>
					{
						if (x.Length < 1) return 0d;
						if (x.Length == 1) return x[0];
						Double l = 0d, m = 0d;
						if (Double.TryParse(x[0].Value.ToString(), out l) && Double.TryParse(x[1].Value.ToString(), out m))
							return Math.Max(l, m);
						return x[0];
					});
					context.GetEntity("ABS").Value = new StatementFunction(x =>
					{
						if (x.Length < 1) return 0d;
						Double l = 0d;
						if (Double.TryParse(x[0].Value.ToString(), out l))
							return Math.Abs(l);
						return x[0];
					});
					context.GetEntity("IFF").Value = new StatementFunction(x =>
					{
						if (x.Length == 0) return 0d;
						if (x.Length < 3) return x[0];
						// Truth rules: Boolean as is, numbers when above zero, strings unless
						// empty, "False" or "false", other non-null values true.
						return x[0].Value is Boolean ? ((Boolean)x[0].Value ? x[1] : x[2]) :
							x[0].Value is Double ? ((Double)x[0].Value > 0 ? x[1] : x[2]) :
							x[0].Value is Int32 ? ((Int32)x[0].Value > 0 ? x[1] : x[2]) :
							x[0].Value is String ? ((String)(x[0].Value) != "" && (String)(x[0].Value) != "False" && (String)(x[0].Value) != "false" ? x[1] : x[2]) :
							x[0].Value != null ? x[1] : x[2];
					});
					context.GetEntity("IF").Value = context.GetEntity("IFF").Value;

					context.GetEntity("SPLIT").Value = new StatementFunction(x =>
					{
						if (x.Length == 0) return 0d;
						if (x.Length == 1) return x[0];
						String s = x[0].Value.ToString();
						String[] d = new String[x.Length - 1];
						for (Int32 i = 1; i < x.Length; i++) d[i - 1] = x[i].Value.ToString();
						// Every argument after the first is a separator; empty pieces are kept, so
						// "a,,b" split by "," gives three items.
						String[] ss = s.Split(d, StringSplitOptions.None);
						StatementProcessor.Object[] o = new StatementProcessor.Object[ss.Length];
						for (Int32 i = 0; i < ss.Length; i++) o[i] = ss[i];
						return new StatementProcessor.Object(o);
					});

					// true and false are plain entities, so a prototype defining the same names
					// overrides them.
					context.GetEntity("true").Value = true;
					context.GetEntity("false").Value = false;
				}
			}
		}

		/// <summary>
		/// Именованный объект контекста
		/// </summary>
		[Serializable]
		private sealed class _Context : StatementProcessor.Context
		{
			public StatementProcessor.Context Prototype { get; set; }

			/// <summary>
			/// The prototype is searched first without creating anything; only a miss there falls
			/// back to, and may create in, this context.
			/// </summary>
			public override StatementProcessor.Object GetEntity(String name)
			{
				StatementProcessor.Object o = null;
				if (Prototype != null)
					o = Prototype.GetEntity(name, false);
				if (o == null)
					return base.GetEntity(name);
				return o;

			}

			public _Context(StatementProcessor.Context context)
			{
				this.Prototype = context;
			}
		}
	} // class DataSource
}
