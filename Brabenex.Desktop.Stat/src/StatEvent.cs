/*
 * Defines the base stat event: a timestamp, a source app, and a binary layout in which a packed
 * 4-byte When comes before each subclass's payload. Subclasses supply the type code and the
 * payload methods. Equality and hashing exist in two forms: the standard overrides include When,
 * while the ignoreWhen overloads let the logger treat repeats of the same event as equal.
 */
using System;
using System.IO;

namespace Brabenex.Desktop.Stat
{
    public abstract class StatEvent
    {
        private const int ZeroYear = 2010;
        private const int MaxSupportedYear = 2073;
#region Event Type
        public abstract StatEventType EventType { get; }
#endregion

#region Serialization
        protected abstract void WriteInternal(BinaryWriter writer);
        protected abstract void ReadInternal(BinaryReader reader);
#endregion

#region Public Properties
        public DateTime When { get; set; }
        public StatEventSourceApp SourceApp { get; set; }
#endregion

        public StatEvent()
        {
            var now = DateTime.Now;
            // Drops sub-second precision because the packed format stores whole seconds, so an
            // event that is written and read back keeps the same When.
            When = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            SourceApp = StatEventSourceApp.Unknown;
        }

        internal static int DateToInt32(DateTime date)
        {
            int minute = date.Minute;
            int hour = date.Hour;
            int month = date.Month;
            int year = date.Year;
            int day = date.Day;
            int second = date.Second;
            if (year < ZeroYear) year = ZeroYear;
            if (year > MaxSupportedYear) year = MaxSupportedYear;
            // Bit layout: year offset in bits 0-5, month 6-9, day 10-14, hour 15-19, minute 20-25,
            // second 26-31. For example, a year of ZeroYear + 2 stores 2 in the low bits. Seconds
            // of 32 or more set the top bit and make the int negative.
            return (year - ZeroYear) |
                    month << 6 |
                    day << 10 |
                    hour << 15 |
                    minute << 20 |
                    second << 26;
        }

        internal static DateTime DateFromInt32(int val)
        {
            // The & masks undo the sign extension of >> on negative values, so the seconds still
            // decode correctly. An all-zero value gives month 0, which the DateTime constructor
            // rejects.
            int year = (val & 63) + ZeroYear;
            int month = (val >> 6) & 15;
            int day = (val >> 10) & 31;
            int hour = (val >> 15) & 31;
            int minute = (val >> 20) & 63;
            int second = (val >> 26) & 63;
            return new DateTime(year, month, day, hour, minute, second);
        }

        internal void Write(BinaryWriter writer)
        {
            writer.Write(DateToInt32(When));
            WriteInternal(writer);
        }

        internal void Read(BinaryReader reader)
        {
            When = DateFromInt32(reader.ReadInt32());
            ReadInternal(reader);
        }

        public virtual int GetHashCode(bool ignoreWhen)
        {
            int h = HashCodeBuilder.Build(GetType(), EventType);
            // Mixes When in only when it is not ignored, so events that differ only in time share
            // a hash under ignoreWhen.
            if (!ignoreWhen) h ^= HashCodeBuilder.Combine(h, When.GetHashCode());
            return h;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(false);
        }

        public virtual bool Equals(object obj, bool ignoreWhen)
        {
            var other = obj as StatEvent;
            if (ReferenceEquals(this, other)) return true;
            if (other == null) return false;
            // Ignoring When leaves only the event type to compare here; subclasses add their own
            // fields.
            return EventType == other.EventType && (ignoreWhen || When == other.When);
        }

        public sealed override bool Equals(object obj)
        {
            return Equals(obj, false);
        }
    }
}
