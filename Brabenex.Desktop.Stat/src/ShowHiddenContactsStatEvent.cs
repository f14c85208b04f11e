/*
 * Records that hidden contacts were revealed on a card, as a stat event. The payload depends on
 * the card type: an office id follows the type and id only for company cards. Read and write use
 * the same condition, so the byte count stays in step. The logger deduplicates on type, id and
 * office id.
 */
using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    /// <summary>
    /// Статистическое событие для регистрации показа скрытых телефонов и email компании
    /// </summary>
    public class ShowHiddenContactsStatEvent: StatEvent
    {
        /// <summary>
        /// Тип карточки
        /// </summary>
        public KeyObjectType ObjectType { get; set; }

        /// <summary>
        /// Код карточки
        /// </summary>
        public Int32 ObjectId { get; set; }

        /// <summary>
        /// Код офиса (для типа карточки "Компания")
        /// </summary>
        public Int32 CompanyOfficeId { get; set; }

        public override StatEventType EventType
        {
            get { return StatEventType.ShowHiddenContacts; }
        }

        protected override void WriteInternal(BinaryWriter writer)
        {
            writer.Write((SByte) ObjectType);
            writer.Write(ObjectId);
            // For company cards the payload is 9 bytes (type, id, office id), and 5 bytes for
            // every other card type.
            if (ObjectType == KeyObjectType.Company)
            {
                writer.Write(CompanyOfficeId);
            }
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            ObjectType = (KeyObjectType)reader.ReadSByte();
            ObjectId = reader.ReadInt32();
            if (ObjectType == KeyObjectType.Company)
            {
                CompanyOfficeId = reader.ReadInt32();
            }
            else
            {
                // Nothing was stored for this card type, so the office id is set to 0 to match
                // what an unstored value means here.
                CompanyOfficeId = 0;
            }
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return
                HashCodeBuilder.Combine(
                    base.GetHashCode(ignoreWhen),
                    HashCodeBuilder.Build(ObjectType, ObjectId, CompanyOfficeId));
        }

        /// <summary>
        /// Compares CompanyOfficeId even for non-company cards, so callers should leave it at 0
        /// there; otherwise an event and its re-read copy would differ.
        /// </summary>
        public override bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as ShowHiddenContactsStatEvent;
            return
                base.Equals(obj, ignoreWhen) &&
                ObjectType == other.ObjectType &&
                ObjectId == other.ObjectId &&
                CompanyOfficeId == other.CompanyOfficeId;
        }

    }
}
