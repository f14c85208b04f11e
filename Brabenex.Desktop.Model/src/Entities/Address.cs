/*
 * Builds a display string from a street and house number, and answers whether any company office
 * sits at this address, either directly or through one of its buildings. HasAnyOffices and
 * BuildingCount read Buildings and CompanyOffices without null checks, so both lists must be
 * assigned before those members are used. HasAnyOffices also casts each building to the concrete
 * Building type.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class Address : IAddress
    {
        public IStreet Street { get; set; }
        public string HouseNo { get; set; }
        public string Value
        {
            get
            {
                // With no Street this is the HouseNo alone. A null or empty HouseNo drops the
                // number part, so street "Lenina" with HouseNo "5" gives "Lenina, 5".
                if (Street == null)
                    return HouseNo;
                string res = Street.Name;
                if (!String.IsNullOrEmpty(HouseNo))
                    res += ", " + HouseNo;
                return res;
            }

        }

        public IStreet CrossingStreet { get; set; }
        /// <summary>
        /// When a crossing street is set and HouseNo contains exactly one slash, the two halves are
        /// swapped, so "12/3" gives "3/12". Without a crossing street, or with no slash or more
        /// than one, the result is an empty string. HouseNo must be non-null whenever
        /// CrossingStreet is set, because IndexOf is called on it directly.
        /// </summary>
        public string CrossingHouseNo
        {
            get
            {
                if (CrossingStreet != null)
                {
                    int index = HouseNo.IndexOf('/');
                    if (index >= 0 && HouseNo.IndexOf('/', index + 1) < 0)
                        return HouseNo.Substring(index + 1) + "/" + HouseNo.Substring(0, index);
                }
                return String.Empty;
            }
        }
        public IList<IBuilding> Buildings { get; set; }
        public IList<ICompanyOffice> CompanyOffices { get; set; }

        IEnumerable<IBuilding> IAddress.Buildings
        {
            get { return Buildings; }
        }

        #region Interface implementations
        public bool Equals(IAddress other)
        {
            return other == this;
        }
        #endregion

        /// <summary>
        /// Checks the address's own offices first, then each building's CertainCompanyOffices, and
        /// returns at the first non-empty list; an address with no offices and no buildings gives
        /// false.
        /// </summary>
        public bool HasAnyOffices
        {
            get
            {
                if (CompanyOffices.Count > 0)
                    return true;
                foreach (IBuilding building in Buildings)
                {
                    if (((Building)building).CertainCompanyOffices.Count > 0)
                        return true;
                }
                return false;
            }
        }

        public int BuildingCount
        {
            get { return Buildings.Count; }
        }
    }
}
