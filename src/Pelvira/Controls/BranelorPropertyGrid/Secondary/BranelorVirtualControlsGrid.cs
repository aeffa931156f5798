/*
 * Lays out one collapsible category of a property grid: a bold title label with an optional enable
 * checkbox, and below it a vertical stack of editor rows whose controls go into the parent's
 * control collection. Rows sit in a list in insertion order. Only visible rows take up height, so
 * GridHeight, FindRowIndex, SetY and SetNestedOpened all walk that list, adding the heights of
 * visible rows below the title. SetNestedOpened shows and hides the children of a clicked row and
 * moves the rows after it. The active row is tracked by the row's own index rather than its list
 * position, and SetActiveRow clears the previous one first. A press on the title is passed on as
 * the MouseDown event, and checkbox changes update the enabled flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Pelvira.Controls.BranelorPropertyGrid.Base;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    /// <summary>
    /// Rows hold absolute coordinates (_startY plus the heights above them). Moving the category
    /// therefore goes through SetY, which moves the title controls and every visible row.
    /// </summary>
    internal class BranelorVirtualControlsGrid
    {

        #region [Основные параметры]

        /// <summary>
        /// Top-left corner of the category in the parent's client coordinates. The title sits at
        /// _startY + 1, and the first row starts at _startY + _titleHeight.
        /// </summary>
        private int _startX;
        private int _startY;
        /// <summary>
        /// Width of each row's label column; the editor gets _rowsWidth minus this. It starts at
        /// 100 and is changed only by SplitRows.
        /// </summary>
        private int _leftPartWidth;
        private int _rowsWidth;
        private List<BranelorVirtualControlsGridRow> _rows;
        private string _categoryName;
        /// <summary>
        /// Holds a row's own index as GetIndex returns it, not a list position. It is -1 when no
        /// row is active.
        /// </summary>
        private int _activeRowIndex;
        // General category title parameters
        private Label _titleControl;
        private CheckBox _titleCheckBox;
        /// <summary>
        /// 20 px, or 0 when the category is built with isNoTitle, so that rows start directly at
        /// _startY.
        /// </summary>
        private int _titleHeight = 20;
        /// <summary>
        /// The title label is shifted right and narrowed by this width whenever the checkbox is
        /// shown.
        /// </summary>
        private int _titleCheckBoxWidth = 15;
        /// <summary>
        /// Category-level flag. Hiding the category hides every row, while showing it restores only
        /// the top-level rows.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// Kept equal to the checkbox state through SetEnabled.
        /// </summary>
        private bool _isCategoryEnabled;

        #endregion
        
        #region [Конструктор]

        // Constructor with initial values
        public BranelorVirtualControlsGrid(string category, int startX, int startY, int width, Control.ControlCollection parentControlCollection, Color titleBackColor, bool isNoTitle, bool isTitleCheckBoxVisible)
        {
            // With no title, the band takes no height, and all row and frame positions collapse
            // onto _startY.
            if (isNoTitle)
            {
                _titleHeight = 0;
            }
            _startX = startX;
            _startY = startY;
            _leftPartWidth = 100; // Initial left part width
            _activeRowIndex = -1;
            _categoryName = category;
            _rowsWidth = width;
            // Инициализация заголовка!
            _titleControl = new Label();
            _titleCheckBox = new CheckBox();
            _titleCheckBox.Checked = true;
            _titleCheckBox.Left = startX + 1;
            _titleCheckBox.Top = startY + 1;
            _titleCheckBox.BackColor = titleBackColor;
            _titleCheckBox.Text = "";
            _titleCheckBox.Width = _titleCheckBoxWidth;
            // The height is the band minus 2, placed at startY + 1, which leaves a 1 px margin
            // above and below inside the title band.
            _titleCheckBox.Height = _titleHeight - 2;
            _isCategoryEnabled = true;
            //
            _titleControl.Text = category;
            _titleControl.Font = new Font(_titleControl.Font, FontStyle.Bold);
            _titleControl.ForeColor = Color.Black;
            _titleControl.BackColor = titleBackColor;
            _titleControl.Top = startY + 1;
            _titleControl.Height = _titleHeight - 2;
            // SetTitleCheckBoxVisible reads _rowsWidth and _startX to size and place the label, so
            // those fields must already be set, as they are above.
            SetTitleCheckBoxVisible(isTitleCheckBoxVisible);
            _titleControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            _titleControl.MouseDown += new MouseEventHandler(title_MouseDown);
            // The handler is attached after Checked is set to true, so that initial assignment
            // does not run SetEnabled.
            _titleCheckBox.CheckedChanged += new EventHandler(title_CheckBoxCheckedChanged);
            parentControlCollection.Add(_titleControl);
            parentControlCollection.Add(_titleCheckBox);
            _titleControl.Show();
            _rows = new List<BranelorVirtualControlsGridRow>();
            _isVisible = true;
        }
        #endregion

        #region [Методы, приватные]

        // Find row by Y
        private int FindRowIndex(int coordY)
        {
            // coordY is absolute, so _startY is included. Example: _startY = 0, title 20, rows of
            // height 20: y = 25 gives resultY = 40 > 25, which returns the first visible row's
            // index.
            int resultY = _startY + _titleHeight;
            if (coordY < resultY)
            {
                return -1; // Inside the title
            }
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (_rows[i].IsVisible())
                {
                    resultY += _rows[i].GetHeight();
                    if (resultY > coordY)
                    {
                        // Returns the row's own index, which SetActiveRow and GetRowByIndex
                        // expect, rather than i.
                        return _rows[i].GetIndex();
                    }
                }
            }
            return -1; // Not found
        }
        // Get row by index
        private BranelorVirtualControlsGridRow GetRowByIndex(int rowIndex)
        {
            // Linear search on the row's own index; if two rows share an index, the first in the
            // list wins.
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (_rows[i].GetIndex() == rowIndex)
                {
                    return _rows[i];
                }
            }
            return null; // Return null if Not Found
        }
        // Обох'єднует детей с их родителями
        private void FindChildsForParent(BranelorVirtualControlsGridRow parent)
        {
            // Appends every row whose parent is this one to the parent's _childs. Calling it again
            // for the same parent adds the same children a second time.
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (parent == _rows[i].GetParentRow())
                    parent._childs.Add(_rows[i]);
            }
        }
        /// <summary>
        /// Gathers children for every row at the given nesting level. It is meant to run after the
        /// rows have been added, because only rows already in the list are found.
        /// </summary>
        public void FindChildsForParents(int level)
        {
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (level == _rows[i].GetNestedLevel())
                    FindChildsForParent(_rows[i]);
            }
        }

        #endregion

        #region [Методы, открытые]

        // Returns Property Descriptors for row control(Return null if Not Found)
        public PropertyDescriptor[] GetProperties(Control control)
        {
            // A null control yields null, as does a control that matches no row.
            if (control == null)
            {
                return null;
            }
            for (int i = 0; i < _rows.Count; ++i)
            {
                // Matches against the control each row returns from GetControl, and the first
                // match wins.
                if (_rows[i].GetControl().Equals(control))
                {
                    return _rows[i].GetProperties();
                }
            }
            return null;
        }
        // Returns row with owner by control
        public BranelorVirtualControlsGridRow GetRow(Control control)
        {
            // Same lookup as GetProperties, but returns the row itself.
            if (control == null)
            {
                return null;
            }
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (_rows[i].GetControl().Equals(control))
                {
                    return _rows[i];
                }
            }
            return null;
        }
        // Returns Property owner for row contain controls(Return null if Not Found)
        public object[] GetPropertyOwners(Control control)
        {
            // Same lookup again, returning the objects whose property values the row edits.
            if (control == null)
            {
                return null;
            }
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (_rows[i].GetControl().Equals(control))
                {
                    return _rows[i].GetPropertyOwners();
                }
            }
            return null;
        }
        // Добавляем строку
        public BranelorVirtualControlsGridRow AddRow(PropertyDescriptor[] properties, IBranelorPropertyEditor editor, Control.ControlCollection parentControlCollection, BranelorVirtualControlsGridRow parentRow, int nestedLevel, bool hasChilds, ref object[] propertyOwner, Color rowColor, int rowIndex, int editorIndex)
        {
            // A null or empty property list, or a null editor, adds nothing and creates no
            // controls; the caller gets null.
            if (properties == null)
            {
                return null;
            }
            if (properties.Length == 0)
            {
                return null;
            }
            if (editor == null)
            {
                return null;
            }
            Label newLabel = new Label();
            // Measured before the row is added, so the new row is placed directly below the rows
            // visible at that moment.
            int gridH = GridHeight();
            _rows.Add(
                new BranelorVirtualControlsGridRow(
                _startX, _startY + gridH, _leftPartWidth, _rowsWidth - _leftPartWidth, editor, newLabel,
                properties, parentRow, nestedLevel, hasChilds, propertyOwner, rowColor, rowIndex, editorIndex)
            );
            // Both the editor's control and the row's label go into the parent, as the title
            // controls did in the constructor.
            parentControlCollection.Add(editor.GetTargetControl());
            parentControlCollection.Add(newLabel);
            // Only top-level rows are shown here. Nested rows are left to SetNestedOpened.
            if (nestedLevel == 0)
            {
                _rows[_rows.Count - 1].SetVisible(true);
            }
            // The new row is returned so callers can pass it as parentRow for its children.
            return _rows[_rows.Count - 1];
        }
        // Обещает высоту всего Грида.
        public int GridHeight()
        {
            // Example: a 20 px title and three visible rows of 18 px give 74. Hidden rows add
            // nothing.
            int h = _titleHeight;
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (_rows[i].IsVisible())
                {
                    h += _rows[i].GetHeight();
                }
            }
            return h;
        }
        // Устанавливаем координат верхнего левого угла грида
        public void SetY(int y)
        {
            // The title goes to y + 1. Visible rows are stacked from y + _titleHeight and keep
            // their X. Hidden rows keep their old coordinates until they are shown and laid out
            // again.
            _startY = y;
            int resultY = _titleHeight;
            _titleControl.Top = y + 1;
            _titleCheckBox.Top = y + 1;
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (_rows[i].IsVisible())
                {
                    _rows[i].SetXY(_rows[i].GetX(), y + resultY);
                    resultY += _rows[i].GetHeight();
                }
            }
        }
        // Видна ли категория
        public bool IsVisible()
        {
            return _isVisible;
        }
        // Set category visible
        public void SetVisible(bool isVisible)
        {
            // Rows are not moved here, so the layout is brought up to date by a later SetY.
            _isVisible = isVisible;
            if (_isVisible)
            {
                for (int i = 0; i < _rows.Count; ++i)
                {
                    // Only top-level rows come back; nested rows stay hidden until their parent is
                    // opened again.
                    if (_rows[i].GetNestedLevel() == 0)
                    {
                        _rows[i].SetVisible(true);
                    }
                }
            }
            else
            {
                for (int i = 0; i < _rows.Count; ++i)
                {
                    _rows[i].SetVisible(false);
                }
            }
        }
        // Set nested group opened or not by coordY
        public bool SetNestedOpened(int coordY)
        {
            int resultY = _titleHeight;
            int h;
            bool makeVisible;
            for (int i = 0; i < _rows.Count; ++i)
            {
                if (_rows[i].IsVisible())
                {
                    h = _rows[i].GetHeight();
                    resultY += h;
                    // resultY is relative here; _startY is added for the test and for the child
                    // relayout below.
                    if (resultY + _startY > coordY)
                    {
                        // A press on a row without children changes nothing and returns false.
                        if (_rows[i].HasChilds())
                        {
                            makeVisible = true;
                            // Toggles the open state. makeVisible then tells the loop below
                            // whether to show or hide the children.
                            if (_rows[i].IsOpened())
                            {
                                _rows[i].SetOpened(false);
                                makeVisible = false;
                            }
                            else
                            {
                                _rows[i].SetOpened(true);
                            }
                            // SetChildsVisible
                            BranelorVirtualControlsGridRow parent = _rows[i];
                            // Only rows after the clicked one are examined, so children must come
                            // later in the list than their parent. The same pass also moves every
                            // later visible row.
                            for (int j = i + 1; j < _rows.Count; ++j)
                            {
                                // Direct children are toggled. Closing also hides and closes the
                                // rows under a hidden one, so no grandchild stays shown.
                                if (parent == _rows[j].GetParentRow() || (!makeVisible && _rows[j].GetParentRow() != null && !_rows[j].GetParentRow().IsVisible()))
                                {
                                    // Each toggled row is also closed, so opening a parent shows
                                    // its direct children collapsed. When closing, a grandchild is
                                    // caught because its parent was hidden earlier in this same
                                    // pass.
                                    _rows[j].SetVisible(makeVisible);
                                    _rows[j].SetOpened(false);
                                }
                                // Every visible row after the clicked one is stacked right under
                                // the previous one. Example: clicked row ending at relative 60
                                // with _startY 100 puts the next visible row at 160.
                                if (_rows[j].IsVisible())
                                {
                                    _rows[j].SetXY(_rows[j].GetX(), _startY + resultY);
                                    resultY += _rows[j].GetHeight();
                                }
                            }
                            // true tells the caller that visibility and positions changed.
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false; // Not found Y
        }
        // Установка ширины грида. Если ширина неверная, вернется false
        public bool SetGridWidth(int newGridWidth)
        {
            // Negative widths are rejected and leave everything unchanged; zero is accepted.
            if (newGridWidth < 0)
            {
                return false;
            }
            _rowsWidth = newGridWidth;
            // The label loses 2 px for the frame, and also the checkbox width when the checkbox is
            // shown. Rows are not resized here; SplitRows does that.
            if (_titleCheckBox.Visible)
            {
                _titleControl.Width = newGridWidth - 2 - _titleCheckBoxWidth;
            }
            else
            {
                _titleControl.Width = newGridWidth - 2;
            }
            return true;
        }
        // Split grid
        public void SplitRows(int leftPartNewValue, int gridwidth)
        {
            // The grid width is updated only when it differs from the stored one.
            if (_rowsWidth != gridwidth)
            {
                SetGridWidth(gridwidth);
            }
            for (int i = 0; i < _rows.Count; ++i)
            {
                // Only visible rows are re-split to the new label/editor widths.
                if (_rows[i].IsVisible())
                {
                    _rows[i].Split(leftPartNewValue, gridwidth - leftPartNewValue);
                }
            }
            // Stored after the loop so rows added later with AddRow use the new split.
            _leftPartWidth = leftPartNewValue;
        }
        // Set active row by coordY
        public BranelorVirtualControlsGridRow SetActiveRowByCoordinate(int coordY)
        {
            // Coordinate to row index to activation. A point in the title or below the last
            // visible row gives -1, and the call returns null.
            int rowIndex = FindRowIndex(coordY);
            bool isSetSuccess = SetActiveRow(rowIndex);
            if (isSetSuccess)
            {
                return GetRowByIndex(rowIndex);
            }
            return null;
        }
        // Set active row by index
        public bool SetActiveRow(int rowIndex)
        {
            // The previous row is cleared before the new index is checked, so a failed call leaves
            // no row active.
            SetLastActiveFalse();
            if (rowIndex < 0)
            {
                return false; // Abort if index negative
            }
            BranelorVirtualControlsGridRow findedRow = GetRowByIndex(rowIndex);
            if (findedRow == null)
            {
                return false;
            }
            _activeRowIndex = rowIndex;
            findedRow.SetActive(true);
            return true;
        }
        // Set last active false(if active is one)
        public void SetLastActiveFalse()
        {
            // Looks the old active row up by its stored index and clears its highlight. The index
            // is then reset whether or not a row was found.
            BranelorVirtualControlsGridRow lastActive = GetRowByIndex(_activeRowIndex);
            if (lastActive != null)
            {
                lastActive.SetActive(false);
            }
            _activeRowIndex = -1;
        }
        // Refreshes values in controls from the properties
        public void RefreshControls()
        {
            // Every row is refreshed, hidden ones included. The value comes from
            // BranelorTypeConverterManager using all owners, and the type comes from the first
            // property and the first owner.
            for (int i = 0; i < _rows.Count; ++i)
            {
                PropertyDescriptor[] properties = _rows[i].GetProperties();
                object[] componentContainer = _rows[i].GetPropertyOwners();
                // An empty owner array would throw IndexOutOfRangeException here.
                object component = componentContainer[0];
                _rows[i].GetEditor().InitializeControlVariable(BranelorTypeConverterManager.GetValue(properties, componentContainer),
                                                                   BranelorTypeConverterManager.GetType(properties[0], component));
            }
        }
        // Set CheckBox visible
        public void SetTitleCheckBoxVisible(bool isVisible)
        {
            // Shown, the label moves right by the checkbox width and narrows by it; hidden, the
            // label spans the full width minus 2.
            _titleCheckBox.Visible = isVisible;
            if (isVisible)
            {
                _titleControl.Width = _rowsWidth - 2 - _titleCheckBoxWidth;
                _titleControl.Left = _startX + _titleCheckBoxWidth;
            }
            else
            {
                _titleControl.Width = _rowsWidth - 2;
                _titleControl.Left = _startX;
            }
        }
        public bool IsTitleCheckBoxVisible()
        {
            return _titleCheckBox.Visible;
        }

        #endregion

        #region [Events]

        public delegate void MouseDownEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised only for presses on the title label, with this category as sender.
        /// </summary>
        public event MouseDownEventHandler MouseDown; // Событие, вызываемое при нажатии на категорию

        // Invokes the MouseDown Event
        public virtual void OnMouseDownEvent()
        {
            // Checked so that raising the event with no subscribers does nothing.
            if (MouseDown != null)
            {
                MouseDown(this, EventArgs.Empty);
            }
        }

        // Category title event
        private void title_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDownEvent();
        }

        // CheckBox Event
        private void title_CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // Read after the checkbox has toggled, so the stored state is what the box shows.
            SetEnabled(_titleCheckBox.Checked);
        }
        public string GetCategoryName()
        {
            return _categoryName;
        }
        public bool IsEnabled()
        {
            return _isCategoryEnabled;
        }
        /// <summary>
        /// Setting Checked raises CheckedChanged only when the value changes. That handler calls
        /// back here with the same value, so the round trip stops after one step.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            _isCategoryEnabled = isEnabled;
            _titleCheckBox.Checked = isEnabled;
        }
        #endregion

        #region [Methods for draw]

        /// <summary>
        /// Draws the outer frame from GridHeight and a line under the title band, then lets each
        /// visible row draw itself.
        /// </summary>
        public void DrawGrid(Graphics e, Pen pen, bool drawUpLefRight, Pen penMiddleLine, Brush extendingZoneBackBrush, Brush activeRowBrush, Color activeRowColor)
        {
            int gridHeight = GridHeight();
            // With no title, _titleHeight is 0, so this line falls on the top line.
            e.DrawLine(pen, _startX, _startY + _titleHeight, _startX + _rowsWidth, _startY + _titleHeight); // Draw title UP
            e.DrawLine(pen, _startX, _startY, _startX + _rowsWidth, _startY); // Draw Up Line
            e.DrawLine(pen, _startX, _startY, _startX, _startY + gridHeight); // Draw Left Line
            e.DrawLine(pen, _startX + _rowsWidth, _startY, _startX + _rowsWidth, _startY + gridHeight); // Draw Right Line
            e.DrawLine(pen, _startX, _startY + gridHeight, _startX + _rowsWidth, _startY + gridHeight); // Draw Bottom Line

            for (int i = 0; i < _rows.Count; ++i)
            {
                if (_rows[i].IsVisible())
                {
                    _rows[i].DrawRow(e, pen, drawUpLefRight, penMiddleLine, extendingZoneBackBrush, activeRowBrush, activeRowColor);
                }
            }
        }

        #endregion
    }
    /// <summary>
    /// A plain pair of a category name and its enabled flag, held in public fields.
    /// </summary>
    public class CategoryIndex
    {
        public string _categoryName;
        public bool _isEnabled;
    }
}
