/*
 * Serializes a road as 16-bit road and street ids, its vertex list and a one-byte road type. The
 * Vertices setter copies the given points and rounds the copy to single precision. Equals compares
 * vertices element by element, so their order matters.
 */
#region

using System;
using System.IO;
using System.Linq;
using Brabenex.Data.Packaging;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;

#endregion

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Дорога
	/// </summary>
	public sealed class RoadRecord : DataRecord
	{
		private Point[] vertices;

		public IRoad Road { get; set; }

		public int RoadId { get; set; }

		public int StreetId { get; set; }

		public Point[] Vertices
		{
			get { return vertices; }
			set
			{
				// ToArray makes a copy, so later changes to the caller's array do not reach the
				// record; a null value throws here.
				vertices = value.ToArray();
				RoundVerticesToSingle(vertices);
			}
		}

		/// <summary>
		/// Тип дороги
		/// </summary>
		public RoadType RoadType { get; set; }

		#region Overrides

		public override void Write(BinaryWriter writer)
		{
			writer.Write((ushort) RoadId);
			writer.Write((ushort) StreetId);
			WriteVertices(writer, Vertices);
			writer.Write((byte) RoadType);
		}

		public override void Read(BinaryReader reader)
		{
			RoadId = reader.ReadUInt16();
			StreetId = reader.ReadUInt16();
			Vertices = ReadVertices(reader);
			RoadType = (RoadType) reader.ReadByte();
		}

		public override object Key
		{
			get { return RoadId; }
		}

		public override bool Equals(object obj)
		{
			var x = obj as RoadRecord;
			if (this == x)
				return true;
			if (x == null)
				return false;
			return (
				RoadId == x.RoadId
				&& StreetId == x.StreetId
				&& Vertices.SequenceEqual(x.Vertices)
				&& RoadType == x.RoadType
				);
		}

		public override int GetHashCode()
		{
			return BuildHashCode(RoadId, StreetId, Vertices, RoadType);
		}

		#endregion
	}
}
