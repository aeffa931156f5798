/*
 * Draws a vertical strip of rows as left-to-right gradient bands with centred titles, and supports
 * click selection, dragging to select a range, and resizing or hiding rows by dragging their
 * edges. When the row list is null, the control paints an endless run of 20 px default rows titled
 * by Pelvira.Util.ConvertIndex, and presses only select nothing and pass through. The mouse
 * handlers share their state: mouseDownIndex is the pressed row, resize says whether the press
 * grabbed an edge, ry is the last Y of the drag, and startRowHeight is the height before the first
 * resize move. OnMouseDown sets this state, OnMouseMove resizes or extends the selection,
 * OnMouseUp copies the new size to the other selected rows and resets it, and Escape undoes a
 * resize.
 */
using Renlelia.StatementProcessor;
using Renlelia.Types.Generics;
using Pelvira;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renlelia.GUI.Controls
{
    /// <summary>
    /// A CordLineItem with a height and title, owned by the given line.
    /// </summary>
    public class Row : CordLineItem
    {
        public Row(CordLine parent, float height, String title) : base(parent, height, title) { }
    }

    [DesignTimeVisible(true)]
    [DefaultEvent("Click")]
    public class VerticalCordLine : CordLine
    {
        /// <summary>
        /// Hidden from the designer and the property browser. A null list switches the control to
        /// default rows.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public CustomArrayWithSeter<Row> Rows { get { return rows; } set { rows = value; } }

        private CustomArrayWithSeter<Row> rows;

        /// <summary>
        /// -1 when no press is in progress. OnMouseMove uses this to choose between cursor feedback
        /// and dragging.
        /// </summary>
        private Int32 mouseDownIndex = -1;
        private bool resize;
        /// <summary>
        /// Y of the previous mouse event during a resize, so each move applies only the change
        /// since then.
        /// </summary>
        private Int32 ry = -1;

        /// <summary>
        /// -1 until the first resize move records the row's height. Escape and collapsing to zero
        /// restore this value.
        /// </summary>
        private Single startRowHeight = -1;

        /// <summary>
        /// Each Start/End colour pair is the left and right end of a row's gradient, for normal,
        /// selected and highlighted rows.
        /// </summary>
        public VerticalCordLine()
        {
            InitializeComponent();
            rows = null;
            StartBackColor = Color.White;
            EndBackColor = Color.LightGray;
            StartSelectBackColor = Color.Gray;
            EndSelectBackColor = Color.LightGray;
            StartHighlightBackColor = Color.FromArgb(255, 146, 50);
            EndHighlightBackColor = Color.FromArgb(255, 162, 90);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");

            base.OnPaint(e);
            e.Graphics.Clear(Color.White);
            // Starting at -Offset scrolls the rows up. Rows that end above the top get negative
            // positions and fail the overlap test below.
            Single position = -Offset;
            Brush fontBrush = new SolidBrush(ForeColor);
            Pen pen = new Pen(StartBackColor);

            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;

            try
            {
                // One shared row stands in for null entries and for the whole list when it is
                // null. Without a list, its title is rewritten on each pass.
                Row defaultRow = new Row(this, 20f, "");
                // With a list, there is one pass per entry. Without one, the loop runs until the
                // position passes the client height and breaks below.
                for (Int32 i = 0; (rows != null && i < rows.Count) || (i < Int32.MaxValue && rows == null); ++i)
                {
                    Row row = defaultRow;
                    if (rows != null) row = rows[i] ?? row;
                    else row.Title = Pelvira.Util.ConvertIndex(i);

                    // Hidden rows take no vertical space.
                    if (!row.Visible) continue;

                    // Only rows that overlap the client area are drawn.
                    if (position <= ClientSize.Height && position + row.Size >= 0)
                    {
                        for (Int32 x = 0; x < ClientSize.Width; ++x)
                        {
                            // Linear weights across the width. Example: width 100, x = 25 gives
                            // 0.75 and 0.25, so White (255) to LightGray (211) yields R = 191.25 +
                            // 52.75 = 244. The sum is 1 in exact arithmetic, and the rescale only
                            // catches float rounding above 1 that could push a channel past 255.
                            Single factor = (Single)(ClientSize.Width - x) / ClientSize.Width, factor1 = (Single)x / ClientSize.Width, k;
                            if (factor + factor1 > 1)
                            {
                                k = factor + factor1;
                                factor /= k;
                                factor1 /= k;
                            }
                            // Highlight takes priority over selection, which takes priority over
                            // the plain colours.
                            if (row.Highlighted)
                            {
                                pen.Color = Color.FromArgb((Int32)(StartHighlightBackColor.R * factor + EndHighlightBackColor.R * factor1),
                                                                  (Int32)(StartHighlightBackColor.G * factor + EndHighlightBackColor.G * factor1),
                                                                  (Int32)(StartHighlightBackColor.B * factor + EndHighlightBackColor.B * factor1));
                            }
                            else if (row.Selected)
                            {
                                pen.Color = Color.FromArgb((Int32)(StartSelectBackColor.R * factor + EndSelectBackColor.R * factor1),
                                                                  (Int32)(StartSelectBackColor.G * factor + EndSelectBackColor.G * factor1),
                                                                  (Int32)(StartSelectBackColor.B * factor + EndSelectBackColor.B * factor1));
                            }
                            else
                            {
                                pen.Color = Color.FromArgb((Int32)(StartBackColor.R * factor + EndBackColor.R * factor1),
                                                                  (Int32)(StartBackColor.G * factor + EndBackColor.G * factor1),
                                                                  (Int32)(StartBackColor.B * factor + EndBackColor.B * factor1));
                            }

                            // Each pixel column gets one vertical line in its own blended colour.
                            e.Graphics.DrawLine(pen, x, position, x, position + row.Size);
                        }

                        // Empty titles and rows with TitleVisible off get no text.
                        if (row.Title.Length > 0 && row.TitleVisible) e.Graphics.DrawString(row.Title, Font, fontBrush, new RectangleF(0, position, ClientSize.Width - 1, row.Size), drawFormat);
                        e.Graphics.DrawRectangle(Pens.Gray, 0, position, ClientSize.Width - 1, row.Size);
                    }
                    // The position advances even for undrawn rows, so rows further down keep their
                    // correct offsets.
                    position += row.Size;
                    if (position > ClientSize.Height) break;
                }
            }
            finally
            {
                pen.Dispose();
                drawFormat.Dispose();
                fontBrush.Dispose();
                drawFormat.Dispose();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");

            // Right and middle presses go to the base class as Regular and leave the selection
            // unchanged.
            if (e.Button != MouseButtons.Left)
            {
                base.OnMouseDown(new CordLineMouseEventArgs(e, CordLineMouseDownMode.Regular));
                return;
            }

            if (rows != null)
            {
                Single position = -Offset;
                for (Int32 i = 0; i < rows.Count; ++i)
                {
                    Row row = rows[i];
                    // A null entry is painted as a default row: it takes its height, but no press.
                    if (row == null)
                    {
                        position += 20f;
                        continue;
                    }
                    if (!row.Visible) continue;
                    // The hit test is half-open: a Y equal to a row's bottom belongs to the next
                    // row.
                    if (position <= e.Y && position + row.Size > e.Y)
                    {
                        mouseDownIndex = i;
                        ry = e.Y;
                        if (e.Button == MouseButtons.Left && rows[i].Sizable)
                        {
                            // Within 5 px of a sizable row's bottom edge, the press resizes that
                            // row. Example: a row at 40 with height 20 and a press at 57 gives 3 <
                            // 5.
                            if (position + row.Size - e.Y < 5) resize = true;
                            // In a row under 10 px high, both edge tests can match. The top-edge
                            // branch runs last, so the row above wins.
                            if (i > 0 && e.Y - position < 5)
                            {
                                // Within 5 px of a row's top edge, a press resizes the nearest
                                // visible row above. If none is visible, the press stays on this
                                // row.
                                do mouseDownIndex--; while (mouseDownIndex >= 0 && (rows[mouseDownIndex] == null || !rows[mouseDownIndex].Visible));
                                if (mouseDownIndex < 0) mouseDownIndex = i;
                                else resize = true;
                            }
                        }
                    }
                    position += row.Size;
                }
                // A press that misses every row leaves mouseDownIndex as it was (-1 after a
                // completed click), so every row is deselected.
                if (!resize)
                {
                    for (Int32 j = 0; j < rows.Count; ++j)
                    {
                        if (rows[j] == null) continue;
                        rows[j].Selected = mouseDownIndex == j;
                        rows[j].Highlighted = false;
                    }
                    base.OnMouseDown(new CordLineMouseEventArgs(e, CordLineMouseDownMode.Regular));
                    Refresh();
                }
                else
                {
                    // In a resize press the selection is untouched, and the mode in the event args
                    // lets handlers tell the two kinds of press apart.
                    base.OnMouseDown(new CordLineMouseEventArgs(e, CordLineMouseDownMode.Resize));
                }
            }
            else
            {
                base.OnMouseDown(new CordLineMouseEventArgs(e, CordLineMouseDownMode.Regular));
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // After resizing a selected row, the other visible selected rows take its new height.
            // If the drag hid it, they are hidden too.
            if (resize && rows[mouseDownIndex].Selected)
            {
                Row s = rows[mouseDownIndex];
                for (Int32 j = 0; j < rows.Count; ++j)
                {
                    if (mouseDownIndex == j) continue;
                    Row row = rows[j];
                    if (row == null || !row.Selected || !row.Visible) continue;

                    if (s.Visible)
                    {
                        row.Size = s.Size;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                }
            }

            // Clears all press and resize state whether or not a resize happened.
            mouseDownIndex = -1;
            resize = false;
            startRowHeight = -1;
            base.OnMouseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");

            if (e.KeyCode == Keys.Escape && resize)
            {
                // Escape restores the height captured on the first resize move. If nothing moved,
                // startRowHeight is still -1 and the height has not changed.
                Row row = rows[mouseDownIndex];
                if (startRowHeight >= 0) row.Size = startRowHeight;
                // Ends the resize so the following mouse moves do not resize again.
                resize = false;
                mouseDownIndex = -1;
                Refresh();
            }
            base.OnKeyDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e == null) throw new ArgumentNullException("e");

            // With no press in progress, moving only updates the cursor.
            if (mouseDownIndex == -1)
            {
                Single position = -Offset;
                Int32 i = 0;
                // Walks row boundaries until one lies within 5 px of the pointer. The i == 0 term
                // forces one step, so the first row's top edge never counts.
                for (; ((rows != null && i < rows.Count) || (i < Int32.MaxValue && rows == null)) && (Math.Abs(position - e.Y) > 5 || i == 0); ++i)
                {
                    Row item = rows != null ? rows[i] : null;
                    if (item != null)
                    {
                        if (item.Visible) position += item.Size;
                    }
                    else
                    {
                        position += 20f;
                    }

                    if (position > ClientSize.Height) break;
                }
                // When the loop stops, i is the row just below the found boundary, and that row's
                // Sizable decides the cursor. Without a row list, the cursor stays default.
                if (Math.Abs(position - e.Y) < 5 && rows != null && i < rows.Count && rows[i] != null && rows[i].Sizable) Cursor = Cursors.SizeNS;
                else Cursor = Cursors.Default;
            }
            else
            {
                if (rows != null)
                {
                    if (resize)
                    {
                        Row s = rows[mouseDownIndex];
                        // Records the height once per drag, for Escape and for restoring after a
                        // collapse.
                        if (startRowHeight < 0) startRowHeight = s.Size;
                        // Adds the Y change since the last event, counting a hidden row as height
                        // 0 so it grows back from zero. Example: Size 20, ry 100, e.Y 94 gives 14.
                        s.Size = Math.Max(0, (s.Visible ? s.Size : 0) + e.Y - ry);
                        // Dragging a row to zero hides it and puts back its original height, so it
                        // reappears at that height when shown again.
                        if (s.Size == 0)
                        {
                            s.Visible = false;
                            s.Size = startRowHeight;
                        }
                        else
                        {
                            s.Visible = true;
                        }
                        // Updating ry makes the next move add only its own change.
                        ry = e.Y;
                        Refresh();
                    }
                    else
                    {
                        // index is the row under the pointer. The selection covers every row from
                        // min(index, mouseDownIndex) to max inclusive, so with the pointer above
                        // the first row (index -1) everything from the top to the pressed row is
                        // selected.
                        Int32 index = -1;
                        Single position = -Offset;
                        // Past the last row the last one counts; before the first, index stays -1.
                        for (Int32 i = 0; i < rows.Count; ++i)
                        {
                            Row row = rows[i];
                            if (row == null)
                            {
                                position += 20f;
                                continue;
                            }
                            if (!row.Visible) continue;
                            // Remembers the last row starting above the pointer, so a pointer
                            // below the last row selects up to that row.
                            if (position <= e.Y) index = i;
                            if (position <= e.Y && position + row.Size > e.Y)
                            {
                                index = i;
                                break;
                            }
                            position += row.Size;
                            if (position > ClientSize.Height) break;
                        }

                        // A repaint happens only when some row's selection changed, not on every
                        // move. Clearing Highlighted alone does not trigger one.
                        bool refresh = false;
                        for (Int32 j = 0; j < rows.Count; ++j)
                        {
                            if (rows[j] == null) continue;
                            if (!refresh)
                            {
                                if (rows[j].Selected != (j >= Math.Min(index, mouseDownIndex) && j <= Math.Max(index, mouseDownIndex))) refresh = true;
                            }
                            rows[j].Selected = j >= Math.Min(index, mouseDownIndex) && j <= Math.Max(index, mouseDownIndex);
                            rows[j].Highlighted = false;
                        }

                        if (refresh) Refresh();
                    }
                }
            }
            base.OnMouseMove(e);
        }

        public override void ShowAll()
        {
            // Without a row list every row is a default one, and none is hidden.
            if (rows == null) return;
            // Looks for a selected row other than the pressed one.
            bool flag = false;
            for (Int32 i = 0; i < rows.Count; ++i)
            {
                if (rows[i] != null && rows[i].Selected && mouseDownIndex != i)
                {
                    flag = true;
                    break;
                }
            }

            // If one exists, only selected rows are shown again; otherwise every row is.
            if (flag)
            {
                for (Int32 i = 0; i < rows.Count; ++i)
                {
                    if (rows[i] != null && rows[i].Selected) rows[i].Visible = true;
                }
            }
            else
            {
                for (Int32 i = 0; i < rows.Count; ++i)
                {
                    if (rows[i] != null) rows[i].Visible = true;
                }
            }

            // Ends any press in progress, so the next mouse move only updates the cursor.
            mouseDownIndex = -1;
            Refresh();
        }
        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer's component container when there is one, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets font-based auto scaling and a default size of 43 by 349.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // HorizontalCordLine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "HorizontalCordLine";
            this.Size = new System.Drawing.Size(43, 349);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
