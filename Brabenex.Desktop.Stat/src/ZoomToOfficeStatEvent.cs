/*
 * Records a zoom to a company office on the map, storing two integer ids after the base event
 * data. Equality and hashing add both ids to the base comparison.
 */
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public class ZoomToOfficeStatEvent : StatEvent
    {
        public override StatEventType EventType => StatEventType.ZoomToOffice;
        public int CompanyId { get; set; }
        public int CompanyOfficeId { get; set; }

        /// <summary>
        /// Writes CompanyId then CompanyOfficeId as Int32 values, eight bytes in all; ReadInternal
        /// must read them in the same order.
        /// </summary>
        protected override void WriteInternal(BinaryWriter writer)
        {
            writer.Write(CompanyId);
            writer.Write(CompanyOfficeId);
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            CompanyId = reader.ReadInt32();
            CompanyOfficeId = reader.ReadInt32();
        }

        /// <summary>
        /// The ignoreWhen flag passes to the base unchanged, and both ids are combined into the
        /// hash.
        /// </summary>
        public override int GetHashCode(bool ignoreWhen)
        {
            return HashCodeBuilder.Combine(
                base.GetHashCode(ignoreWhen),
                HashCodeBuilder.Build(CompanyId, CompanyOfficeId));
        }

        /// <summary>
        /// Equal only when the base comparison matches and both ids are equal.
        /// </summary>
        public override bool Equals(object obj, bool ignoreWhen)
        {
            var evObj = obj as ZoomToOfficeStatEvent;
            return base.Equals(obj, ignoreWhen) && CompanyId == evObj.CompanyId &&
                   CompanyOfficeId == evObj.CompanyOfficeId;
        }
    }
}
