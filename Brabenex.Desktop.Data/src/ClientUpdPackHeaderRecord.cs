/*
 * Update package header record: names the parent snapshot and update number, with a
 * buildings-changed flag and a timestamp, stored in a fixed binary order.
 */
using System;
using System.IO;
using Brabenex.Data.Packaging;

namespace Brabenex.Desktop.Data
{
    public class ClientUpdPackHeaderRecord : DataRecord
    {
        public int SnapshotId { get; set; }

        public int UpdateNo { get; set; }

        public bool BuildingsChanged { get; set; }

        public DateTime LastUpdated { get; set; }

        #region Overrides of DataRecord
        /// <summary>
        /// Records of this kind are keyed by their snapshot ID.
        /// </summary>
        public override object Key
        {
            get { return SnapshotId; }
        }

        public override void Write(BinaryWriter writer)
        {
            // Write and Read must keep the same field order; both numbers go out as 16-bit
            // unsigned values, so only 0–65535 round-trip, and ToBinary preserves the DateTime
            // Kind.
            writer.Write((ushort)SnapshotId);
            writer.Write((ushort)UpdateNo);
            writer.Write(BuildingsChanged);
            writer.Write(LastUpdated.ToBinary());
        }

        public override void Read(BinaryReader reader)
        {
            SnapshotId = reader.ReadUInt16();
            UpdateNo = reader.ReadUInt16();
            BuildingsChanged = reader.ReadBoolean();
            LastUpdated = DateTime.FromBinary(reader.ReadInt64());
        }
        #endregion
    }
}
