/*
 * Orders public-transport route masters by the number their Ref starts with, then by the full Ref,
 * and uses the same ordering for equality.
 */
using System;
using System.Collections.Generic;

using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data
{
    public class PTRouteMasterComparer : IComparer<IPTRouteMaster>, IEqualityComparer<IPTRouteMaster>
    {
        public int Compare(IPTRouteMaster a, IPTRouteMaster b)
        {
            // compare by number part of name, if possible
            int i = 0;
            foreach (var c in a.Ref) {
                if (!Char.IsDigit(c)) {
                    break;
                }
                ++i;
            }
            int aNum = 0, bNum = 0;
            // A run of digits too long for int makes int.Parse throw OverflowException.
            if (i > 0) {
                aNum = int.Parse(a.Ref.Substring(0, i));
            }
            i = 0;
            foreach (var c in b.Ref) {
                if (!Char.IsDigit(c)) {
                    break;
                }
                ++i;
            }
            if (i > 0) {
                bNum = int.Parse(b.Ref.Substring(0, i));
            }

            // Numeric order applies only when both refs start with a nonzero number and those
            // numbers differ, so "5" sorts before "12". "7a" and "7" tie on 7 and fall through to
            // the string comparison, as does a ref with no leading digits, which gets 0.
            if (aNum != 0 && bNum != 0 && aNum != bNum) {
                return Comparer<int>.Default.Compare(aNum, bNum);
            }

            // compare by full name
            return String.Compare(a.Ref, b.Ref);
        }

        /// <summary>
        /// Equal when the ordering puts them level, which happens only when the refs compare equal.
        /// </summary>
        public bool Equals(IPTRouteMaster a, IPTRouteMaster b)
        {
            return Compare(a, b) == 0;
        }

        public int GetHashCode(IPTRouteMaster routeMaster)
        {
            // Hashes with the current culture, matching the culture-sensitive String.Compare that
            // decides equality.
            return StringComparer.CurrentCulture.GetHashCode(routeMaster.Ref);
        }
    }
}
