using System;
using System.Globalization;

namespace Brabenex.View.Map.Rendering
{
    /// <summary>
    /// A size in screen pixels that follows the zoom, written as "zoom:value" pairs separated by
    /// ',' or ';'. Between two pairs the value runs linearly; before the first and after the last
    /// it stays at their value.
    /// </summary>
    public class ScaledFloat
    {
        private readonly float[] zooms;
        private readonly float[] values;

        public ScaledFloat(string spec)
        {
            var pairs = spec.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            zooms = new float[pairs.Length];
            values = new float[pairs.Length];
            for (int i = 0; i < pairs.Length; i++)
            {
                var pair = pairs[i].Split(':');
                zooms[i] = float.Parse(pair[0], CultureInfo.InvariantCulture);
                values[i] = float.Parse(pair[1], CultureInfo.InvariantCulture);
            }
        }

        public float Value(float resolution)
        {
            return ValueAtZoom(Viewport.ResolutionToZoom(resolution));
        }

        /// <summary>
        /// The pixel value in map units, at resolution pixels per map unit.
        /// </summary>
        public float ValueInWorldUnits(float resolution)
        {
            return Value(resolution) / resolution;
        }

        internal float ValueAtZoom(float zoom)
        {
            if (zoom <= zooms[0])
                return values[0];
            for (int i = 1; i < zooms.Length; i++)
            {
                if (zoom < zooms[i])
                    return values[i - 1] + (values[i] - values[i - 1]) * (zoom - zooms[i - 1]) / (zooms[i] - zooms[i - 1]);
            }
            return values[values.Length - 1];
        }
    }
}
