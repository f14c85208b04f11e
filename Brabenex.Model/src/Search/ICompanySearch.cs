/*
 * Runs company searches by query, address, building, rubric, street, company, id, office or
 * featured, exposing a NewSearchResult event, the current Companies and a History.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
	public interface ICompanySearch
	{
		/// <summary>
		/// addToHistory and activateCompaniesNavigator default to true, so a plain call does both.
		/// </summary>
		void FindCompanies(CompanySearchQueryInfo query, bool addToHistory = true, bool activateCompaniesNavigator = true);
		void FindCompaniesByAddress(IAddress address);
		void FindCompaniesByBuilding(IBuilding building, SearchQueryRefererInfo refererInfo);
		void FindCompaniesByRubric(IRubric rubric, SearchQueryRefererInfo refererInfo);
		void FindCompaniesByStreet(IStreet street);
		/// <summary>
		/// A company can be found from the entity, its id or one of its offices, each call taking
		/// referer info.
		/// </summary>
		void FindCompany(ICompany company, SearchQueryRefererInfo refererInfo);		
		void FindCompanyById(int companyId, SearchQueryRefererInfo refererInfo);
		void FindCompanyByOffice(ICompanyOffice office, SearchQueryRefererInfo refererInfo);
		void FindFeaturedCompanies();
		void RepeatLastQuery(bool activateCompaniesNavigator = true);

		event EventHandler<CompanySearchResultEventArgs> NewSearchResult;

		ICompanySearchHistory History { get; }
		IEnumerable<ICompany> Companies { get; }
	}
}
