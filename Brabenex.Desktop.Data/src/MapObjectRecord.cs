/*
 * Holds a generic map object's id, type, name and vertex list, and writes them as two 16-bit
 * numbers, a string and a vertex block. The Vertices setter rebuilds every point with coordinates
 * cast to float. Read assigns through that setter, so loaded and assigned vertices are rounded the
 * same way.
 */
using System;
using System.IO;
using System.Linq;
using Brabenex.Data.Packaging;
using Brabenex.Geom;

namespace Brabenex.Desktop.Data
{
    public sealed class MapObjectRecord : DataRecord
    {
        public int MapObjectId { get; set; }
        public int MapObjectType { get; set; }
        public string Name { get; set; }

        private Point[] vertices;

        public Point[] Vertices
        {
            get { return vertices; }
            set
            {
                // Builds a new array instead of keeping the caller's, so later changes to that
                // array do not reach the record. A null value throws ArgumentNullException from
                // Select.
                vertices = value.Select(v => new Point((float)v.X, (float)v.Y)).ToArray();
            }
        }

        #region Overrides of DataRecord

        public override void Write(BinaryWriter writer)
        {
            writer.Write((ushort)MapObjectId);
            writer.Write((ushort)MapObjectType);
            writer.Write(Name);
            WriteVertices(writer, Vertices);
        }

        public override void Read(BinaryReader reader)
        {
            MapObjectId = reader.ReadUInt16();
            MapObjectType = reader.ReadUInt16();
            Name = reader.ReadString();
            Vertices = ReadVertices(reader);
        }

        public override object Key
        {
            get { return MapObjectId; }
        }

        public override bool Equals(object obj)
        {
            var tobj = obj as MapObjectRecord;
            if (this == tobj) return true;
            if (tobj == null) return false;
            if (MapObjectId != tobj.MapObjectId) return false;
            if (MapObjectType != tobj.MapObjectType) return false;
            if (Name != tobj.Name) return false;
            // SequenceEqual compares point by point in order, so the same vertices in a different
            // order, or with a different starting point, count as different.
            if (!Vertices.SequenceEqual(tobj.Vertices)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return BuildHashCode(MapObjectId, MapObjectType, Name, Vertices);
        }

        #endregion
    }
}
