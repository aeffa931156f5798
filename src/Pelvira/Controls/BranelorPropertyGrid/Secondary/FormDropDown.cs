/*
 * A borderless, topmost pop-up form with no taskbar entry. It opens at a given screen point and
 * hides itself when the left button is pressed outside it. The constructor stores the point and
 * starts a timer. On Shown the point becomes the desktop location, and each tick checks whether
 * the left button is down with the cursor beyond the form's bounds.
 */
using System;
using System.Windows.Forms;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    internal class FormDropDown : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timer1;
        int x;
        int y;

        public FormDropDown(int x1, int y1)
        {
            InitializeComponent();
            timer1.Enabled = true; x = x1; y = y1;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (Control.MouseButtons == MouseButtons.Left)
            {
                // The bounds are inclusive, so a cursor exactly on Left + Width still counts as
                // inside.
                if (System.Windows.Forms.Cursor.Position.X > (this.Left + this.Width) ||
                    System.Windows.Forms.Cursor.Position.X < this.Left ||
                    System.Windows.Forms.Cursor.Position.Y > (this.Top + this.Height) ||
                    System.Windows.Forms.Cursor.Position.Y < this.Top)
                {
                    // Hide keeps the form and its timer alive, so it can be shown again without
                    // being rebuilt.
                    this.Hide();
                }
            }
        }

        private void FormDropDown_Shown(object sender, EventArgs e)
        {
            this.DesktopLocation = new System.Drawing.Point(x, y);
        }

        /// <summary>
        /// Moves the form at once. It does not change the point that the Shown handler applies.
        /// </summary>
        public void SetDesctopLocation(int x1, int y1) { this.DesktopLocation = new System.Drawing.Point(x1, y1); }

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
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(238, 189);
            this.ControlBox = false;
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDropDown";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.FormDropDown_Shown);
            this.ResumeLayout(false);
        }
    }
}
