/*
 * Event data carrying one public CategoryIndex field, which the parameterless constructor leaves
 * unset.
 */
using System;
using System.Windows.Forms;
using Pelvira.Controls.BranelorPropertyGrid.Secondary;

namespace Pelvira.Controls.BranelorPropertyGrid.Base
{
	public class CategoryEventArgs : EventArgs
	{
		public CategoryIndex _categoryIndex;

		public CategoryEventArgs() : base() { }
	}
}
