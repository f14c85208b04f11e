/*
 * Shows a map advertisement as popup content whose rectangle is fixed to the ad image and cannot
 * be resized. A click on an ad that has an office either starts a company search by that office,
 * tagged with the ad as its referer, or, when the company is already among the search results,
 * sends a message asking to move to that company.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;
using System.Linq;
using Brabenex.ViewModel.Messages;

namespace Brabenex.ViewModel.Map
{
    public class MapAdViewModel : MapObjectPopupContentViewModel
    {
        private readonly Rect initialContentRect;
        private readonly ICompanySearch companySearch;
        public IMapAd MapAd { get; private set; }

        public MapAdViewModel(IMapAd ad, Rect initialContentRect, ICompanySearch companySearch)
        {
            // A rect whose size differs from the image throws, so the popup always shows the image
            // at its own size; for example, a 200x100 image with a 200x120 rect is rejected.
            if(initialContentRect.Width != ad.ImageWidth || initialContentRect.Height != ad.ImageHeight)
                throw new System.InvalidOperationException("Rect size should match image size");
            MapAd = ad;
            this.initialContentRect = initialContentRect;
            this.companySearch = companySearch;
        }

        public override Rect GetDefaultContentRect()
        {
            return initialContentRect;
        }

        public override bool IsResizable
        {
            get
            {
                return false;
            }
        }

        public override object MapObject
        {
            get
            {
                return MapAd;
            }
        }

        public override void Click()
        {
            // Ads without an office ignore clicks.
            if (MapAd.CompanyOffice != null)
            {
                // A new search runs only when the company is missing from the current results;
                // otherwise the existing result is reused.
                if (! companySearch.Companies.Contains(MapAd.CompanyOffice.Company))
                {
                    companySearch.FindCompanyByOffice(MapAd.CompanyOffice,
                                                          new SearchQueryRefererInfo(
                                                              SearchQueryRefererType.MapAd, MapAd));
                }
                else
                {
                    base.MessengerInstance.Send(new MoveToCompanyMessage(MapAd.CompanyOffice.Company, true));
                }
            }
        }
    }
}
