/*
 * Records a click on an email shown on an object's card, together with the card type, the card id
 * and the address. The payload follows the packed When that StatEvent writes. Equality and hashing
 * take in all three fields, so the same address clicked from another card counts as a different
 * event for the logger's deduplication.
 */
using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    /// <summary>
    /// Статистическое событие для регистрации переходов к email компании
    /// </summary>
    public class EmailClickStatEvent: StatEvent
    {
        /// <summary>
        /// Тип карточки, с которой пришел email
        /// </summary>
        public KeyObjectType ObjectType { get; set; }

        /// <summary>
        /// Код карточки
        /// </summary>
        public Int32 ObjectId { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }

        public override StatEventType EventType
        {
            get { return StatEventType.EmailClick; }
        }

        protected override void WriteInternal(BinaryWriter writer)
        {
            writer.Write((SByte) ObjectType);
            writer.Write(ObjectId);
            // BinaryWriter writes the string as a length prefix followed by UTF-8 bytes, and
            // ReadString reads that form back. A null Email makes this call throw
            // ArgumentNullException.
            writer.Write(Email);
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            ObjectType = (KeyObjectType) reader.ReadSByte();
            ObjectId = reader.ReadInt32();
            Email = reader.ReadString();
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return
                HashCodeBuilder.Combine(
                    base.GetHashCode(ignoreWhen),
                    HashCodeBuilder.Build(ObjectType, ObjectId, Email));
        }

        /// <summary>
        /// Compares the address with ordinal string equality, so addresses that differ only in
        /// letter case are separate events.
        /// </summary>
        public override bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as EmailClickStatEvent;
            return
                base.Equals(obj, ignoreWhen) &&
                ObjectType == other.ObjectType &&
                ObjectId == other.ObjectId &&
                Email == other.Email;
        }

    }
}
