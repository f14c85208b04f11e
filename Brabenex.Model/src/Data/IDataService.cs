namespace Brabenex.Model.Data
{
	/// <summary>
	/// Opens sessions over the city data.
	/// </summary>
	public interface IDataService
	{
		ISession NewSession();
	}
}
