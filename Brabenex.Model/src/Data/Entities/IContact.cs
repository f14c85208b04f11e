using System;
using System.ComponentModel;

namespace Brabenex.Model.Data.Entities
{
	/// <summary>
	/// SearchValue is get-only, so it is derived from the contact rather than stored separately.
	/// </summary>
	public interface IContact : IEquatable<IContact>
	{
		ContactType ContactType { get; set; }
		string Value { get; set; }
		string Description { get; set; }
		string SearchValue { get; }
		UrlDestType UrlDestType { get; set; }
	}

	/// <summary>
	/// Written to the data files as one byte (ContactRecord).
	/// </summary>
	public enum ContactType
	{
		[Description("Телефон")]
		Phone = 0,
		[Description("Факс")]
		Fax = 1,
		[Description("E-mail")]
		Email = 2,
		[Description("Сайт")]
		Website = 3,
		[Description("Доп. телефон")]
		SecondaryPhone = 4
	}

	/// <summary>
	/// Backed by byte with explicit values; keep the numbers stable if members are added.
	/// </summary>
	public enum UrlDestType : byte
	{
		[Description("Интернет")]
		Internet = 0,
		[Description("Локалка")]
		LocalNet = 1,
		[Description("Инет + Локалка")]
		InternetAndLocal = 2,
		[Description("Реклама")]
		Ad = 3
	}
}
