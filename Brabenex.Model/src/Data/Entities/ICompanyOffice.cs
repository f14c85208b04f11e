/*
 * Declares a company office with its owning company, address, specific building, contacts and
 * publishing flags, plus the NeedCheckOnPlace state enum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Brabenex.Model.Data.Entities
{
	public interface ICompanyOffice : IEquatable<ICompanyOffice>
	{
		int CompanyOfficeId { get; }
		ICompany Company { get; }
		int OfficeType { get; set; }
		string ServiceHours { get; set; }
		string Name { get; set; }
		string OfficeLocation { get; set; }
		int AssocBuildingCount { get; }
		IAddress Address { get; set; }
		IBuilding CertainBuilding { get; set; }
		IEnumerable<IContact> Contacts { get; }
		bool ReadyToPublish { get; set; }
		NeedCheckOnPlace NeedCheckOnPlace { get; set; }
		string OperatorComment { get; set; }
		bool NotExport { get; set; }
	}

	/// <summary>
	/// Only No has an explicit value, so Yes, Required and Processing follow as 1, 2 and 3, and
	/// inserting a member shifts the later numbers.
	/// </summary>
	public enum NeedCheckOnPlace
	{
		[Description("Не требуется")]
		No = 0,
		[Description("Желательно")]
		Yes,
		[Description("Требуется")]
		Required,
		[Description("В процессе")]
		Processing
	}
}
