namespace Renlelia.DataSources
{
	/// <summary>
	/// The object that creates a data source; the program that uses the library implements it.
	/// </summary>
	public interface IDataSourceOwner
	{
	}
}
