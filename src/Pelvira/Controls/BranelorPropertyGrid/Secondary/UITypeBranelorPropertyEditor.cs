/*
 * Wraps a UITypeEditor in a BranelorDropDown built from the editor's edit style, the property, its
 * owner and a parent form. InitializeControlVariable records the start value's runtime type name.
 * ValueChanged and CheckValue accept only values of that exact type: ValueChanged stores the value
 * in TargetProperty and returns it, CheckValue returns TargetProperty unchanged, and both return
 * null otherwise.
 */
using System;
using System.Drawing.Design;
using Pelvira.Controls.BranelorPropertyGrid.Base;
using System.Windows.Forms;
using System.ComponentModel;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
	public class UITypeBranelorPropertyEditor : IBranelorPropertyEditor
	{
		private BranelorDropDown dd;
		private string typeStr;
		public UITypeEditor _uiEditor;
		public UITypeBranelorPropertyEditor(UITypeEditor editorUI, PropertyDescriptor property, Object propertyOwner, Form parent)
		{
			_uiEditor = editorUI;
			UITypeEditorEditStyle style = editorUI.GetEditStyle();

			dd = new BranelorDropDown(this, true, style, property, propertyOwner, parent);
			
			this._targetPropertyControl = dd;
		}
		public object ValueChanged(object val)
		{
			if (typeStr != null && val.GetType().ToString().Equals(typeStr))
			{
				TargetProperty = val;
				return TargetProperty;
			}
			return null;
		}

		public object CheckValue(object val)
		{
			if (typeStr != null && val.GetType().ToString().Equals(typeStr))
			{
				return TargetProperty;
			}
			return null;
		}

		public override void InitializeControlVariable(object startPropertyValue, Type type)
		{
			// A null start value keeps any earlier type name; with none recorded, both checks
			// return null.
			if (startPropertyValue != null)
			{
				typeStr = startPropertyValue.GetType().ToString();
			}
			_propertyValue = startPropertyValue;
			dd.JustSetValueWithoutEvent(startPropertyValue);
		}
	}
}
