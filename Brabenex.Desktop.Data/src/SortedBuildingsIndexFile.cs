/*
 * Reads and writes a list of building positions as a small binary file: a length-prefixed "BS"
 * marker, a 16-bit count, that many 16-bit values, and a closing "SB" marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Brabenex.Desktop.Data
{
    public class SortedBuildingsIndexFile
    {
        private const string MagicString = "BS";
        private const string Ending = "SB";

        public static List<int> Read(string path)
        {
            using (var file = File.OpenRead(path))
            {
                var reader = new BinaryReader(file);
                // A wrong opening or closing marker raises DataLoadException, while a truncated
                // file fails inside BinaryReader instead.
                if (reader.ReadString() != MagicString)
                {
                    throw new DataLoadException("Ошибка при загрузке " + path);
                }

                var count = reader.ReadUInt16();
                var index = new List<int>(count);
                for (int i = 0; i < count; i++)
                {
                    index.Add(reader.ReadUInt16());
                }

                if (reader.ReadString() != Ending)
                {
                    throw new DataLoadException("Ошибка при загрузке " + path);
                }

                return index;
            }
        }

        /// <summary>
        /// The count and the values are narrowed to 16 bits, so only lists with at most 65535
        /// entries, each within 0–65535, read back unchanged; FileMode.Create overwrites any
        /// existing file.
        /// </summary>
        public static void Write(string path, List<int> index)
        {
            using (var file = File.Open(path, FileMode.Create, FileAccess.Write))
            {
                var writer = new BinaryWriter(file);
                writer.Write(MagicString);
                writer.Write((ushort)index.Count);
                foreach (var pos in index)
                {
                    writer.Write((ushort)pos);
                }
                writer.Write(Ending);
            }

        }
    }
}
