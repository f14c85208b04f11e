/*
 * Holds search options: by default Limit is zero, both filters are applied, and SingleOnly is off.
 */
namespace Brabenex.Model.Search
{
	public class SearchSettings
	{
		public SearchSettings()
		{
			Limit = 0;
			ApplyCompanyFilter = true;
			ApplyActivityFilter = true;
			SingleOnly = false;
		}
		public int Limit
		{
			get;
			set;
		}
		public bool ApplyCompanyFilter
		{
			get;
			set;
		}
		public bool ApplyActivityFilter
		{
			get;
			set;
		}
		public bool SingleOnly
		{
			get;
			set;
		}
	}
}
