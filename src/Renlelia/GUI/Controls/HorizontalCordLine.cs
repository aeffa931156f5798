/*
 * Draws a horizontal strip of column headers, scrolled by Offset, and lets the mouse select,
 * drag-select and resize them. Columns come from Columns. When that list is null, headers are
 * drawn without end at 62.5 pixels each and titled by Pelvira.Util.ConvertIndex, and null entries
 * in a list fall back to the same default width. A left press selects the column under the pointer
 * or, within 5 pixels of a boundary, starts a resize. Mouse move then either changes the pressed
 * column's width or extends the selection, and mouse up ends the gesture. The fields
 * mouseDownIndex, ry, resize and startColumnHeight carry that gesture between the handlers.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Renlelia.Types.Generics;

namespace Renlelia.GUI.Controls
{
    [DesignTimeVisible(true)]
    [DefaultEvent("Click")]
    public class HorizontalCordLine:CordLine
    {
        private System.ComponentModel.IContainer components = null;
        private CustomArrayWithSeter<Column> columns;
        /// <summary>
        /// Hidden from the designer and from IntelliSense, so the list is assigned in code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never),Browsable(false)]
        public CustomArrayWithSeter<Column> Columns
        {
            get { return columns; }
            set { columns = value; }
        }
        /// <summary>
        /// -1 when no press is in progress. Otherwise it holds the index of the column being
        /// selected from or resized.
        /// </summary>
        private int mouseDownIndex = -1;
        /// <summary>
        /// Pointer X at the last press or resize move; each resize step measures from it.
        /// </summary>
        private int ry = -1;
        private bool resize = false;//Режим маштаба
        /// <summary>
        /// Width of the resized column before the drag's first move. It is -1 until then and is set
        /// back to -1 on mouse up.
        /// </summary>
        private float startColumnHeight = -1;
        
        public HorizontalCordLine()
        {
            InitializeComponent();
            columns = null;
            // Each state is painted as a vertical gradient from its Start colour at the top to its
            // End colour at the bottom.
            StartBackColor = Color.White;
            EndBackColor = Color.LightGray;
            StartSelectBackColor = Color.Gray;
            EndSelectBackColor = Color.LightGray;
            StartHighlightBackColor = Color.FromArgb(255, 146, 50);
            EndHighlightBackColor = Color.FromArgb(255, 162, 90);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(Color.White);
            //Прорисовка колонок
            float x = -Offset;
            Brush fntBrush = new SolidBrush(ForeColor);
            Pen p = new Pen(StartBackColor);
            StringFormat fs = new StringFormat();
            fs.Alignment = StringAlignment.Center;
            fs.LineAlignment = StringAlignment.Center;
            // One shared default column of 62.5 pixels stands in for null entries and, when there
            // is no list, for every column. Its Title is rewritten for each index.
            Column c = new Column(this,(float)62.5,"");
            // With no list the loop has no count, and it ends only at the break once x passes the
            // right edge.
            for (int i = 0; (columns != null && i < columns.Count) || (i < Int32.MaxValue && columns == null); i++)
            {
                Column cc = c;
                if (columns != null)
                {
                    cc = columns[i] != null ? columns[i] : c;
                }
                else
                {
                    // Titles follow ConvertIndex: index 0 gives "A", 25 gives "Z" and 26 gives
                    // "AA".
                    cc.Title = Pelvira.Util.ConvertIndex(i);

                }
                // Hidden columns take no space, so x does not advance for them.
                if (!cc.Visible)
                {
                    continue;
                }
                // Only columns that overlap the client area are drawn, but x still advances past
                // the ones to the left.
                if (x <= this.ClientSize.Width && x + cc.Size >= 0)
                {
                    for (int j = 0; j < this.ClientSize.Height; j++)
                    {
                        // s1 falls from 1 in the top row while s2 rises from 0. For example, with
                        // height 33, row 11 gets s1 ≈ 0.667 and s2 ≈ 0.333. The sum is 1 apart
                        // from float rounding, and dividing by it keeps every channel within
                        // 0–255.
                        float s1 = (float)(this.ClientSize.Height - j) / (float)this.ClientSize.Height;
                        float s2 = j / (float)this.ClientSize.Height;
                        if (s1 + s2 > 1)
                        {
                            float q = s1 + s2;
                            s1 /= q;
                            s2 /= q;
                        }
                        // Highlighted takes precedence over Selected, and Selected over the plain
                        // colours.
                        if (cc.Highlighted)
                        {
                            p.Color = Color.FromArgb(
                                (int)(StartHighlightBackColor.R * s1 +
                                EndHighlightBackColor.R * s2),
                                (int)(StartHighlightBackColor.G * s1 +
                                EndHighlightBackColor.G * s2),
                                (int)(StartHighlightBackColor.B * s1 +
                                EndHighlightBackColor.B * s2));
                        }
                        else
                            if (cc.Selected)
                            {
                                p.Color = Color.FromArgb(
                                    (int)(StartSelectBackColor.R * s1 +
                                    EndSelectBackColor.R * s2),
                                    (int)(StartSelectBackColor.G * s1 +
                                    EndSelectBackColor.G * s2),
                                    (int)(StartSelectBackColor.B * s1 +
                                    EndSelectBackColor.B * s2));
                            }
                            else
                            {
                                p.Color = Color.FromArgb(
                                    (int)(StartBackColor.R * s1 +
                                    EndBackColor.R * s2),
                                    (int)(StartBackColor.G * s1 +
                                    EndBackColor.G * s2),
                                    (int)(StartBackColor.B * s1 +
                                    EndBackColor.B * s2));
                            }
                        // One line is drawn per pixel row, across the column's width.
                        e.Graphics.DrawLine(p, x, j, x + cc.Size, j);
                    }
                    // The title is centred in the column, and a gray border is drawn around it.
                    e.Graphics.DrawString(cc.Title, Font, fntBrush,
                        new RectangleF(x, 0, cc.Size, this.ClientSize.Height - 1), fs);
                    e.Graphics.DrawRectangle(Pens.Gray,
                            x, 0, cc.Size, this.ClientSize.Height - 1);
                    
                }
                x += cc.Size;
                // Stops once x passes the right edge. This is the only exit when there is no list.
                if (x > this.ClientSize.Width)
                {
                    break;
                }
            }
            p.Dispose();
            fs.Dispose();
            fntBrush.Dispose();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                // Presses with other buttons are only reported, in Regular mode.
                base.OnMouseDown(new CordLineMouseEventArgs(e,CordLineMouseDownMode.Regular));
                return;
            }
            if (columns != null)
            {
                float x = -Offset;
                for (int i = 0; i < columns.Count; i++)
                {
                    Column c = columns[i];
                    // A null entry is painted as a default column: it takes its width, but no
                    // press.
                    if (c == null)
                    {
                        x += (float)62.5;
                        continue;
                    }
                    if (!c.Visible)
                    {
                        continue;
                    }
                    // The hit test is half-open, x ≤ e.X < x + Size, so a point on a shared
                    // boundary belongs to the right-hand column.
                    if (x <= e.X && x + c.Size > e.X)
                    {
                        mouseDownIndex = i;
                        // The press X becomes the starting point for resize moves.
                        ry = e.X;
                        if (e.Button == MouseButtons.Left)
                        {
                            // A press within 5 pixels of this column's right edge resizes it. For
                            // example, with x = 100 and Size = 60, a press at 157 gives 160 − 157
                            // = 3, so resize starts.
                            if (x + c.Size - e.X < 5)
                            {
                                resize = true;
                            }
                            // A press within 5 pixels of the left edge, on any column but the
                            // first, resizes the nearest visible column to its left instead,
                            // stepping back over null and hidden entries.
                            if (i > 0 && e.X - x < 5)
                            {
                                do
                                {
                                    mouseDownIndex--;
                                }
                                while (mouseDownIndex >= 0 && (columns[mouseDownIndex] == null || !columns[mouseDownIndex].Visible));
                                // With every column to the left hidden there is none to resize,
                                // and the press stays on this column.
                                if (mouseDownIndex < 0)
                                {
                                    mouseDownIndex = i;
                                }
                                else
                                {
                                    resize = true;
                                }
                            }
                        }
                    }
                    x += c.Size;
                }
                // A plain press selects only the pressed column, or none if it hit no column, and
                // clears every highlight before repainting.
                if (!resize)
                {
                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (columns[i] == null)
                        {
                            continue;
                        }
                        columns[i].Selected = mouseDownIndex == i ? true : false;
                        columns[i].Highlighted = false;
                    }
                    base.OnMouseDown(new CordLineMouseEventArgs(e,CordLineMouseDownMode.Regular));
                    Refresh();
                }
                else
                {
                    // A resize press leaves the selection unchanged and is reported in Resize
                    // mode.
                    base.OnMouseDown(new CordLineMouseEventArgs(e,CordLineMouseDownMode.Resize));
                }
            }
            else
            {
                base.OnMouseDown(new CordLineMouseEventArgs(e,CordLineMouseDownMode.Regular));
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape puts back the width saved at the start of the drag and ends it. Before the
            // first move nothing is saved, and the width has not changed.
            if (e.KeyCode == Keys.Escape && resize)
            {
                Column thecolumn = columns[mouseDownIndex];
                if (startColumnHeight >= 0)
                {
                    thecolumn.Size = startColumnHeight;
                }
                // Clearing these ends the drag, so later moves only update the cursor.
                // startColumnHeight is cleared on mouse up.
                resize = false;
                mouseDownIndex = -1;
                Refresh();
            }
            base.OnKeyDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (resize)
            {
                // If the resized column is selected, its result spreads to every other selected,
                // visible column. They take its width, or they are hidden too if the drag hid it.
                if (columns[mouseDownIndex].Selected)
                {
                    Column thecolumn = columns[mouseDownIndex];
                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (mouseDownIndex != i)
                        {
                            Column c = columns[i];
                            if (c != null && c.Selected && c.Visible)
                            {
                                if (thecolumn.Visible)
                                {
                                    c.Size = thecolumn.Size;
                                }
                                else
                                {
                                    c.Visible = false;
                                }
                            }
                        }
                    }
                }
            }
            // All gesture state is cleared on every release, whether or not a resize took place.
            this.mouseDownIndex = -1;
            this.resize = false;
            startColumnHeight = -1;
            base.OnMouseUp(e);
            Refresh();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            //Смена курсора
            if (mouseDownIndex == -1)
            {
                // With no press in progress, the loop walks the column boundaries until one lies
                // within 5 pixels of the pointer. The cursor then becomes a left-right resize
                // arrow.
                float x = -Offset;
                for (int i = 0; (columns != null && i < columns.Count ||
                    i < Int32.MaxValue && columns == null) && (Math.Abs(x - e.X) > 5 || i == 0); i++)
                {
                    // Without a list, and for null entries, each column counts as 62.5 pixels
                    // wide, as in painting.
                    Column c = columns != null ? columns[i] : null;
                    if (c != null)
                    {
                        if (!c.Visible)
                        {
                            continue;
                        }
                        x += c.Size;
                    }
                    else
                    {
                        x += (float)62.5;
                    }
                    if (x > this.ClientSize.Width)
                    {
                        break;
                    }
                }
                if (Math.Abs(x - e.X) < 5)
                {
                    this.Cursor = Cursors.SizeWE;
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
                return;
            }
            if (columns != null)
            {
                if (resize)
                {
                    Column c = columns[mouseDownIndex];
                    // The width before the first move is saved only once per drag, both for Escape
                    // and for the restore after the column is hidden.
                    if (startColumnHeight < 0)
                    {
                        startColumnHeight = c.Size;
                    }
                    // The width changes by the pointer's travel since the last event and never
                    // drops below 0. A hidden column grows from 0. For example, width 60, ry 160
                    // and pointer at 150 give 50.
                    c.Size = Math.Max(0, (c.Visible ? c.Size : 0) + e.X - ry);
                    // Dragging to zero hides the column and gives back its starting width, so
                    // showing it later restores that width. Any positive width makes the column
                    // visible again.
                    if (c.Size == 0)
                    {
                        c.Visible = false;
                        c.Size = startColumnHeight;
                    }
                    else
                    {
                        c.Visible = true;
                    }
                    // ry follows the pointer, so each event applies only its own change.
                    ry = e.X;
                    Refresh();
                }
                else
                {
                    // A drag selects every column between the pressed one and the one under the
                    // pointer, inclusive, in either direction. Example: pressed 2, pointer over 5
                    // selects 2–5. Past the last column the last one counts; before the first,
                    // index is -1, so columns 0 through the pressed one are selected.
                    int index = -1;
                    float x = -Offset;
                    for (int i = 0; i < columns.Count; i++)
                    {
                        Column c = columns[i];
                        if (c == null)
                        {
                            x += (float)62.5;
                            continue;
                        }
                        if (!c.Visible)
                        {
                            continue;
                        }
                        if (x <= e.X)
                        {
                            index = i;
                        }
                        if (x <= e.X && x + c.Size > e.X)
                        {
                            index = i;
                            break;
                        }
                        x += c.Size;
                        // Columns past the right edge are never candidates, because the loop stops
                        // there.
                        if (x > this.ClientSize.Width)
                        {
                            break;
                        }
                    }
                    // A repaint happens only when some Selected flag actually changes, so moves
                    // within one column cause no repaint.
                    bool refrehNeed = false;
                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (columns[i] == null)
                        {
                            continue;
                        }
                        if (!refrehNeed)
                        {
                            if (columns[i].Selected != 
                                (((i >= Math.Min(index, mouseDownIndex)) && 
                                (!(i > Math.Max(index, mouseDownIndex))))))
                            {
                                refrehNeed = true;
                            }
                        }
                        columns[i].Selected = ((i >= Math.Min(index, mouseDownIndex)) &&
                            (!(i > Math.Max(index, mouseDownIndex))));
                        columns[i].Highlighted = false;
                    }
                    if (refrehNeed)
                    {
                        Refresh();
                    }
                }
            }
        }

        public override void ShowAll()
        {
            // Without a column list every column is a default one, and none is hidden.
            if (columns == null)
            {
                return;
            }
            // If any column other than the pressed one is selected, only the selected columns are
            // shown again. Otherwise every column is shown.
            bool was = false;
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i] != null && columns[i].Selected && mouseDownIndex != i)
                {
                    was = true;
                    break;
                }
            }
            if (was)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i] != null && columns[i].Selected)
                    {
                        columns[i].Visible = true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i] != null)
                    {
                        columns[i].Visible = true;
                    }
                }
            }
            // Any press in progress is dropped as well.
            mouseDownIndex = -1;
            Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "HorizontalCordLine";
            this.Size = new System.Drawing.Size(736, 33);
            this.ResumeLayout(false);
        }
    }
}
