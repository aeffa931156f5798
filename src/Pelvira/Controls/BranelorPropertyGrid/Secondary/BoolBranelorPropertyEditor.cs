/*
 * Edits a Boolean property through a check box. The constructor sizes the box to the grid's
 * standard row height and hands it to the base class as the target control, and each check change
 * writes the new state to TargetProperty.
 */
using System;
using System.Windows.Forms;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    class BoolBranelorPropertyEditor : IBranelorPropertyEditor
    {
        private CheckBox cb;

        public BoolBranelorPropertyEditor()
        {
            cb = new CheckBox();
            this._targetPropertyControl = cb;
            cb.Height = Base.BranelorPropertyGrid._standartControlHeight;
            cb.CheckedChanged += new EventHandler(checkBox_BoolChanged);
        }

        private void checkBox_BoolChanged(object sender, EventArgs e)
        {
            this.TargetProperty = ((CheckBox)sender).Checked;
        }

        public override void InitializeControlVariable(Object startPropertyValue, Type type)
        {
            // Any other value, null included, leaves the box as it is. Setting Checked raises
            // CheckedChanged only when the state differs, which then writes the same value back to
            // TargetProperty.
            if (startPropertyValue is Boolean)
            {
                cb.Checked = (Boolean)startPropertyValue;
            }
        }
    }
}
