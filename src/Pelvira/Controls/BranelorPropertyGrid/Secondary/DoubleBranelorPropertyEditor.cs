/*
 * Edits a Single, Double or Decimal property through a borderless TextBox.
 * InitializeControlVariable picks the numeric kind and fills the text. Each text change only
 * test-parses and turns the text red on failure. Leaving the box parses again and writes
 * TargetProperty only when parsing succeeds.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using Pelvira.Controls.BranelorPropertyGrid.Base;


namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
	class DoubleBranelorPropertyEditor : IBranelorPropertyEditor
	{
		TextBox tb;
		/// <summary>
		/// Numeric kind: 0 Single, 1 Double, 2 Decimal. A type matching none keeps the current
		/// value, which starts at 0.
		/// </summary>
		int _mode;

		public DoubleBranelorPropertyEditor()
		{
			tb = new TextBox();
			this._targetPropertyControl = tb;
			tb.Height = Pelvira.Controls.BranelorPropertyGrid.Base.BranelorPropertyGrid._standartControlHeight;
			tb.BorderStyle = BorderStyle.None;
			tb.Leave += new EventHandler(textBox_Leave);
			tb.TextChanged += new EventHandler(textBox_Changed);
		}
		void textBox_Leave(object sender, EventArgs e)
		{
			// Black is restored first, so text that now parses loses an earlier red mark.
			tb.ForeColor = System.Drawing.Color.Black;
			string TempStr = ((TextBox)sender).Text;
			Single a1 = 0;
			Double b1 = 0;
			decimal c1 = 0;

			try
			{
				switch (_mode)
				{
					case 0:
						a1 = Convert.ToSingle(TempStr);
						this.TargetProperty = a1;
						return;
					case 1:
						b1 = Convert.ToDouble(TempStr);
						this.TargetProperty = b1;
						return;
					case 2:
						c1 = Convert.ToDecimal(TempStr);
						this.TargetProperty = c1;
						return;
				}
			}
			catch (System.Exception)
			{
			}

			// Reached only when conversion throws, for example on empty text or "1x";
			// TargetProperty keeps its previous value.
			tb.ForeColor = System.Drawing.Color.Red;
		}
		void textBox_Changed(object sender, EventArgs e)
		{
			tb.ForeColor = System.Drawing.Color.Black;
			string TempStr = ((TextBox)sender).Text;

			try
			{
				switch (_mode)
				{
					case 0:
						// The result is discarded; the call only checks that the text converts.
						Convert.ToSingle(TempStr);
						return;
					case 1:
						Convert.ToDouble(TempStr);
						return;
					case 2:
						Convert.ToDecimal(TempStr);
						return;
				}
			}
			catch (System.Exception)
			{
			}

			tb.ForeColor = System.Drawing.Color.Red;
		}
		public override void InitializeControlVariable(Object startPropertyValue, Type type)
		{
			if (type.ToString() == "System.Single") { _mode = 0; }
			if (type.ToString() == "System.Double") { _mode = 1; }
			if (type.ToString() == "System.Decimal") { _mode = 2; }

			// A null start value leaves the existing text unchanged.
			if (startPropertyValue != null)
			{
				tb.Text = Convert.ToString(startPropertyValue);
			}
		}
	}
}
