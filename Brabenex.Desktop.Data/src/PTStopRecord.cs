/*
 * Serializes a public-transport stop as a 32-bit id, a name and a location point, with no presence
 * flag before the point, so Read always expects point data. Location is stored as a separate
 * instance rounded to single precision, and Stop is neither written nor compared.
 */
#region

using System.IO;
using Brabenex.Data.Packaging;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;

#endregion

namespace Brabenex.Desktop.Data
{
	/// <summary>
	/// Остановочный пункт общественного транспорта
	/// </summary>
	public class PTStopRecord : DataRecord
	{
		private Point location;

		public IPTStop Stop { get; set; }

		public int StopId { get; set; }

		public string Name { get; set; }

		public Point Location
		{
			get { return location; }
			set
			{
				if (value == null)
				{
					location = null;
				}
				else
				{
					location = new Point
						(
						(float) value.X,
						(float) value.Y
						);
				}
			}
		}

		public override object Key
		{
			get { return StopId; }
		}

		#region Overrides

		public override void Write(BinaryWriter writer)
		{
			writer.Write(StopId);
			writer.Write(Name);
			WritePoint(writer, Location);
		}

		public override void Read(BinaryReader reader)
		{
			StopId = reader.ReadInt32();
			Name = reader.ReadString();
			Location = ReadPoint(reader);
		}

		public override bool Equals(object obj)
		{
			var other = obj as PTStopRecord;
			// True for the same instance, or when id, name and location all match; any mismatch or
			// a null argument gives false.
			return this == other ||
				   !(other == null ||
					 StopId != other.StopId ||
					 Name != other.Name ||
					 !Equals(Location, other.Location)
						);
		}

		public override int GetHashCode()
		{
			return BuildHashCode(StopId, Name, Location);
		}

		#endregion
	}
}
