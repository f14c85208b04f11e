/*
 * Presents company search results as a list of item view models and offers commands that start
 * activity searches for a company as organizer or as sponsor. It subscribes to the company
 * search's NewSearchResult event and requests featured companies at construction. Each result
 * replaces the list and is forwarded as a NewCompanySearchResultMessage. The navigator raises
 * Activated when a result asks for it or when a MoveToCompanyMessage arrives on the messenger.
 */
using System.Collections.ObjectModel;
using Brabenex.UIVisualization;
using Brabenex.Geom;
using Brabenex.Model;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;
using Brabenex.ViewModel.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using Brabenex.View;

namespace Brabenex.ViewModel
{
	public class CompaniesNavigatorViewModelBase: ViewModelBase, INotifyActivate
	{
        /// <summary>
        /// Event that is raised when the navigator should be activated
        /// </summary>
        public event EventHandler Activated;

		public ObservableCollection<CompanyItemViewModel> Companies { get; private set; }
		public CompanySearchQueryInfo Query { get; private set; }

		public RelayCommand<ICompany> ShowCompanyOrganizedActivitiesCommand { get; private set; }
		public RelayCommand<ICompany> ShowCompanySponsoredActivitiesCommand { get; private set; }

		protected readonly ICompanySearch companySearch;
		protected readonly IActivitySearch activitySearch;

        private bool hidePhones;

        public CompaniesNavigatorViewModelBase(bool hidePhones, ICompanySearch companySearch, IActivitySearch activitySearch)
		{
			Companies = new ObservableCollection<CompanyItemViewModel>();

			this.companySearch = companySearch;
			this.activitySearch = activitySearch;
            this.hidePhones = hidePhones;

			companySearch.NewSearchResult += new EventHandler<CompanySearchResultEventArgs>(NewCompanySearchResult);
			// Requested right after subscribing, so the featured result reaches
			// NewCompanySearchResult.
			companySearch.FindFeaturedCompanies();

            // Sets a static flag of CompanyArticleViewer to true whenever a navigator is
            // constructed.
            CompanyArticleViewer.AllowToShow = true;

			ShowCompanyOrganizedActivitiesCommand = new RelayCommand<ICompany>(
				delegate (ICompany company)
				{
					activitySearch.FindActivitiesByCompany(company, ActivityCompanyRole.Organizer);
				},
				delegate (ICompany company)
				{
					// Each command is enabled only for a company with at least one activity in
					// that role.
					return company.OrganizedActivityCount > 0;
				},
				keepTargetAlive: true
			);
			ShowCompanySponsoredActivitiesCommand = new RelayCommand<ICompany>(
				delegate (ICompany company)
				{
					activitySearch.FindActivitiesByCompany(company, ActivityCompanyRole.Sponsor);
				},
				delegate(ICompany company)
				{
					return company.SponsoredActivityCount > 0;
				},
				keepTargetAlive: true
			);

			// Registered with this instance as recipient. Receiving the message only raises
			// Activated.
			MessengerInstance.Register<MoveToCompanyMessage>(this, delegate(MoveToCompanyMessage msg)
			{
				Activate();
			});
		}
        protected virtual void NewCompanySearchResult(object sender, CompanySearchResultEventArgs e)
		{
			// обновляем найденные по запросу компании
			if (e.ActivateCompaniesNavigator)
				Activate();
			Query = e.Query;
			RaisePropertyChanged(() => Query);
			Companies.Clear();

			// True only when exactly one company was found; the flag is passed to every item view
			// model.
			bool oneItemFound = e.Companies.Count() == 1;
            IBuilding building = null;
            // Query.Data is cast according to the query type, so at most one of building, address
            // and office is set, and all stay null for other query types.
            if (e.Query.Type == CompanySearchQueryType.Building)
                building = (IBuilding)e.Query.Data;
            IAddress address = null;
            if (e.Query.Type == CompanySearchQueryType.Address)
                address = (IAddress)e.Query.Data;
            ICompanyOffice office = null;
            if (e.Query.Type == CompanySearchQueryType.CompanyOffice)
                office = (ICompanyOffice)e.Query.Data;
			// Items with a higher RaiseToTopInNav come first. OrderByDescending is stable, so ties
			// keep the order the search returned.
			foreach (ICompany c in e.Companies.OrderByDescending(c => c.RaiseToTopInNav))
                Companies.Add(new CompanyItemViewModel(this, c, oneItemFound, building, address, office, hidePhones, companySearch));

			MessengerInstance.Send<NewCompanySearchResultMessage>(new NewCompanySearchResultMessage(e));
		}
        public void Activate()
        {
            if (Activated != null)
                Activated(this, EventArgs.Empty);
        }
	}
}
