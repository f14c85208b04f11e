/*
 * Serializes a rubric as a 16-bit id followed by its name and keywords as length-prefixed strings;
 * the key is the id, and equality compares all three fields.
 */
#region

using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

#endregion

namespace Brabenex.Desktop.Data
{
	public sealed class ActivityRubricRecord : DataRecord
	{
		public int RubricId { get; set; }

		public string Name { get; set; }

		public string Keywords { get; set; }

		#region Overrides of DataRecord

		/// <summary>
		/// Name and Keywords must be non-null, since BinaryWriter throws on a null string; the id
		/// keeps only its low 16 bits.
		/// </summary>
		public override void Write(BinaryWriter writer)
		{
			writer.Write((ushort) RubricId);
			writer.Write(Name);
			writer.Write(Keywords);
		}

		public override void Read(BinaryReader reader)
		{
			RubricId = reader.ReadUInt16();
			Name = reader.ReadString();
			Keywords = reader.ReadString();
		}

		public override object Key
		{
			get { return RubricId; }
		}

		public override bool Equals(object obj)
		{
            var x = obj as ActivityRubricRecord;
            if (this == x)
                return true;
            if (x == null)
                return false;
            return (RubricId == x.RubricId
                && Name == x.Name
                && Keywords == x.Keywords
                );
        }

		public override int GetHashCode()
		{
            return BuildHashCode(RubricId, Name, Keywords);
		}

		#endregion
	}
}
