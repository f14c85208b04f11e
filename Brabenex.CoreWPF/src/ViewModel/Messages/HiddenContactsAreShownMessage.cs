/*
 * Carries an object id, a company office id and an IsCompany flag.
 */
namespace Brabenex.ViewModel.Messages
{
	public class HiddenContactsAreShownMessage
	{
		public bool IsCompany { get; set; }

		public int ObjectId { get; set; }
		public int CompanyOfficeId { get; set; }
	}
}
