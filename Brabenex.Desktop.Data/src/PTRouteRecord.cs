/*
 * Serializes one public-transport route: 32-bit route and master ids, a closed flag, a departure
 * time string and the route's position within its master. Null DepartureTime is written, compared
 * and hashed as an empty string, so a record still equals its round-tripped copy.
 */
using System;
using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Маршрут транспорта
	/// </summary>
	public class PTRouteRecord : DataRecord
	{
		public IPTRoute Route { get; set; }

		public int RouteId { get; set; }

		public int RouteMasterId { get; set; }

		public bool IsClosed { get; set; }

		public string DepartureTime { get; set; }

		/// <summary>
		/// Индекс данного маршрута в породившей его записи <see cref="PTRouteMasterRecord"/>
		/// </summary>
		public int Index { get; set; }

		public override object Key
		{
			get { return RouteId; }
		}

		public override void Write(BinaryWriter writer)
		{
			writer.Write(RouteId);
			writer.Write(RouteMasterId);
			writer.Write(IsClosed);
			writer.Write(DepartureTime ?? "");
			// Index is stored in a single byte, so only values from 0 to 255 round-trip; 256 would
			// come back as 0.
			writer.Write((byte)Index);
		}

		public override void Read(BinaryReader reader)
		{
			RouteId = reader.ReadInt32();
			RouteMasterId = reader.ReadInt32();
			IsClosed = reader.ReadBoolean();
			DepartureTime = reader.ReadString();
			Index = reader.ReadByte();
		}

		public override bool Equals(object obj)
		{
			var x = obj as PTRouteRecord;
			if (this == x)
				return true;
			if (x == null)
				return false;
			return (
				RouteId == x.RouteId
				&& RouteMasterId == x.RouteMasterId
				&& IsClosed == x.IsClosed
				&& (DepartureTime ?? "") == (x.DepartureTime ?? "")
				&& Index == x.Index
				);
		}

		public override int GetHashCode()
		{
			return BuildHashCode(RouteId, RouteMasterId, IsClosed, (DepartureTime ?? ""), Index);
		}
	}
}
