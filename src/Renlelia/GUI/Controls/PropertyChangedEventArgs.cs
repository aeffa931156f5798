/*
 * Event data that carries the new value of a changed property, typed by T and still settable after
 * construction.
 */
using System;

namespace Renlelia.GUI.Controls
{
    public class PropertyChangedEventArgs<T>:EventArgs
    {
        /// <summary>
        /// Новое значение свойства
        /// </summary>
        public T NewValue { get; set; }

        public PropertyChangedEventArgs(T value)
        {
            NewValue = value;
        }
    }

}
