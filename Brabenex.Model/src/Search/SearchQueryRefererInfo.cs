/*
 * Describes where a search was started from, as a referer type plus optional data, with shared
 * instances for the common types.
 */
namespace Brabenex.Model.Search
{
    public class SearchQueryRefererInfo
    {
        public SearchQueryRefererType RefererType { get; private set; }

        public object RefererData { get; private set; }

        public SearchQueryRefererInfo(SearchQueryRefererType type, object data = null)
        {
            RefererType = type;
            RefererData = data;
        }

        /// <summary>
        /// These shared instances are compared by value, not identity, so new
        /// SearchQueryRefererInfo(SearchQueryRefererType.Default) equals Default.
        /// </summary>
        public static readonly SearchQueryRefererInfo Default = new SearchQueryRefererInfo(SearchQueryRefererType.Default);
        public static readonly SearchQueryRefererInfo CompanyRubricNavigator = new SearchQueryRefererInfo(SearchQueryRefererType.CompanyRubricNavigator);
        public static readonly SearchQueryRefererInfo ActivityRubricNavigator = new SearchQueryRefererInfo(SearchQueryRefererType.ActivityRubricNavigator);
        public static readonly SearchQueryRefererInfo Special = new SearchQueryRefererInfo(SearchQueryRefererType.Special);

        public override bool Equals(object obj)
        {
            var other = obj as SearchQueryRefererInfo;
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // Two referers are equal when their types match and their data are equal under
            // object.Equals, so two nulls match.
            return this.RefererType == other.RefererType && object.Equals(this.RefererData, other.RefererData);
        }

        public override int GetHashCode()
        {
            // The runtime type is mixed into the hash along with the two fields.
            return HashCodeBuilder.Build(GetType(), RefererType, RefererData);
        }
    }
}
