using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    /// <summary>
    /// Статистическое событие для регистрации показа рекламного объявления в заставке
    /// </summary>
    public class StartupAdImpressionStatEvent: StatEvent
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
            get { return StatEventType.StartupAdImpression; }
        }

        /// <summary>
        /// Same 8-byte layout as StartupAdClickStatEvent. Only the type byte written by the
        /// serializer tells them apart.
        /// </summary>
        protected override void WriteInternal(BinaryWriter writer)
        {
            writer.Write(StartupAdId);
            // No company is stored as 0, and reading maps 0 back to null, so a CompanyId of 0
            // cannot survive a round trip.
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
            var other = obj as StartupAdImpressionStatEvent;
            // Two nulls are equal, but null and 0 are not equal until after a round trip.
            return
                base.Equals(obj, ignoreWhen) &&
                CompanyId == other.CompanyId &&
                StartupAdId == other.StartupAdId;
        }

    }
}
