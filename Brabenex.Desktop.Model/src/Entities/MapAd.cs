/*
 * Holds a map advertisement image with its pixel size, minimum zoom and display mode, with
 * references to a company office and an activity place. ImageFileName always reads null and
 * discards writes. Equality is reference identity.
 */
using System;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class MapAd : IMapAd
    {
        public ICompanyOffice CompanyOffice { get; set; }
        public IActivityPlace ActivityPlace { get; set; }

        public byte[] ImageData { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public double MinZoom { get; set; }
        public MapAdDisplayMode DisplayMode { get; set; }

        #region Interface implementations
        public string ImageFileName { get { return null; } set { } }

        bool IEquatable<IMapAd>.Equals(IMapAd other)
        {
            return this == other;
        }
        #endregion
    }
}
