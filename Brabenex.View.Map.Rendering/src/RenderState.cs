using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View.Map.Rendering
{
    /// <summary>
    /// What one frame shows, on top of MapRendererSettings: the Force switches hide or flatten
    /// layers, and the selected objects are drawn highlighted.
    /// </summary>
    public class RenderState
    {
        public bool Antialiasing;
        public bool ForceDrawLabelsOnly;
        public bool ForceHideRoads;
        public bool ForceHideBuildings;
        public bool ForceFlatBuildings;
        public bool ForceHideLabels;
        public readonly List<IMapObject> SelectedMapObjects = new List<IMapObject>();
    }
}
