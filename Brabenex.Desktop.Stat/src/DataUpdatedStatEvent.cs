/*
 * Records the snapshot date of data as a stat event whose payload is that single date. The date
 * uses the same 4-byte packing that StatEvent applies to When.
 */
using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public class DataUpdatedStatEvent : StatEvent
    {
        public DateTime DataSnapshotDate { get; set; }

        public override StatEventType EventType
        {
            get { return StatEventType.DataUpdated; }
        }

        protected override void WriteInternal(BinaryWriter writer)
        {
            // Because of that packing, only whole seconds survive, and years are clamped to
            // 2010..2073 before writing.
            writer.Write(DateToInt32(DataSnapshotDate));
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            DataSnapshotDate = DateFromInt32(reader.ReadInt32());
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return
                HashCodeBuilder.Combine(
                    base.GetHashCode(ignoreWhen),
                    HashCodeBuilder.Build(DataSnapshotDate));
        }

        public override bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as DataUpdatedStatEvent;
            return
                base.Equals(obj, ignoreWhen) &&
                DataSnapshotDate == other.DataSnapshotDate;
        }
    }
}
