using System;
using System.Collections;
using System.Collections.Generic;

namespace Renlelia.Types.Generics
{
    /// <summary>
    /// Set value event args
    /// </summary>
	/// <typeparam name="T">Value type</typeparam>
    [Serializable]
    public class SetValueEventArgs<T> : EventArgs
    {
        private CustomArrayWithSeter<T> parent;
        
        private int index;
        
        private T value;

        /// <summary>
        /// Value
        /// </summary>
        public T Value
		{
			get { return value; }
			// Setting Value stores it through the parent's setValue, without raising ValueUpdated
			// again.
			set
			{
				parent.setValue(index, value);
				this.value = value;
			}
		}       

        /// <summary>
        /// Index
        /// </summary>
        public int Index
		{
			get { return index; }
		}

        internal SetValueEventArgs(int index, T value, CustomArrayWithSeter<T> parent)
		{
			this.parent = parent;
			this.index = index;
			this.value = value;
		}
    }

    /// <summary>
    /// Events provided class
    /// </summary>
    /// <typeparam name="T">Value type</typeparam>
    [Serializable]
    public abstract class CustomArrayWithSeter<T> : IEnumerable<T>, ICollection, IEnumerable
    { 
        /// <summary>
        /// Get value
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>Value</returns>
        protected abstract T getValue(int index);
        
        /// <summary>
        /// Count of items
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// Value was set event
        /// </summary>
        public event EventHandler<SetValueEventArgs<T>> ValueUpdated;
        
        /// <summary>
        /// Get and set value
        /// </summary>
        public T this[int index]
        {
            get
            {
                return getValue(index);
            }
            set
            {
            	// setValue runs before the event, so a read-only container throws and no handler
            	// is notified.
            	setValue(index, value);
                EventHandler<SetValueEventArgs<T>> handler = this.ValueUpdated;
                // Copying the delegate to a local first means a handler removed between the check
                // and the call cannot cause a null invocation.
                if (handler != null)
                    handler(this, new SetValueEventArgs<T>(index, value, this));
            }
        }
        
        /// <summary>
        /// It runs, when user set value
        /// </summary>
        /// <param name="index">Index of the item being set</param>
        /// <param name="value">New value</param>
        protected internal virtual void setValue(int index, T value)
        {
        	// Overrides that store the value should call this base first so the read-only check
        	// still applies.
        	if (IsReadOnly)
        		throw new AccessViolationException();
        }
        
        #region IEnumerable Members
		/// <summary>
		/// Enumerators provider
		/// </summary>
		/// <returns>Classes, used for enumeration items</returns>
        public virtual System.Collections.IEnumerator GetEnumerator() 
            {return new _Enumerator(this);}
            
        #region IEnumeratorPart
        private class _Enumerator : IEnumerator<T>
        {
        	private CustomArrayWithSeter<T> parent;
        	private int index;
        	
        	private _Enumerator(){}
        	public _Enumerator(CustomArrayWithSeter<T> parent)
        	{
        		// Starts before the first item; Current is valid only after MoveNext has returned
        		// true.
        		index = -1;
        		this.parent = parent;
        	}
        	
        	#region IEnumerator Members
        	object IEnumerator.Current
	        {
	            get
	            {
	               // Reads through the parent's indexer on each access, so a value set during
	               // enumeration is seen at once.
	               return parent[index];
	            }
	        }
        	
        	T IEnumerator<T>.Current
	        {
	            get
	            {
	               return parent[index];
	            }
	        }
        	
        	public void Reset()
        		{index = -1;}
        	
        	public bool MoveNext()
        	{
        		// Count is read on every step, so items added or removed while enumerating change
        		// where the loop stops.
        		if (index + 1 < parent.Count)
        		{
        			index++;
        			return true;
        		}
        		return false;
        	}
			#endregion
			#region IDisposable Members       
        	public void Dispose()
        	{
        	}
        	#endregion
        }
        #endregion
    	#endregion

    	#region IEnumerable<T> Members
		IEnumerator<T> IEnumerable<T>.GetEnumerator()
			{return new _Enumerator(this);}
		
		/// <summary>
		/// Tells about setter present or its absence. Readonly containers return <c>true</c>; read-write containers return <c>false</c>
		/// </summary>
		public virtual bool IsReadOnly
		{
			get {return false;}
		}
		#endregion
		
		#region ICollection
    	/// <summary>Constructor</summary>
    	protected CustomArrayWithSeter() 
        {this.ValueUpdated += null;}

    	/// <summary>
    	/// Tells about container thread safety
    	/// </summary>
        public virtual bool IsSynchronized 
            {get {return false;}}

        /// <summary>
        /// Returns a lock value to synchronize access to the class. Readonly and generic container return <c>null</c>
        /// </summary>
        public virtual Object SyncRoot 
            {get {return null;}}

        /// <summary>
        /// Arrray copying from custom container to real array
        /// </summary>
        /// <param name="array">Array, that copying data from custom container</param>
        /// <param name="arrayIndex">Index of a first item in passed array, start point for data copying from custom container</param>
        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            int arraySize = Count;
            int accumulator;
            // Rejects a destination without room for Count items after arrayIndex, e.g. Length 5,
            // arrayIndex 3 and Count 3 throw.
            if (array.Length - arrayIndex < arraySize)
                throw new System.ArgumentOutOfRangeException("arrayIndex");
            // Reads through getValue, not the indexer, so copying raises no events.
            for (accumulator = 0; accumulator < arraySize; accumulator++)	
                array.SetValue(getValue(accumulator), accumulator+arrayIndex);
        }

        /// <summary>
        /// Arrray copying from custom container to real array
        /// </summary>
        /// <param name="array">Array, that copying data from custom container</param>
        /// <param name="arrayIndex">Index of a first item in passed array, start point for data copying from custom container</param>
        public virtual void CopyTo(System.Array array, int arrayIndex)
        {
            int i;
            int arraySize = Count;
            // Same room check as the generic overload; null or negative arguments are not checked
            // here.
            if (array.Length - arrayIndex < arraySize)
                throw new System.ArgumentOutOfRangeException("arrayIndex");
            for (i=0; i<arraySize; i++)	
                array.SetValue(getValue(i), i+arrayIndex);
        }
		#endregion
    }
}
