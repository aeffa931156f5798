using System;
using System.Collections.Generic;

namespace Renlelia.StatementProcessor
{
	/// <summary>
	/// Контекст вычисления выражений
	/// </summary>
	[Serializable]
	public class Context
	{
		/// <summary>
		/// Именованные сущности контекста
		/// </summary>
		private Dictionary<String, Object> entities;

		/// <summary>
		/// Событие, возникающее при запросе неизвестной сущности
		/// </summary>
		public event UnknownEntityRequestEventHandler UnknownEntityRequest;

		/// <summary>
		/// Возвращает сущность по имени, создавая её при отсутствии
		/// </summary>
		/// <param name="name">Имя сущности</param>
		/// <returns>Сущность контекста</returns>
		public virtual Object GetEntity(String name)
		{
			// This overload always creates a missing entity, so lookups by name never return null
			// here.
			return GetEntity(name, true);
		}

		/// <summary>
		/// Возвращает сущность по имени
		/// </summary>
		/// <param name="name">Имя сущности</param>
		/// <param name="create">Создавать ли сущность при отсутствии</param>
		/// <returns>Сущность контекста или <b>null</b></returns>
		public virtual Object GetEntity(String name, Boolean create)
		{
			Object entity = null;
			// The dictionary is created lazily, so a context restored without it still works.
			if (!(entities ?? (entities = new Dictionary<String, Object>())).TryGetValue(name, out entity))
			{
				if (create)
				{
					if (UnknownEntityRequest != null)
					{
						// Handlers are asked one by one; the first non-null Result wins and is not
						// cached in the dictionary.
						Delegate[] handlers = UnknownEntityRequest.GetInvocationList();
						for (Int32 i = 0; i < handlers.Length; i++)
						{
							UnknownEntityRequestEventArgs args = new UnknownEntityRequestEventArgs(name);
							handlers[i].DynamicInvoke(this, args);
							if (args.Result != null)
								return args.Result;
						}
					}
					// With no handler answering, an empty entity is stored, so later lookups of
					// the name skip the handlers.
					entities[name] = entity = new Object();
				}
			}
			return entity;
		}
	}
}
