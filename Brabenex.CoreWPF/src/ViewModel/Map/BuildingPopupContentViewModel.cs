/*
 * Supplies a map popup for one building: a company count and the companies from the current
 * company search that have an office there. The count is read once in the constructor through a
 * short-lived data session. The active list is recomputed from the search's current history item
 * and results, once at construction and again after each NewSearchResult event. Commands start a
 * company search by this building and send a MoveToCompanyMessage for a chosen company.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;
using Brabenex.ViewModel.Messages;

namespace Brabenex.ViewModel.Map
{
    public class BuildingPopupContentViewModel : MapObjectPopupContentViewModel
    {
        ICompanySearch companySearch;

        public IBuilding Building { get; protected set; }

        public int BuildingCompanyCount { get; private set; }

        public List<ICompany> ActiveCompanies { get; private set; }

        public RelayCommand EditBuildingCommand { get; protected set; }

        public RelayCommand AddCompanyCommand { get; protected set; }

        public bool HasActiveCompanies
        {
            get
            {
                return ActiveCompanies.Any();
            }
        }

        public bool HasMoreCompaniesToShow
        {
            get
            {
                return HasActiveCompanies && HasCompaniesToShow;
            }
        }

        public bool HasCompaniesToShow
        {
            get
            {
                return BuildingCompanyCount > 0;
            }
        }

        public virtual bool ShowAddCompanyLink
        {
            get
            {
                return true;
            }
        }

        public RelayCommand<ICompany> MoveToCompanyCommand { get; private set; }

        public RelayCommand FindCompaniesByMapObjectCommand { get; private set; }

        public BuildingPopupContentViewModel(IBuilding building, ICompanySearch companySearch, IDataService dataService)
        {
            Building = building;
            this.companySearch = companySearch;

            UpdateActiveCompanies();
            using (var session = dataService.NewSession())
              BuildingCompanyCount = session.CompaniesRepo.GetCompaniesCountByBuilding(Building);

            // Enabled only while the count is positive; the referer info marks the building popup
            // as the source of the query.
            FindCompaniesByMapObjectCommand = new RelayCommand(() =>
                        companySearch.FindCompaniesByBuilding(Building, new SearchQueryRefererInfo(SearchQueryRefererType.BuildingPopup, building)),
                        () => BuildingCompanyCount > 0, keepTargetAlive: true);

            MoveToCompanyCommand = new RelayCommand<ICompany>(
                                    (company) => MessengerInstance.Send(new MoveToCompanyMessage(company)), keepTargetAlive: true);

            // The handler keeps this view model referenced for as long as the search object lives.
            companySearch.NewSearchResult += (s, e) => { UpdateActiveCompanies(); };
        }

        private void UpdateActiveCompanies()
        {
            var query = companySearch.History.CurrentItem;

            // The list is empty when the current query is this building itself, or is an address
            // with exactly one building that equals this one.
            if (Building.Equals(companySearch.History.CurrentItem.Data) ||
                ((companySearch.History.CurrentItem.Type == CompanySearchQueryType.Address) &&
                  ((IAddress)companySearch.History.CurrentItem.Data).BuildingCount == 1 &&
                                                (Building.Equals(((IAddress)companySearch.History.CurrentItem.Data).Buildings.Single()))))
            {
                ActiveCompanies = new List<ICompany>();
            }
            else
            {
                // Otherwise a company counts if any of its offices is certainly in this building.
                // It also counts if an office has no certain building but sits at this building's
                // non-null address while the house number is not hidden.
                ActiveCompanies = companySearch.Companies.Where(
                c => c.Offices.Any(o => Building.Equals(o.CertainBuilding) || (Building.Address != null && !Building.HideHouseNo && Building.Address.Equals(o.Address) && o.CertainBuilding == null))).
                ToList();
            }
            // Each Has... flag derives from the list or the count, so all of them are raised
            // together.
            RaisePropertyChanged(() => ActiveCompanies);
            RaisePropertyChanged(() => HasActiveCompanies);
            RaisePropertyChanged(() => HasMoreCompaniesToShow);
            RaisePropertyChanged(() => HasCompaniesToShow);
        }

        public override object MapObject
        {
            get { return Building; }
        }
    }

}
