/*
 * Serializes a public-transport route master as a full 32-bit id, a reference string and details.
 * Null Details is treated as an empty string when writing, comparing and hashing, which matches
 * what Read returns, so a record equals its own round trip. RouteMaster is not serialized.
 */
using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Родительская запись маршрута(ов) для общественного транспорта
	/// </summary>
	public class PTRouteMasterRecord : DataRecord
	{
		public IPTRouteMaster RouteMaster { get; set; }

		public int RouteMasterId { get; set; }

		public string Ref { get; set; }

		public string Details { get; set; }

		public override object Key
		{
			get { return RouteMasterId; }
		}

		public override void Write(BinaryWriter writer)
		{
			writer.Write(RouteMasterId);
			// Ref must be non-null, because it is written without substitution.
			writer.Write(Ref);
			writer.Write(Details ?? "");
		}

		public override void Read(BinaryReader reader)
		{
			RouteMasterId = reader.ReadInt32();
			Ref = reader.ReadString();
			Details = reader.ReadString();
		}

		public override bool Equals(object obj)
		{
			var x = obj as PTRouteMasterRecord;
			if (this == x)
				return true;
			if (x == null)
				return false;
			return (
				RouteMasterId == x.RouteMasterId
				&& Ref == x.Ref
				&& (Details ?? "") == (x.Details ?? "")
				);
		}

		public override int GetHashCode()
		{
			return BuildHashCode(RouteMasterId, Ref, (Details ?? ""));
		}
	}
}
