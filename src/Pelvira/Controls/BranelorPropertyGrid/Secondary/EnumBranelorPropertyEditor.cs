/*
 * Edits a value picked from a combo box list and rejects typed text. Any text edit puts back the
 * last selected index. Each selection change writes the selected item to TargetProperty and
 * records its index for that restore.
 */
using System;
using System.Windows.Forms;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    class EnumBranelorPropertyEditor : IBranelorPropertyEditor
    {
        private ComboBox cb;
        int lastSelectedIndex = 0;
        public EnumBranelorPropertyEditor()
        {
            cb = new ComboBox();
            cb.DropDownStyle = ComboBoxStyle.DropDown;
            this._targetPropertyControl = cb;
            cb.Height = Base.BranelorPropertyGrid._standartControlHeight;
            cb.SelectedValueChanged += new EventHandler(comboBox1_SelectedValueChanged);
            cb.TextUpdate += new EventHandler(comboBox1_TextUpdate);
        }

        private void comboBox1_TextUpdate(object sender, EventArgs e)
        {
            // TextUpdate fires on typing, and resetting the index discards the typed text.
            // lastSelectedIndex starts at 0, so before any selection this picks the first item.
            cb.SelectedIndex = lastSelectedIndex;
        }

        private void comboBox1_SelectedValueChanged(object sender, EventArgs e)
        {
            this.TargetProperty = ((ComboBox)sender).SelectedItem;
            lastSelectedIndex = ((ComboBox)sender).SelectedIndex;
        }

        public override void InitializeControlVariable(Object startPropertyValue, Type type)
        {
            if (startPropertyValue != null)
            {
                cb.Text = Convert.ToString(startPropertyValue);
                // The value is shown by its string form, and the selection moves only if the list
                // holds an item equal to that string.
                cb.SelectedItem = Convert.ToString(startPropertyValue);
            }
            else
            {
                // Null clears the text but leaves the selected index alone.
                cb.Text = "";
            }
        }
    }
}
