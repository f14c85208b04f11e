/*
 * Links a company to a rubric with an ordering index, and gives the link a composite key made of
 * company id and rubric id. The nested KeyType equates, hashes and sorts by those two ids. It can
 * also write itself, or be read from a stream, in the same 16-bit-pair layout the record uses, so
 * a key can be stored without the rest of the record. The record itself writes the two ids and a
 * signed-byte Index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    public sealed class CompanyRubricRecord : DataRecord
    {
        public int CompanyId { get; set; }
        public int RubricId { get; set; }
        public int Index { get; set; }

        #region Overrides of DataRecord

        public class KeyType : IComparable, IBinarySerializable
        {
            private readonly int companyId;
            private readonly int rubricId;

            /// <summary>
            /// Reads the company id and then the rubric id, the same order KeyType.Write uses, so a
            /// written key can be read back by this constructor.
            /// </summary>
            public KeyType(BinaryReader reader)
            {
                companyId = reader.ReadUInt16();
                rubricId = reader.ReadUInt16();
            }

            public KeyType(int companyId, int rubricId)
            {
                this.companyId = companyId;
                this.rubricId = rubricId;
            }

            public override int GetHashCode()
            {
                // Places rubricId in the upper bits and xors it with companyId. For example,
                // companyId 3 and rubricId 2 give 3 ^ 131072 = 131075.
                return companyId ^ (rubricId << 16);
            }

            public override bool Equals(object obj)
            {
                if (this == obj)
                {
                    return true;
                }
                var other = obj as KeyType;
                if (other == null)
                {
                    return false;
                }
                return companyId == other.companyId && rubricId == other.rubricId;
            }

            /// <summary>
            /// Orders by company id, then by rubric id. Anything other than a KeyType, null
            /// included, throws.
            /// </summary>
            public int CompareTo(object obj)
            {
                var val = obj as KeyType;
                Comparer<int> intcomp = Comparer<int>.Default;
                if (val == null)
                {
                    throw new Exception("Failed to compare items");
                }
                var res = intcomp.Compare(companyId, val.companyId);
                if (res == 0)
                {
                    res = intcomp.Compare(rubricId, val.rubricId);
                }
                return res;
            }

            public void Write(BinaryWriter writer)
            {
                writer.Write((UInt16)companyId);
                writer.Write((UInt16)rubricId);
            }
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write((UInt16)CompanyId);
            writer.Write((UInt16)RubricId);
            // Index is stored as a signed byte, so only values from -128 to 127 keep their value
            // after a round trip.
            writer.Write((sbyte)Index);
        }

        public override void Read(BinaryReader reader)
        {
            CompanyId = reader.ReadUInt16();
            RubricId = reader.ReadUInt16();
            Index = reader.ReadSByte();
        }

        public override object Key
        {
            get
            {
                // A new KeyType is created on every access, so matching keys relies on
                // KeyType.Equals and GetHashCode, not on reference identity.
                return new KeyType(CompanyId, RubricId);
            }
        }

        public override bool Equals(object obj)
        {
            var tobj = obj as CompanyRubricRecord;
            if (this == tobj) return true;
            if (tobj == null) return false;
            if (CompanyId != tobj.CompanyId) return false;
            if (RubricId != tobj.RubricId) return false;
            if (Index != tobj.Index) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return BuildHashCode(CompanyId, RubricId, Index);
        }

        #endregion
    }
}
