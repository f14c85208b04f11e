namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// One audit entry of an activity.
	/// </summary>
	public interface IActivityChangeLogItem
	{
	}
}
