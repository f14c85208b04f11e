/*
 * Declares one map ad slide: control id, ordering Index, image, company and activity targets, URL
 * with its destination type, and publish state.
 */
namespace Brabenex.Model.Data.Entities
{
	public interface IMapAdSlide
	{
		string ControlId { get; set; }
		int Index { get; set; }
		int ImageWidth { get; set; }
		int ImageHeight { get; set; }
		string ImageFileName { get; set; }
		byte[] ImageData { get; set; }
		ICompany Company { get; set;  }
		IActivity Activity { get; set; }
		string Url { get; set; }
		bool IsPublished { get; set; }
		string OperatorComment { get; set; }

		bool HasLink { get; }
		UrlDestType UrlDestType { get; set; }
	}
}
