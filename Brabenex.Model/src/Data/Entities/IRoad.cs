/*
 * Road map object with its own id, street link, RoadType and a LineString geometry.
 */
using Brabenex.Geom;

namespace Brabenex.Model.Data.Entities
{
	public interface IRoad : IMapObject
	{
		int RoadId { get;  }
		IStreet Street { get; set;  }

		RoadType RoadType { get; set; }
		/// <summary>
		/// The new modifier hides IMapObject.Geom; code holding the object as IMapObject gets the
		/// Geometry-typed member instead.
		/// </summary>
		new LineString Geom { get;  }
	}

	public enum RoadType
	{
		Default = 0,
		Primary = 10,
		Secondary = 20,
		Tertiary = 30,
		Residential = 40,
		LivingStreet = 50,
		Service = 60,
		Track = 70,
		Pedestrian = 80,
		FourLane = 90,
		TwoLane = 100,
		OneLaneTwoLine = 110,
		OneLaneOneLine = 120,
		Unknown = 130,
		TramTrack = 140,
		BusRoute = 150,
		PedestrianWay = 160,
		Cycleway = 170,
		MotorWay = 180,
		Unclassified = 190,
		Footway = 200
	}
}
