/*
 * Stores an activity calendar item as a binary record and compares such records field by field.
 * Read takes fields in exactly the order Write puts them, so any change to one must be made to the
 * other.
 */
#region

using System;
using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Model.Data.Entities;

#endregion

namespace Brabenex.Desktop.Data
{
	public sealed class ActivityCalendarItemRecord : DataRecord
	{
		public int ActivityCalendarItemId { get; set; }

		public int ActivityId { get; set; }

		public ActivityCalendarItemType Type { get; set; }

		public DateTime? DateFrom { get; set; }

		public DateTime? DateTo { get; set; }

		public int SortIndex { get; set; }

		#region Overrides of DataRecord 

		public override void Write(BinaryWriter writer)
		{
			// The ids and SortIndex are narrowed to ushort, so only 0 to 65535 comes back
			// unchanged; in an unchecked context 70000 keeps its low 16 bits and reads back as
			// 4464.
			writer.Write((ushort) ActivityCalendarItemId);
			writer.Write((ushort) ActivityId);
			writer.Write((ushort) SortIndex);
			writer.Write((byte) Type);
			WriteDateWithDayPrecision(writer, DateFrom);
		    // DateTo is stored only for range items (all but SingleDate). Read must look at the same type
		    // after reading it, or the stream gets out of step.
		    if (Type != ActivityCalendarItemType.SingleDate)
		        WriteDateWithDayPrecision(writer, DateTo);
		}

		public override void Read(BinaryReader reader)
		{
			ActivityCalendarItemId = reader.ReadUInt16();
			ActivityId = reader.ReadUInt16();
			SortIndex = reader.ReadUInt16();
			Type = (ActivityCalendarItemType) reader.ReadByte();
			DateFrom = ReadDateWithDayPrecision(reader);
		    // For a SingleDate item DateTo is not assigned, so a reused record keeps whatever
		    // DateTo it held before.
		    if (Type != ActivityCalendarItemType.SingleDate)
		        DateTo = ReadDateWithDayPrecision(reader);
		}

		/// <summary>
		/// The key is the item id alone, while Equals compares every field.
		/// </summary>
		public override object Key
		{
			get { return ActivityCalendarItemId; }
		}

		public override bool Equals(object obj)
		{
            var x = obj as ActivityCalendarItemRecord;
            if (this == x)
                return true;
            if (x == null)
                return false;
            return (ActivityCalendarItemId == x.ActivityCalendarItemId
                && ActivityId == x.ActivityId
				&& Type == x.Type
                && DateFrom == x.DateFrom
                && DateTo == x.DateTo
                && SortIndex == x.SortIndex
				);
        }

		public override int GetHashCode()
		{
            // The hash uses the same fields as Equals, so equal records hash alike.
            return BuildHashCode(ActivityCalendarItemId, ActivityId, Type, DateFrom, DateTo, SortIndex);
		}

		#endregion
	}
}
