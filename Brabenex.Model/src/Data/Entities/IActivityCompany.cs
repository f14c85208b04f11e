namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// Links an activity to a company in the given role.
	/// </summary>
	public interface IActivityCompany
	{
		IActivity Activity { get; }
		ICompany Company { get; }
		ActivityCompanyRole CompanyRole { get; }
	}

	/// <summary>
	/// Stored as a byte.
	/// </summary>
	public enum ActivityCompanyRole : byte
	{
		Organizer = 0,
		Sponsor = 1
	}
}
