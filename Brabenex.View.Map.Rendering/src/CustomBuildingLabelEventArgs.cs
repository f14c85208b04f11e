/*
 * Event data for one building, through which a handler may supply a Label and set Handled.
 */
using System;

using Brabenex.Model.Data.Entities;

namespace Brabenex.View.Map.Rendering
{
    public class CustomBuildingLabelEventArgs : EventArgs
    {
        public readonly IBuilding Building;

        public string Label;
        public bool Handled;

        public CustomBuildingLabelEventArgs(IBuilding building)
        {
            Building = building;
        }
    }
}
