/*
 * One session gives every repository, so they share its unit of work; it is disposable, so end it
 * when done.
 */
using System;
using Brabenex.Model.Data.Repositories;

namespace Brabenex.Model.Data
{
	/// <summary>
	/// A unit of work over the city data, giving its repositories.
	/// </summary>
	public interface ISession : IDisposable
	{
		ICompaniesRepository CompaniesRepo { get; }
		IActivitiesRepository ActivitiesRepo { get; }
		IActivityRubricsRepository ActivityRubricsRepo { get; }
		IAddressesRepository AddressesRepo { get; }
		IMapDataRepository MapDataRepo { get; }
		IRubricsRepository RubricsRepo { get; }
		IPTRepository PTRepo { get; }
		IStartupAdRepo StartupAdRepo { get; }
		IMapAdSlidesRepository MapAdSlidesRepo { get; }

		/// <summary>
		/// HasChanges tells whether the session holds unsaved changes; Save writes them.
		/// </summary>
		bool HasChanges { get; }
		void Attach(object entity);
		void OpenConnection();
		void Save();
	}
}
