/*
 * Records an impression of an article for a keyed object as a stat event that supplies its own
 * type code and binary payload. StatEvent.Write writes the packed When first and then calls
 * WriteInternal, and Read mirrors it, so the field order here is the stored format. Hashing and
 * equality add the three fields to the base check, which the logger calls with When ignored.
 */
using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public class ChmArticleImpressionStatEvent : StatEvent
    {
        public KeyObjectType ObjectType { get; set; }

        public Int32 ObjectId { get; set; }

        public bool IsOnObjectExpanding { get; set; }

        public override StatEventType EventType
        {
            get { return StatEventType.ChmArticleImpression; }
        }

        /// <summary>
        /// The payload is 6 bytes: the object type as one signed byte, the id as four bytes and the
        /// flag as one byte.
        /// </summary>
        protected override void WriteInternal(BinaryWriter writer)
        {
            writer.Write((SByte)ObjectType);
            writer.Write(ObjectId);
            writer.Write(IsOnObjectExpanding);
        }

        /// <summary>
        /// Reads in the same order WriteInternal writes, or every later field is misaligned.
        /// </summary>
        protected override void ReadInternal(BinaryReader reader)
        {
            ObjectType = (KeyObjectType)reader.ReadSByte();
            ObjectId = reader.ReadInt32();
            IsOnObjectExpanding = reader.ReadBoolean();
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return
                HashCodeBuilder.Combine(
                    base.GetHashCode(ignoreWhen),
                    HashCodeBuilder.Build(ObjectType, ObjectId, IsOnObjectExpanding));
        }

        public override bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as ChmArticleImpressionStatEvent;
            return
                base.Equals(obj, ignoreWhen) &&
                ObjectType == other.ObjectType &&
                ObjectId == other.ObjectId &&
                IsOnObjectExpanding == other.IsOnObjectExpanding;
        }
    }
}
