/*
 * Popup content for a street picked on the map. The constructor checks once, inside a short-lived
 * data session, whether any building's address names this street. It then builds two commands: one
 * starts a company search for the street, the other sends a ShowStreetBuildingsMessage for it.
 */
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Data.Entities;
using Brabenex.ViewModel.Messages;
using System.Linq;
using System.Windows;
using Brabenex.Model.Data;
using Brabenex.Model.Search;

namespace Brabenex.ViewModel.Map
{
    public class StreetPopupContentViewModel : MapObjectPopupContentViewModel
    {
        private readonly bool streetHasAnyBuildings;

        public IStreet Street  { get; private set; }

        public RelayCommand FindCompaniesByMapObjectCommand { get; private set; }

        public RelayCommand ShowStreetBuildingsCommand { get; private set; }


        public StreetPopupContentViewModel(IStreet street, ICompanySearch companySearch, IDataService dataService)
        {
            Street = street;

            // The session is disposed before the commands are built; the result is stored in a
            // readonly field and is never refreshed.
            using (var session = dataService.NewSession())
            {
                var streetName = street.Name;
                // Streets are matched by name, not by identity. Buildings with no address or an
                // address with no street are skipped so that no missing street is read.
                this.streetHasAnyBuildings = session.MapDataRepo.GetBuildings().Any(b =>
                    b.Address != null && b.Address.Street != null && b.Address.Street.Name == streetName);
            }

            // keepTargetAlive makes MVVM Light hold the lambdas strongly, so the commands keep
            // working even though nothing else references the lambdas.
            FindCompaniesByMapObjectCommand = new RelayCommand(() => companySearch.FindCompaniesByStreet(Street), keepTargetAlive: true);

            ShowStreetBuildingsCommand = new RelayCommand(() => MessengerInstance.Send(new ShowStreetBuildingsMessage(Street)), keepTargetAlive: true);
        }

        public bool StreetHasAnyBuildings
        {
            get { return this.streetHasAnyBuildings; }
        }

        public override object MapObject
        {
            get { return this.Street; }
        }

        public override Rect GetDefaultContentRect()
        {
            var height = 62;
            var width = 192;
            // Traced: a height of 62 plus 29 puts the top at -91, so the rect spans x from -64 to
            // 128 and y from -91 to -29, wholly above y = 0.
            return new Rect(-64, -height - 29, width, height);
        }
    }
}
