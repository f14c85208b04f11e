/*
 * Describes the deletion of one record by its kind and key, without the record's other fields.
 * Keys are either plain ints, written as 16-bit values, or composite key objects that write
 * themselves. Read picks a composite key class from the kind byte for three kinds and treats every
 * other kind as an int key. The nested KeyType pairs kind with key so deletions can be compared,
 * hashed and sorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    public class DeleteItemRecord : DataRecord
    {
        public DataItemType ItemType;
        public object ItemKey;

        public Type GetRecordType()
        {
            return DataItemTypeHelper.GetRecordType(ItemType);
        }

        public class KeyType : IComparable
        {
            private readonly DataItemType itemType;
            private readonly object itemKey;

            public KeyType(DataItemType itemType, object itemKey)
            {
                this.itemType = itemType;
                this.itemKey = itemKey;
            }

            public override int GetHashCode()
            {
                return HashCodeBuilder.Build(GetType(), itemType, itemKey);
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
                // Boxed ints compare by value, and composite keys compare through their own
                // Equals.
                return itemType == other.itemType && itemKey.Equals(other.itemKey);
            }

            public int CompareTo(object obj)
            {
                var val = obj as KeyType;
                Comparer<int> intcomp = Comparer<int>.Default;
                if (val == null)
                {
                    throw new Exception("Failed to compare items");
                }
                // Orders by kind number first, then by key through Comparer.Default, which relies
                // on the keys' IComparable. CompanyRubricRecord.KeyType throws when handed a key
                // of another class.
                var res = intcomp.Compare((int)itemType, (int)val.itemType);
                if (res == 0)
                {
                    res = Comparer.Default.Compare(itemKey, val.itemKey);
                }
                return res;
            }
        }

        public override object Key
        {
            get { return new KeyType(ItemType, ItemKey); }
        }

        #region Overrides of DataRecord

        public override void Write(BinaryWriter writer)
        {
            writer.Write((byte)ItemType);
            if (ItemKey == null)
                throw new InvalidOperationException("ItemKey is not set");
            // Only a boxed int takes this branch, and in an unchecked context an int above 65535
            // is truncated by the cast.
            if (ItemKey is int)
            {
                writer.Write((UInt16)(int)ItemKey);
            }
            else if (ItemKey is IBinarySerializable)
            {
                ((IBinarySerializable)ItemKey).Write(writer);
            }
            else
            {
                throw new Exception("Don't know how to write " + ItemKey.GetType().Name);
            }
        }

        public override void Read(BinaryReader reader)
        {
            ItemType = (DataItemType) reader.ReadByte();
            // Three kinds read their composite key class. For the rest, the kind byte must match
            // what Write's key produced, or the key bytes are misread.
            switch (ItemType)
                {
                case DataItemType.ActivityCompany:
                    ItemKey = new ActivityCompanyRecord.KeyType(reader);
                    break;
                case DataItemType.ActivityRubricLink:
                    ItemKey = new ActivityRubricLinkRecord.KeyType(reader);
                    break;
                case DataItemType.CompanyRubric:
                    ItemKey = new CompanyRubricRecord.KeyType(reader);
                    break;
                default:
                    // Boxed back as int so that keys read here pass Write's is-int check and
                    // compare equal to int keys made in memory.
                    ItemKey = (int)reader.ReadUInt16();
                    break;
            }
        }

        #endregion
    }
}
