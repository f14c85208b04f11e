/*
 * Settable IPTRouteMaster for design-time data. Routes is stored as given, and the routes'
 * RouteMaster properties are not set to this object.
 */
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time route master.
    /// </summary>
    public class PTRouteMaster : IPTRouteMaster
    {
        public string Ref { get; set; }
        public IEnumerable<IPTRoute> Routes { get; set; }
        public string Name { get; set; }
        public bool IsReadyToPublish { get; set; }
        public string Details { get; set; }

        /// <summary>
        /// This compares references, so masters with the same Ref differ.
        /// </summary>
        public bool Equals(IPTRouteMaster other)
        {
            return this == other;
        }
    }
}
