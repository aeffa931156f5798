using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    /// <summary>
    /// One row of a category: an indented zone (with a +/- mark when the row has children), the
    /// property name in a label, and the editor's control to the right of the middle line.
    /// </summary>
    internal class BranelorVirtualControlsGridRow
    {
        /// <summary>
        /// Width of the indented zone for each nesting level.
        /// </summary>
        public const int _extendingZoneWidth = 12;

        /// <summary>
        /// Rows whose parent is this row; filled by BranelorVirtualControlsGrid.FindChildsForParents.
        /// </summary>
        public List<BranelorVirtualControlsGridRow> _childs = new List<BranelorVirtualControlsGridRow>();

        private int _x;
        private int _y;
        private int _leftPartWidth;
        private int _rightPartWidth;
        private IBranelorPropertyEditor _editor;
        private Label _label;
        private PropertyDescriptor[] _properties;
        private BranelorVirtualControlsGridRow _parentRow;
        private int _nestedLevel;
        private bool _hasChilds;
        private object[] _propertyOwners;
        private Color _rowColor;
        private int _rowIndex;
        private bool _isVisible;
        private bool _isOpened;
        private bool _isActive;

        public BranelorVirtualControlsGridRow(int x, int y, int leftPartWidth, int rightPartWidth, IBranelorPropertyEditor editor, Label label, PropertyDescriptor[] properties, BranelorVirtualControlsGridRow parentRow, int nestedLevel, bool hasChilds, object[] propertyOwners, Color rowColor, int rowIndex, int editorIndex)
        {
            _editor = editor;
            _label = label;
            _properties = properties;
            _parentRow = parentRow;
            _nestedLevel = nestedLevel;
            _hasChilds = hasChilds;
            // Kept by reference, so the grid can put fresh values of a parent into it.
            _propertyOwners = propertyOwners;
            _rowColor = rowColor;
            _rowIndex = rowIndex;
            _label.Text = properties[0].DisplayName;
            _label.BackColor = rowColor;
            _label.Height = Base.BranelorPropertyGrid._standartControlHeight - 1;
            // A row starts hidden; the category shows it.
            SetVisible(false);
            Split(leftPartWidth, rightPartWidth);
            SetXY(x, y);
        }

        private int ZoneWidth()
        {
            return _extendingZoneWidth * (_nestedLevel + 1);
        }

        public int GetIndex() { return _rowIndex; }
        public BranelorVirtualControlsGridRow GetParentRow() { return _parentRow; }
        public int GetNestedLevel() { return _nestedLevel; }
        public Control GetControl() { return _editor.GetTargetControl(); }
        public IBranelorPropertyEditor GetEditor() { return _editor; }
        public PropertyDescriptor[] GetProperties() { return _properties; }
        public object[] GetPropertyOwners() { return _propertyOwners; }
        public bool HasChilds() { return _hasChilds; }
        public bool IsOpened() { return _isOpened; }
        public void SetOpened(bool isOpened) { _isOpened = isOpened; }
        public void SetActive(bool isActive) { _isActive = isActive; }
        public bool IsVisible() { return _isVisible; }
        public int GetX() { return _x; }

        // A hidden row takes no height.
        public int GetHeight()
        {
            return _isVisible ? Base.BranelorPropertyGrid._standartControlHeight : 0;
        }

        public void SetVisible(bool isVisible)
        {
            _isVisible = isVisible;
            _label.Visible = isVisible;
            GetControl().Visible = isVisible;
        }

        public void SetXY(int x, int y)
        {
            _x = x;
            _y = y;
            _label.Left = x + ZoneWidth() + 1;
            _label.Top = y + 1;
            GetControl().Left = x + _leftPartWidth + 2;
            GetControl().Top = y + 1;
        }

        public void Split(int leftPartWidth, int rightPartWidth)
        {
            _leftPartWidth = leftPartWidth;
            _rightPartWidth = rightPartWidth;
            // Two pixels stay free on each side of the middle line, so the grid can catch it.
            _label.Width = Math.Max(0, leftPartWidth - ZoneWidth() - 3);
            GetControl().Left = _x + leftPartWidth + 2;
            GetControl().Width = Math.Max(0, rightPartWidth - 3);
        }

        public void DrawRow(Graphics e, Pen pen, bool drawUpLefRight, Pen penMiddleLine, Brush extendingZoneBackBrush, Brush activeRowBrush, Color activeRowColor)
        {
            int h = Base.BranelorPropertyGrid._standartControlHeight;
            int zone = ZoneWidth();
            e.FillRectangle(extendingZoneBackBrush, _x + 1, _y + 1, zone - 1, h - 1);
            if (_isActive)
            {
                e.FillRectangle(activeRowBrush, _x + zone, _y + 1, _leftPartWidth - zone, h - 1);
            }
            _label.BackColor = _isActive ? activeRowColor : _rowColor;
            _label.ForeColor = _isActive ? SystemColors.HighlightText : SystemColors.ControlText;
            if (drawUpLefRight)
            {
                e.DrawLine(pen, _x, _y, _x + _leftPartWidth + _rightPartWidth, _y);
                e.DrawLine(pen, _x, _y, _x, _y + h);
                e.DrawLine(pen, _x + _leftPartWidth + _rightPartWidth, _y, _x + _leftPartWidth + _rightPartWidth, _y + h);
            }
            e.DrawLine(pen, _x, _y + h, _x + _leftPartWidth + _rightPartWidth, _y + h);
            e.DrawLine(penMiddleLine, _x + _leftPartWidth, _y, _x + _leftPartWidth, _y + h);
            if (_hasChilds)
            {
                // The +/- mark sits in the innermost level of the indented zone.
                int markX = _x + zone - _extendingZoneWidth + 2;
                int markY = _y + (h - 8) / 2;
                e.DrawRectangle(pen, markX, markY, 8, 8);
                e.DrawLine(pen, markX + 2, markY + 4, markX + 6, markY + 4);
                if (!_isOpened)
                {
                    e.DrawLine(pen, markX + 4, markY + 2, markX + 4, markY + 6);
                }
            }
        }
    }
}
