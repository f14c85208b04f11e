using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    /// <summary>
    /// Статистическое событие для регистрации перехода к рекламодателю в заставке
    /// </summary>
    public class StartupAdClickStatEvent: StatEvent
    {
        /// <summary>
        /// Код рекламного объявления в заставке
        /// </summary>
        public Int32 StartupAdId { get; set; }

        /// <summary>
        /// Код компании, которую рекламирует объявление (или null, если под рекламой отсутствует компания)
        /// </summary>
        public Int32? CompanyId { get; set; }

        public override StatEventType EventType
        {
            get { return StatEventType.StartupAdClick; }
        }

        /// <summary>
        /// Fixed 8-byte payload after When: the ad id, then the company id.
        /// </summary>
        protected override void WriteInternal(BinaryWriter writer)
        {
            writer.Write(StartupAdId);
            // Null is written as 0, and ReadInternal turns 0 back into null, so a CompanyId of 0
            // and no company cannot be told apart.
            writer.Write(CompanyId ?? 0);
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            StartupAdId = reader.ReadInt32();
            CompanyId = reader.ReadInt32();
            if (CompanyId == 0) CompanyId = null;
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return
                HashCodeBuilder.Combine(
                    base.GetHashCode(ignoreWhen),
                    HashCodeBuilder.Build(CompanyId, StartupAdId));
        }

        public override bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as StartupAdClickStatEvent;
            // Two nulls compare equal here, which matches the 0-to-null mapping on read.
            return
                base.Equals(obj, ignoreWhen) &&
                CompanyId == other.CompanyId &&
                StartupAdId == other.StartupAdId;
        }

    }
}
