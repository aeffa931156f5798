using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

namespace Renlelia.GUI.Controls
{
	/// <summary>
	/// Кнопка с тремя состояниями. Необходимо для того, чтобы можно было проидентифицировать выделение целого класса элементов
	/// в списке, а не какого-нибудь конкретного.
	/// </summary>
	[Description("Кнопка с тремя состояниями подсветки.")]
	[DefaultEvent("Click")]
	[DesignTimeVisible(true)]
	public class CheckButton : McControlBase
	{
		#region Фields
		/// <summary>
		/// Logical size the gradient brushes were last scaled to. They start at 100 to match the
		/// brushes' 0..100 gradient span, so the first resize scales by Width/100.
		/// </summary>
		float height, width;
		Bitmap tempImage;
		/// <summary>
		/// Screen graphics from CreateGraphics, made in OnResize. Until the first resize it stays
		/// null, so painting is skipped.
		/// </summary>
		Graphics thisGraphic;
		#endregion

		#region Properties
		bool underCursor;

		/// <summary>
		/// The constructor assigns regularBrush and glassBlinkBrush directly, so their Changed
		/// events never fire on construction.
		/// </summary>
		Brush regularBrush;
		/// <summary>
		/// Если мышь не над кнопкой и она не выделена, то
		/// вот эта кисть (тонированное стекло голубого цвета)
		/// </summary>
		public virtual Brush RegilarBrush
		{
			get { return regularBrush; }
			set 
			{
				if (!Equals(value, regularBrush))
				{
					regularBrush = value;
					OnRegularBrushChanged(this, new EventArgs());
				}
			}
		}
		/// <summary>
		/// Возникает, когда значение свойства RegularBrush изменяется.
		/// </summary>
		public event EventHandler RegularBrushChanged;
		/// <summary>
		/// Генерирует событие RegularBrushChanged.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		protected virtual void OnRegularBrushChanged(object sender, EventArgs e)
		{
			Refresh();

			if (RegularBrushChanged != null)
			{
				RegularBrushChanged(sender, e);
			}
		}

		Brush indeterminateBrush;
		/// <summary>
		/// Если кнопка в неопределённом состоянии, но мышь не стоит над ней, то она будет 
		/// окрашена этой кистью (градиент из голубого в оранжевый)
		/// </summary>
		public virtual Brush IndeterminateBrush
		{
			get { return indeterminateBrush; }
			set
			{
				if(!Equals(value, indeterminateBrush))
				{
					indeterminateBrush = value;
					OnIndeterminateBrushChanged(this, new EventArgs());
				}
			}
		}
		/// <summary>
		/// Возникает, когда значение свойства IndeterminateBrush изменяется.
		/// </summary>
		public event EventHandler IndeterminateBrushChanged;
		/// <summary>
		/// Генерирует событие IndeterminateBrushChanged.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		protected virtual void OnIndeterminateBrushChanged(object sender, EventArgs e)
		{
			Refresh();

			if (IndeterminateBrushChanged != null)
			{
				IndeterminateBrushChanged(sender, e);
			}
		}

		Brush checkedBrush;
		/// <summary>
		/// Если мышь не стоит над кнопкой, а кнопка выделена, то мы её окрасим
		/// в этот цвет (градиент из оранжевого в темный оранжевый)
		/// </summary>
		public virtual Brush CheckedBrush
		{
			get { return checkedBrush; }
			set
			{
				if (!Equals(value, checkedBrush))
				{
					checkedBrush = value;
					OnCheckedBrushChanged(this, new EventArgs());
				}
			}
		}
		/// <summary>
		/// Возникает, когда значение свойства CheckedBrush изменяется.
		/// </summary>
		public event EventHandler CheckedBrushChanged;
		/// <summary>
		/// Генерирует событие CheckedBrushChanged.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		protected virtual void OnCheckedBrushChanged(object sender, EventArgs e)
		{
			Refresh();

			if (CheckedBrushChanged != null)
			{
				CheckedBrushChanged(sender, e);
			}
		}

		Brush highlightBrush;
		/// <summary>
		/// Если мышь стоит над кнопкой, то мы её окрашиваем этой кистью
		/// </summary>
		public virtual Brush HighlightBrush
		{
			get
			{
				return highlightBrush;
			}
			set
			{
				if(!Equals(value, highlightBrush))
				{
					highlightBrush = value;
					OnHighlightBrushChanged(this, new EventArgs());
				}
			}
		}
		/// <summary>
		/// Возникает, когда значение свойства HighlightBrush изменяется.
		/// </summary>
		public event EventHandler HighlightBrushChanged;
		/// <summary>
		/// Генерирует событие HighlightBrushChanged.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		protected virtual void OnHighlightBrushChanged(object sender, EventArgs e)
		{
			Refresh();

			if (HighlightBrushChanged != null)
			{
				HighlightBrushChanged(sender, e);
			}
		}

		Brush glassBlinkBrush;
		/// <summary>
		/// Поверх всего этого будет наложена кисть для создания
		/// 3d-эффекта. (прям градиент из черного-полуп в сторону
		/// ярко белого)
		/// </summary>
		public virtual Brush GlassBlinkBrush
		{
			get
			{
				return glassBlinkBrush;
			}
			set
			{
				if(!Equals(value, glassBlinkBrush))
				{
					glassBlinkBrush = value;
					OnGlassBlinkBrushChanged(this, new EventArgs());
				}
			}
		}
		/// <summary>
		/// Возникает, когда значение свойства GlassBlinkBrush изменяется.
		/// </summary>
		public event EventHandler GlassBlinkBrushChanged;
		/// <summary>
		/// Генерирует событие GlassBlinkBrushChanged.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		protected virtual void OnGlassBlinkBrushChanged(object sender, EventArgs e)
		{
			Refresh();

			if (GlassBlinkBrushChanged != null)
			{
				GlassBlinkBrushChanged(sender, e);
			}
		}

		CheckState checkState;
		/// <summary>
		/// Возвращает или задаёт состояние кнопки. Если свойство CheckStateAutochange установлено
		/// в значение "True", состояние меняется при нажатии кнопки.
		/// </summary>
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(CheckState.Unchecked)]
		public virtual CheckState CheckState
		{
			get
			{
				return checkState;
			}
			set
			{
				if (value != checkState)
				{
					checkState = value;
					OnCheckStateChanged(this, new EventArgs());
				}
			}
		}
		/// <summary>
		/// Возращает или записывает значение, указывающее, нужно ли меня значение свойства CheckState при
		/// нажатии элемента управления.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Description("Возвращает или записывает значение, указывающее, нужно ли меня значение свойства CheckState при нажатии элемента управления.")]
		public bool CheckStateAutochange
		{
			get;
			set;
		}
		/// <summary>
		/// Возникает, когда значение свойства CheckState изменяется.
		/// </summary>
		public event EventHandler CheckStateChanged;
		/// <summary>
		/// Генерирует событие CheckStateChanged.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		protected virtual void OnCheckStateChanged(object sender, EventArgs e)
		{
			Refresh();

			if (CheckStateChanged != null)
			{
				CheckStateChanged(sender, e);
			}
		}

		Image image = null;
		/// <summary>
		/// Изображение на кнопке
		/// </summary>
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Localizable(true)]
		[DefaultValue(null)]
		public virtual Image Image
		{
			get
			{
				return image;
			}
			set
			{
				if (!Object.ReferenceEquals(value, image))
				{
					image = value;
					OnImageChanged(this, new EventArgs());
				}
			}
		}
		/// <summary>
		/// Возникает, когда значение свойства Image изменяется.
		/// </summary>
		public event EventHandler ImageChanged;
		/// <summary>
		/// Генерирует событие ImageChanged.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		protected virtual void OnImageChanged(object sender, EventArgs e)
		{
			Refresh();

			if (ImageChanged != null)
			{
				ImageChanged(sender, e);
			}
		}

		CheckButtonBorders borders;
		/// <summary>
		/// Возвращает или задаёт значение флагов, определяющих, с каких
		/// сторон необходимо отобразить границу.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(CheckButtonBorders.All)]
		[Description("Возвращает или задаёт значение флагов, определяющих, с каких сторон необходимо отобразить границу.")]
		public CheckButtonBorders Borders
		{
			get
			{
				return borders;
			}
			set
			{
				borders = value;
			}
		}
		/// <summary>
		/// Замещает свойство Text, чтобы имело смысл устанавливать его.
		/// </summary>
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}
		#endregion

		/// <summary>
		/// Alpha matrix. Matrix33 multiplies each pixel's alpha, so 0.1 draws the image at 10%
		/// opacity. drawCicle raises it step by step to 1.
		/// </summary>
		readonly System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix(new float[][]{
				new float[]{1f,0f,0f,0f,0f},
				new float[]{0f,1f,0f,0f,0f},
				new float[]{0f,0f,1f,0f,0f},
				new float[]{0f,0f,0f,0.1f,0f},
				new float[]{0f,0f,0f,0f,0f}
			});
		ImageAttributes imageAtrr = new ImageAttributes();

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public CheckButton()
		{
			// Every gradient runs from y=0 to y=100 in a virtual 100x100 box. scaleBrush stretches
			// it to the real size.
			HighlightBrush = new LinearGradientBrush(
				new PointF(0, 0),
				new PointF(0, 100),
				Color.Tan,
				Color.DarkOrange);

			IndeterminateBrush = new LinearGradientBrush(
				new PointF(0, 0),
				new PointF(0, 100),
				Color.LightSkyBlue,
				Color.Orange);

			CheckedBrush = new LinearGradientBrush(
				new PointF(0, 0),
				new PointF(0, 100),
				Color.Orange,
				Color.DarkOrange);

			regularBrush = new LinearGradientBrush(
				new PointF(0, 0),
				new PointF(0, 100),
				Color.LightSkyBlue,
				Color.LightSteelBlue);

			// Starts at a third of the height. TileFlipXY mirrors the gradient outside its span
			// instead of clamping it.
			glassBlinkBrush = new LinearGradientBrush(
				new PointF(0, 33.333f),
				new PointF(0, 100),
				Color.FromArgb(70, 0, 0, 0),
				Color.FromArgb(140, 255, 255, 255));

			(glassBlinkBrush as LinearGradientBrush).WrapMode = WrapMode.TileFlipXY;

			height = 100;
			width = 100;

			// Bitmap for the initial control size. OnResize replaces it.
			tempImage = new Bitmap(this.Width, this.Height);
			imageAtrr.SetColorMatrix(cm);

			Borders = CheckButtonBorders.All;
			// A click changes the state unless turned off, as the DefaultValue of the property says.
			CheckStateAutochange = true;
		}
		/// <summary>
		/// Освобождает все ресурсы, занятые экземпляром.
		/// </summary>
		/// <param name="disposing">Значение, которое указывает, освобождать ли управляемые ресурсы.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (thisGraphic != null)
				{
					thisGraphic.Dispose();
				}
				// Disposal covers the bitmap, the image attributes and every brush.
				tempImage.Dispose();
				imageAtrr.Dispose();

				highlightBrush.Dispose();
				regularBrush.Dispose();
				indeterminateBrush.Dispose();
				checkedBrush.Dispose();

				glassBlinkBrush.Dispose();
			}

			base.Dispose(disposing);
		}
		/// <summary>
		/// Обрабатывает событие, возникающее при перерисовке элемента.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}

			// There is nothing to draw on before the first OnResize creates thisGraphic.
			if (thisGraphic == null)
			{
				return;
			}

			#region Спочатку відтворюємо картинку у tempImage
			Bitmap temporaryImage;
			// Locks on the current bitmap so the fade thread and OnResize cannot swap or read it
			// mid-draw.
			lock(temporaryImage = tempImage)
			{
				Graphics temp_Gr = Graphics.FromImage(tempImage);

				// Hover takes priority over every check state.
				if(underCursor)
				{
					temp_Gr.FillRectangle(HighlightBrush, ClientRectangle);
				}
				else
				{
					switch(checkState)
					{
					case CheckState.Checked:
						temp_Gr.FillRectangle(checkedBrush, this.ClientRectangle);
						break;
					case CheckState.Indeterminate:
						temp_Gr.FillRectangle(indeterminateBrush, this.ClientRectangle);
						break;
					default:
						temp_Gr.FillRectangle(regularBrush, this.ClientRectangle);
						break;
					}
				}

				// The glass overlay goes over the state fill, so the fill shows through its
				// translucent colours.
				temp_Gr.FillRectangle(glassBlinkBrush, this.ClientRectangle);

				// Подложка
				if (this.BackgroundImage != null)
				{
					// Centred without scaling. An image larger than the client area gets a
					// negative offset and is cropped evenly. For example, width 60 in a 40 client
					// gives x = -10.
					temp_Gr.DrawImageUnscaled(
						this.BackgroundImage,
						(this.ClientSize.Width - this.BackgroundImage.Width)/2,
						(this.ClientSize.Height - this.BackgroundImage.Height)/2);
				}

				// Текст
				var brush_Text = new SolidBrush(this.ForeColor);
				var strFormat = new StringFormat();
				try
				{
					strFormat.Alignment = StringAlignment.Center;
					strFormat.LineAlignment = StringAlignment.Center;

					temp_Gr.DrawString(
						Text,
						Font,
						brush_Text,
						ClientRectangle,strFormat);
				}
				finally
				{
					strFormat.Dispose();
					brush_Text.Dispose();
				}

				// Изображение
				if(this.image != null)
				{
					temp_Gr.DrawImageUnscaled(
						this.image,
						(this.ClientSize.Width - this.image.Width)/2,
						(this.ClientSize.Height - this.image.Height)/2);
				}

				var pen = new Pen(Color.FromArgb(180, Color.LightBlue), 1.5f);
				try
				{
					if((borders & CheckButtonBorders.LeftTop) == CheckButtonBorders.LeftTop)
					{
						temp_Gr.DrawLine(pen, 0, 1, -1, 1);
					}
					if((borders & CheckButtonBorders.RightTop) == CheckButtonBorders.RightTop)
					{
						temp_Gr.DrawLine(pen, this.ClientSize.Width - 1, 1, this.ClientSize.Width, 1);
					}
					if((borders & CheckButtonBorders.RightBottom) == CheckButtonBorders.RightBottom)
					{
						temp_Gr.DrawLine(pen, this.ClientSize.Width - 1, this.ClientSize.Height, this.ClientSize.Width, this.ClientSize.Height);
					}
					if((borders & CheckButtonBorders.LeftBottom) == CheckButtonBorders.LeftBottom)
					{
						temp_Gr.DrawLine(pen, 1, this.ClientSize.Height, 2, this.ClientSize.Height);
					}

					// Second pass redraws the corner pixels in BackColor on top of the blue pen
					// strokes.
					pen.Color = this.BackColor;
					pen.Width = 1;

					if((borders & CheckButtonBorders.LeftTop) == CheckButtonBorders.LeftTop)
					{
						temp_Gr.DrawLine(pen, 0, 0, -1, 0);
					}
					if((borders & CheckButtonBorders.RightTop) == CheckButtonBorders.RightTop)
					{
						temp_Gr.DrawLine(pen, this.ClientSize.Width - 1, 0, this.ClientSize.Width, 0);
					}
					if((borders & CheckButtonBorders.RightBottom) == CheckButtonBorders.RightBottom)
					{
						temp_Gr.DrawLine(pen, this.ClientSize.Width - 1, this.ClientSize.Height - 1, this.ClientSize.Width, this.ClientSize.Height - 1);
					}
					if((borders & CheckButtonBorders.LeftBottom) == CheckButtonBorders.LeftBottom)
					{
						temp_Gr.DrawLine(pen, 0, this.ClientSize.Height - 1, -1, this.ClientSize.Height - 1);
					}
				}
				finally
				{
					pen.Dispose();

					temp_Gr.Dispose();
				}
			}
			#endregion

			// The designer gets a direct synchronous draw. At run time the image is faded in on a
			// pool thread.
			if(this.DesignMode)
			{
				thisGraphic.DrawImage(tempImage, new Rectangle(0, 0, this.Width, this.Height));
			}
			else
			{
				// Each paint queues a new fade, and fades wait on the same bitmap lock, so they
				// run one after another.
				ThreadPool.QueueUserWorkItem(drawCicle);
			}

			base.OnPaint(e);
		}
		/// <summary>
		/// Метод рисования добавляющий CheckButton анимацию
		/// просветления. 
		/// </summary>
		/// <param name="o">Не используется.</param>
		private void drawCicle(object o)
		{
			int i;
			// The lock is held for one frame at a time and released for the pause, so OnResize
			// and OnPaint wait no longer than one frame.
			try
			{
				for(i = 1; i <= 10; i++)
				{
					lock(tempImage)
					{
						// Alpha steps 0.1, 0.2 … 1.0. Each frame is drawn over the previous one,
						// so the image builds up to fully opaque.
						cm.Matrix33 = i / 10f;
						imageAtrr.SetColorMatrix(cm);
						thisGraphic.DrawImage(tempImage,
							new Rectangle(0, 0, this.Width, this.Height),
							0, 0, this.Width, this.Height,
							GraphicsUnit.Pixel, imageAtrr);
					}

					Thread.Sleep(25);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Принудительно заставляет элемент управления перерисоваться.
		/// </summary>
		public override void Refresh()
		{
			if(thisGraphic != null)
			{
				// Paints straight onto the cached screen graphics instead of invalidating. It does
				// nothing before the first resize.
				this.OnPaint(new PaintEventArgs(thisGraphic, ClientRectangle));
			}
		}
		/// <summary>
		/// Обрабатывает событие, возникающее, когда указатель мыши
		/// попадает на элемент управления.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnMouseEnter(EventArgs e)
		{
			underCursor = true;

			Refresh();

			base.OnMouseEnter(e);
		}
		/// <summary>
		/// Обрабатывает событие, возникающее, когда указатель мыши
		/// покидает элемент управления.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			underCursor = false;

			Refresh();

			base.OnMouseLeave(e);
		}
		/// <summary>
		/// Обрабатывает событие, возникающее, когда указатель мыши находится
		/// внутри элемента управления, а кнопка мыши нажата.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}
		/// <summary>
		/// Обрабатывает событие, возникающее при щелчке элемента управления.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnClick(EventArgs e)
		{
			if(CheckStateAutochange)
			{
				// Indeterminate and Checked both go to Unchecked. A click never produces
				// Indeterminate.
				if(checkState == CheckState.Unchecked)
				{
					CheckState = CheckState.Checked;
				}
				else
				{
					CheckState = CheckState.Unchecked;
				}
			}

			base.OnClick(e);
		}
		/// <summary>
		/// Обрабатывает событие, возникающее, когда кнопка мыши отпускается над
		/// данным элементом управления.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}
		/// <summary>
		/// Масштабирует заданную кисть.
		/// </summary>
		/// <param name="brush">Кисть, которую необходимо масштабировать.</param>
		private void scaleBrush(LinearGradientBrush brush)
		{
			if (brush != null)
			{
				// The ratio is relative to the previous size because ScaleTransform accumulates.
				// For example, going 100→200 gives 2, then 200→50 gives 0.25.
				var coef_x = (float)Width / width;
				var coef_y = (float)Height / height;

				brush.ScaleTransform(coef_x, coef_y, MatrixOrder.Append);
			}
		}
		/// <summary>
		/// Обрабатывает событие, возникающее при изменении размера элемента управления.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnResize(EventArgs e)
		{
			// A control squeezed to nothing keeps its bitmap and brushes until it has a size
			// again; there is nothing to paint meanwhile.
			if (Width == 0 || Height == 0)
			{
				base.OnResize(e);
				return;
			}
			// Scaling has to happen before height and width are updated, since scaleBrush divides
			// by the old size.
			scaleBrush(highlightBrush as LinearGradientBrush);
			scaleBrush(checkedBrush as LinearGradientBrush);
			scaleBrush(regularBrush as LinearGradientBrush);
			scaleBrush(indeterminateBrush as LinearGradientBrush);
			scaleBrush(glassBlinkBrush as LinearGradientBrush);

			height = this.Height;
			width = this.Width;

			// Swapped under the lock so a running fade never draws from a disposed bitmap or on
			// disposed graphics.
			lock(tempImage)
			{
				tempImage.Dispose();

				tempImage = new Bitmap(Width, Height);

				if(thisGraphic != null)
				{
					thisGraphic.Dispose();
				}

				// Recreated at every resize so the screen surface matches the new bounds.
				thisGraphic = CreateGraphics();
			}

			base.OnResize(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			Refresh();

			base.OnTextChanged(e);
		}
	}
}
