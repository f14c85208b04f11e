/*
 * Serializes a rubric as a 16-bit id, name, keywords and the 16-bit id of its category, in that
 * order. Equality compares all four serialized fields, while Rubric is left out of both.
 */
using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Data
{
	public sealed class RubricRecord : DataRecord
	{
		public IRubric Rubric { get; set; }

		public int RubricId { get; set; }

		public string Name { get; set; }

		public string Keywords { get; set; }

		public int CategoryId { get; set; }

		#region Overrides of DataRecord

		public override void Write(BinaryWriter writer)
		{
			writer.Write((ushort) RubricId);
			writer.Write(Name);
			writer.Write(Keywords);
			// The category id follows the strings, so Read must consume both strings before it;
			// only values from 0 to 65535 survive.
			writer.Write((ushort) CategoryId);
		}

		public override void Read(BinaryReader reader)
		{
			RubricId = reader.ReadUInt16();
			Name = reader.ReadString();
			Keywords = reader.ReadString();
			CategoryId = reader.ReadUInt16();
		}

		public override object Key
		{
			get { return RubricId; }
		}

		public override bool Equals(object obj)
		{
			var x = obj as RubricRecord;
			if (this == x)
				return true;
			if (x == null)
				return false;
			return (RubricId == x.RubricId
			        && Name == x.Name
			        && Keywords == x.Keywords
			        && CategoryId == x.CategoryId
			        );
		}

		public override int GetHashCode()
		{
			return BuildHashCode(RubricId, Name, Keywords, CategoryId);
		}

		#endregion
	}
}
