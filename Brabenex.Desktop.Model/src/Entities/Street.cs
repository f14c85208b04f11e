/*
 * Holds a street with its addresses and roads; ToString shows its name, and equality through the
 * interface compares references.
 */
namespace Brabenex.Desktop.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using Brabenex.Model.Data.Entities;

    public class Street : IStreet
    {
        public int StreetId { get; set; }

        public string Name { get; set; }
        public IList<IAddress> Addresses { get; set; }

        /// <summary>
        /// Yields null while Name is unset.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public IList<IRoad> Roads { get; set; }

        #region Implementation of IStreet

        bool IEquatable<IStreet>.Equals(IStreet other)
        {
            return this == other;
        }

        #endregion
    }
}
