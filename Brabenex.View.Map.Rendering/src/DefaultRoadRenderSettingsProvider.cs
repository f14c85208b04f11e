using System.Drawing;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View.Map.Rendering
{
    /// <summary>
    /// Answers every road from the road defaults of MapRendererSettings, by its road type alone;
    /// widths are in screen pixels. A type with no width of its own gets DefaultRoadWidth.
    /// </summary>
    public class DefaultRoadRenderSettingsProvider : IRoadRenderSettingsProvider
    {
        // Made on first use: MapRendererSettings makes one of these in turn.
        private MapRendererSettings settings;

        private MapRendererSettings Settings
        {
            get { return settings ?? (settings = MapRendererSettings.Default); }
        }

        public Color GetRoadColor(IRoad road, float zoom)
        {
            return ((SolidBrush)Settings.RoadBrush).Color;
        }

        public Color GetBorderColor(IRoad road, float zoom)
        {
            return ((SolidBrush)Settings.RoadBorderBrush).Color;
        }

        public bool ShouldDrawRoad(IRoad road, float zoom)
        {
            return zoom >= Settings.RoadMinZoom;
        }

        public bool ShouldDrawRoadBorder(IRoad road, float zoom)
        {
            return ShouldDrawRoad(road, zoom);
        }

        public float GetRoadWidth(IRoad road, float zoom)
        {
            return Settings.GetRoadWidth(road.RoadType).ValueAtZoom(zoom);
        }

        public float GetRoadBorderWidthPercent(IRoad road, float zoom)
        {
            return Settings.RoadBorderWidthPercent.ValueAtZoom(zoom);
        }

        public bool ShouldDrawStreetLabel(IRoad road, float zoom)
        {
            return road.Street != null && zoom >= Settings.StreetLabelMinZoom;
        }

        public float StreetLabelFontSize(IRoad road, float zoom)
        {
            return Settings.StreetLabelFontSize.ValueAtZoom(zoom);
        }
    }
}
