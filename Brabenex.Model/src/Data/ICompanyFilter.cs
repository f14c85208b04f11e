namespace Brabenex.Model.Data
{
	/// <summary>
	/// Limits a rubric list to the rubrics of the companies it lets through.
	/// </summary>
	public interface ICompanyFilter
	{
	}
}
