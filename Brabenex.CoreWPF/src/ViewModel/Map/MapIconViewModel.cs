/*
 * Holds a map icon anchored at a map point above an optional building, together with the company
 * offices gathered for it. The constructor subscribes to the viewport's PropertyChanged, so any
 * viewport change re-raises both screen coordinates and bindings reproject the anchor. The Offices
 * collection starts empty and is filled one office at a time through AddCompanyOffice.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;
using Brabenex.View.Map.Rendering;

namespace Brabenex.ViewModel.Map
{
    public class MapIconViewModel : ViewModelBase
    {
        private IMapViewport viewport;

        public IBuilding Building { get; private set; }

        public ObservableCollection<ICompanyOffice> Offices { get; private set; }

        public Geom.Point Anchor { get; private set; }

        public MapIconViewModel(IBuilding building, Geom.Point anchor, IMapViewport viewport)
        {
            Building = building;
            Offices = new ObservableCollection<ICompanyOffice>();
            Anchor = anchor;

            this.viewport = viewport;
            this.viewport.PropertyChanged += ViewportPropertyChanged;
        }

        public IMapViewport Viewport
        {
            get { return viewport; }
        }

        private void ViewportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => AnchorScreenX);
            RaisePropertyChanged(() => AnchorScreenY);
        }

        public double AnchorScreenX
        {
            get
            {
                // The icon floats 1.5 units above the building's height, so a building of height
                // 10 projects from 11.5. Without a building, it projects from ground level 0.
                double height = Building != null
                                    ? Building.Height + 1.5
                                    : 0;
                return viewport.MapToScreen(Anchor, height).X;
            }
        }

        public double AnchorScreenY
        {
            get
            {
                double height = Building != null
                                    ? Building.Height + 1.5
                                    : 0;
                // X and Y each run their own projection with the same height, so they stay
                // consistent for a given viewport state.
                return viewport.MapToScreen(Anchor, height).Y;
            }
        }

        public void AddCompanyOffice(ICompanyOffice office)
        {
            Offices.Add(office);
        }
    }
}
