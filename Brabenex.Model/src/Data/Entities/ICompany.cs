/*
 * Declares the company entity: identity, publishing flags, descriptive text and images, and
 * read-only child collections of rubrics, contacts, offices and change log entries. Equality with
 * other ICompany values comes through IEquatable, and naming also through INamed.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities
{
	public interface ICompany : IEquatable<ICompany>, INamed
	{
		/// <summary>
		/// CompanyId is read-only here, as are DateAdded, CreatorName and the two activity counts,
		/// so none of them can be changed through this interface.
		/// </summary>
		int CompanyId { get; }
		string Name { get; set; }
		bool ShowOnStartup { get; set; }
		string OperatorComment { get; set; }    
		IEnumerable<ICompanyRubric> CompanyRubrics { get; }
		IEnumerable<IContact> Contacts { get; }
		IEnumerable<ICompanyOffice> Offices { get; }
		IEnumerable<ICompanyChangeLogItem> ChangeLogItems { get; }
		bool SufficientData { get; set; }
		bool ReadyToPublish { get; set; }
		DateTime? CheckDate { get; set; }
		string Keywords { get; set; }
		DateTime DateAdded { get; }
		string CreatorName { get; }
		string PublicComment { get; set; }
		byte[] ImageInNavigator { get; set; }
		string ImageInNavigatorFileName { get; set; }
		bool IsPrivateService { get; set; }
		int OrganizedActivityCount { get; }
		int SponsoredActivityCount { get; }
		bool RaiseToTopInNav { get; set; }
		string AdText { get; set; }
		string AdSubTitle { get; set;  }
		bool PopupChmArticleOnExpand { get; set; }
		byte[] ChmArticle { get; set; }
		bool HighlightAdText { get; set; }
		string UsefulInfo { get; set;  }
		bool? PublishInAutoReference { get; set;  }
	}
}
