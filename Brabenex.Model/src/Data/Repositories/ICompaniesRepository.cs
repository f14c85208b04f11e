/*
 * Declares company queries and edits: lookups by building, street, address, rubric, phone, ids or
 * category, offices needing a check on place, and adding or removing companies, rubrics, contacts
 * and offices. Most queries take an optional IncludeChildren that is null when omitted.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data.Repositories
{
	public interface ICompaniesRepository
	{
		IEnumerable<ICompany> GetCompanies(IncludeChildren includeChildren = null);
		IEnumerable<ICompany> GetCompaniesByBuilding(IBuilding building, IncludeChildren includeChildren = null);
		int GetCompaniesCountByBuilding(IBuilding building);
		IEnumerable<ICompany> GetCompaniesByStreet(IStreet street, IncludeChildren includeChildren = null);
		IEnumerable<ICompany> GetCompaniesByAddress(IAddress address, IncludeChildren includeChildren = null);
		IEnumerable<ICompany> GetCompaniesByRubric(IRubric rubric, IncludeChildren includeChildren = null);
		IEnumerable<ICompany> GetCompaniesByPhone(string phone, IncludeChildren includeChildren = null);		
		IEnumerable<ICompany> GetStartupCompanies(IncludeChildren includeChildren = null);
		IEnumerable<ICompany> GetCompaniesByIds(IEnumerable<int> ids, IncludeChildren includeChildren = null);

		ICompany AddNewCompany();
		ICompany GetCompanyById(int companyId, IncludeChildren includeChildren = null);
		void RemoveRubric(ICompany company, IRubric rubric);
		void AddRubric(ICompany company, IRubric rubric);
		/// <summary>
		/// Moves an existing company rubric link to newIndex, its ICompanyRubric.Index position.
		/// </summary>
		void ChangeRubricPosition(ICompanyRubric rubric, int newIndex);
		void RemoveContact(IContact contact);
		/// <summary>
		/// Contacts can belong to a company or to one of its offices, each with its own add method,
		/// while RemoveContact takes any IContact.
		/// </summary>
		IContact AddNewCompanyContact(ICompany company);
		IContact AddNewOfficeContact(ICompanyOffice office);
		ICompanyOffice AddNewOffice(ICompany company);
		void RemoveOffice(ICompanyOffice office);
		void RemoveCompany(ICompany company);
		/// <summary>
		/// Resolves the owning company from an office.
		/// </summary>
		ICompany GetCompanyByOffice(ICompanyOffice office);

		IEnumerable<ICompanyOffice> GetNeedCheckOnPlaceOffices();
		IEnumerable<ICompany> GetCompaniesByCategoryId(int categoryId);
	}
}
