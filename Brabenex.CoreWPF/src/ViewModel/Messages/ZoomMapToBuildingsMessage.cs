/*
 * Immutable holder for a sequence of buildings; the sequence reference is kept exactly as it was
 * passed in.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel.Messages
{
    public class ZoomMapToBuildingsMessage
    {
        public IEnumerable<IBuilding> Buildings { get; private set; }

        public ZoomMapToBuildingsMessage(IEnumerable<IBuilding> buildings)
        {
            Buildings = buildings;
        }
    }
}
