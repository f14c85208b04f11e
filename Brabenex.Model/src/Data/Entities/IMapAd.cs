/*
 * Declares a map advertisement tied to an office or activity place, carrying image bytes, size,
 * MinZoom and a display mode.
 */
using System;
using System.ComponentModel;

namespace Brabenex.Model.Data.Entities
{
	public interface IMapAd : IEquatable<IMapAd>
	{
		ICompanyOffice CompanyOffice { get; set; }
		IActivityPlace ActivityPlace { get; set; }
		byte[] ImageData { get; set; }
		int ImageWidth { get; set; }
		int ImageHeight { get; set; }
		double MinZoom { get; set; }
		MapAdDisplayMode DisplayMode { get; set; }
		string ImageFileName { get; set; }
	}

	/// <summary>
	/// No values are explicit, so None is 0 and is also the enum's default.
	/// </summary>
	public enum MapAdDisplayMode
	{
		[Description("Не отображать")]
		None,
		[Description("Рубрика")]
		Rubric,
		[Description("Категория")]
		Category,
		[Description("Всегда")]
		Always,
	}
}
