/*
 * Sample IPTRoutesNavigatorViewModel with two bus route masters, "1" and "3". Each has two routes
 * running in opposite directions between two stops. The query is of type All with null arguments,
 * and the search history navigator has empty backward and forward lists. Activate raises the
 * Activated event. The three Show commands are never assigned, so they stay null.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Search;
using GalaSoft.MvvmLight.Command;
using Brabenex.ViewModel;
using Brabenex.UIVisualization;

namespace Brabenex.View.SampleData
{
    public class RouteMastersSample : IPTRoutesNavigatorViewModel, INotifyActivate
    {
        /// <summary>
        /// Exposed as IEnumerable but built as a List in the constructor; the private setter stops
        /// outside code from replacing it.
        /// </summary>
        public IEnumerable<IPTRouteMaster> Routes { get; private set; }

        public RouteSearchQueryInfo Query { get; private set; }

        public RouteMastersSample()
        {
            // A separate instance from the history navigator's CurrentItem, although both are
            // built with the same arguments.
            this.Query = new RouteSearchQueryInfo(RouteSearchQueryType.All, null, null);
            this.Routes = new List<IPTRouteMaster> {
                new Model.Data.Entities.SampleData.PTRouteMaster
                {
                    // Name holds both the number and the vehicle type, while Ref holds only the
                    // number.
                    Name = "1, автобус",
                    Ref = "1",
                    Details = "Сезонный маршрут, с 15 мая до 15 октября",

                    Routes = new List<IPTRoute>
                    {
                        new Model.Data.Entities.SampleData.PTRoute {
                            // Only this route sets DepartureTime; its text splits weekday and
                            // Saturday times with "|".
                            Name="От Конечная до Рыбный порт",
                            RouteStops=new List<IPTRouteStop>
                            {
                                new Model.Data.Entities.SampleData.PTRouteStop
                                {
                                    // The stops here are listed in the opposite order to their
                                    // Index (2, then 1), so list position and Index differ in this
                                    // sample.
                                    Index = 2,
                                    Stop = new Model.Data.Entities.SampleData.PTStop { Name = "Рыбный порт" }
                                },
                                new Model.Data.Entities.SampleData.PTRouteStop
                                {
                                    Index = 1,
                                    Stop = new Model.Data.Entities.SampleData.PTStop { Name = "Конечная" }
                                },
                            },
                            DepartureTime = "Будни - 7:00, 8:30, 9:50, 11:00, 12:00.|Суббота - 9:50, 11:00, 12:00.",
                        },

                        new Model.Data.Entities.SampleData.PTRoute {
                            Name="От Рыбный порт до Конечная",
                            RouteStops=new List<IPTRouteStop>
                            {
                                new Model.Data.Entities.SampleData.PTRouteStop
                                {
                                    // The return direction lists its stops in Index order, 1 then
                                    // 2.
                                    Index = 1,
                                    Stop = new Model.Data.Entities.SampleData.PTStop { Name = "Рыбный порт" }
                                },
                                new Model.Data.Entities.SampleData.PTRouteStop
                                {
                                    Index = 2,
                                    Stop = new Model.Data.Entities.SampleData.PTStop { Name = "Конечная" }
                                },
                            }
                        },
                    }
                },

                new Model.Data.Entities.SampleData.PTRouteMaster
                {
                    Name = "3, автобус",
                    Ref = "3",

                    Routes = new List<IPTRoute>
                    {
                        new Model.Data.Entities.SampleData.PTRoute {
                            // Route master "3" sets no Details, so that property keeps its
                            // default.
                            Name="От Детская поликлиника №4 до Пригородный",
                            RouteStops=new List<IPTRouteStop>
                            {
                                new Model.Data.Entities.SampleData.PTRouteStop
                                {
                                    // Both routes of "3" list their stops in Index order, with the
                                    // end stops swapped between directions.
                                    Index = 1,
                                    Stop = new Model.Data.Entities.SampleData.PTStop { Name = "Детская поликлиника №4" }
                                },
                                new Model.Data.Entities.SampleData.PTRouteStop
                                {
                                    Index = 2,
                                    Stop = new Model.Data.Entities.SampleData.PTStop { Name = "Пригородный" }
                                },
                            }
                        },

                        new Model.Data.Entities.SampleData.PTRoute {
                            Name="От Пригородный до Детская поликлиника №4",
                            RouteStops=new List<IPTRouteStop>
                            {
                                new Model.Data.Entities.SampleData.PTRouteStop
                                {
                                    // Reverse direction: the stop that is last in the route above
                                    // is first here.
                                    Index = 1,
                                    Stop = new Model.Data.Entities.SampleData.PTStop { Name = "Пригородный" }
                                },
                                new Model.Data.Entities.SampleData.PTRouteStop
                                {
                                    Index = 2,
                                    Stop = new Model.Data.Entities.SampleData.PTStop { Name = "Детская поликлиника №4" }
                                },
                            }
                        },
                    }
                },
            };
            // No history to move through: both item lists are empty and the current item is an All
            // query.
            this.SearchHistoryNavigator = new SampleRoutesSearchHistoryNavigatorViewModel
                {
                    BackwardItems = new List<RouteSearchQueryInfo>(),
                    ForwardItems = new List<RouteSearchQueryInfo>(),
                    CurrentItem = new RouteSearchQueryInfo(RouteSearchQueryType.All, null, null),
                    QueryIsVisible = true
                };
        }

        /// <summary>
        /// The private setter is never called, so binding to this command yields null.
        /// </summary>
        public RelayCommand<IPTRouteMaster> ShowRouteMasterCommand { get; private set; }

        public RelayCommand<IPTRoute> ShowRouteCommand { get; private set; }

        /// <summary>
        /// Raised only by Activate.
        /// </summary>
        public event EventHandler Activated;

        public void Activate()
        {
            // Copies the delegate to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler handler = this.Activated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Also never assigned, like the other two Show commands.
        /// </summary>
        public RelayCommand<IPTRouteStop> ShowRouteStopCommand { get; private set; }

        /// <summary>
        /// Unlike the other properties, this one has a public setter.
        /// </summary>
        public IRouteSearchHistoryNavigatorViewModel SearchHistoryNavigator { get; set; }
    }

    /// <summary>
    /// Sample IRouteSearchHistoryNavigatorViewModel made of plain auto-properties with no change
    /// notification. Its values are set only by an object initializer, as in RouteMastersSample.
    /// </summary>
    public class SampleRoutesSearchHistoryNavigatorViewModel : IRouteSearchHistoryNavigatorViewModel
    {
        public IEnumerable<RouteSearchQueryInfo> BackwardItems { get; set; }

        public RouteSearchQueryInfo CurrentItem { get; set; }

        public IEnumerable<RouteSearchQueryInfo> ForwardItems { get; set; }

        /// <summary>
        /// The navigation commands are never set in the sample, so both stay null.
        /// </summary>
        public RelayCommand GoBackwardCommand { get; set; }

        public RelayCommand GoForwardCommand { get; set; }

        /// <summary>
        /// Set to true by RouteMastersSample.
        /// </summary>
        public bool QueryIsVisible { get; set; }
    }
}
