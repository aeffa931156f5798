using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Renlelia.Types.Generics
{
	/// <summary>
	/// Обобщенный массив с ограниченными правами
	/// </summary>
	/// <typeparam name="T">Тип элемента массива</typeparam>
	[Serializable]
	public abstract class CustomArrayWithoutSeter<T>: IEnumerable<T>, ICollection
	{
		/// <summary>
		/// Специализированный обобщенный итератор
		/// </summary>
		private class _Enumerator : IEnumerator<T>
		{
			/// <summary>
			/// Родительский контейнер
			/// </summary>
			private CustomArrayWithoutSeter<T> parent;

			/// <summary>
			/// Позиция итератора в массиве
			/// </summary>
			private Int32 index;
			#region Конструкторы
			/// <summary>
			/// Пустой конструктор
			/// </summary>
			private _Enumerator() { }

			/// <summary>
			/// Специализированный конструктор
			/// </summary>
			/// <param name="parent">Контейнер, для которого создается итератор</param>
			public _Enumerator(CustomArrayWithoutSeter<T> parent)
			{
				// Starts before the first element, as IEnumerator requires; MoveNext must be
				// called before Current.
				index = -1;
				this.parent = parent;
			}
			#endregion

			#region Внешняя реализация
			/// <summary>
			/// Продвигает итератор к следующему элементу
			/// </summary>
			/// <returns>
			/// <b>true</b> если итератор успешно продвинут к следующему элементу;
			/// <b>false</b> если достигнут конец массива
			/// </returns>
			public Boolean MoveNext()
			{
				// Count is read on every step, so a source whose Count changes is seen as it is
				// now.
				if (index + 1 < parent.Count)
				{ ++index; return true; }
				else
					return false;
			}

			/// <summary>
			/// Сбрасывает итератор
			/// </summary>
			public void Reset() { index = -1; }

			/// <summary>
			/// Доступ к текущему элементу массива
			/// </summary>
			Object IEnumerator.Current { get { return parent[index]; } }

			/// <summary>
			/// Доступ к текущему элементу массива
			/// </summary>
			T IEnumerator<T>.Current { get { return parent[index]; } }
			#endregion

			#region IEnumerator<T> Members
			/// <summary>
			/// Holds no resources, so there is nothing to release.
			/// </summary>
			public void Dispose() { }
			#endregion
		}

		/// <summary>
		/// Возвращает элемент массива по индексу
		/// </summary>
		protected abstract T getValue(Int32 index);

		/// <summary>
		/// Возвращает элемент массива по индексу
		/// </summary>
		public T this[Int32 index] { get { return getValue(index); } }

		/// <summary>
		/// Количество элементов в массиве
		/// </summary>
		public abstract Int32 Count { get; }

		#region IEnumerable<T> Members

		/// <summary>
		/// Возвращает неуниверсальный итератор
		/// </summary>
		/// <returns>Неуниверсальный итератор</returns>
		public virtual IEnumerator GetEnumerator() { return new _Enumerator(this); }

		/// <summary>
		/// Возвращает обощённый итератор
		/// </summary>
		/// <returns>Обобщеный итератор</returns>
		IEnumerator<T> IEnumerable<T>.GetEnumerator() { return new _Enumerator(this); }
		#endregion

		#region ICollection Members

		/// <summary>
		/// Определяет возможность записи в массив
		/// </summary>
		/// <value><b>true</b> если возможна запись; в противном случае <b>false</b></value>
		public Boolean IsReadOnly { get { return true; } }

		/// <summary>
		/// Копирует массив в другую коллекцию с указанием индекса
		/// </summary>
		/// <param name="array">Массив, куда производится копирование</param>
		/// <param name="arrayIndex">Стартовый индекс</param>
		/// <exception cref="ArgumentOutOfRangeException">Недопустимый индекс</exception>
		public virtual void CopyTo(T[] array, Int32 arrayIndex)
		{
			// Rejects a destination without room for Count items after arrayIndex.
			Int32 count = Count;
			if (array.Length - arrayIndex < count)
				throw new ArgumentOutOfRangeException("arrayIndex");

			for (Int32 i = 0; i < count; ++i)
				array.SetValue(getValue(i), i + arrayIndex);
		}

		/// <summary>
		/// Копирует массив в другой массив с указанием индекса
		/// </summary>
		/// <param name="array">Массив, куда производится копирование</param>
		/// <param name="arrayIndex">Стартовый индекс</param>
		/// <exception cref="ArgumentOutOfRangeException">Недопустимый индекс</exception>
		public virtual void CopyTo(Array array, Int32 arrayIndex)
		{
			// Same room check as the generic overload; elements are written through
			// Array.SetValue.
			Int32 count = Count;
			if (array.Length - arrayIndex < count)
				throw new ArgumentOutOfRangeException("arrayIndex");

			for (Int32 i = 0; i < count; ++i)
				array.SetValue(getValue(i), i + arrayIndex);
		}

		/// <summary>
		/// Признак обращения к массиву из нескольких потоков
		/// </summary>
		/// <value><b>true</b>, если массив синхронизирован; в противном случае <b>false</b></value>
		public virtual Boolean IsSynchronized { get { return false; } }

		/// <summary>
		/// Возвращает объект, используемый для синхронизации доступа к коллекции Object
		/// </summary>
		public virtual Object SyncRoot { get { return null; } }

		#endregion
	} // class CustomArrayWithoutSeter<T>
}
