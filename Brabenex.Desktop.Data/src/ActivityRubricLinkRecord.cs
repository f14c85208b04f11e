/*
 * Serializes a many-to-many link between an activity and a rubric as two 16-bit ids. The nested
 * KeyType wraps the same pair, writes it in the record's byte order, and provides hashing and
 * ordering by activity, then rubric. Because the key and Equals cover exactly the same two fields,
 * equal keys mean equal records.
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
	public sealed class ActivityRubricLinkRecord : DataRecord
	{
		public int ActivityId { get; set; }

		public int RubricId { get; set; }

		#region Overrides of DataRecord 

		/// <summary>
		/// Ids above 65535 are truncated by the ushort cast; Read expects the activity id first,
		/// then the rubric id.
		/// </summary>
		public override void Write(BinaryWriter writer)
		{
			writer.Write((ushort) ActivityId);
			writer.Write((ushort) RubricId);
		}

		public override void Read(BinaryReader reader)
		{
			ActivityId = reader.ReadUInt16();
			RubricId = reader.ReadUInt16();
		}

		public override object Key
		{
			get { return new KeyType(ActivityId, RubricId); }
		}

		public override bool Equals(object obj)
		{
            var x = obj as ActivityRubricLinkRecord;
            if (this == x)
                return true;
            if (x == null)
                return false;
            return (ActivityId == x.ActivityId
                && RubricId == x.RubricId
                );
        }

		public override int GetHashCode()
		{
            return BuildHashCode(ActivityId, RubricId);
		}

        #endregion

        #region Nested type: KeyType

        public class KeyType : IComparable, IBinarySerializable
        {
            private readonly int activityId;
            private readonly int rubricId;

            #region ctors

            /// <summary>
            /// Consumes the same four bytes that this type's Write and the record's Write produce.
            /// </summary>
            public KeyType(BinaryReader reader)
            {
                activityId = reader.ReadUInt16();
                rubricId = reader.ReadUInt16();
            }

            public KeyType(int activityId, int rubricId)
            {
                this.activityId = activityId;
                this.rubricId = rubricId;
            }
            #endregion

            public override int GetHashCode()
            {
                // The rubric id fills the high 16 bits and the activity id the low ones; activity
                // 7 with rubric 2 gives 131079.
                return activityId ^ (rubricId << 16);
            }

            public override bool Equals(object obj)
            {
                if (this == obj) return true;
                var other = obj as KeyType;
                if (other == null) return false;
                return activityId == other.activityId && rubricId == other.rubricId;
            }

            public int CompareTo(object obj)
            {
                var other = obj as KeyType;
                var comparer = Comparer<int>.Default;
                // Null or a non-KeyType argument throws; otherwise the activity id decides, and
                // the rubric id breaks ties.
                if (other == null) throw new Exception("Failed to compare items");
                var result = comparer.Compare(activityId, other.activityId);
                if (result == 0) result = comparer.Compare(rubricId, other.rubricId);
                return result;
            }

            public void Write(BinaryWriter writer)
            {
                writer.Write((ushort)activityId);
                writer.Write((ushort)rubricId);
            }
        }

        #endregion
	}
}
