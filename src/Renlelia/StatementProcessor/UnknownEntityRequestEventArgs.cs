/*
 * Event data for asking a handler to resolve an entity by name. The name can be set only from
 * within its own assembly, and the handler writes what it finds into Result, which is otherwise
 * left null.
 */
using System;

namespace Renlelia.StatementProcessor
{
    public class UnknownEntityRequestEventArgs : EventArgs
    {
        private String entityName;
        /// <summary>
        /// Имя сущности
        /// </summary>
        public String EntityName
        {
            get { return entityName; }
            internal set { entityName = value; }
        }

        private Object result;
        /// <summary>
        /// Результат поиска.
        /// Если не найден то NULL
        /// </summary>
        public Object Result
        {
            get { return result; }
            set { result = value; }
        }

        public UnknownEntityRequestEventArgs(String entityName)
        {
            EntityName = entityName;
        }
    }
}
