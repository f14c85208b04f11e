namespace Brabenex.Desktop.ViewModel
{
    using Brabenex.Model.Search;
    using Brabenex.ViewModel;

    /// <summary>
    /// Activity list of the program; phones stay hidden until the user asks for them.
    /// </summary>
    internal class ActivitiesNavigatorViewModel : ActivitiesNavigatorViewModelBase
    {
        public ActivitiesNavigatorViewModel(IActivitySearch activitySearch, ICompanySearch companySearch)
            : base(true, activitySearch, companySearch)
        {
        }
    }
}
