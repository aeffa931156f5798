using System;

namespace Renlelia.Types.Generics
{
	/// <summary>
	/// A sequence of numbers given by its first element; the elements are kept as text.
	/// </summary>
	public abstract class Sequence
	{
		private String baseElement;

		/// <summary>
		/// Creates the sequence from the text of its first element.
		/// </summary>
		protected Sequence(String baseElement)
		{
			this.baseElement = baseElement;
		}

		/// <summary>
		/// The first element of the sequence.
		/// </summary>
		public virtual String BaseElement
		{
			get { return baseElement; }
			protected set { baseElement = value; }
		}

		/// <summary>
		/// The element at the index, from 0.
		/// </summary>
		public abstract String this[Int32 index] { get; }
	}
}
