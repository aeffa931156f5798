namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    using System;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// This class is used as the service container for the BranelorPropertyGrid
    /// </summary>
    internal class BranelorServiceProviderClass : IServiceProvider
    {
        /// <summary>
        /// Constructor to create serviceprovider
        /// </summary>
        /// <param name="control">user control</param>
        /// <param name="owner">owner window</param>
        public BranelorServiceProviderClass(BranelorDropDown control, Form owner)
        {
            _controlDropDown = control;
            _service = new BranelorEditorService(control, owner);
        }

        /// <summary>
        /// Interface implementaion; Returns servie object as per the type
        /// / - <seealso cref="IServiceProvider"/>
        /// </summary>
        /// <param name="serviceType">type of service object</param>
        /// <returns>service object</returns>
        public object GetService(Type serviceType)
        {
            // Only the editor service is given; any other type gets null.
            return serviceType == typeof(IWindowsFormsEditorService) ? _service : null;
        }

        #region private members

        //control dropdown
        private BranelorDropDown _controlDropDown;

        //service object
        private IWindowsFormsEditorService _service;
        #endregion
    }
}
