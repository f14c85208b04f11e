/*
 * Describes one route search as its kind, a payload for that kind and where the search came from.
 * Equals and GetHashCode use the same three fields, so two queries built separately for the same
 * data and referer compare equal.
 */
using System;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
    public class RouteSearchQueryInfo 
    {
        public RouteSearchQueryType Type { get; private set; }

        public Object Data { get; private set; }

        /// <summary>
        /// Data and RefererInfo are compared with object.Equals, so each payload type decides
        /// equality for its own part.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as RouteSearchQueryInfo;

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }

            return Type == other.Type && object.Equals(Data, other.Data) &&
                   object.Equals(RefererInfo, other.RefererInfo);
        }

        public SearchQueryRefererInfo RefererInfo { get; private set; }

        public override int GetHashCode()
        {
            return HashCodeBuilder.Build(Type, Data, RefererInfo);
        }

        public RouteSearchQueryInfo(RouteSearchQueryType type, object data, SearchQueryRefererInfo refererInfo = null)
        {
            this.Type = type;
            this.Data = data;
            // A missing referer becomes the shared Default, so RefererInfo is never null and a
            // query built without one equals one built with Default.
            this.RefererInfo = refererInfo ?? SearchQueryRefererInfo.Default;
        }

        /// <summary>
        /// Data is cast according to Type, so a mismatched payload throws; a type not listed gives
        /// an empty string.
        /// </summary>
        public override String ToString()
        {
            switch (Type)
            {
                case RouteSearchQueryType.All:
                    {
                        return "Все маршруты";
                    }
                case RouteSearchQueryType.Stop:
                    return "Маршруты остановки " + ((IPTStop)Data).Name;
                case RouteSearchQueryType.StopName:
                    return "Маршруты остановки " + (String)Data;
                case RouteSearchQueryType.RouteMaster:
                    return "Маршрут: " + ((IPTRouteMaster)Data).Name;
                default:
                    return "";
            }
        }
    }
}
