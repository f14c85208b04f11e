/*
 * Serializes one road segment of a route as a fixed 15-byte record: a 32-bit segment id, route id
 * and road id, a 16-bit position and a direction flag. The key is the segment id, and equality
 * compares every field.
 */
#region

using System.IO;
using Brabenex.Data.Packaging;

#endregion

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Сегмент дорожной сети маршрута наземного ОТ
	/// </summary>
	public class PTRouteSegmentRecord : DataRecord
	{
		public int RouteSegmentId { get; set; }

		public int RouteId { get; set; }

		public int Index { get; set; }

		public bool IsBackward { get; set; }

		public int RoadId { get; set; }

		public override object Key
		{
			get { return RouteSegmentId; }
		}

		#region Overrides

		public override void Write(BinaryWriter writer)
		{
			writer.Write(RouteSegmentId);
			writer.Write(RouteId);
			// Index is the only 16-bit field, so positions above 65535 are truncated; Read must
			// mirror this order and these widths.
			writer.Write((ushort) Index);
			writer.Write(IsBackward);
			writer.Write(RoadId);
		}

		public override void Read(BinaryReader reader)
		{
			RouteSegmentId = reader.ReadInt32();
			RouteId = reader.ReadInt32();
			Index = reader.ReadUInt16();
			IsBackward = reader.ReadBoolean();
			RoadId = reader.ReadInt32();
		}

		public override bool Equals(object obj)
		{
			var x = obj as PTRouteSegmentRecord;
			if (this == x)
				return true;
			if (x == null)
				return false;
			return
				(
					RouteSegmentId == x.RouteSegmentId
					&& RouteId == x.RouteId
					&& Index == x.Index
					&& IsBackward == x.IsBackward
					&& RoadId == x.RoadId
				);
		}

		public override int GetHashCode()
		{
			return BuildHashCode(RouteSegmentId, RouteId, Index, IsBackward, RoadId);
		}

		#endregion
	}
}
