using Brabenex.Model.Data.Entities;

namespace Brabenex.ViewModel.Messages
{
	/// <summary>
	/// Message sends on external url open (advertisement, companies' company sites or phone multimedia urls).
	/// Needs to redirect some showcases (with show url or other logic) through system. Message has 'Handled' property, 
	/// so if some subscriber wants to handle url itself - it can set Handled to true.
	/// </summary>
	public class WrapExternalUrlMessage
	{
		/// <summary>
		/// The url to open. Handlers may replace it before it is opened.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Where url open in, external or internal browser.
		/// </summary>
		public UrlDestType UrlDestType { get; set; }

		/// <summary>
		/// Source tag for the link that is being opened.
		/// </summary>
		public string Src { get; set; }

		/// <summary>
		/// Flag to handle routeurl to prevent redirect in any way else.
		/// </summary>
		public bool Handled { get; set; }
	}
}
