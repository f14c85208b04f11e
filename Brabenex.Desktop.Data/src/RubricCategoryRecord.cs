/*
 * Serializes a rubric category as a 16-bit id plus name and keywords strings; RubricRecord refers
 * to it through its own CategoryId. Category is neither written nor compared.
 */
using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Data
{
	public sealed class RubricCategoryRecord : DataRecord
	{
		public IRubricCategory Category { get; set; }

		public int CategoryId { get; set; }

		public string Name { get; set; }

		public string Keywords { get; set; }

		#region Overrides of DataRecord

		/// <summary>
		/// Name and Keywords must be non-null for BinaryWriter, and ids above 65535 lose their high
		/// bits.
		/// </summary>
		public override void Write(BinaryWriter writer)
		{
			writer.Write((ushort) CategoryId);
			writer.Write(Name);
			writer.Write(Keywords);
		}

		public override void Read(BinaryReader reader)
		{
			CategoryId = reader.ReadUInt16();
			Name = reader.ReadString();
			Keywords = reader.ReadString();
		}

		public override object Key
		{
			get { return CategoryId; }
		}

		public override bool Equals(object obj)
		{
			var x = obj as RubricCategoryRecord;
			if (this == x)
				return true;
			if (x == null)
				return false;
			return (CategoryId == x.CategoryId
			        && Name == x.Name
			        && Keywords == x.Keywords
			        );
		}

		public override int GetHashCode()
		{
			return BuildHashCode(CategoryId, Name, Keywords);
		}

		#endregion
	}
}
