/*
 * Carries one company office's ids and text fields. It writes them as four 16-bit ids followed by
 * three length-prefixed strings, and Read consumes them in the same order. The record is keyed by
 * CompanyOfficeId, and equality and hashing cover every serialized field.
 */
using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Data
{
    public sealed class CompanyOfficeRecord : DataRecord
    {
        /// <summary>
        /// Office is not written, read or compared, so it does not survive a round trip and does
        /// not affect equality.
        /// </summary>
        public ICompanyOffice Office { get; set; }
        public int CompanyOfficeId { get; set; }
        public int CompanyId { get; set; }
        public int AddressId { get; set; }
        public int CertainBuildingId { get; set; }
        public string Name { get; set; }
        public string ServiceHours { get; set; }
        public string OfficeLocation { get; set; }

        #region Overrides of DataRecord

        public override void Write(BinaryWriter writer)
        {
            // Ids must fit 0 to 65535 to come back unchanged. In an unchecked context, -1 is
            // written as 65535 and is read back as 65535.
            writer.Write((ushort)CompanyOfficeId);
            writer.Write((ushort)CompanyId);
            writer.Write((ushort)AddressId);
            writer.Write((ushort)CertainBuildingId);
            // The three strings must be non-null, since BinaryWriter.Write(string) throws on null.
            // Read therefore never yields null for them.
            writer.Write(Name);
            writer.Write(ServiceHours);
            writer.Write(OfficeLocation);
        }

        public override void Read(BinaryReader reader)
        {
            CompanyOfficeId = reader.ReadUInt16();
            CompanyId = reader.ReadUInt16();
            AddressId = reader.ReadUInt16();
            CertainBuildingId = reader.ReadUInt16();
            Name = reader.ReadString();
            ServiceHours = reader.ReadString();
            OfficeLocation = reader.ReadString();
        }

        public override object Key
        {
            get { return CompanyOfficeId; }
        }

        public override bool Equals(object obj)
        {
            var tobj = obj as CompanyOfficeRecord;
            if (this == tobj) return true;
            if (tobj == null) return false;
            if (CompanyOfficeId != tobj.CompanyOfficeId) return false;
            if (CompanyId != tobj.CompanyId) return false;
            if (AddressId != tobj.AddressId) return false;
            if (CertainBuildingId != tobj.CertainBuildingId) return false;
            if (Name != tobj.Name) return false;
            if (ServiceHours != tobj.ServiceHours) return false;
            if (OfficeLocation != tobj.OfficeLocation) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return BuildHashCode(CompanyOfficeId, CompanyId, AddressId, CertainBuildingId, Name, ServiceHours, OfficeLocation);
        }
        #endregion
    }
}
