/*
 * Describes one read-only change log record: time, user, operation type, affected company and
 * office, and the old and new values.
 */
using System;

namespace Brabenex.Model.Data.Entities
{
	public interface ICompanyChangeLogItem
	{
		DateTime Date { get; }
		string UserName { get; }
		ICompanyChangeOperationType OperationType { get; }
		int? CompanyId { get; }
		string CompanyName { get; }
		string OfficeDisplayId { get; }
		string Description { get; }
		string OldValue { get; }
		string NewValue { get; }
	}
}
