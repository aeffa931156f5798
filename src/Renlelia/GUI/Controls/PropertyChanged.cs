namespace Renlelia.GUI.Controls
{
    /// <summary>
    /// Property changed event handler
    /// </summary>
    /// <typeparam name="T">Value type</typeparam>
    /// <param name="sender">Sender</param>
    /// <param name="newvalue">New value</param>
	public delegate void PropertyChangedHandler<T>(object sender, PropertyChangedEventArgs<T> newvalue);
}
