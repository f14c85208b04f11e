/*
 * Serializes where an activity takes place: three 16-bit ids, an optional point guarded by a
 * presence flag, and a description string. Equality covers every serialized field, while the key
 * is the place id alone and Place is neither written nor compared.
 */
#region

using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;

#endregion

namespace Brabenex.Desktop.Data
{
	public sealed class ActivityPlaceRecord : DataRecord
	{
		private Point point;
		private string pointDescription;

		public IActivityPlace Place { get; set; }

		public int ActivityPlaceId { get; set; }

		public int ActivityId { get; set; }

		public int BuildingId { get; set; }

		public Point Point
		{
			get { return point; }
			set
			{
				if (value == null)
				{
					point = null;
				}
				else
				{
					// Stores a separate instance with coordinates rounded to single precision
					// rather than keeping the caller's instance.
					point = new Point((float) value.X, (float) value.Y);
				}
			}
		}

		public string PointDescription
		{
			get { return pointDescription; }
			// Null is stored as an empty string, so Write and Equals never see null here.
			set { pointDescription = value ?? ""; }
		}

		#region Overrides of DataRecord 

		public override void Write(BinaryWriter writer)
		{
			writer.Write((ushort) ActivityPlaceId);
			writer.Write((ushort) ActivityId);
			writer.Write((ushort) BuildingId);

			// The flag tells Read whether point data follows; without it, a missing point could
			// not be told apart from the next field.
			writer.Write(Point != null);
			if (Point != null) WritePoint(writer, Point);

			writer.Write(PointDescription ?? "");
		}

		public override void Read(BinaryReader reader)
		{
			ActivityPlaceId = reader.ReadUInt16();
			ActivityId = reader.ReadUInt16();
			BuildingId = reader.ReadUInt16();

			bool hasPoint = reader.ReadBoolean();
			Point = hasPoint ? ReadPoint(reader) : null;
			PointDescription = reader.ReadString();
		}

		public override object Key
		{
			get { return ActivityPlaceId; }
		}

		public override bool Equals(object obj)
		{
            var x = obj as ActivityPlaceRecord;
            if (this == x)
                return true;
            if (x == null)
                return false;
            return (ActivityPlaceId == x.ActivityPlaceId
                && ActivityId == x.ActivityId
				&& BuildingId == x.BuildingId
                && Equals(Point, x.Point)
                && PointDescription == x.PointDescription
                );
        }

		public override int GetHashCode()
		{
            return BuildHashCode(ActivityId, ActivityPlaceId, BuildingId, PointDescription, Point);
		}

        #endregion
	}
}
