/*
 * Records a map advertisement impression for a company office, storing two integer ids after the
 * base event data. Equality and hashing add both ids to the base comparison, so two impressions
 * match only when their base fields and both ids are equal.
 */
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public class MapAdImpressionStatEvent : StatEvent
    {
        public override StatEventType EventType => StatEventType.MapAdImpression;
        public int CompanyId { get; set; }
        public int OfficeId { get; set; }

        /// <summary>
        /// Writes CompanyId then OfficeId, each as a four-byte Int32, eight bytes in all.
        /// </summary>
        protected override void WriteInternal(BinaryWriter writer)
        {
            writer.Write(CompanyId);
            writer.Write(OfficeId);
        }

        /// <summary>
        /// Reads the two ids in the same order WriteInternal wrote them; changing either order
        /// breaks reading saved data.
        /// </summary>
        protected override void ReadInternal(BinaryReader reader)
        {
            CompanyId = reader.ReadInt32();
            OfficeId = reader.ReadInt32();
        }

        /// <summary>
        /// The ignoreWhen flag is passed to the base unchanged, and both ids are mixed into the
        /// result.
        /// </summary>
        public override int GetHashCode(bool ignoreWhen)
        {
            return HashCodeBuilder.Combine(
                base.GetHashCode(ignoreWhen),
                HashCodeBuilder.Build(CompanyId, OfficeId));
        }

        public override bool Equals(object obj, bool ignoreWhen)
        {
            var evObj = obj as MapAdImpressionStatEvent;
            return base.Equals(obj, ignoreWhen) && CompanyId == evObj.CompanyId && OfficeId == evObj.OfficeId;
        }
    }
}
