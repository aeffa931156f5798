namespace Renlelia.DataSources
{
    /// <summary>
    /// Handles unknown entity requests of a data source
    /// </summary>
	public delegate void DataSourceUnknownEntityRequestEventHandler(object sender, DataSourceUnknownEntityRequestEventArgs e);
}
