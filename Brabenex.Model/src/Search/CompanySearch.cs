/*
 * Runs company searches against a data service, keeps a navigable history of queries and publishes
 * each result as a name-sorted list through the NewSearchResult event. The public Find methods
 * build a query and pass it to FindCompanies. FindCompanies records the query in history unless
 * told not to, then dispatches on the query type to a private lookup that opens its own session.
 * The result goes through an overridable filter and is sorted before the event is raised. Moving
 * the history's current item re-runs that item's query without adding it again, and the
 * isAddingToHistory flag stops FindCompanies' own history changes from starting a second search.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
	// CompanySearch
	public class CompanySearch : ICompanySearch
	{
		private readonly IDataService dataService;
		private readonly CompanySearchHistory history;
		/// <summary>
		/// Set by every FindCompanies call, including history navigation and repeats; null until
		/// the first search, which makes RepeatLastQuery do nothing.
		/// </summary>
		private CompanySearchQueryInfo lastQuery;

		/// <summary>
		/// Null before any search; after a search it is always a sorted list, empty when nothing
		/// was found.
		/// </summary>
		IEnumerable<ICompany> companies = null;

		// NewSearchResult
		public event EventHandler<CompanySearchResultEventArgs> NewSearchResult;

		// RaiseNewSearchResult
		private void RaiseNewSearchResult(CompanySearchQueryInfo query, 
			IEnumerable<ICompany> companies, 
			bool activateCompaniesNavigator)
		{
			// Raising the event with no subscribers would throw a NullReferenceException, so it is
			// skipped.
			if (NewSearchResult != null)
			{
				NewSearchResult(this, 
					new CompanySearchResultEventArgs(query, 
						companies, 
						activateCompaniesNavigator));
			}
		}

		// CompanySearch
		public CompanySearch(IDataService dataService)
		{
			this.dataService = dataService;

			history = new CompanySearchHistory();
			history.PropertyChanged += (s, e) =>
			{
				// While FindCompanies is calling AddItem, a change notification from history would
				// otherwise start a second search for the same query.
				if (!isAddingToHistory)
				{
					// A null or empty property name is the convention for "every property
					// changed", so it is treated like a CurrentItem change.
					if (string.IsNullOrEmpty(e.PropertyName) ||
						e.PropertyName == "CurrentItem")
					{
						// Passing false for addToHistory keeps navigation from pushing the visited
						// query back onto history.
						FindCompanies(history.CurrentItem, false, true);
					}
				}
			};
		}

		// Companies
		public IEnumerable<ICompany> Companies
		{
			get
			{
				return companies;
			}
		}

		// History
		public ICompanySearchHistory History
		{
			get
			{
				return history;
			}
		}


		// FindCompanies
		public void FindCompanies(CompanySearchQueryInfo query, 
			bool addToHistory = true, 
			bool activateCompaniesNavigator = true)
		{
			if (addToHistory)
			{
				// add to history
				isAddingToHistory = true;
				// The finally block resets the flag even if AddItem throws; without it the history
				// handler would stay muted for good.
				try
				{
					history.AddItem(query);
				}
				finally
				{
					isAddingToHistory = false;
				}
			}

			lastQuery = query;

			// Cleared so that a type with no case, or a single-company lookup that returns null,
			// ends up as an empty list below.
			companies = null;

			// Each case casts query.Data to the type it expects, so mismatched data throws
			// InvalidCastException. Null data breaks the Company and Text cases with a
			// NullReferenceException.
			switch (query.Type)
			{
				case CompanySearchQueryType.Rubric:
					companies = GetCompaniesByRubric((IRubric)query.Data);
					break;

				case CompanySearchQueryType.Auto:
					companies = GetAutoCompanies();
					break;

				case CompanySearchQueryType.Address:
					companies = GetCompaniesByAddress((IAddress)query.Data);
					break;

				case CompanySearchQueryType.Building:
					companies = GetCompaniesByBuilding((IBuilding)query.Data);
					break;

				case CompanySearchQueryType.Phone:
					companies = GetCompaniesByPhone((string)query.Data);
					break;

				case CompanySearchQueryType.Street:
					companies = GetCompaniesByStreet((IStreet)query.Data);
					break;

				case CompanySearchQueryType.Company:
					// The company is fetched again by id, so the result holds the stored record
					// rather than the instance carried in the query.
					var companyForCompany = GetCompanyById(((ICompany)query.Data).CompanyId);
					if (companyForCompany != null)
					{
						companies = new List<ICompany> { companyForCompany };
					}
					break;

				case CompanySearchQueryType.CompanyOffice:
					var companyForOffice = GetCompanyByOffice((ICompanyOffice)query.Data);
					if (companyForOffice != null)
					{
						companies = new List<ICompany> { companyForOffice };
					}
					break;

				case CompanySearchQueryType.Start:
					companies = GetStartupCompanies();
					break;

				case CompanySearchQueryType.Text:
					// A Text query carries a ready list of companies; they are reloaded by id so
					// the result shows their current stored state.
					companies = GetUpdatedCompanies((query.Data as CompaniesQueryData).Companies);
					break;
			}

			// The filter runs only on non-null results; an empty list stands in for a missing one.
			if (companies == null)
			{
				companies = new List<ICompany>();
			}
			else
			{
				companies = ApplyFilter(companies);
			}

			// The result is copied into a new list before sorting, so whatever the filter returned
			// is not modified. String.Compare orders a null name before every other name.
			var l = new List<ICompany>(companies);
			l.Sort((c1, c2) => string.Compare(c1.Name, c2.Name));
			companies = l;

			// The event receives the same sorted list instance that the Companies property now
			// returns.
			RaiseNewSearchResult(query, companies, activateCompaniesNavigator);
		}

		/// <summary>
		/// Finds companies for automotive company.
		/// </summary>
		/// <returns>Found companies</returns>
		private IEnumerable<ICompany> GetAutoCompanies()
		{
			using (var session = dataService.NewSession())
			{
				// Copying into a list inside the using block enumerates the repository result
				// while the session is still open; the other lookups below do the same.
				return new List<ICompany>(session.CompaniesRepo.GetCompaniesByCategoryId(1));
			}
		}

		/// <summary>
		/// Updates companies.
		/// </summary>
		/// <param name="companies">Company list</param>
		/// <returns>Updated company list</returns>
		private IEnumerable<ICompany> GetUpdatedCompanies(IEnumerable<ICompany> companies)
		{
			using (var session = dataService.NewSession())
			{
				// Ids are collected in input order; an empty input gives an empty id list.
				var ids = new List<int>();
				foreach (var c in companies)
				{
					ids.Add(c.CompanyId);
				}
				return new List<ICompany>(session.CompaniesRepo.GetCompaniesByIds(ids, null));
			}
		}

		/// <summary>
		/// Applies filter to the found companies.
		/// </summary>
		/// <param name="companies">Source company list</param>
		/// <returns>Companies</returns>
		protected virtual IEnumerable<ICompany> ApplyFilter(IEnumerable<ICompany> companies)
		{
			// Returns the input unchanged; a subclass can override this to narrow results, which
			// are sorted after the filter runs.
			return companies;
		}

		#region public methods

		// FindFeaturedCompanies
		public void FindFeaturedCompanies()
		{
			// A Start query carries no data and no referer.
			FindCompanies(new CompanySearchQueryInfo(CompanySearchQueryType.Start, null, null));
		}

		// FindCompaniesByRubric
		public void FindCompaniesByRubric(IRubric rubric, SearchQueryRefererInfo refererInfo)
		{
			FindCompanies(new CompanySearchQueryInfo(CompanySearchQueryType.Rubric, rubric, refererInfo));
		}

		// FindCompany
		public void FindCompany(ICompany company, SearchQueryRefererInfo refererInfo)
		{
			FindCompanies(new CompanySearchQueryInfo(CompanySearchQueryType.Company, company, refererInfo));
		}

		// FindCompanyById
		public void FindCompanyById(int companyId, SearchQueryRefererInfo refererInfo)
		{
			// The company is looked up here before the query is built, so the query holds the
			// stored instance; an unknown id searches nothing.
			ICompany company = GetCompanyById(companyId);
			// An unknown id starts no search, raises no event and leaves history and lastQuery
			// unchanged.
			if (company != null)
			{
				FindCompanies(new CompanySearchQueryInfo(CompanySearchQueryType.Company, company, refererInfo));
			}
		}

		// FindCompaniesByStreet
		public void FindCompaniesByStreet(IStreet street)
		{
			FindCompanies(new CompanySearchQueryInfo(CompanySearchQueryType.Street, street, null));
		}

		// FindCompaniesByAddress
		public void FindCompaniesByAddress(IAddress address)
		{
			FindCompanies(new CompanySearchQueryInfo(CompanySearchQueryType.Address, address, null));
		}

		// FindCompaniesByBuilding
		public void FindCompaniesByBuilding(IBuilding building, SearchQueryRefererInfo refererInfo)
		{
			FindCompanies(new CompanySearchQueryInfo(CompanySearchQueryType.Building, building, refererInfo));
		}

		// FindCompanyByOffice
		public void FindCompanyByOffice(ICompanyOffice office, SearchQueryRefererInfo refererInfo)
		{
			FindCompanies(new CompanySearchQueryInfo(CompanySearchQueryType.CompanyOffice, office, refererInfo));
		}

		/// <summary>
		/// Finds a company by ID
		/// </summary>
		/// <param name="companyId">Company ID</param>
		/// <returns>Company or null</returns>
		private ICompany GetCompanyById(int companyId)
		{
			using (var session = dataService.NewSession())
			{
				// May return null; the Company case and FindCompanyById both check for it.
				return session.CompaniesRepo.GetCompanyById(companyId, null);
			}
		}

		/// <summary>
		/// Finds companies by building
		/// </summary>
		/// <param name="building">Building</param>
		/// <returns>Found companies</returns>
		private IEnumerable<ICompany> GetCompaniesByBuilding(IBuilding building)
		{
			using (var session = dataService.NewSession())
			{
				return new List<ICompany>(session.CompaniesRepo.GetCompaniesByBuilding(building, null));
			}
		}

		/// <summary>
		/// Finds the company by office
		/// </summary>
		/// <param name="office">Company office</param>
		/// <returns>Found company</returns>
		private ICompany GetCompanyByOffice(ICompanyOffice office)
		{
			using (var session = dataService.NewSession())
			{
				// A null result leaves the CompanyOffice case with an empty result list.
				return session.CompaniesRepo.GetCompanyByOffice(office);
			}
		}

		/// <summary>
		/// Finds companies by street
		/// </summary>
		/// <param name="street">Street</param>
		/// <returns>Found companies</returns>
		private IEnumerable<ICompany> GetCompaniesByStreet(IStreet street)
		{
			using (var session = dataService.NewSession())
			{
				return new List<ICompany>(session.CompaniesRepo.GetCompaniesByStreet(street, null));
			}
		}

		/// <summary>
		/// Finds companies by address
		/// </summary>
		/// <param name="address">Address</param>
		/// <returns>Found companies</returns>
		private IEnumerable<ICompany> GetCompaniesByAddress(IAddress address)
		{
			using (var session = dataService.NewSession())
			{
				return new List<ICompany>(session.CompaniesRepo.GetCompaniesByAddress(address, null));
			}
		}

		/// <summary>
		/// Finds companies by rubric
		/// </summary>
		/// <param name="rubric">Rubric</param>
		/// <returns>Found companies</returns>
		private IEnumerable<ICompany> GetCompaniesByRubric(IRubric rubric)
		{
			using (var session = dataService.NewSession())
			{
				return new List<ICompany>(session.CompaniesRepo.GetCompaniesByRubric(rubric, null));
			}
		}

		/// <summary>
		/// Finds companies by phone
		/// </summary>
		/// <param name="phone">Phone</param>
		/// <returns>Found companies</returns>
		private IEnumerable<ICompany> GetCompaniesByPhone(string phone)
		{
			using (var session = dataService.NewSession())
			{
				return new List<ICompany>(session.CompaniesRepo.GetCompaniesByPhone(phone, null));
			}
		}

		/// <summary>
		/// Gets the companies for start page.
		/// </summary>
		/// <returns>Found companies</returns>
		private IEnumerable<ICompany> GetStartupCompanies()
		{
			using (var session = dataService.NewSession())
			{
				return new List<ICompany>(session.CompaniesRepo.GetStartupCompanies(null));
			}
		}

		#endregion

		#region private variables

		/// <summary>
		/// True only during history.AddItem inside FindCompanies; read by the history handler set
		/// up in the constructor.
		/// </summary>
		private bool isAddingToHistory = false;

		#endregion

		#region public methods

		// RepeatLastQuery
		/// <summary>
		/// Repeats last query.
		/// </summary>
		/// <param name="activateCompaniesNavigator">Whether perform UI issues</param>
		public void RepeatLastQuery(bool activateCompaniesNavigator = true)
		{
			// Replays without adding a history entry, so repeating a search does not grow the
			// history.
			if (lastQuery != null)
			{
				FindCompanies(lastQuery, false, activateCompaniesNavigator);
			}
		}

		#endregion
	}
}
