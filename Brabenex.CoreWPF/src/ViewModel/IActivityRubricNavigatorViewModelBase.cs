/*
 * Exposes a set of activity rubrics and a command that searches activities by a chosen rubric.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel
{
    public interface IActivityRubricNavigatorViewModelBase
    {
        IEnumerable<IActivityRubric> Rubrics { get; }
        RelayCommand<IActivityRubric> FindActivitiesByRubricCommand { get; }
    }
}
