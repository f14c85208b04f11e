/*
 * Records the arrival of a data pack, identified by a Guid, as a stat event. After the packed
 * When, the payload holds only the Guid's raw bytes.
 */
using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public class NewDataPackStatEvent : StatEvent
    {
        public Guid PackId { get; set; }

        public override StatEventType EventType
        {
            get { return StatEventType.NewDataPack; }
        }

        protected override void WriteInternal(BinaryWriter writer)
        {
            // Guid.ToByteArray always gives 16 bytes, which is why ReadInternal reads a fixed 16
            // with no length prefix.
            writer.Write(PackId.ToByteArray());
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            PackId = new Guid(reader.ReadBytes(16));
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return
                HashCodeBuilder.Combine(
                    base.GetHashCode(ignoreWhen),
                    HashCodeBuilder.Build(PackId));
        }

        public override bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as NewDataPackStatEvent;
            return
                base.Equals(obj, ignoreWhen) &&
                PackId == other.PackId;
        }
    }
}
