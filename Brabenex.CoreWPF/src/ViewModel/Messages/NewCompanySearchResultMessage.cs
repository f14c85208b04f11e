/*
 * Immutable result notice holding the company search query, the resulting companies and a flag for
 * activating the companies navigator.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;

namespace Brabenex.ViewModel.Messages
{
	public class NewCompanySearchResultMessage
	{
		public CompanySearchQueryInfo Query { get; private set; }
		public IEnumerable<ICompany> Companies { get; private set; }
		public bool ActivateCompaniesNavigator { get; private set; }
		
		public NewCompanySearchResultMessage(CompanySearchQueryInfo query, IEnumerable<ICompany> companies, bool activateCompaniesNavigator)
		{
			Query = query;
			Companies = companies;
			ActivateCompaniesNavigator = activateCompaniesNavigator;
		}

		/// <summary>
		/// Takes all three values from the search event args through the main constructor.
		/// </summary>
		public NewCompanySearchResultMessage(CompanySearchResultEventArgs args) : 
			this(args.Query, args.Companies, args.ActivateCompaniesNavigator)
		{}
	}
}
