/*
 * Fills the inherited Rubrics list once, when the object is constructed. It reads the list through
 * a short-lived session from IDataService, while the search services are passed on to the base
 * class.
 */
using Brabenex.Model;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;

namespace Brabenex.ViewModel
{
    public class RubricNavigatorViewModel : RubricNavigatorViewModelBase
    {
        private readonly IDataService dataService;

        public RubricNavigatorViewModel(IDataService dataService, ICompanySearch companySearch, ISearchEngine searchEngine)
            : base(companySearch, searchEngine)
        {
            this.dataService = dataService;
            // Runs synchronously inside the constructor, so creating this view model waits for the
            // rubric query to finish.
            FetchRubrics(dataService);
        }

        private void FetchRubrics(IDataService dataService)
        {
            // The session is disposed as soon as the list has been read.
            using (var session = dataService.NewSession())
            {
                Rubrics = session.RubricsRepo.GetRubrics(true, null);
            }
        }
    }
}
