/*
 * Edits a Color property through a flat button whose background shows the current colour. A click
 * opens a ColorDialog set to that colour; on OK or Yes the chosen colour repaints the button and
 * is written to TargetProperty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    class ColorBranelorPropertyEditor : IBranelorPropertyEditor
    {
        private Button btn;
        private ColorDialog cd;
        public ColorBranelorPropertyEditor()
        {
            btn = new Button();
            btn.FlatStyle = FlatStyle.Flat;
            this._targetPropertyControl = btn;
            btn.Height = Base.BranelorPropertyGrid._standartControlHeight;
            cd = new ColorDialog();
            cd.FullOpen = false;
            btn.Click += new EventHandler(button_Click);
        }

        private void button_Click(object sender, EventArgs e)
        {
            // The dialog starts at the current colour, so confirming it keeps that colour.
            cd.Color = btn.BackColor;
            DialogResult dres = cd.ShowDialog();
            // Cancelling leaves both the button and the property as they were.
            if (dres == DialogResult.OK || dres == DialogResult.Yes)
            {
                btn.BackColor = cd.Color;
                this.TargetProperty = cd.Color;
            }
        }

        public override void InitializeControlVariable(Object startPropertyValue, Type type)
        {
            // Values that are not a Color, null included, leave the button's colour unchanged.
            if (startPropertyValue is Color)
            {
                btn.BackColor = (Color)startPropertyValue;
            }
        }
    }
}
