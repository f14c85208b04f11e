/*
 * Plain holder pairing a text with a set of routes; it does no work itself.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Search
{
    public class RoutesQueryData
    {
        public string Text { get; set; }
        public IEnumerable<IPTRouteMaster> Routes { get; set; }
    }
}
