/*
 * Stores a contact entry and the one object it belongs to: a company, an office or an activity. In
 * memory the owner is spread over three id properties. On the wire it is one owner-kind byte plus
 * one 16-bit id, so Write must pick a single owner from the three ids, and Read sets only the
 * property for the kind it finds. Equality and hashing cover all three ids.
 */
using System;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    public sealed class ContactRecord : DataRecord
    {
        public int ContactId { get; set; }
        public int ContactType { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }

        public int CompanyId { get; set; }
        public int OfficeId { get; set; }
        public int ActivityId { get; set; }

        #region Overrides of DataRecord

        /// <summary>
        /// Byte codes written to identify the owner kind; they are part of the binary format.
        /// </summary>
        private enum ContactAppliedToType
        {
            Company = 1,
            Office = 2,
            Activity = 3,
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write((UInt16)ContactId);
            writer.Write((byte)ContactType);
            writer.Write(Value);
            writer.Write(Description);

            // contact type/id
            ContactAppliedToType appliedToType;
            int appliedToId;
            // The branches are tried in order, and each requires the other two ids to be zero.
            // With all three ids zero, the first branch matches and the contact is written as
            // owned by company 0. With CompanyId 5 and OfficeId 3, no branch matches and Write
            // throws.
            if (CompanyId >= 0 && OfficeId == 0 && ActivityId == 0)
            {
                appliedToType = ContactAppliedToType.Company;
                appliedToId = CompanyId;
            }
            else if (CompanyId == 0 && OfficeId >= 0 && ActivityId == 0)
            {
                appliedToType = ContactAppliedToType.Office;
                appliedToId = OfficeId;
            }
            else if (CompanyId == 0 && OfficeId == 0 && ActivityId >= 0)
            {
                appliedToType = ContactAppliedToType.Activity;
                appliedToId = ActivityId;
            }
            else
            {
                throw new Exception("Contact is applied to few objects");
            }

            writer.Write((byte)appliedToType);
            writer.Write((UInt16)appliedToId);
        }

        public override void Read(BinaryReader reader)
        {
            ContactId = reader.ReadUInt16();
            ContactType = reader.ReadByte();
            Value = reader.ReadString();
            Description = reader.ReadString();

            // A byte outside 1 to 3 still casts to the enum and is caught by the final else.
            var appliedToType = (ContactAppliedToType)reader.ReadByte();
            var appliedToId = reader.ReadUInt16();
            // Only the matching id is assigned. The other two keep their current values, which are
            // 0 on a freshly created record.
            if (appliedToType == ContactAppliedToType.Company)
            {
                CompanyId = appliedToId;
            }
            else if (appliedToType == ContactAppliedToType.Office)
            {
                OfficeId = appliedToId;
            }
            else if (appliedToType == ContactAppliedToType.Activity)
            {
                ActivityId = appliedToId;
            }
            else
            {
                throw new Exception("Contact is applied to unknown object type");
            }
        }

        public override object Key
        {
            get { return ContactId; }
        }

        public override bool Equals(object obj)
        {
            var tobj = obj as ContactRecord;
            if (this == tobj) return true;
            if (tobj == null) return false;
            if (ContactId != tobj.ContactId) return false;
            if (ContactType != tobj.ContactType) return false;
            if (Value != tobj.Value) return false;
            if (Description != tobj.Description) return false;
            if (CompanyId != tobj.CompanyId) return false;
            if (ActivityId != tobj.ActivityId) return false;
            if (OfficeId != tobj.OfficeId) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return BuildHashCode(ContactId, ContactType, Value, Description, CompanyId, ActivityId, OfficeId);
        }

        #endregion
    }
}
