/*
 * Serializes a link between an activity and a company, with the company's role, as a fixed
 * five-byte record: two 16-bit ids and one role byte. The nested KeyType identifies a link by the
 * id pair alone. It reads and writes that pair in the same order as the record's first four bytes,
 * and orders pairs by activity, then company.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

#endregion

namespace Brabenex.Desktop.Data
{
	public sealed class ActivityCompanyRecord : DataRecord
	{
		public int ActivityId { get; set; }

        public int CompanyId { get; set; }

		public ActivityCompanyRole CompanyRole { get; set; }

        #region Overrides of DataRecord 

        /// <summary>
        /// Each id is cast to ushort, so only values from 0 to 65535 survive a round trip; 70000
        /// would come back as 4464. Read must keep this exact field order.
        /// </summary>
        public override void Write(BinaryWriter writer)
		{
		    writer.Write((ushort)ActivityId);
		    writer.Write((ushort)CompanyId);
			writer.Write((byte) CompanyRole);
		}

		public override void Read(BinaryReader reader)
		{
		    ActivityId = reader.ReadUInt16();
		    CompanyId = reader.ReadUInt16();
			CompanyRole = (ActivityCompanyRole) reader.ReadByte();
		}

		/// <summary>
		/// The key leaves out CompanyRole, so two records with the same key can still be unequal
		/// under Equals when their roles differ.
		/// </summary>
		public override object Key
        {
            get { return new KeyType(ActivityId, CompanyId); }
        }

		public override bool Equals(object obj)
		{
			var x = obj as ActivityCompanyRecord;
            if (this == x)
                return true;
            if (x == null)
                return false;
            return (ActivityId == x.ActivityId
                && CompanyId == x.CompanyId
				&& CompanyRole == x.CompanyRole
                );
        }

		public override int GetHashCode()
		{
            return BuildHashCode(ActivityId, CompanyId, CompanyRole);
		}

        #endregion

        public class KeyType : IComparable, IBinarySerializable
        {
            private readonly int activityId;
            private readonly int companyId;

            #region ctors

            public KeyType(BinaryReader reader)
            {
                activityId = reader.ReadUInt16();
                companyId = reader.ReadUInt16();
            }

            public KeyType(int activityId, int companyId)
            {
                this.activityId = activityId;
                this.companyId = companyId;
            }
            #endregion

            public override int GetHashCode()
            {
                // For ids in the 16-bit range the two halves never overlap, so distinct pairs get
                // distinct hashes; activity 5 with company 3 gives 196613.
                return activityId ^ (companyId << 16);
            }

            public override bool Equals(object obj)
            {
                if (this == obj) return true;
                var other = obj as KeyType;
                if (other == null) return false;
                return activityId == other.activityId && companyId == other.companyId;
            }

            /// <summary>
            /// Orders by activity id, then company id, so (2, 9) sorts before (3, 1). Null or any
            /// object that is not a KeyType throws.
            /// </summary>
            public int CompareTo(object obj)
            {
                var other = obj as KeyType;
                var comparer = Comparer<int>.Default;
                if (other == null) throw new Exception("Failed to compare items");
                var result = comparer.Compare(activityId, other.activityId);
                if (result == 0) result = comparer.Compare(companyId, other.companyId);
                return result;
            }

            public void Write(BinaryWriter writer)
            {
                writer.Write((ushort)activityId);
                writer.Write((ushort)companyId);
            }
        }
	}
}
