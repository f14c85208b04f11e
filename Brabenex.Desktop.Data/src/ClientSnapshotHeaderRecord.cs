/*
 * Stores a snapshot's id, update number and last-update time, keyed by snapshot id, as two 16-bit
 * numbers followed by one 64-bit time value.
 */
using System;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    public class ClientSnapshotHeaderRecord : DataRecord
    {
        public int SnapshotId { get; set; }
        public int UpdateNo { get; set; }
        public DateTime LastUpdated { get; set; }

        #region Overrides of DataRecord

        public override object Key
        {
            get { return SnapshotId; }
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write((UInt16)SnapshotId);
            writer.Write((UInt16)UpdateNo);
            // ToBinary packs the ticks and the DateTimeKind into one Int64, which FromBinary in
            // Read turns back into a DateTime.
            writer.Write(LastUpdated.ToBinary());
        }

        public override void Read(BinaryReader reader)
        {
            SnapshotId = reader.ReadUInt16();
            UpdateNo = reader.ReadUInt16();
            LastUpdated = DateTime.FromBinary(reader.ReadInt64());
        }

        #endregion
    }
}
