/*
 * Serves as an abstract base control for a strip that derived classes draw, holding an offset and
 * a scale item size plus six colors for gradient fills. The fills cover the plain background,
 * highlight and selection. Offset and scale changes invalidate the control and raise their events
 * only when the value differs. Color changes repaint at once and raise their events on every
 * assignment. A right click opens a one-item context menu whose item calls the abstract ShowAll,
 * which derived classes must implement.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Renlelia.GUI.Controls
{
    public abstract class CordLine : McControlBase
    {
        #region Штриходелитель и черточки вспомогательные

        /// <summary>
        /// Called only from the context menu item's Click handler in this class.
        /// </summary>
        public abstract void ShowAll();

        #endregion

        #region Свойства неотображаемые

        /// <summary>
        /// Starts at 0 because the constructor leaves it unset, while scaleItemSize is given 1.
        /// </summary>
        private float offset;

        [Browsable(false)]
        public float Offset
        {
            get { return offset; }
            set
            {
                // The float comparison is exact, so assigning the same value causes no repaint and
                // no OffsetChanged; any tiny difference triggers both.
                if (offset != value)
                {
                    offset = value;
                    this.OnOffsetChanged(this, new EventArgs());
                }
            }
        }

        public event EventHandler<EventArgs> OffsetChanged;

        /// <summary>
        /// Invalidate only queues a repaint, so several property changes in a row are painted
        /// together; the incoming sender and e are passed to subscribers unchanged.
        /// </summary>
        protected virtual void OnOffsetChanged(object sender, EventArgs e)
        {
            this.Invalidate();
            if (OffsetChanged != null)
                OffsetChanged(sender, e);
        }

        private float scaleItemSize;

        [Browsable(false)]
        public float ScaleItemSize
        {
            get { return scaleItemSize; }
            set
            {
                // Same exact-equality guard as Offset, so unchanged values raise no
                // ScaleItemSizeChanged.
                if (scaleItemSize != value)
                {
                    scaleItemSize = value;
                    this.OnScaleItemSizeChanged(this, new EventArgs());
                }
            }
        }

        public event EventHandler<EventArgs> ScaleItemSizeChanged;

        protected virtual void OnScaleItemSizeChanged(object sender, EventArgs e)
        {
            this.Invalidate();
            if (ScaleItemSizeChanged != null)
                ScaleItemSizeChanged(sender, e);
        }

        #endregion

        #region Свойства отображаемые
        #region Фоновая заливка

        private Color backColor1;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color StartBackColor
        {
            get { return backColor1; }
            // There is no equality check, so even reassigning the current color repaints and
            // raises StartBackColorChanged.
            set
            {
                backColor1 = value;
                this.OnStartBackColorChanged(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> StartBackColorChanged;

        /// <summary>
        /// Refresh repaints synchronously before subscribers run, and subscribers receive a new
        /// EventArgs rather than e; the other five color handlers follow the same pattern.
        /// </summary>
        protected virtual void OnStartBackColorChanged(object sender, EventArgs e)
        {
            Refresh();
            if (StartBackColorChanged != null)
                StartBackColorChanged(sender, new EventArgs());
        }

        private Color backColor2;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public virtual Color EndBackColor
        {
            get { return backColor2; }
            // The virtual End colors let derived classes override the setter, for example to skip
            // the repaint or change the value before it is stored.
            set
            {
                backColor2 = value;
                this.OnEndBackColorChanged(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> EndBackColorChanged;

        protected virtual void OnEndBackColorChanged(object sender, EventArgs e)
        {
            Refresh();
            if (EndBackColorChanged != null)
                EndBackColorChanged(sender, new EventArgs());
        }
        #endregion

        #region Фоновая заливка для выделения и выделенного
        // highlight - подсветка
        private Color hlbackColor1;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color StartHighlightBackColor
        {
            get { return hlbackColor1; }
            set
            {
                hlbackColor1 = value;
                this.OnStartHighlightBackColorChanged(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> StartHighlightBackColorChanged;

        protected virtual void OnStartHighlightBackColorChanged(object sender, EventArgs e)
        {
            Refresh();
            if (StartHighlightBackColorChanged != null)
                StartHighlightBackColorChanged(sender, new EventArgs());
        }


        private Color hlbackColor2;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public virtual Color EndHighlightBackColor
        {
            get { return hlbackColor2; }
            set
            {
                hlbackColor2 = value;
                this.OnEndHighlightBackColorChanged(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> EndHighlightBackColorChanged;

        protected virtual void OnEndHighlightBackColorChanged(object sender, EventArgs e)
        {
            Refresh();
            if (EndHighlightBackColorChanged != null)
                EndHighlightBackColorChanged(sender, new EventArgs());
        }

        // select - выделение
        private Color slbackColor1;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Color StartSelectBackColor
        {
            get { return slbackColor1; }
            set
            {
                slbackColor1 = value;
                this.OnStartSelectBackColorChanged(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> StartSelectBackColorChanged;

        protected virtual void OnStartSelectBackColorChanged(object sender, EventArgs e)
        {
            Refresh();
            if (StartSelectBackColorChanged != null)
                StartSelectBackColorChanged(sender, new EventArgs());
        }


        private Color slbackColor2;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public virtual Color EndSelectBackColor
        {
            get { return slbackColor2; }
            set
            {
                slbackColor2 = value;
                this.OnEndSelectBackColorChanged(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event EventHandler<EventArgs> EndSelectBackColorChanged;

        protected virtual void OnEndSelectBackColorChanged(object sender, EventArgs e)
        {
            Refresh();
            if (EndSelectBackColorChanged != null)
                EndSelectBackColorChanged(sender, new EventArgs());
        }
        #endregion

        #endregion

        #region Конструктор

        /// <summary>
        /// InitializeComponent must run first because it creates contextMenuStrip1, which
        /// OnMouseDown uses; scaleItemSize is set directly so the constructor raises no event and
        /// does no invalidation.
        /// </summary>
        protected CordLine()
        {
            this.InitializeComponent();
            this.scaleItemSize = 1f;
        }

        #endregion

        private void показатьСкрытыеToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ShowAll();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The null check comes before base.OnMouseDown, so no MouseDown subscriber runs for a
            // null argument.
            if (e == null)
                throw new ArgumentNullException("e");
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                // Raises MouseUp for the right click before the menu appears, so MouseUp handlers
                // run even though the menu opens on the press.
                this.OnMouseUp(e);
                // MousePosition is in screen coordinates, which is what
                // ContextMenuStrip.Show(Point) expects, so the menu opens at the cursor.
                this.contextMenuStrip1.Show(MousePosition);
            }
        }

        #region Автогенерируемый код

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The context menu was created with this.components as its container, so disposing
            // components also disposes the menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.показатьСкрытыеToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.показатьСкрытыеToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(176, 26);
            // 
            // показатьСкрытыеToolStripMenuItem
            // 
            this.показатьСкрытыеToolStripMenuItem.Name = "показатьСкрытыеToolStripMenuItem";
            this.показатьСкрытыеToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.показатьСкрытыеToolStripMenuItem.Text = "Показать скрытые";
            this.показатьСкрытыеToolStripMenuItem.Click += new System.EventHandler(this.показатьСкрытыеToolStripMenuItem_Click);
            // 
            // CordLine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CordLine";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Created and wired in InitializeComponent, and opened by OnMouseDown on a right click.
        /// </summary>
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem показатьСкрытыеToolStripMenuItem;
        /// <summary>
        /// Owns the designer-created components and is disposed together with the control.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #endregion
    }
}
