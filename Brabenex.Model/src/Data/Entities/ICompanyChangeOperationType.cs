/*
 * Names a change operation type, with SortIndex giving its ordering.
 */
namespace Brabenex.Model.Data.Entities
{
	public interface ICompanyChangeOperationType
	{
		string Name { get; }
		int SortIndex { get; }
	}
}
