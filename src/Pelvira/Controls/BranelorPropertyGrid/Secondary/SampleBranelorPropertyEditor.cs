/*
 * Uses a standard WinForms PropertyGrid as the editing control. InitializeControlVariable shows
 * the starting value in the grid, and each edit made in the grid assigns the grid's selected
 * object to TargetProperty.
 */
namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    using System.Drawing.Imaging;
    using System.ComponentModel.Design;
    using System.Security.Permissions;
    using System.Windows.Forms;

    /// <summary>
    /// Sample implementation of IBranelorPropertyEditor
    /// </summary>
    internal class SampleBranelorPropertyEditor : IBranelorPropertyEditor
    {
        private PropertyGrid pg;

        /// <summary>
        /// Constructor
        /// </summary>
        public SampleBranelorPropertyEditor()
        {
            pg = new PropertyGrid();
            _targetPropertyControl = pg;
            pg.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid_Changed);
        }

        /// <summary>
        /// Runs after an edit to any property in the grid. The whole selected object is assigned,
        /// not the changed property's value, so the edited object itself becomes the result.
        /// </summary>
        private void propertyGrid_Changed(object sender, System.EventArgs e)
        {
            TargetProperty = pg.SelectedObject;
        }

        /// <summary>
        /// implements abstract InitializeControlVariable - initializes the property grid.
        /// </summary>
        /// <param name="startPropertyValue"></param>
        /// <param name="type"></param>
        public override void InitializeControlVariable(object startPropertyValue, System.Type type)
        {
            pg.SelectedObject = startPropertyValue;
        }
    }
}
