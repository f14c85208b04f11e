/*
 * Holds the published map ad slides and turns a click on a slide into a search, an external link
 * or both. The constructor loads the slides once and subscribes to MapAdSlidesChangedMessage,
 * which reruns the same query. Each reload replaces Slides, then refreshes HasItems and raises
 * SlidesUpdated. NavigateCommand runs a company or activity search with the slide as referrer,
 * then opens the slide's url through the wrapper with the "map_slider" source tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Search;
using System.Diagnostics;
using System.Timers;
using Brabenex.Model;
using Brabenex.ViewModel.Messages;

namespace Brabenex.ViewModel
{
    /// <summary>
    /// Published map ad slides in Index order, reloaded whenever slides change.
    /// </summary>
    public class MapAdSliderViewModel : ViewModelBase
    {
        #region Fields
        private IDataService dataService;
        private ICompanySearch companySearch;
        private IActivitySearch activitySearch;
        private IExternalUrlWrapper externalUrlWrapper;

        private static Random rnd = new Random();
        #endregion

        #region Public props
        public List<IMapAdSlide> Slides { get; private set; }
        #endregion

        #region Commands
        public RelayCommand<IMapAdSlide> NavigateCommand { get; private set; }
        #endregion

        #region Constructors
        public MapAdSliderViewModel(IDataService dataService, ICompanySearch companySearch, IActivitySearch activitySearch, IExternalUrlWrapper externalUrlWrapper)
        {
            this.dataService = dataService;
            this.companySearch = companySearch;
            this.activitySearch = activitySearch;
            this.externalUrlWrapper = externalUrlWrapper;

            // The first load runs inside the constructor, so nothing can be subscribed to
            // SlidesUpdated yet; only later reloads reach listeners.
            QuerySlides();

            NavigateCommand = new RelayCommand<IMapAdSlide>(NavigateCommandExecute);

            // The handler is registered with this instance as recipient and runs the whole query
            // again for every message, with no check on what changed.
            base.MessengerInstance.Register<MapAdSlidesChangedMessage>(this, (MapAdSlidesChangedMessage msg) =>
                {
                    QuerySlides();
                });
        }
        #endregion

        #region Commands implementation
        void NavigateCommandExecute(IMapAdSlide slide)
        {
            // Company takes precedence over activity; a slide's url is opened regardless of
            // either.
            if (slide.Company != null)
            {
                var referrer = new SearchQueryRefererInfo(SearchQueryRefererType.MapAdSlide, slide);
                companySearch.FindCompany(slide.Company, referrer);
            }
            else if (slide.Activity != null)
            {
                var referrer = new SearchQueryRefererInfo(SearchQueryRefererType.MapAdSlide, slide);
                activitySearch.FindActivity(slide.Activity, referrer);
            }

            // A null or empty url opens nothing. Otherwise the wrapper builds the final address
            // from the url, its destination type and the source tag before the shell opens it.
            if (!String.IsNullOrEmpty(slide.Url))
                Process.Start(new ProcessStartInfo(externalUrlWrapper.WrapExternalUrl(slide.Url, slide.UrlDestType, "map_slider")));
        }
        #endregion

        #region Events
        public event EventHandler SlidesUpdated;
        #endregion

        private void QuerySlides()
        {
            // The session is disposed once the list is materialised by ToList.
            using (var ds = dataService.NewSession())
            {
                this.Slides = ds.MapAdSlidesRepo.GetSlides()
                                .Where(sl => sl.IsPublished)
                                .OrderBy(sl => sl.Index).ToList();
            }

            this.RaisePropertyChanged(() => this.HasItems);
            // Raised after HasItems so listeners see the new Slides list.
            if (SlidesUpdated != null)
                SlidesUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Slides is assigned by the query the constructor runs, so it is already set when a
        /// binding first reads this.
        /// </summary>
        public bool HasItems { get { return Slides.Count() > 0; } }
    }
}
