/*
 * Immutable holder for one activity, set by the constructor and read-only afterwards.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel.Messages
{
    public class MoveToActivityMessage
    {
        public IActivity Activity { get; private set; }

        public MoveToActivityMessage(IActivity activity)
        {
            Activity = activity;
        }
    }
}
