/*
 * Immutable request naming a company, built either from the company with a show-all-offices flag
 * or from one of its offices.
 */
using System.Windows;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel.Messages
{
	public class MoveToCompanyMessage
	{			
		public ICompany Company { get; private set; }
		public bool ForceShowAllOffices { get; private set; }
		public ICompanyOffice Office { get; private set; }

	    public MoveToCompanyMessage(ICompany company, bool forceShowAllOffices = false)
	    {
		    Company = company;
		    ForceShowAllOffices = forceShowAllOffices;
	    }

	    /// <summary>
	    /// Office path: Company is taken from the office, and ForceShowAllOffices stays false.
	    /// </summary>
	    public MoveToCompanyMessage(ICompanyOffice office)
	    {
		    Company = office.Company;
		    Office = office;
	    }
	}
}
