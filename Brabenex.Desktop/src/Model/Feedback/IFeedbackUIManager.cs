/*
 * Contract for opening feedback forms. It can add a company, optionally given a building or
 * address as an object, and edit a company, a building, a map point or an activity. It can also
 * show a send-progress form that returns a bool.
 */
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Feedback;
namespace Brabenex.Model.Feedback {
    interface IFeedbackUIManager {
        void ShowAddNewCompanyRequestForm(object buildingOrAddress = null);
        void ShowEditCompanyRequestForm(ICompany company);
        void ShowEditBuildingRequestForm(IBuilding building);
        void ShowEditMapRequestForm(Point mapPoint);
        void ShowEditActivityRequestForm(IActivity activity);
        bool ShowSendRequestProgressForm(FeedbackRequestData data);
    }
}
