/*
 * Records the expansion of a rubric and where it was expanded from, as a stat event. The payload
 * has a variable length: a source object id follows only when the source is a company, and
 * ReadInternal makes the same check to stay aligned.
 */
using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public class RubricExpandedStatEvent : StatEvent
    {
        public override StatEventType EventType
        {
            get { return StatEventType.RubricExpanded; }
        }

        #region Properties

        /// <summary>
        /// Идентификатор рубрики
        /// </summary>
        public int RubricId { get; set; }

        /// <summary>
        /// Тип источника, из которого была раскрыта рубрика
        /// </summary>
        public RubricExpandedSourceType SourceType { get; set; }

        /// <summary>
        /// Идентификатор элемента-источника
        /// </summary>
        public int SourceObjectId { get; set; }

        #endregion
        protected override void WriteInternal(BinaryWriter writer)
        {
            // RubricId is narrowed to two bytes, so only values in -32768..32767 read back
            // unchanged; for example, 40000 would be written and read as -25536.
            writer.Write((Int16) RubricId);
            writer.Write((SByte) SourceType);
            // For any other source type no id is written, so the record is 3 bytes instead of 7.
            if (SourceType == RubricExpandedSourceType.Company)
                writer.Write(SourceObjectId);
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            RubricId = reader.ReadInt16();
            SourceType = (RubricExpandedSourceType) reader.ReadSByte();
            if (SourceType == RubricExpandedSourceType.Company)
            {
                SourceObjectId = reader.ReadInt32();
            }
            else
            {
                // No id is stored for non-company sources, so the field is reset to 0 rather than
                // keeping whatever an earlier value left.
                SourceObjectId = 0;
            }
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return
                HashCodeBuilder.Combine(
                    base.GetHashCode(ignoreWhen),
                    HashCodeBuilder.Build(RubricId, SourceType, SourceObjectId));
        }

        /// <summary>
        /// SourceObjectId is part of equality, so two non-company expansions match only if their
        /// ids match, and after a read that id is always 0.
        /// </summary>
        public override bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as RubricExpandedStatEvent;
            return
                base.Equals(obj, ignoreWhen) &&
                RubricId == other.RubricId &&
                SourceType == other.SourceType &&
                SourceObjectId == other.SourceObjectId;
        }
    }
}
