/*
 * Serves company queries from data already held in memory by Database, mostly through the id-keyed
 * index taken in the constructor. Lookups either cast interface arguments to concrete entity types
 * and walk their navigation collections, or scan every indexed company. Several methods are
 * iterators, so no work runs until the caller enumerates, and enumerating again repeats it. Edit
 * members throw NotSupportedException, while a few query members return empty sequences or do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenex.Desktop.Model.Entities;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data.Repositories;

namespace Brabenex.Desktop.Model
{
	/// <summary>
	/// Read-only view over data already loaded into Database. Every edit method below throws
	/// NotSupportedException.
	/// </summary>
	public class CompaniesRepository : ICompaniesRepository
	{
		Database db;
		/// <summary>
		/// Keyed by company id, so the scans in GetCompaniesByPhone and GetStartupCompanies visit
		/// companies in ascending id order.
		/// </summary>
		SortedList<int, ICompany> companies;

		public CompaniesRepository(Database db)
		{
            this.db = db;
			// Id lookups go through this sorted index. An unknown id makes the SortedList indexer
			// throw KeyNotFoundException; GetCompanyById gives null for it instead.
			companies = db.CompanyIndex;
		}

		#region ICompaniesRepository Members

		public IEnumerable<ICompany> GetCompanies(IncludeChildren includeChildren)
		{
			// Reads db.Companies rather than the index, so order follows that collection, not
			// company id.
			return db.Companies.AsEnumerable();
		}

		public IEnumerable<ICompany> GetCompaniesByIds(IEnumerable<int> ids, IncludeChildren includeChildren = null)
		{
			// Lazy. Each id is looked up only when enumerated, in the caller's order, so an
			// unknown id throws at that point.
			return ids.Select(id => companies[id]);
		}

		public IEnumerable<ICompany> GetCompaniesByBuilding(IBuilding building, IncludeChildren includeChildren)
		{
			// Distinct lists a company with several offices in the building once.
			return (building as Building).CompanyOffices.Select(o => (o as CompanyOffice).Company).Distinct();
		}

		public IEnumerable<ICompany> GetCompaniesByStreet(IStreet street, IncludeChildren includeChildren)
		{
			// Offices of every address on the street are merged, and Distinct lists each company
			// once.
			return (street as Street).Addresses.SelectMany(a => (a as Address).CompanyOffices).Select(o => (o as CompanyOffice).Company).Distinct();
		}

		/// <summary>
		/// Companies with an office directly at the address come first, then those found through
		/// the address's buildings. The list is shared by both passes, so a company with an office
		/// at the address and another in one of its buildings is yielded once.
		/// </summary>
		public IEnumerable<ICompany> GetCompaniesByAddress(IAddress address, IncludeChildren includeChildren)
		{
			List<ICompany> companies = new List<ICompany>();
			foreach (var office in ((Address)address).CompanyOffices) {
				ICompany com = ((CompanyOffice)office).Company;
				if (companies.Contains(com)) continue;
				companies.Add(com);
				yield return com;
			}
			foreach (var building in ((Address)address).Buildings) {
				foreach (var office in (building as Building).CertainCompanyOffices) {
					CompanyOffice off = (CompanyOffice)office;
					if (companies.Contains(off.Company)) continue;
					companies.Add(off.Company);
					yield return off.Company;
				}
			}
		}

		public IEnumerable<ICompany> GetCompaniesByRubric(IRubric rubric, IncludeChildren includeChildren)
		{
			// Hands back the rubric's own collection as is.
			return ((Rubric)rubric).Companies;
		}

		/// <summary>
		/// Matching is a substring test, so "123" matches "+7 123 45". An empty phone matches every
		/// company that has any phone contact. Company-level phone contacts are tried first, and
		/// office contacts only when none of those matched.
		/// </summary>
		public IEnumerable<ICompany> GetCompaniesByPhone(string phone, IncludeChildren includeChildren)
		{
			var list = new SortedList<ICompany, object>(Comparer<ICompany>.Create((a, b) => a.CompanyId.CompareTo(b.CompanyId)));
			foreach (var company in companies.Values) {
				bool contactFound = false;
				foreach (var contact in company.Contacts) {
					if (contact.ContactType != Brabenex.Model.Data.Entities.ContactType.Phone)
						continue;
					if (contact.Value.Contains(phone)) {
						list.Add(company, null);
						contactFound = true;
						yield return company;
						// Stops at the first matching contact so each company is yielded at most
						// once.
						break;
					}
				}
				if (contactFound)
					continue;
				foreach (var office in company.Offices) {
					foreach (var contact in office.Contacts) {
						if (contact.ContactType != Brabenex.Model.Data.Entities.ContactType.Phone)
							continue;
						if (contact.Value.Contains(phone)) {
							list.Add(company, null);
							contactFound = true;
							yield return company;
							break;
						}
					}
					// A match in one office ends the search over the company's remaining offices.
					if (contactFound)
						break;
				}
			}
		}

		public IEnumerable<ICompany> GetStartupCompanies(IncludeChildren includeChildren)
		{
			var list = new List<ICompany>();
			// Companies flagged ShowOnStartup come out in ascending id order.
			foreach (ICompany com in companies.Values)
				if (com.ShowOnStartup)
				{
					list.Add(com);
					yield return com;
				}
		}



		public ICompany GetCompanyById(int companyId, IncludeChildren includeChildren = null)
		{
			ICompany company;
			// TryGetValue leaves company null when the id is absent, so the method returns null
			// instead of throwing.
			companies.TryGetValue(companyId, out company);
			return company;
		}

		public void RemoveRubric(ICompany company, IRubric rubric)
		{
			throw new NotSupportedException();
		}

		public void AddRubric(ICompany company, IRubric rubric)
		{
			throw new NotSupportedException();
		}

		public void RemoveContact(IContact contact)
		{
			throw new NotSupportedException();
		}

		public IContact AddNewCompanyContact(ICompany company)
		{
			throw new NotSupportedException();
		}

		public IContact AddNewOfficeContact(ICompanyOffice office)
		{
			throw new NotSupportedException();
		}

		public ICompanyOffice AddNewOffice(ICompany company)
		{
			throw new NotSupportedException();
		}

		public void RemoveOffice(ICompanyOffice office)
		{
			throw new NotSupportedException();
		}

		public ICompany AddNewCompany()
		{
			throw new NotSupportedException();
		}

		public void RemoveCompany(ICompany company)
		{
			throw new NotSupportedException();
		}

        public int GetCompaniesCountByBuilding(IBuilding building)
        {
            // Counts the distinct sequence, so a company with several offices in the building
            // counts once.
            return GetCompaniesByBuilding(building, null).Count();
        }

        public ICompany GetCompanyByOffice(ICompanyOffice office)
        {
            // An office that is not a CompanyOffice makes this cast throw InvalidCastException.
            return ((CompanyOffice)office).Company;
        }

        public IEnumerable<ICompanyOffice> GetNeedCheckOnPlaceOffices()
        {
            // Always an empty sequence.
            yield break;
        }

        public IEnumerable<ICompany> GetCompaniesByCategoryId(int categoryId)
        {
            // Yields nothing for any categoryId.
            yield break;
        }

        /// <summary>
        /// Does nothing rather than throwing.
        /// </summary>
        public void ChangeRubricPosition(ICompanyRubric rubric, int newIndex)
        {
        }

		#endregion
	}
}
