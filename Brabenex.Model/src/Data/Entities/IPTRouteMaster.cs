/*
 * Groups IPTRoute entries under one Ref and Name, with Details and a read-only publish-ready flag.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Model.Data.Entities
{
	public interface IPTRouteMaster : IEquatable<IPTRouteMaster>
	{
		string Ref { get; }
		IEnumerable<IPTRoute> Routes { get; }
		string Name { get; }
		bool IsReadyToPublish { get; }
		string Details { get; }
	}
}
