/*
 * Internal holder pairing an image id with its raw bytes.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    internal class ImageEntity : IImage
    {
        public int ImageId { get; set; }
        public byte[] Data { get; set; }
    }
}
