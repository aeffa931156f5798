using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    /// <summary>
    /// Hosts a UITypeEditor in a row: the value as text and a button that runs the editor. A
    /// control the editor drops down is shown in a FormDropDown under the value.
    /// </summary>
    public class BranelorDropDown : UserControl
    {
        private UITypeBranelorPropertyEditor _editor;
        private PropertyDescriptor _property;
        private object _propertyOwner;
        private Form _parent;
        private object _value;
        private TextBox _textBox;
        private Button _button;
        private FormDropDown _formDropDown;

        public BranelorDropDown(UITypeBranelorPropertyEditor editor, bool isTextReadOnly, UITypeEditorEditStyle style, PropertyDescriptor property, object propertyOwner, Form parent)
        {
            _editor = editor;
            _property = property;
            _propertyOwner = propertyOwner;
            _parent = parent;
            Height = Base.BranelorPropertyGrid._standartControlHeight;

            _button = new Button();
            _button.FlatStyle = FlatStyle.Flat;
            _button.Dock = DockStyle.Right;
            _button.Width = Height;
            _button.Text = style == UITypeEditorEditStyle.Modal ? "..." : "v";
            _button.Visible = style != UITypeEditorEditStyle.None;
            _button.Click += new EventHandler(button_Click);

            _textBox = new TextBox();
            _textBox.BorderStyle = BorderStyle.None;
            _textBox.ReadOnly = isTextReadOnly;
            _textBox.Dock = DockStyle.Fill;

            Controls.Add(_textBox);
            Controls.Add(_button);
        }

        // Runs the UITypeEditor on the shown value and hands its result to the editor.
        private void button_Click(object sender, EventArgs e)
        {
            BranelorServiceProviderClass provider = new BranelorServiceProviderClass(this, _parent);
            object value = _editor._uiEditor.EditValue(new BranelorTypeDescriptorContext(_property, provider, _propertyOwner), provider, _value);
            if (value != null)
            {
                _editor.ValueChanged(value);
            }
        }

        /// <summary>
        /// Shows the value without raising anything.
        /// </summary>
        public void JustSetValueWithoutEvent(object value)
        {
            _value = value;
            _textBox.Text = value == null ? "" : _property.Converter.ConvertToString(value);
        }

        /// <summary>
        /// Shows the control under the value and returns when CloseControl is called or the
        /// drop-down hides.
        /// </summary>
        public void ShowControl(Control control)
        {
            Point location = PointToScreen(new Point(0, Height));
            _formDropDown = new FormDropDown(location.X, location.Y);
            _formDropDown.ClientSize = new Size(Math.Max(Width, control.Width), control.Height);
            control.Dock = DockStyle.Fill;
            _formDropDown.Controls.Add(control);
            _formDropDown.Show();
            while (_formDropDown.Visible)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            _formDropDown.Controls.Remove(control);
            _formDropDown.Dispose();
            _formDropDown = null;
        }

        /// <summary>
        /// Hides the drop-down, so ShowControl returns.
        /// </summary>
        public void CloseControl()
        {
            if (_formDropDown != null)
            {
                _formDropDown.Hide();
            }
        }
    }
}
