/*
 * Plain data holder carrying one activity through a public settable property.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel.Messages
{
	public class ActivityExpandedMessage
	{
		public IActivity Activity { get; set; }
	}
}
