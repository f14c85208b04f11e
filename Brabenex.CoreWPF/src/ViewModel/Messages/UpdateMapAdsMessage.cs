/*
 * Immutable holder for one Requery flag set by the constructor.
 */
namespace Brabenex.ViewModel.Messages
{
	public class UpdateMapAdsMessage
	{
		public bool Requery { get; private set; }

		public UpdateMapAdsMessage(bool requery)
		{
			Requery = requery;
		}
	}
}
