using System;
using System.Collections.Generic;

namespace Renlelia.GUI.Controls
{
	/// <summary>
	/// Описывает структуру для хранения отображаемых объектов <see cref="CordLine"/>
	/// </summary>
	public abstract class CordLineItem
	{
		/// <summary>
		/// Stored unscaled; the public Size multiplies by the parent's ScaleItemSize, so a parent
		/// scale change resizes every item.
		/// </summary>
		private float size;
		/// <summary>
		/// Возвращает значение, определяющие, могут ли изменяться границы <see cref="CordLineItem"/>
		/// </summary>
		public virtual bool Sizable
		{
			get;
			set;
		}
		/// <summary>
		/// Возвращает или устанавливает размер <see cref="CordLineItem"/> в пикселах
		/// </summary>
		public virtual float Size
		{
			get
			{
				// For stored 10 and scale 1.5, Size reads 15; Parent must be set or this throws.
				return size * Parent.ScaleItemSize;
			}
			set
			{
				// Divides back out so writing Size then reading returns the same pixel value; a
				// zero scale makes the stored size infinite or NaN.
				size = value / Parent.ScaleItemSize;
				this.OnSizeChanged(this, new EventArgs());
			}
		}
		private EventHandler<EventArgs> sizeChanged;
		/// <summary>
		/// Возникает при изменении размера <see cref="CordLineItem"/>
		/// </summary>
		public event EventHandler<EventArgs> SizeChanged
		{
			add
			{
				EventHandler<EventArgs> e = this.sizeChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Combine(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.sizeChanged, h, current);
				} while (e != current);
			}

			remove
			{
				EventHandler<EventArgs> e = this.sizeChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Remove(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.sizeChanged, h, current);
				} while (e != current);
			}
		}
		/// <summary>
		/// Обрабатывает изменения  <see cref="Size"/>
		/// </summary>
		/// <param name="sender">Отправитель события</param>
		/// <param name="e">Данные события</param>
		protected virtual void OnSizeChanged(object sender, EventArgs e)
		{
			if (this.sizeChanged != null)
				this.sizeChanged(sender, e);
		}


		private string title;
		/// <summary>
		/// Возвращает или устанавливает текст, отображаемый в рядом с изображением <see cref="CordLineItem"/>
		/// </summary>
		public virtual string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				// Title and the other setters below raise their events on every assignment, even
				// when the value is unchanged.
				this.title = value;
				this.OnTitleChanged(this, new EventArgs());
			}
		}
		private EventHandler<EventArgs> titleChanged;
		/// <summary>
		/// Происходит при изменении <see cref="Title"/>
		/// </summary>
		public event EventHandler<EventArgs> TitleChanged
		{
			add
			{
				EventHandler<EventArgs> e = this.titleChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Combine(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.titleChanged, h, current);
				} while (e != current);
			}

			remove
			{
				EventHandler<EventArgs> e = this.titleChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Remove(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.titleChanged, h, current);
				} while (e != current);
			}
		}
		/// <summary>
		/// Обрабатывает изменения <see cref="Title"/>
		/// </summary>
		/// <param name="sender">Отправитель события</param>
		/// <param name="e">Данные события</param>
		protected virtual void OnTitleChanged(object sender, EventArgs e)
		{
			if (this.titleChanged != null)
				this.titleChanged(sender, e);
		}

		private bool focused;
		/// <summary>
		/// Возвращает или устанавливает значение, определяеющее,
		/// выделен ли <see cref="CordLineItem"/> сейчас
		/// </summary>
		public virtual bool Selected
		{
			get
			{
				return this.focused;
			}
			set
			{
				this.focused = value;
				this.OnSelectedChanged(this, new EventArgs());
			}
		}
		private EventHandler<EventArgs> selectedChanged;
		/// <summary>
		/// Происходит при изменении <see cref="Selected"/>
		/// </summary>
		public event EventHandler<EventArgs> SelectedChanged
		{
			add
			{
				EventHandler<EventArgs> e = this.selectedChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Combine(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.selectedChanged, h, current);
				} while (e != current);
			}

			remove
			{
				EventHandler<EventArgs> e = this.selectedChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Remove(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.selectedChanged, h, current);
				} while (e != current);
			}
		}
		/// <summary>
		/// Обрабатывает изменения <see cref="Selected"/>
		/// </summary>
		/// <param name="sender">Отправитель события</param>
		/// <param name="e">Данные события</param>
		protected virtual void OnSelectedChanged(object sender, EventArgs e)
		{
			if (this.selectedChanged != null)
				this.selectedChanged(sender, e);
		}

		private bool highlighted;
		/// <summary>
		/// Возвращает или устанавливает значение, определяеющее,
		/// выделен ли стрелкой <see cref="CordLineItem"/> сейчас
		/// </summary>
		public virtual bool Highlighted
		{
			get
			{
				return this.highlighted;
			}
			set
			{
				this.highlighted = value;
				this.OnHighlightedChanged(this, new EventArgs());
			}
		}
		private EventHandler<EventArgs> highlightedChanged;
		/// <summary>
		/// Происходит при изменении <see cref="Highlighted"/>
		/// </summary>
		public event EventHandler<EventArgs> HighlightedChanged
		{
			add
			{
				EventHandler<EventArgs> e = this.highlightedChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Combine(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.highlightedChanged, h, current);
				} while (e != current);
			}

			remove
			{
				EventHandler<EventArgs> e = this.highlightedChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Remove(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.highlightedChanged, h, current);
				} while (e != current);
			}
		}
		/// <summary>
		/// Обрабатывает изменение <see cref="Highlighted"/>
		/// </summary>
		/// <param name="sender">Отправитель события</param>
		/// <param name="e">Данные события</param>
		protected virtual void OnHighlightedChanged(object sender, EventArgs e)
		{
			if (this.highlightedChanged != null)
				this.highlightedChanged(sender, e);
		}

		private bool visible;
		/// <summary>
		/// Возвращает или устанавливает значение, определяющие доступность
		/// (видимость) данного объекта
		/// </summary>
		public virtual bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				this.visible = value;
				this.OnVisibleChanged(this, new EventArgs());
			}
		}
		private EventHandler<EventArgs> visibleChanged;
		/// <summary>
		/// Происходит при изменении <see cref="Visible"/>
		/// </summary>
		public event EventHandler<EventArgs> VisibleChanged
		{
			add
			{
				EventHandler<EventArgs> e = this.visibleChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Combine(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.visibleChanged, h, current);
				} while (e != current);
			}

			remove
			{
				EventHandler<EventArgs> e = this.visibleChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Remove(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.visibleChanged, h, current);
				} while (e != current);
			}
		}
		/// <summary>
		/// Обрабатывает изменения <see cref="Visible"/>
		/// </summary>
		/// <param name="sender">Отправитель события</param>
		/// <param name="e">Данные события</param>
		protected virtual void OnVisibleChanged(object sender, EventArgs e)
		{
			if (this.visibleChanged != null)
				this.visibleChanged(sender, e);
		}

		private bool titleVisible;
		/// <summary>
		/// Возвращает или устанавливает значение, определяющие, доступна ли для просмотра надпись <see cref="Title"/>
		/// </summary>
		public virtual bool TitleVisible
		{
			get
			{
				return this.titleVisible;
			}
			set
			{
				this.titleVisible = value;
				this.OnTitleVisibleChanged(this, new EventArgs());
			}
		}
		private EventHandler<EventArgs> titleVisibleChanged;
		/// <summary>
		/// Происходит при изменении <see cref="TitleVisible"/>
		/// </summary>
		public event EventHandler<EventArgs> TitleVisibleChanged
		{
			add
			{
				EventHandler<EventArgs> e = this.titleVisibleChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Combine(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.titleVisibleChanged, h, current);
				} while (e != current);
			}

			remove
			{
				EventHandler<EventArgs> e = this.titleVisibleChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Remove(current, value);
					e = System.Threading.Interlocked.CompareExchange(ref this.titleVisibleChanged, h, current);
				} while (e != current);
			}
		}
		/// <summary>
		/// Обрабатывает изменение <see cref="TitleVisible"/>
		/// </summary>
		/// <param name="sender">Отправитель события</param>
		/// <param name="e">Данные события</param>
		protected virtual void OnTitleVisibleChanged(object sender, EventArgs e)
		{
			if (this.titleVisibleChanged != null)
				this.titleVisibleChanged(sender, e);
		}

		/// <summary>
		/// Возвращает родительскую линию координат
		/// </summary>
		public CordLine Parent { get; private set; }

		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="CordLineItem"/>
		/// </summary>
		/// <param name="parent">Родительский контейнер</param>
		protected CordLineItem(CordLine parent)
		{
			// Subscribing null leaves the delegate unchanged.
			TitleChanged += null;
			// Items start visible with their title shown; other flags default to false.
			visible = true;
			titleVisible = true;
			Parent = parent;
		}
		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="CordLineItem"/>
		/// </summary>
		/// <param name="parent">Родительский контейнер</param>
		/// <param name="title">Надпись рядом с рисунком</param>
		protected CordLineItem(CordLine parent, string title)
			: this(parent)
		{
			// Assigns fields directly, so constructors raise no change events.
			this.title = title;
		}
		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="CordLineItem"/>
		/// </summary>
		/// <param name="parent">Родительский контейнер</param>
		/// <param name="size">Размер рисунка в пикселах</param>
		/// <param name="title">Надпись рядом с рисунком</param>
		protected CordLineItem(CordLine parent, float size, string title)
			: this(parent)
		{
			this.title = title;
			// Taken as already unscaled, unlike the Size setter, which divides by the parent's
			// scale.
			this.size = size;
		}
	}
}
