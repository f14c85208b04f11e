/*
 * Describes one office of a company, with service hours, location text, contacts and an optional
 * map ad. When CertainBuilding is set, the office's address is that building's address, and the
 * stored address is used only otherwise. Setting Address while a building is pinned has no visible
 * effect until CertainBuilding is cleared. AssocBuildingCount gives 1 for a pinned office, else
 * the number of buildings at its address.
 */
using System;
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class CompanyOffice : ICompanyOffice
    {
        public int CompanyOfficeId { get; set; }
        public ICompany Company { get; set; }
        public int OfficeType { get; set; }
        public string ServiceHours { get; set; }

        public string Name { get; set; }
        public string OfficeLocation { get; set; }
        public MapAd MapAd { get; set; }

        /// <summary>
        /// Backing field for Address, read only when no building is pinned.
        /// </summary>
        private IAddress address;
        public IAddress Address 
        {
            get
            {
                if (CertainBuilding != null)
                    return CertainBuilding.Address;
                return address;
            }
            set
            {
                address = value;
            }
        }
        public IBuilding CertainBuilding { get; set; }

        public IList<IContact> Contacts { get; set; }
        /// <summary>
        /// Without a pinned building, Address must be non-null, of the concrete Address type, and
        /// have Buildings assigned; for example, an address with 3 buildings gives 3.
        /// </summary>
        public int AssocBuildingCount
        {
            get
            {
                if (CertainBuilding == null)
                    return ((Address)Address).Buildings.Count;
                return 1;
            }
        }

        IEnumerable<IContact> ICompanyOffice.Contacts
        {
            get { return Contacts; }
        }

        #region Interface implementations
        bool IEquatable<ICompanyOffice>.Equals(ICompanyOffice other)
        {
            return this == other;
        }
        #endregion

        #region Not used at Navigator
        /// <summary>
        /// ReadyToPublish and NotExport are fixed at true and false and throw on write, while
        /// NeedCheckOnPlace and OperatorComment in the same group are ordinary stored properties.
        /// </summary>
        public bool ReadyToPublish { get { return true; } set { throw new NotSupportedException(); } }
        public bool NotExport { get { return false; } set { throw new NotSupportedException(); } }
        public NeedCheckOnPlace NeedCheckOnPlace { get; set; }
        public string OperatorComment { get; set; }
        #endregion
    }
}
