using System;
using System.Windows.Forms;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    /// <summary>
    /// Base of every property editor: holds the editor's control and the value last committed
    /// through TargetProperty, and tells the grid about each commit.
    /// </summary>
    public abstract class IBranelorPropertyEditor
    {
        /// <summary>
        /// The control that edits the value; set by the derived editor's constructor.
        /// </summary>
        protected Control _targetPropertyControl;

        /// <summary>
        /// The value shown or committed last.
        /// </summary>
        protected object _propertyValue;

        /// <summary>
        /// Raised when an editor commits a value through TargetProperty.
        /// </summary>
        public event EventHandler TargetPropertyChanged;

        /// <summary>
        /// The edited value; setting it commits the value and raises TargetPropertyChanged.
        /// </summary>
        public object TargetProperty
        {
            get { return _propertyValue; }
            set
            {
                _propertyValue = value;
                if (TargetPropertyChanged != null)
                {
                    TargetPropertyChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Shows the start value of the property in the control.
        /// </summary>
        public abstract void InitializeControlVariable(object startPropertyValue, Type type);

        /// <summary>
        /// Returns the editor's control.
        /// </summary>
        public Control GetTargetControl()
        {
            return _targetPropertyControl;
        }
    }
}
