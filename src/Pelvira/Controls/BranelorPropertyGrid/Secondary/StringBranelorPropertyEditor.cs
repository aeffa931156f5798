/*
 * Edits a string property through a borderless TextBox sized to the grid's standard height,
 * writing the text back to TargetProperty only when the box loses focus.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using Pelvira.Controls.BranelorPropertyGrid.Base;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
	class StringBranelorPropertyEditor : IBranelorPropertyEditor
	{
		private TextBox tb;
		public StringBranelorPropertyEditor() : base()
		{
			tb = new TextBox();
			this._targetPropertyControl = tb;
			tb.Height = Base.BranelorPropertyGrid._standartControlHeight;
			

			tb.BorderStyle = BorderStyle.None;
			tb.Leave += new EventHandler(textBox_Leave);
		}

		void textBox_Leave(object sender, EventArgs e)
		{
			this.TargetProperty = tb.Text;
		}

		public override void InitializeControlVariable(object startPropertyValue, Type type)
		{
			// A null or non-string start value leaves the text as it was.
			if (startPropertyValue is String)
			{
				tb.Text = (string)startPropertyValue;
			}
			
		}
	}
}
