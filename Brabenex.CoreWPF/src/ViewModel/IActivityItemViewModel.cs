/*
 * Read-only view of one activity list item: the activity, its organizers, sponsors, rubrics and
 * contacts, ready-made date and availability text, and whether the item is expanded.
 */
using Brabenex.Model.Data.Entities;
using System.Collections.Generic;

namespace Brabenex.ViewModel
{
    interface IActivityItemViewModel
    {
        IActivity Activity { get; }
        string AvailabilityString { get; }
        ContactsViewModel Contacts { get; }
        bool IsExpanded { get; set; }
        IEnumerable<ICompany> Organizers { get; }
        IEnumerable<ICompany> Sponsors { get; }

        string OrganizersPrefix { get; }
        string PlacesPrefix { get; }

        IEnumerable<IActivityRubric> RubricsSorted { get; }
        string CalendarString { get; }
        string DateTextHelper { get; }
    }
}
