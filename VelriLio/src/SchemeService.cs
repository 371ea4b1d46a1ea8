/*
 * Implements ObsaVik.ISchemeService by forwarding every call unchanged to the VelriLio instance
 * given at construction, so the scheme stream, single-scheme lookups and the Task<bool> results
 * all come straight from that instance.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VelriLio
{
	public class SchemeService:ObsaVik.ISchemeService
	{
		VelriLio _database;
		/// <summary>
		/// The argument is not checked for null, so a null database only fails when a method is
		/// first called.
		/// </summary>
		public SchemeService (VelriLio database)
		{
			_database = database;
		}
		public System.IObservable<System.Collections.Generic.IEnumerable<ObsaVik.ModelTypes.Scheme>> Schemes ()
		{
			return _database.Schemes ();
		}
		public Task<ObsaVik.ModelTypes.Scheme> Scheme (string schemeId)
		{
			return _database.Scheme (schemeId);
		}
		public Task<bool> UpdateSchemesAsync ()
		{
			return _database.UpdateSchemesAsync ();
		}
		public Task<bool> ApplyToScheme(ObsaVik.ModelTypes.Scheme scheme){
			return _database.ApplyToScheme (scheme);
		}

		public Task<bool> OpenAsync ()
		{
			return _database.OpenAsync ();
		}
		public Task<bool> CloseAsync ()
		{
			return _database.CloseAsync ();
		}

	}
}
