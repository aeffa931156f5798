namespace Renlelia.StatementProcessor
{
    /// <summary>
    /// Event request unknown entity processing
    /// </summary>
    /// <param name="sender">Device or the system, that raised event</param>
    /// <param name="e">Event description</param>
    public delegate void UnknownEntityRequestEventHandler(object sender, UnknownEntityRequestEventArgs e);
}
