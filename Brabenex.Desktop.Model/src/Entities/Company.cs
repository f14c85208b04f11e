/*
 * Holds a company with its rubrics, offices, contacts and activity links in lists, plus navigator
 * and advertising data such as ad text, images, an article blob and a map banner with its pixel
 * size. The ICompany collection members are explicit and return the stored lists as sequences.
 * Members in the not-used group return fixed values, and each setter there throws
 * NotSupportedException. Equality is reference identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class Company : ICompany, INamed
    {
        public int CompanyId { get; set; }
        public string Name { get; set; }
        public bool ShowOnStartup { get; set; }
        public string PublicComment { get; set; }
        public string Keywords { get; set; }
        public string UsefulInfo { get; set; }

        public IList<ICompanyRubric> CompanyRubrics { get; set; }
        public IList<ICompanyOffice> Offices { get; set; }
        public IList<IContact> Contacts { get; set; }
        public IList<IActivityCompany> CompanyActivities { get; set; }

        #region Not used at Navigator
        IEnumerable<ICompanyRubric> ICompany.CompanyRubrics
        {
            get { return CompanyRubrics; }
        }
        IEnumerable<ICompanyOffice> ICompany.Offices
        {
            get { return Offices; }
        }
        IEnumerable<IContact> ICompany.Contacts
        {
            get { return Contacts; }
        }

        bool IEquatable<ICompany>.Equals(ICompany other)
        {
            return this == other;
        }

        public string OperatorComment { get { return null; } set { throw new NotSupportedException(); } }
        public bool SufficientData { get { return true; } set { throw new NotSupportedException(); } }
        public bool ReadyToPublish { get { return true; } set { throw new NotSupportedException(); } }
        public DateTime? CheckDate { get { return null; } set { throw new NotSupportedException(); } }
        /// <summary>
        /// Yields nothing, so the change log always reads as an empty sequence.
        /// </summary>
        public IEnumerable<ICompanyChangeLogItem> ChangeLogItems
        {
            get
            {
                yield break;
            }
        }
        /// <summary>
        /// Returns DateTime's default value, not the current time.
        /// </summary>
        public DateTime DateAdded { get { return new DateTime(); } }
        public string CreatorName { get { return null; } }
        #endregion

        /// <summary>
        /// Scans CompanyActivities on every read and counts the links with role Organizer; the list
        /// must be assigned. Example: roles Organizer, Sponsor, Organizer give 2 here and 1 in
        /// SponsoredActivityCount, and links with any other role count in neither.
        /// </summary>
        public int OrganizedActivityCount
        {
            get { return CompanyActivities.Where(ca => ca.CompanyRole == ActivityCompanyRole.Organizer).Count(); }
        }
        public int SponsoredActivityCount
        {
            get { return CompanyActivities.Where(ca => ca.CompanyRole == ActivityCompanyRole.Sponsor).Count(); }
        }

        /// <summary>
        /// These two always read null and silently discard writes, unlike the not-used members
        /// above, which throw on write.
        /// </summary>
        public string ImageInNavigatorFileName { get { return null; } set { } }
        public bool? PublishInAutoReference { get { return null; } set { } }

        public string AdText { get; set; }
        public bool HighlightAdText { get; set; }
        public string AdSubTitle { get; set; }
        public bool RaiseToTopInNav { get; set; }
        public byte[] ImageInNavigator { get; set; }
        public byte[] ChmArticle { get; set; }
        public bool PopupChmArticleOnExpand { get; set; }
        public bool IsPrivateService { get; set; }
        public byte[] MapBannerImage { get; set; }
        public int MapBannerImageWidth { get; set; }
        public int MapBannerImageHeight { get; set; }
    }
}
