/*
 * Writes a company's CHM article bytes to a randomly named file in the temp folder and opens it
 * with the Windows Forms help viewer. It then broadcasts a ChmArticleIsShownMessage. Static
 * switches gate every display.
 */
using System.Collections.Generic;
using System.IO;
using Brabenex.Model.Data.Entities;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Messaging;
using Brabenex.ViewModel.Messages;

namespace Brabenex.View
{
	public class CompanyArticleViewer
	{
		public static bool AllowToShow { get; set; }
		public static bool ShowOnExpanded { get; set; }
		public static HashSet<int> companyIdsWithArticlesShown = new HashSet<int>();

		public static void ShowChmArticle(ICompany company, bool onExpanded = false)
		{
			// A direct request needs only AllowToShow. An expand request also needs
			// ShowOnExpanded, the company's own popup flag, and a company id not already in the
			// shared set, so it pops up once per company.
			if (company.ChmArticle != null 
				&& (AllowToShow && (!onExpanded || ShowOnExpanded && company.PopupChmArticleOnExpand && !companyIdsWithArticlesShown.Contains(company.CompanyId))))
			{
				companyIdsWithArticlesShown.Add(company.CompanyId);

				string chmPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".chm");
				using (var fs = File.OpenWrite(chmPath))
				{
					fs.Write(company.ChmArticle, 0, company.ChmArticle.Length);
				}
				Help.ShowHelp(null, chmPath);
				Messenger.Default.Send<ChmArticleIsShownMessage>(new ChmArticleIsShownMessage() { Company = company, OnExpanded = onExpanded });
			}
		}
	}
}
