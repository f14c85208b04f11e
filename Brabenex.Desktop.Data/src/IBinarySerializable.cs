using System.IO;

namespace Brabenex.Desktop.Data
{
    /// <summary>
    /// Represents object, supporting binary serialization.
    /// </summary>
    public interface IBinarySerializable
    {
        /// <summary>
        /// Writes this object's binary form to the given writer.
        /// </summary>
        void Write(BinaryWriter writer);
    }
}
