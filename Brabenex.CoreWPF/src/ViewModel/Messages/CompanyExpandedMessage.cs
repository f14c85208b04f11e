/*
 * Plain data holder carrying one company through a public settable property.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel.Messages
{
	public class CompanyExpandedMessage
	{
		public ICompany Company { get; set; }
	}
}
