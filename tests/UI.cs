using System;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
	/// <summary>
	/// Raises a control's mouse and key events as Windows Forms would, through its protected
	/// On... methods.
	/// </summary>
	internal static class UI
	{
		public static void Raise(Control control, string method, EventArgs e)
		{
			MethodInfo info = control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null);
			info.Invoke(control, new object[] { e });
		}

		public static void Mouse(Control control, string method, int x, int y)
		{
			Raise(control, method, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		public static Form Show(params Control[] controls)
		{
			Form form = new Form();
			form.Controls.AddRange(controls);
			form.Show();
			Application.DoEvents();
			return form;
		}
	}
}
