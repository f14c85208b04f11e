/*
 * Internal holder for one contact value with its type, description and URL destination;
 * SearchValue is recomputed from Value through ContactHelper on every read. ContactId is not
 * stored, and reading it throws NotSupportedException. Equality is reference identity.
 */
using System;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    internal class Contact : IContact
    {
        public ContactType ContactType { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public UrlDestType UrlDestType { get; set; }
        public string SearchValue { get { return ContactHelper.GetSearchValue(Value); } }

        #region Interface implementations
        bool IEquatable<IContact>.Equals(IContact other)
        {
            return this == other;
        }

        public int ContactId
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
        #endregion
    }
}
