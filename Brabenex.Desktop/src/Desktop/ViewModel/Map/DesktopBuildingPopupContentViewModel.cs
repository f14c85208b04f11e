/*
 * Extends the shared building popup with desktop commands that open feedback forms for editing a
 * building or adding a company to it. Adding a company is offered only while the building has no
 * companies.
 */
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Feedback;
using Brabenex.Model.Search;
using Brabenex.ViewModel.Map;
using GalaSoft.MvvmLight.Command;

namespace Brabenex.Desktop.ViewModel.Map
{
    class DesktopBuildingPopupContentViewModel : BuildingPopupContentViewModel
    {
        public DesktopBuildingPopupContentViewModel(IBuilding building, ICompanySearch companySearch, IDataService dataService, IFeedbackUIManager feedbackUIManager)
            : base(building, companySearch, dataService)
        {
            // keepTargetAlive keeps the lambda's closure strongly referenced, so the commands keep
            // working after the constructor returns.
            EditBuildingCommand = new RelayCommand (() => feedbackUIManager.ShowEditBuildingRequestForm (Building), keepTargetAlive: true);
            AddCompanyCommand = new RelayCommand(() => feedbackUIManager.ShowAddNewCompanyRequestForm(Building), () => BuildingCompanyCount == 0, keepTargetAlive: true);
        }

        public override bool ShowAddCompanyLink
        {
            get
            {
                return BuildingCompanyCount == 0;
            }
        }
    }
}
