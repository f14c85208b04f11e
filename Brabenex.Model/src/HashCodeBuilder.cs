/*
 * Folds hash codes with a multiply-by-31 scheme inside unchecked, so overflow wraps around rather
 * than throwing. Build hashes each value first. Any IEnumerable that is not a string is hashed
 * item by item and recursively, so two lists with equal items in the same order give the same
 * hash.
 */
using System.Collections;

namespace Brabenex
{
    /// <summary>
    /// Combines field hash codes; nulls are allowed and arrays are hashed by their content.
    /// </summary>
    public static class HashCodeBuilder
    {
        public static int Build(params object[] values)
        {
            int[] hashes = new int[values.Length];
            for (int i = 0; i < values.Length; i++) {
                hashes[i] = GetHashCode(values[i]);
            }
            return Combine(hashes);
        }

        public static int Combine(params int[] hashes)
        {
            unchecked {
                int h = 17;
                foreach (var x in hashes) {
                    // Example: Combine(1, 2) gives (17*31+1)*31+2 = 16370, and order matters,
                    // because Combine(2, 1) gives a different result.
                    h = h * 31 + x;
                }
                return h;
            }
        }

        private static int GetHashCode(object value)
        {
            if (value == null) {
                return 0;
            }
            var array = value as IEnumerable;
            // Strings are enumerable too, so they are excluded here to keep their own GetHashCode.
            if (array != null && !(value is string)) {
                // The seed of 19 differs from Combine's 17, and an empty list gives 19 rather than
                // 0, so it hashes differently from null.
                int h = 19;
                foreach (var item in array) {
                    h = Combine(h, GetHashCode(item));
                }
                return h;
            }
            return value.GetHashCode();
        }
    }
}
