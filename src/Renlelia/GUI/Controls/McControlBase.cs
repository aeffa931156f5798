using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renlelia.GUI.Controls
{
    /// <summary>
    /// Предоставляет базовый класс для RenleLia компонентов (расширений)
    /// </summary>
    [DesignTimeVisible(false)]
    public class McControlBase : UserControl
    {
        /// <summary>
        /// Off-screen buffer sized to the client area; null until the first resize, so painting
        /// falls back to the normal path until then.
        /// </summary>
        private BufferedGraphics gbuf;
        private Graphics graphics;

        /// <summary>
        /// Иницализирует новый экземпляр, является необходимым для его инициализации в дочерних классах
        /// </summary>
        public McControlBase()
            : base()
        {
            // Kept so derived classes get the same designer-initialized state through the base
            // constructor.
            InitializeComponent();
        }

        /// <summary>
        /// Принудительно заново прорисовывает элемент в область, предназначенную для рисования
        /// </summary>
        public override void Refresh()
        {
            // Paints straight into the buffer and copies it to the screen in one step, bypassing
            // the invalidate/WM_PAINT cycle.
            if (gbuf != null)
            {
                PaintEventArgs pEA = new PaintEventArgs(gbuf.Graphics, ClientRectangle);
                OnPaint(pEA);
                gbuf.Render();
                pEA.Dispose();
            }
            else
                base.Refresh();
        }
        /// <summary>
        /// Вызывается при изменении размеров элемента
        /// </summary>
        /// <param name="e">Данные, содержащие информацию о событии</param>
        /// <remarks>При вызове этого метода происходит буфферизация экрана</remarks>
        protected override void OnResize(EventArgs e)
        {
            // The buffer is tied to the old size and the old Graphics, so both are released and
            // recreated on every resize.
            if (gbuf != null)
                gbuf.Dispose();
            if (graphics != null)
                graphics.Dispose();
            graphics = CreateGraphics();
            // Allocated before base.OnResize so handlers of Resize already see a buffer matching
            // the new client size. An empty client area gets none, and paints the normal way.
            gbuf = ClientSize.Width == 0 || ClientSize.Height == 0 ? null : BufferedGraphicsManager.Current.Allocate(graphics, ClientRectangle);
            base.OnResize(e);
        }
        /// <summary>
        /// Вызывается при необходимости прорисовывания регионов элемента
        /// </summary>
        /// <param name="e">Данные, содержащие информацию о событии</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (gbuf != null)
            {
                // Redirects derived painting into the buffer; the buffer is not rendered here,
                // only in Refresh.
                PaintEventArgs pEA = new PaintEventArgs(gbuf.Graphics, e.ClipRectangle);
                base.OnPaint(pEA);
                pEA.Dispose();
            }
            else
                base.OnPaint(e);
        }
        /// <summary>
        /// Переопределяет поведение обновления области отрисовки элемента
        /// </summary>
        /// <remarks>
        /// Если компонент находится в режиме разработки вызывает <see cref="UserControl.Invalidate()"/>,
        /// в противном случае испольняется метод <see cref="Refresh"/>
        /// </remarks>
        protected new void Invalidate()
        {
            // Designer surfaces get the normal deferred invalidate; at run time the control
            // repaints synchronously through the buffer.
            if (DesignMode)
                base.Invalidate();
            else
                Refresh();
        }
        /// <summary>
        /// Освобождает ресурсы, занятые <see cref="McControlBase"/>
        /// </summary>
        /// <param name="disposing">Равно true, если используемые управляемые ресурсы должны быть освобождены</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container, the buffer and its Graphics are released here.
            if (disposing && (components != null))
                components.Dispose();
            if (disposing && gbuf != null)
                gbuf.Dispose();
            if (disposing && graphics != null)
                graphics.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Требуемый метод конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
