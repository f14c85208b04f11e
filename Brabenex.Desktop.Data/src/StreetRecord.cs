/*
 * Serializes a street as a 16-bit id and a name string, keyed by the id; Street is neither written
 * nor compared.
 */
#region

using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;

#endregion

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Улица
	/// </summary>
	public sealed class StreetRecord : DataRecord
	{
		public IStreet Street { get; set; }

		public int StreetId { get; set; }

		public string Name { get; set; }

		#region Overrides

		public override void Write(BinaryWriter writer)
		{
			writer.Write((ushort) StreetId);
			// Name must be non-null, since BinaryWriter rejects a null string; ids above 65535 are
			// truncated by the cast.
			writer.Write(Name);
		}

		public override void Read(BinaryReader reader)
		{
			StreetId = reader.ReadUInt16();
			Name = reader.ReadString();
		}

		public override object Key
		{
			get { return StreetId; }
		}

		public override bool Equals(object obj)
		{
            var x = obj as StreetRecord;
            if (this == x)
                return true;
            if (x == null)
                return false;
            return (StreetId == x.StreetId
                && Name == x.Name
                );
        }

		public override int GetHashCode()
		{
            return BuildHashCode(StreetId, Name);
		}

		#endregion
	}
}
