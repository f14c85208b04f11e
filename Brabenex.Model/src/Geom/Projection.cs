/*
 * Converts between lon/lat degrees and spherical Mercator metres on a sphere of radius
 * EarthRadius, with Y negated so native Y grows southward. Distance and text output are built on
 * this, and each of those methods first converts native points back to lon/lat.
 */
using System;
using System.Globalization;

namespace Brabenex.Geom
{
    /// <summary>
    /// Native units are spherical-Mercator metres with Y growing southward; lon/lat points carry
    /// the longitude in X and the latitude in Y, in degrees.
    /// </summary>
    public static class Projection
    {
        /// <summary>
        /// WGS84 equatorial radius in metres, used here as the radius of a sphere.
        /// </summary>
        private const double EarthRadius = 6378137.0;

        public static Point LonlatToNative(Point lonlat)
        {
            double lat = lonlat.Y * Math.PI / 180;
            // X is the arc length along the equator. Y is the Mercator northing with its sign
            // flipped, so latitude 45 gives about -5,621,521.
            return new Point(EarthRadius * lonlat.X * Math.PI / 180,
                             -EarthRadius * Math.Log(Math.Tan(Math.PI / 4 + lat / 2)));
        }

        public static Point NativeToLonlat(Point native)
        {
            // Inverse of the formula above; the minus in front of native.Y undoes the flip of the
            // Y axis.
            double lat = 2 * Math.Atan(Math.Exp(-native.Y / EarthRadius)) - Math.PI / 2;
            return new Point(native.X / EarthRadius * 180 / Math.PI, lat * 180 / Math.PI);
        }

        /// <summary>
        /// Great-circle distance in metres on the ground.
        /// </summary>
        public static double DistanceBetweenPoints(Point a, Point b)
        {
            var p1 = NativeToLonlat(a);
            var p2 = NativeToLonlat(b);
            double lat1 = p1.Y * Math.PI / 180;
            double lat2 = p2.Y * Math.PI / 180;
            double dLat = lat2 - lat1;
            double dLon = (p2.X - p1.X) * Math.PI / 180;
            // Haversine formula: h is the squared half-chord between the two points on a unit
            // sphere.
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                       + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Math.Min keeps rounding from pushing the Asin argument above 1, which would give
            // NaN.
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        public static string NativePointToString(Point native)
        {
            var p = NativeToLonlat(native);
            // Longitude comes first, then latitude, to six decimals with a '.' separator.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000}", p.X, p.Y);
        }

        public static string NativeExtentsToString(Extents extents)
        {
            // Prints the min corner, then the max corner. Because native Y grows southward, the
            // YMin corner lies to the north.
            return string.Format("({0}) - ({1})",
                                 NativePointToString(new Point(extents.XMin, extents.YMin)),
                                 NativePointToString(new Point(extents.XMax, extents.YMax)));
        }
    }
}
