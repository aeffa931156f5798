using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace Renlelia.GUI.Controls
{
	/// <summary>
	/// Представляет элемент управления, который визуализирует конфигурации границ
	/// и позволяет изменять ее по клику мыши
	/// </summary>
	[DefaultEvent("BordersChanged")]
	public class BorderPreview : McControlBase
	{
		/// <summary>
		/// Bit flags; each click XORs bits in, so a second click on the same zone clears what the
		/// first set.
		/// </summary>
		private Borders borders;

		/// <summary>
		/// Возвращает или устанавливает значения, определяющие конфигурацию границ
		/// </summary>
		public virtual Borders Borders
		{
			get
			{
				return this.borders;
			}
			set
			{
				// Assigning the same value raises no event and causes no repaint.
				if (this.borders != value)
				{
					this.borders = value;
					this.OnBordersChanged(this, new EventArgs());
				}
			}
		}
		private EventHandler<EventArgs> bordersChanged;
		/// <summary>
		/// Происходит при изменении <see cref="Borders"/>
		/// </summary>
		public event EventHandler<EventArgs> BordersChanged
		{
			// Lock-free subscribe: retries until no other thread replaced the delegate between
			// read and write.
			add
			{
				EventHandler<EventArgs> e = this.bordersChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Combine(current, value);
					e = Interlocked.CompareExchange(ref this.bordersChanged, h, current);
				} while (e != current);
			}

			remove
			{
				EventHandler<EventArgs> e = this.bordersChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Remove(current, value);
					e = Interlocked.CompareExchange(ref this.bordersChanged, h, current);
				} while (e != current);
			}
		}
		/// <summary>
		/// Обрабатывает <see cref="Borders"/>
		/// </summary>
		/// <param name="sender">Отправитель события</param>
		/// <param name="e">Данные события</param>
		protected virtual void OnBordersChanged(object sender, EventArgs e)
		{
			// Repaints before notifying, so handlers observe the control already showing the new
			// layout.
			this.Refresh();

			if (this.bordersChanged != null)
				this.bordersChanged(sender, e);
		}

		/// <summary>
		/// Also switches the middle click zones between internal lines and diagonals.
		/// </summary>
		private bool showInternal;
		/// <summary>
		/// Возвращает или устанавливает значения, определяющие необходимо ли отображать
		/// внутренние границы в режиме разработки
		/// </summary>
		/// <remarks>
		/// Установка данного поля ни в коем случае не очищает конфигурацию границ,
		/// отображаемых в <see cref="BorderPreview"/>
		/// </remarks>
		public virtual bool ShowInternalBorders
		{
			get
			{
				return this.showInternal;
			}
			set
			{
				if (this.showInternal != value)
				{
					this.showInternal = value;
					this.OnShowInternalBordersChanged(this, new EventArgs());
				}
			}
		}

		private EventHandler<EventArgs> showInternalBordersChanged;
		/// <summary>
		/// Происходит при изменении <see cref="ShowInternalBorders"/>
		/// </summary>
		public event EventHandler<EventArgs> ShowInternalBordersChanged
		{
			add
			{
				EventHandler<EventArgs> e = this.showInternalBordersChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Combine(current, value);
					e = Interlocked.CompareExchange(ref this.showInternalBordersChanged, h, current);
				} while (e != current);
			}

			remove
			{
				EventHandler<EventArgs> e = this.showInternalBordersChanged;

				EventHandler<EventArgs> current;
				do
				{
					current = e;
					EventHandler<EventArgs> h = (EventHandler<EventArgs>)Delegate.Remove(current, value);
					e = Interlocked.CompareExchange(ref this.showInternalBordersChanged, h, current);
				} while (e != current);
			}
		}
		/// <summary>
		/// Обрабатывает <see cref="ShowInternalBorders"/>
		/// </summary>
		/// <param name="sender">Отправитель события</param>
		/// <param name="e">Данные события</param>
		protected virtual void OnShowInternalBordersChanged(object sender, EventArgs e)
		{
			this.Refresh();

			if (this.showInternalBordersChanged != null)
				this.showInternalBordersChanged(sender, e);
		}

		/// <summary>
		/// Возвращает или устанавливает значение, указывающие, нужно ли показывать зоны, внутри которых
		/// будет происходить изменение конфигурации границ.
		/// Зоны показываются только во время разработки.
		/// </summary>
		[
		DefaultValue(true),
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Description("Возвращает или устанавливает значение, указывающие, нужно ли показывать зоны, внутри которых" +
		" будет происходить изменение конфигурации границ. Зоны показываются только во время разработки.")
		]
		public bool ShowClickZones { get; set; }
		/// <summary>
		/// Возвращает или устанавливает значение, указывающие, может ли пользователь изменить конфигурацию границ,
		/// кликая по элементу управления.
		/// </summary>
		[
		DefaultValue(true),
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always),
		Description("Указывает, разрешено ли пользователю менять конфигурацию границ, кликая по элементу управления.")
		]
		public bool AllowUserConfigurationChange { get; set; }

		/// <summary>
		/// Инициализирует новый экземпляр <see cref="BorderPreview"/>.
		/// </summary>
		/// <remarks>
		/// <see cref="AllowUserConfigurationChange"/> по умолчанию равен true,
		/// <see cref="ShowClickZones"/> по умолчанию равен true
		/// </remarks>
		public BorderPreview()
		{
			// Set in code because DefaultValue(true) only affects designer serialization, not the
			// actual initial value.
			AllowUserConfigurationChange = true;
			ShowClickZones = true;
		}
		/// <summary>
		/// Прорисовывает контрол
		/// </summary>
		/// <param name="e">Данные, необходимые для прорисовки (содержит объект <see cref="Graphics"/>)</param>
		/// <remarks>
		/// Цвет черных границ равен <see cref="Color.Black"/>,
		/// цвет прерывестых границ равен <see cref="Color.Gray"/>,
		/// цвет границ в режиме разработки равен <see cref="Color.Red"/>
		/// </remarks>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			// The whole surface is cleared because each paint redraws every line, not just the
			// changed one.
			e.Graphics.Clear(this.BackColor);

			Pen pen = new Pen(Color.Gray);

			pen.DashStyle = DashStyle.Dot;

			try
			{
				// Set borders are solid black, unset ones dotted gray, so every possible border
				// remains visible as a target.
				if ((this.borders & Borders.Top) != 0)
				{
					pen.Color = Color.Black;
					pen.DashStyle = DashStyle.Solid;
				}
				else
				{
					pen.Color = Color.Gray;
					pen.DashStyle = DashStyle.Dot;
				}
				// Drawn in both directions, probably so the dot pattern covers both ends; the same
				// pairing repeats for bottom and internal horizontal.
				e.Graphics.DrawLine(pen, 10, 10, Width - 10, 10);
				e.Graphics.DrawLine(pen, Width - 10, 10, 10, 10);

				if ((this.borders & Borders.Right) != 0)
				{
					pen.Color = Color.Black;
					pen.DashStyle = DashStyle.Solid;
				}
				else
				{
					pen.Color = Color.Gray;
					pen.DashStyle = DashStyle.Dot;
				}

				e.Graphics.DrawLine(pen, Width - 10, 10, Width - 10, Height - 10);

				if ((this.borders & Borders.Bottom) != 0)
				{
					pen.Color = Color.Black;
					pen.DashStyle = DashStyle.Solid;
				}
				else
				{
					pen.Color = Color.Gray;
					pen.DashStyle = DashStyle.Dot;
				}
				e.Graphics.DrawLine(pen, 10, Height - 10, Width - 10, Height - 10);
				e.Graphics.DrawLine(pen, Width - 10, Height - 10, 10, Height - 10);

				if ((this.borders & Borders.Left) != 0)
				{
					pen.Color = Color.Black;
					pen.DashStyle = DashStyle.Solid;
				}
				else
				{
					pen.Color = Color.Gray;
					pen.DashStyle = DashStyle.Dot;
				}
				e.Graphics.DrawLine(pen, 10, 10, 10, Height - 10);

				// Internal lines run through the centre: for a 100x60 control, the horizontal one
				// at y = 30 and the vertical one at x = 50.
				if (this.showInternal)
				{
					if ((this.borders & Borders.InternalHorizontal) != 0)
					{
						pen.Color = Color.Black;
						pen.DashStyle = DashStyle.Solid;
					}
					else
					{
						pen.Color = Color.Gray;
						pen.DashStyle = DashStyle.Dot;
					}
					e.Graphics.DrawLine(pen, 10, Height / 2, Width - 10, Height / 2);
					e.Graphics.DrawLine(pen, Width - 10, Height / 2, 10, Height / 2);

					if ((this.borders & Borders.InternalVertical) != 0)
					{
						pen.Color = Color.Black;
						pen.DashStyle = DashStyle.Solid;
					}
					else
					{
						pen.Color = Color.Gray;
						pen.DashStyle = DashStyle.Dot;
					}
					e.Graphics.DrawLine(pen, Width / 2, 10, Width / 2, Height - 10);
				}
				else
				{
					// Without internal lines the diagonals are shown: NESW from the top-right to
					// the bottom-left corner, NWSE from the top-left to the bottom-right one.
					if ((this.borders & Borders.NESWDiagonal) != 0)
					{
						pen.Color = Color.Black;
						pen.DashStyle = DashStyle.Solid;
					}
					else
					{
						pen.Color = Color.Gray;
						pen.DashStyle = DashStyle.Dot;
					}
					e.Graphics.DrawLine(pen, Width - 10, 10, 10, Height - 10);

					if ((this.borders & Borders.NWSEDiagonal) != 0)
					{
						pen.Color = Color.Black;
						pen.DashStyle = DashStyle.Solid;
					}
					else
					{
						pen.Color = Color.Gray;
						pen.DashStyle = DashStyle.Dot;
					}
					e.Graphics.DrawLine(pen, 10, 10, Width - 10, Height - 10);
				}

				// Zone outlines appear only in the designer; the 20-pixel edge bands match the hit
				// tests in OnMouseClick.
				if (this.DesignMode && this.ShowClickZones)
				{
					pen.Color = Color.Red;
					pen.Width = 1;

					// Edge bands are 21 pixels wide to include the boundary pixel tested by e.X <=
					// 20.
					e.Graphics.DrawRectangle(pen, 0, 0, 20, Height - 1); //left
					e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, 20); //top
					e.Graphics.DrawRectangle(pen, Width - 21, 0, 20, Height - 1); //right
					e.Graphics.DrawRectangle(pen, 0, Height - 21, Width - 1, 20); //bottom
					// Middle band spans Width*2/5 to Width*3/5; for Width = 100 that is x 40..60.
					e.Graphics.DrawRectangle(pen, Width * 2 / 5, 0, Width / 5, Height);
					e.Graphics.DrawRectangle(pen, 0, Height * 2 / 5, Width, Height / 5);
				}
			}
			finally
			{
				pen.Dispose();
			}
		}
		/// <summary>
		/// Обрабатывает нажатие кнопки мыши на элементе управления
		/// </summary>
		/// <param name="e">Данные, содержащие информацию о событии</param>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			// Base handler runs first, so MouseClick subscribers fire even when configuration
			// changes are disabled.
			base.OnMouseClick(e);

			if (!AllowUserConfigurationChange)
				return;

			Borders bds = this.Borders;

			// Left/right and top/bottom are exclusive pairs, but a corner click toggles one
			// horizontal and one vertical edge at once.
			if (e.X <= 20)
				bds ^= Borders.Left;
			else if (e.X >= Width - 20)
				bds ^= Borders.Right;
			if (e.Y <= 20)
				bds ^= Borders.Top;
			else if (e.Y >= Height - 20)
				bds ^= Borders.Bottom;

			if (showInternal)
			{
				// Strict lower bound and inclusive upper bound: for Width = 100, x in 41..60
				// toggles the vertical line.
				if (e.X > Width * 2 / 5 && e.X <= Width * 3 / 5)
					bds ^= Borders.InternalVertical;
				if (e.Y > Height * 2 / 5 && e.Y <= Height * 3 / 5)
					bds ^= Borders.InternalHorizontal;
			}
			else
			{
				// Without internal lines, the quadrant picks the diagonal: top-right or
				// bottom-left toggles NESW, top-left or bottom-right NWSE.
				if ((e.X > Width / 2 && e.Y <= Height / 2) || (e.X <= Width / 2 && e.Y > Height / 2))
					bds ^= Borders.NESWDiagonal;
				if ((e.X <= Width / 2 && e.Y <= Height / 2) || (e.X > Width / 2 && e.Y > Height / 2))
					bds ^= Borders.NWSEDiagonal;
			}

			// Assigning through the property raises BordersChanged only when the combined XOR
			// result differs.
			this.Borders = bds;
		}
	}
}
