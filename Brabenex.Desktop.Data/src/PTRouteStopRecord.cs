/*
 * Serializes one stop of a route as a fixed 14-byte record: 32-bit ids for the entry, the route
 * and the stop, plus a 16-bit position within the route. The key is the entry id, and equality
 * compares all four fields.
 */
#region

using System.IO;
using Brabenex.Data.Packaging;

#endregion

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Остановочный пункт маршрута наземного ОТ
	/// </summary>
	public class PTRouteStopRecord : DataRecord
	{
		public int RouteStopId { get; set; }

		public int RouteId { get; set; }

		public int Index { get; set; }

		public int StopId { get; set; }

		public override object Key
		{
			get { return RouteStopId; }
		}

		#region Overrides

		public override void Write(BinaryWriter writer)
		{
			writer.Write(RouteStopId);
			writer.Write(RouteId);
			// Positions must fit between 0 and 65535 to survive the ushort cast.
			writer.Write((ushort) Index);
			writer.Write(StopId);
		}

		public override void Read(BinaryReader reader)
		{
			RouteStopId = reader.ReadInt32();
			RouteId = reader.ReadInt32();
			Index = reader.ReadUInt16();
			StopId = reader.ReadInt32();
		}

		public override bool Equals(object obj)
		{
			var x = obj as PTRouteStopRecord;
			if (this == x)
				return true;
			if (x == null)
				return false;
			return
				(
					RouteStopId == x.RouteStopId
					&& RouteId == x.RouteId
					&& Index == x.Index
					&& StopId == x.StopId
				);
		}

		public override int GetHashCode()
		{
			return BuildHashCode(RouteStopId, RouteId, Index, StopId);
		}

		#endregion
	}
}
