/*
 * Wraps a stop name so that instances are equal and hash alike exactly when their names match,
 * with the name also serving as the display text.
 */
namespace Brabenex.Model.Search {
    public class PTStopsWithName {
        public string Name { get; private set; }

        public PTStopsWithName(string name) {
            Name = name;
        }

        public override string ToString() {
            return Name;
        }

        public override int GetHashCode() {
            return HashCodeBuilder.Combine(new int[]{Name.GetHashCode()});
        }

        public override bool Equals(object obj) {
            if (this == obj) {
                return true;
            }
            if (obj == null) {
                return false;
            }
            PTStopsWithName other = obj as PTStopsWithName;
            // String == compares characters ordinally, so names differing only in case are
            // unequal; objects of other types yield false.
            return other != null && Name == other.Name;
        }
    }
}
