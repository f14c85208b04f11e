using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    /// <summary>
    /// Records a card expansion together with the list it came from. The payload after When is a
    /// fixed 15 bytes.
    /// </summary>
    public class KeyObjectExpandedStatEvent : StatEvent
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public KeyObjectExpandedStatEvent()
        {
            // Stays Undetermined unless the caller sets a source. Equals and the hash include it,
            // so it must match for deduplication.
            SourceType = KeyObjectExpandedSourceType.Undetermined;
        }

        public override StatEventType EventType
        {
            get { return StatEventType.KeyObjectExpanded; }
        }

        #region Properties
        
        /// <summary>
        /// Тип объекта, раскрытие которого было зафиксировано
        /// </summary>
        public KeyObjectType ObjectType { get; set; }

        /// <summary>
        /// Код объекта
        /// </summary>
        public int ObjectId { get; set; }

        /// <summary>
        /// Источник (представление), из которого был раскрыт объект
        /// </summary>
        public KeyObjectExpandedSourceType SourceType { get; set; }

        /// <summary>
        /// Код объекта, из которого был раскрыт объект (объект-источник)
        /// </summary>
        public int SourceObjectId { get; set; }

        /// <summary>
        /// Приоритет стендинга объекта на момент события
        /// </summary>
        public byte Priority { get; set; }

        /// <summary>
        /// Флаг: был ли у объекта на момент события баннер
        /// </summary>
        public bool HasBanner { get; set; }

        /// <summary>
        /// Кол-во объектов в списке, из которого был раскрыт объект на момент события
        /// </summary>
        public short ItemCount { get; set; }

        /// <summary>
        /// Порядковый номер раскрытого объекта в списке
        /// </summary>
        public short ItemIndex { get; set; }

        #endregion

        protected override void WriteInternal(BinaryWriter writer)
        {
            writer.Write((SByte)ObjectType);
            writer.Write(ObjectId);
            // Both enums are stored as signed bytes and must fit -128..127.
            writer.Write((SByte)SourceType);
            writer.Write(SourceObjectId);
            // Bit 0 holds HasBanner, Priority starts at bit 2, and bit 1 stays 0. Example:
            // HasBanner true, Priority 5 gives 1 | 20 = 21.
            byte packed = (byte)((HasBanner ? 1: 0) | Priority << 2);
            writer.Write(packed);
            writer.Write(ItemCount);
            writer.Write(ItemIndex);
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            ObjectType = (KeyObjectType)reader.ReadSByte();
            ObjectId = reader.ReadInt32();
            SourceType = (KeyObjectExpandedSourceType) reader.ReadSByte();
            SourceObjectId = reader.ReadInt32();
            byte packed = reader.ReadByte();
            HasBanner = (packed & 1) == 1;
            // The six Priority bits that WriteInternal keeps are read back, so values 0..63
            // round-trip.
            Priority = (byte) ((packed >> 2) & 63);
            ItemCount = reader.ReadInt16();
            ItemIndex = reader.ReadInt16();
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return
                HashCodeBuilder.Combine(
                    base.GetHashCode(ignoreWhen),
                    HashCodeBuilder.Build(ObjectType, ObjectId, SourceType, SourceObjectId, Priority, HasBanner,
                        ItemCount, ItemIndex));
        }

        public override bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as KeyObjectExpandedStatEvent;
            // base.Equals, evaluated first, rejects null and other event types.
            return
                base.Equals(obj, ignoreWhen) &&
                ObjectType == other.ObjectType &&
                ObjectId == other.ObjectId &&
                SourceType == other.SourceType &&
                SourceObjectId == other.SourceObjectId &&
                Priority == other.Priority &&
                HasBanner == other.HasBanner &&
                ItemCount == other.ItemCount &&
                ItemIndex == other.ItemIndex;
        }
    }
}
