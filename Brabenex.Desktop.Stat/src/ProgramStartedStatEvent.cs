/*
 * Records a program start, with a flag for a restart, as a stat event. Its payload after the
 * packed When is one boolean byte.
 */
using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public class ProgramStartedStatEvent : StatEvent
    {
        public bool IsRestarted { get; set; }

        public override StatEventType EventType
        {
            get { return StatEventType.ProgramStarted; }
        }

        protected override void WriteInternal(BinaryWriter writer)
        {
            // BinaryWriter stores a bool as a single byte, 1 for true and 0 for false.
            writer.Write(IsRestarted);
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            IsRestarted = reader.ReadBoolean();
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return
                HashCodeBuilder.Combine(
                    base.GetHashCode(ignoreWhen),
                    HashCodeBuilder.Build(IsRestarted));
        }

        public override bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as ProgramStartedStatEvent;
            return
                base.Equals(obj, ignoreWhen) &&
                IsRestarted == other.IsRestarted;
        }
    }
}
