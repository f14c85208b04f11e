/*
 * Groups routes under a reference string and details, exposing the route list read-only through
 * the interface along with a computed name.
 */
namespace Brabenex.Desktop.Model.Entities
{
    using System.Collections.Generic;
    using Brabenex.Model.Data.Entities;

    public class PTRouteMaster : IPTRouteMaster
    {
        public string Ref { get; set; }
        public IList<IPTRoute> Routes { get; set; }
        public string Details { get; set; }

        public string Name
        {
            get { return PTNamesHelper.GetRouteMasterName(this); }
        }

        /// <summary>
        /// Every route master reports itself ready to publish, whatever its routes contain.
        /// </summary>
        public bool IsReadyToPublish
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Equality compares references only.
        /// </summary>
        public bool Equals(IPTRouteMaster other)
        {
            return this == other;
        }

        IEnumerable<IPTRoute> IPTRouteMaster.Routes
        {
            get
            {
                return Routes;
            }
        }
    }
}
