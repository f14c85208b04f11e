/*
 * Plain settable data linking a road to a route, with a backward flag and an index.
 */
namespace Brabenex.Desktop.Model.Entities
{
    using System;
    using Brabenex.Model.Data.Entities;

    public class PTRouteSegment : IPTRouteSegment
    {
        public bool IsBackward { get; set; }
        public IRoad Road { get; set; }
        public int Index { get; set; }
    }
}
