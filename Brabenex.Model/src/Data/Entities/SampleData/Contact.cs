/*
 * Design-time contact with settable fields; only SearchValue is derived, from Value by
 * ContactHelper, on each read.
 */
namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time contact.
    /// </summary>
    public class Contact : IContact
    {
        public ContactType ContactType { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string SearchValue { get { return ContactHelper.GetSearchValue(Value); } }
        public UrlDestType UrlDestType { get; set; }

        /// <summary>
        /// Reference equality, so equal fields do not make two contacts equal.
        /// </summary>
        public bool Equals(IContact other)
        {
            return this == other;
        }
    }
}
