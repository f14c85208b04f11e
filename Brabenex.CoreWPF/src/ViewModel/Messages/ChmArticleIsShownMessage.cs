/*
 * Plain data holder with a settable company and an OnExpanded flag.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel.Messages
{
    public class ChmArticleIsShownMessage
    {
		public ICompany Company { get; set; }
	    public bool OnExpanded { get; set; }
    }
}
