namespace Renlelia.GUI.Controls
{
    /// <summary>
    /// Cord line mouse down mode
    /// </summary>
    public enum CordLineMouseDownMode
    {
        /// <summary>Regular mouse selction mode. Held mouse cord line - it depended on cord type.</summary>
        Regular = 0,
        /// <summary>Held mouse cord line - resize cord</summary>
        Resize = 1
    }
}
