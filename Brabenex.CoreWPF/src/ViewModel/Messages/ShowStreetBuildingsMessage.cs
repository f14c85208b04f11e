/*
 * Immutable holder for one street, set by the constructor and read-only afterwards.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel.Messages
{
    public class ShowStreetBuildingsMessage
    {
        public IStreet Street { get; private set; }

        public ShowStreetBuildingsMessage(IStreet street)
        {
            Street = street;
        }
    }
}
