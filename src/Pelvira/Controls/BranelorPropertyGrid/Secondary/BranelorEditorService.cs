#region Using directives

using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.ComponentModel.Design;

#endregion

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
	/// <summary>
	/// Connects property grid type editors to a drop-down host and an owner form for modal dialogs.
	/// </summary>
	internal class BranelorEditorService: IWindowsFormsEditorService
	{
		private BranelorDropDown _controlDropDown;	// the control to hold the editor control that will drop down
		private Form        _owner;             // this is the owner for modal dialogs displayed from the editor

		/// <summary>
		/// Initializes a new instance of the BranelorEditorService class.
		/// </summary>
		public BranelorEditorService(BranelorDropDown control, Form owner)
		{
			_controlDropDown = control;
			_owner = owner;
		}

		#region IWindowsFormsEditorService Members

		/// <summary>
		/// Without a drop-down host, closing and showing drop-downs do nothing.
		/// </summary>
		public void CloseDropDown()
		{
			if (_controlDropDown != null)
				_controlDropDown.CloseControl();
		}

		public DialogResult ShowDialog(Form dialog)
		{
			// The owner may be null; the dialog is then shown without an owner form.
			return dialog.ShowDialog(_owner);
		}

		public void DropDownControl(Control control)
		{
			if (_controlDropDown != null)
				_controlDropDown.ShowControl(control);
		}

		#endregion
	}
}
