/*
 * Defines a two-integer event whose type is 0, which StatEventType does not define. It writes,
 * reads, compares and hashes its two fields in the same way as the other event classes.
 */
using System.IO;

namespace Brabenex.Desktop.Stat
{
    class SampleStatEvent : StatEvent
    {
        /// <summary>
        /// Zero is not among the values StatEventByTypeFactory handles, so the factory returns null
        /// for this type.
        /// </summary>
        public override StatEventType EventType { get { return 0; } }
        public int SomeData1 { get; set; }
        public int SomeData2 { get; set; }

        /// <summary>
        /// Writes SomeData1 then SomeData2 as Int32 values; ReadInternal must read them back in the
        /// same order.
        /// </summary>
        protected override void WriteInternal(BinaryWriter writer)
        {
            writer.Write(SomeData1);
            writer.Write(SomeData2);
        }

        protected override void ReadInternal(BinaryReader reader)
        {
            SomeData1 = reader.ReadInt32();
            SomeData2 = reader.ReadInt32();
        }

        public override int GetHashCode(bool ignoreWhen)
        {
            return HashCodeBuilder.Combine(
                base.GetHashCode(ignoreWhen),
                HashCodeBuilder.Build(SomeData1, SomeData2));
        }

        /// <summary>
        /// Equal only when the base comparison and both data fields match.
        /// </summary>
        public override bool Equals(object obj, bool ignoreWhen)
        {
            var evObj = obj as SampleStatEvent;
            return base.Equals(obj, ignoreWhen) && SomeData1 == evObj.SomeData1 && SomeData2 == evObj.SomeData2;
        }
    }
}
