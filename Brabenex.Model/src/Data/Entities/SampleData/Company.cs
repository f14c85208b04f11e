/*
 * Settable ICompany for design-time data. Every member is a plain auto-property.
 * OrganizedActivityCount and SponsoredActivityCount are stored as given and are not counted from
 * any activity list. Lists, strings and byte arrays stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities.SampleData
{
    /// <summary>
    /// Design-time company with settable members.
    /// </summary>
    public class Company : ICompany
    {
        public int CompanyId { get; set; }
        public string Name { get; set; }
        public bool ShowOnStartup { get; set; }
        public string OperatorComment { get; set; }
        public IEnumerable<ICompanyRubric> CompanyRubrics { get; set; }
        public IEnumerable<IContact> Contacts { get; set; }
        public IEnumerable<ICompanyOffice> Offices { get; set; }
        public IEnumerable<ICompanyChangeLogItem> ChangeLogItems { get; set; }
        public bool SufficientData { get; set; }
        public bool ReadyToPublish { get; set; }
        /// <summary>
        /// CheckDate may be null, while DateAdded cannot be null and stays DateTime.MinValue if it
        /// is never set.
        /// </summary>
        public DateTime? CheckDate { get; set; }
        public string Keywords { get; set; }
        public DateTime DateAdded { get; set; }
        public string CreatorName { get; set; }
        public string PublicComment { get; set; }
        public byte[] ImageInNavigator { get; set; }
        public string ImageInNavigatorFileName { get; set; }
        public bool IsPrivateService { get; set; }
        public int OrganizedActivityCount { get; set; }
        public int SponsoredActivityCount { get; set; }
        public bool RaiseToTopInNav { get; set; }
        public string AdText { get; set; }
        public string AdSubTitle { get; set; }
        public bool PopupChmArticleOnExpand { get; set; }
        public byte[] ChmArticle { get; set; }
        public bool HighlightAdText { get; set; }
        public string UsefulInfo { get; set; }
        /// <summary>
        /// Has three states: it starts as null, which is neither true nor false.
        /// </summary>
        public bool? PublishInAutoReference { get; set; }

        /// <summary>
        /// This compares references, so companies with the same CompanyId are not equal unless they
        /// are the same object.
        /// </summary>
        public bool Equals(ICompany other)
        {
            return this == other;
        }
    }
}
