/*
 * Stored image with a read-only ImageId and settable raw byte Data.
 */
namespace Brabenex.Model.Data.Entities
{
	public interface IImage
	{
		int ImageId { get; }
		byte[] Data { get; set; }
	}
}
