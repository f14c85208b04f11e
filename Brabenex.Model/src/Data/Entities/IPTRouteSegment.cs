/*
 * One route segment: the IRoad it covers, an IsBackward flag and its Index.
 */
namespace Brabenex.Model.Data.Entities
{
	public interface IPTRouteSegment
	{
		bool IsBackward {get;}
		IRoad Road { get; }
		int Index { get; }
	}
}
