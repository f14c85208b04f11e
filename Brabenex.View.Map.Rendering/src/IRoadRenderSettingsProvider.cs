/*
 * Answers styling questions for each road at a given zoom. It says whether the road, its border
 * and its street label are drawn, and which colors, widths and label font size are used.
 */
using System.Drawing;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View.Map.Rendering
{
    public interface IRoadRenderSettingsProvider
    {
        Color GetRoadColor(IRoad road, float zoom);
        Color GetBorderColor(IRoad road, float zoom);
        bool ShouldDrawRoad(IRoad road, float zoom);
        bool ShouldDrawRoadBorder(IRoad road, float zoom);
        float GetRoadWidth(IRoad road, float zoom);
        float GetRoadBorderWidthPercent(IRoad road, float zoom);
        bool ShouldDrawStreetLabel(IRoad road, float zoom);
        float StreetLabelFontSize(IRoad road, float zoom);
    }
}
