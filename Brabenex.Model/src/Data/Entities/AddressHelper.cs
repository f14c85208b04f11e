using System;
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities
{
    public class AddressHelper
    {
        /// <summary>
        /// Sorts by street name, then by the leading house number, then by the full address text.
        /// An address with no street sorts before those with one. Both addresses need a house number.
        /// </summary>
        public static int Compare(IAddress a1, IAddress a2)
        {
            int cmp = String.Compare(a1.Street != null ? a1.Street.Name : null, a2.Street != null ? a2.Street.Name : null);
            if (cmp == 0) {
                // A house number with no leading digits gets int.MaxValue, so it sorts after every
                // numbered house.
                int val1 = int.MaxValue;
                int val2 = int.MaxValue;

                int i = 0;
                foreach (var c in a1.HouseNo) {
                    if (!char.IsDigit(c)) {
                        break;
                    }
                    ++i;
                }
                if (i > 0) {
                    val1 = int.Parse(a1.HouseNo.Substring(0, i));
                }

                i = 0;
                foreach (var c in a2.HouseNo) {
                    if (!char.IsDigit(c)) {
                        break;
                    }
                    ++i;
                }
                if (i > 0) {
                    val2 = int.Parse(a2.HouseNo.Substring(0, i));
                }

                cmp = Comparer<int>.Default.Compare(val1, val2);
                if (cmp == 0) {
                    cmp = String.Compare(a1.Value, a2.Value);
                }
            }

            return cmp;
        }
    }
}
