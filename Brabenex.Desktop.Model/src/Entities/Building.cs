/*
 * Represents a building on the map with its polygon, label point, height, optional address and
 * name, and exposes it through IMapObject with type Building and BuildingId as its MapObjectId.
 * Its offices are the ones pinned to this building. Unless HideHouseNo is set, offices registered
 * at its address are added too, except those already pinned here. CompanyOffices,
 * CompanyOfficeCount and HasAnyOffices expect CertainCompanyOffices to be assigned and a non-null
 * Address to be the concrete Address type.
 */
using System;
using System.Collections.Generic;
using Brabenex.Geom;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class Building : IBuilding, IMapObject
    {
        public int BuildingId { get; set; }
        public IAddress Address { get; set; }
        public float Height { get; set; }
        public Polygon Geom { get; set; }
        public Point LabelCenter { get; set; }
        public string Name { get; set; }
        public bool HideHouseNo { get; set; }
        public object DrawingCache { get; set; }

        /// <summary>
        /// Prefers the address text with the name in parentheses, for example "Lenina, 5 (School)".
        /// With no address the result is the name, and with neither it is a fixed placeholder. With
        /// an address but no name, the result is Address.Value as it stands, which may be empty or
        /// null.
        /// </summary>
        public string BestDisplayId
        {
            get
            {
                string res = "";

                if (Address != null)
                {
                    res = Address.Value;
                    if (!string.IsNullOrEmpty(Name))
                        res += " (" + Name + ")";
                }
                else if (!string.IsNullOrEmpty(Name))
                    res = Name;
                else
                    return "<здание>";
                    

                return res;
            }
        }

        public override string ToString()
        {
            return BestDisplayId;
        }

        public IList<ICompanyOffice> CertainCompanyOffices { get; set; }

        /// <summary>
        /// The type is fixed to Building; assigning it through the interface throws
        /// NotSupportedException.
        /// </summary>
        MapObjectType IMapObject.Type
        {
            get
            {
                return MapObjectType.Building;
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }
        /// <summary>
        /// Hands out the Polygon as the general Geometry that IMapObject expects.
        /// </summary>
        Geometry IMapObject.Geom
        {
            get
            {
                return Geom;
            }
        }

        /// <summary>
        /// Lazily yields the pinned offices first, then the address's offices that are not in
        /// CertainCompanyOffices, so an office in both lists appears once. HideHouseNo suppresses
        /// the address part entirely.
        /// </summary>
        public IEnumerable<ICompanyOffice> CompanyOffices
        {
            get
            {
                foreach (ICompanyOffice item in CertainCompanyOffices)
                    yield return item;
                if (Address != null && !HideHouseNo)
                {
                    foreach (ICompanyOffice item in ((Address)Address).CompanyOffices)
                    {
                        if (!CertainCompanyOffices.Contains(item))
                            yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike CompanyOffices, this ignores HideHouseNo and asks Address.HasAnyOffices, which
        /// also checks the offices pinned to the address's other buildings.
        /// </summary>
        public bool HasAnyOffices
        {
            get
            {
                if (CertainCompanyOffices.Count > 0)
                    return true;
                if (Address != null && ((Address)Address).HasAnyOffices)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Counts by enumerating CompanyOffices, so the same de-duplication and HideHouseNo rules
        /// apply and the lists are walked on every read. Example: 2 pinned offices and 3 address
        /// offices, one of them also pinned, give 4.
        /// </summary>
        public int CompanyOfficeCount
        {
            get
            {
                int res = 0;
                foreach (ICompanyOffice item in CompanyOffices)
                    res++;
                return res;
            }
        }

        #region Interface implementations
        public int MapObjectId
        {
            get { return BuildingId; }
        }

        bool IEquatable<IMapObject>.Equals(IMapObject other)
        {
            return this == other;
        }
        /// <summary>
        /// Tag lookup is delegated to MapObjectTagHelper with this building as the map object.
        /// </summary>
        public string GetTagValue(string tag)
        {
            return MapObjectTagHelper.GetTagValue(this, tag);
        }
        #endregion
    }
}
