/*
 * Presents one company in a result list: its offices and contacts get their own view models, its
 * rubrics are ordered, and an office counts as in context by the office, building or address the
 * item was built for. When only some offices are in context, Offices shows just those until the
 * show-all command sets AreAllOfficesShown, which refreshes Offices and both commands and sends a
 * move-to-company message. Expanding sends a CompanyExpandedMessage and opens the company's
 * article, and the rubric command runs a search with this company as referrer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;
using Brabenex.View;
using Brabenex.ViewModel.Messages;

namespace Brabenex.ViewModel
{
    public class CompanyItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds every office view model in sorted order, and the Offices property filters this
        /// list for the UI.
        /// </summary>
        public IEnumerable<CompanyOfficeViewModel> offices;
        private bool isExpanded;
        private bool areAllOfficesShown;

        public object Parent { get; private set; }
        public ICompany Company { get; private set; }
        public IEnumerable<IRubric> Rubrics { get; private set; }
        public ContactsViewModel Contacts { get; private set; }

        public IBuilding RelatedToBuilding { get; private set; }
        public IAddress RelatedToAddress { get; private set; }
        public ICompanyOffice OfficeToShow { get; private set; }
        public int AllOfficesCount { get; private set; }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                // The setter does not check whether the value changed. Each assignment of true,
                // including the one in the constructor, sends the expansion message and shows the
                // article again, so Company must be assigned before it.
                base.Set(() => IsExpanded, ref this.isExpanded, value);
                if (this.isExpanded)
                {
                    base.MessengerInstance.Send(new CompanyExpandedMessage { Company = this.Company });
                    CompanyArticleViewer.ShowChmArticle(this.Company, true);
                }
            }
        }

        public bool AreAllOfficesShown
        {
            get
            {
                return this.areAllOfficesShown;
            }
            set
            {
                base.Set(() => AreAllOfficesShown, ref this.areAllOfficesShown, value);
                this.RaisePropertyChanged(() => Offices);
                // The setter uses both office commands, so it must not run before the constructor
                // creates them.
                this.ShowAllOfficesCommand.RaiseCanExecuteChanged();
                this.HideAllOfficesCommand.RaiseCanExecuteChanged();
                base.MessengerInstance.Send(new MoveToCompanyMessage(this.Company, false));
            }
        }

        public RelayCommand ShowAllOfficesCommand { get; private set; }
        public RelayCommand HideAllOfficesCommand { get; private set; }
        public RelayCommand ShowChmArticleCommand { get; private set; }
        public RelayCommand<IRubric> NavigateToRubricCommand { get; private set; }

        public bool HasOtherOffices { get; private set; }

        public CompanyItemViewModel(object parent, ICompany company, bool isExpanded, IBuilding relatedToBuilding, IAddress relatedToAddress, ICompanyOffice officeToShow, bool hidePhones, ICompanySearch companySearch)
        {
            this.Parent = parent;
            this.Company = company;
            this.IsExpanded = isExpanded;
            // These context references must be set before the office list below is sorted and
            // counted, because IsOfficeInContext reads them.
            this.RelatedToBuilding = relatedToBuilding;
            this.RelatedToAddress = relatedToAddress;
            this.OfficeToShow = officeToShow;
            // Offices in context sort first, then by street name plus house number; offices
            // without an address or its street sort as an empty string. The office view models
            // are built once, so phones revealed in an office stay revealed when the list is
            // rebound.
            this.offices = company.Offices.OrderBy(x => !this.IsOfficeInContext(x)).ThenBy(x => x.Address != null && x.Address.Street != null ? x.Address.Street.Name + x.Address.HouseNo : "").Select(o => new CompanyOfficeViewModel(o, hidePhones)).ToList();
            this.AllOfficesCount = this.offices.Count();
            int allOfficesCountInContext = this.offices.Count(o => this.IsOfficeInContext(o.Office));
            // Filtering applies only when some but not all offices are in context. With 5 offices
            // and 2 in context, HasOtherOffices is true and 2 are shown at first. With 0 or all 5
            // in context, it stays false and every office is shown.
            if (AllOfficesCount > 0 && allOfficesCountInContext > 0 && AllOfficesCount != allOfficesCountInContext)
                HasOtherOffices = true;
            this.Rubrics = company.CompanyRubrics.OrderBy(x => x.Index).Select(x => x.Rubric);
            this.Contacts = new ContactsViewModel(company, company.Contacts, hidePhones);
            // Show and hide are never enabled together, since both require HasOtherOffices and
            // differ only on AreAllOfficesShown.
            this.ShowAllOfficesCommand = new RelayCommand(() => 
            { 
                this.AreAllOfficesShown = true; 
            }, 
            () => 
            { 
                return this.HasOtherOffices && !this.AreAllOfficesShown; 
            }, keepTargetAlive: true);
            this.HideAllOfficesCommand = new RelayCommand(() => 
            { 
                this.AreAllOfficesShown = false; 
            }, 
            () => 
            { 
                return this.HasOtherOffices && this.AreAllOfficesShown; 
            }, keepTargetAlive: true);
            this.ShowChmArticleCommand = new RelayCommand(() => 
            { 
                CompanyArticleViewer.ShowChmArticle(company, false);
            }, keepTargetAlive: true);
            this.NavigateToRubricCommand = new RelayCommand<IRubric>(rubric => 
            {
                var referrer = new SearchQueryRefererInfo(SearchQueryRefererType.Company, this.Company);
                companySearch.FindCompaniesByRubric(rubric, referrer); 
            }, keepTargetAlive: true);
        }

        public bool HasAdditionalInformation
        {
            get
            {
                // && binds tighter than ||, so this is true when highlighted ad text is non-empty
                // or whenever an article exists.
                return !String.IsNullOrEmpty(Company.AdText) && Company.HighlightAdText || Company.ChmArticle != null;
            }
        }

        public IEnumerable<CompanyOfficeViewModel> Offices
        {
            get
            {
                if (HasOtherOffices && !this.areAllOfficesShown)
                    return offices.Where(o => IsOfficeInContext(o.Office));
                return offices;
            }
        }

        /// <summary>
        /// Context is checked in priority order. An explicit OfficeToShow alone decides; otherwise
        /// a building matches the office's building or, if it has one, the office's address;
        /// otherwise the address must equal the office's address. With none set, no office is in
        /// context.
        /// </summary>
        private bool IsOfficeInContext(ICompanyOffice office)
        {
            if (OfficeToShow != null)
            {
                return office.Equals(this.OfficeToShow);
            }
            if (RelatedToBuilding != null)
            {
                return this.RelatedToBuilding.Equals(office.CertainBuilding) || (RelatedToBuilding.Address != null && this.RelatedToBuilding.Address.Equals(office.Address));
            }
            return RelatedToAddress != null && this.RelatedToAddress.Equals(office.Address);
        }
    }

    /// <summary>
    /// Gives each office its own contacts view model with the office as parent, so a phone reveal
    /// there reports both the office and its company.
    /// </summary>
    public class CompanyOfficeViewModel
    {
        public ICompanyOffice Office { get; private set; }
        public ContactsViewModel Contacts { get; private set; }

        public CompanyOfficeViewModel(ICompanyOffice office, bool hidePhones)
        {
            this.Office = office;
            this.Contacts = new ContactsViewModel(office, office.Contacts, hidePhones);
        }
    }
}
