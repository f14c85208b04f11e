/*
 * Base view model that lists every activity rubric by name, with a command that searches
 * activities by a chosen rubric. At runtime the rubrics are loaded in a data session and
 * materialized with ToList before the session is disposed. In design mode, three sample rubrics
 * are used instead.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Brabenex.Model.Data;
using System.Linq;
using Brabenex.Model.Data.Entities;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Search;

namespace Brabenex.ViewModel
{
	public class ActivityRubricNavigatorViewModelBase : ViewModelBase, IActivityRubricNavigatorViewModelBase
	{
		public IEnumerable<IActivityRubric> Rubrics { get; private set; }
		public RelayCommand<IActivityRubric> FindActivitiesByRubricCommand { get; private set; }

		public ActivityRubricNavigatorViewModelBase(IDataService dataService, IActivitySearch activitySearch)
		{
			IEnumerable<IActivityRubric> rubrics;
			if (!IsInDesignMode) {
				using (var session = dataService.NewSession())
					rubrics = session.ActivityRubricsRepo.GetRubrics(true).OrderBy(r => r.Name).ToList();
			} else {
				rubrics = new List<IActivityRubric> {
					new Model.Data.Entities.SampleData.ActivityRubric { Name = "Кино", },
					new Model.Data.Entities.SampleData.ActivityRubric { Name = "Спорт", },
					new Model.Data.Entities.SampleData.ActivityRubric { Name = "Праздник", },
				};
			}
			// Select is deferred, so OnCreateItem runs again on every enumeration of Rubrics. An
			// override that wraps rubrics therefore produces new wrappers each time.
			Rubrics = rubrics.Select(r => OnCreateItem(r));
			FindActivitiesByRubricCommand = new RelayCommand<IActivityRubric>(r =>
			{
				activitySearch.FindActivitiesByRubric(r, SearchQueryRefererInfo.ActivityRubricNavigator);
			}, keepTargetAlive: true);
		}

		/// <summary>
		/// Hook for subclasses to replace each rubric in Rubrics; the base version returns the
		/// rubric unchanged.
		/// </summary>
		public virtual IActivityRubric OnCreateItem(IActivityRubric rubric) { return rubric; }
	}
}
