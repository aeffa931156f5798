using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Threading;

namespace Renlelia.StatementProcessor
{
	/// <summary>
	/// Описывает объект
	/// </summary>
	/// <typeparam name="T">Тип значения, представляемого в виде объекта</typeparam>
	/// <remarks>Представляет собой обертку над элементарными объектами</remarks>
	
	[Serializable]
	public class Object<T>
	{
		/// <summary>
		/// Created lazily on first GetEntity call, so objects never queried carry no dictionary.
		/// </summary>
		private Dictionary<string, Object> fields;

		private bool isConst;
		/// <summary>
		/// Возвращает или устанавливает состояние объекта на постоянство
		/// </summary>
		protected virtual bool IsConst
		{
			get
			{
				return this.isConst;
			}
			set
			{
				this.isConst = value;
			}
		}
		/// <summary>
		/// Возвращает или устанавливает значение объекта
		/// </summary>
		public virtual T Value
		{
			get
			{
				return this.value;
			}
			set
			{
				// Once marked constant, any write to Value throws InvalidOperationException.
				if (this.IsConst)
				{
					throw new InvalidOperationException();
				}
				this.value = value;
			}
		}
		private T value;
		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		public Object()
		{
			this.value = default(T);
		}

		private UnknownEntityRequestEventHandler unknownEntityRequest;
		/// <summary>
		/// Происходит при обращении к неопознанно объекту
		/// </summary>
		public event UnknownEntityRequestEventHandler UnknownEntityRequest
		{
			add
			{
				UnknownEntityRequestEventHandler e = this.unknownEntityRequest;

				UnknownEntityRequestEventHandler current;
				do
				{
					current = e;
					UnknownEntityRequestEventHandler h = (UnknownEntityRequestEventHandler)Delegate.Combine(current, value);
					e = Interlocked.CompareExchange(ref this.unknownEntityRequest, h, current);
				} while (e != current);
			}

			remove
			{
				UnknownEntityRequestEventHandler e = this.unknownEntityRequest;

				UnknownEntityRequestEventHandler current;
				do
				{
					current = e;
					UnknownEntityRequestEventHandler h = (UnknownEntityRequestEventHandler)Delegate.Remove(current, value);
					e = Interlocked.CompareExchange(ref this.unknownEntityRequest, h, current);
				} while (e != current);
			}
		}
		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		/// <param name="value">Значение объекта</param>
		public Object(T value)
		{
			this.value = value;
		}
		/// <summary>
		/// Возвращает объект по имени
		/// </summary>
		/// <param name="name">Имя объекта</param>
		/// <returns></returns>
		public virtual Object GetEntity(string name)
		{
			Object result = null;
			// A null name makes TryGetValue throw ArgumentNullException.
			if (fields == null)
				fields = new Dictionary<string, Object>();

			if (!fields.TryGetValue(name, out result))
			{
				if (unknownEntityRequest != null)
				{
					// Handlers are tried in subscription order; the first non-null Result wins and
					// is returned without being cached in fields.
					foreach (Delegate a in unknownEntityRequest.GetInvocationList())
					{
						UnknownEntityRequestEventArgs args = new UnknownEntityRequestEventArgs(name);
						a.DynamicInvoke(this, args);
						if (args.Result != null)
							return args.Result;
					}
				}
				// When no handler answers, an empty object is stored under the name, so later
				// lookups return that same instance and skip the handlers.
				fields[name] = result = new Object();
			}

			return result;
		}
		/// <summary>
		/// Возвращает отображаемый текст объекта
		/// </summary>
		/// <returns>Значение объекта в строковом представлении</returns>
		public override string ToString()
		{
			object rv = value;
			// Unwraps nested objects; for an array only element 0 is followed, and an empty array
			// throws IndexOutOfRangeException.
			while (rv is Object || rv is Object[])
			{
				rv = ((rv as Object) ?? (rv as Object[])[0]).value;
			}

			// A null innermost value prints as "undefined".
			if (rv == null)
				return "undefined";
			else
				return rv.ToString();
		}
	}
}
