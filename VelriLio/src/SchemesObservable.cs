/*
 * Feeds an observer every scheme in a view, sorted by WeightingScore from highest to lowest, and
 * drops soft-deleted schemes unless the user applied them. It posts once right away and again on
 * each live-query change, and disposing it completes the observer once and stops the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Couchbase.Lite;
using ObsaVik.ModelTypes;

namespace VelriLio
{
	public class SchemesObservable : IDisposable
	{
		bool _disposing;
		IObserver<IEnumerable<Scheme>> _observer;
		LiveQuery _schemesQuery;

		private SchemesObservable(IObserver<IEnumerable<Scheme>> observer, View schemesView)
		{
			_observer = observer;

			var query = schemesView.CreateQuery();
			this.PostRows(query.Run());
			_schemesQuery = query.ToLiveQuery();
			_schemesQuery.Changed += LiveQueryFired;
			_schemesQuery.Start();
		}

		Scheme SchemeFromDocument(Document doc)
		{
			var res = new Scheme();
			res.FillFromDocument(doc);
			return res;
		}

		void PostRows(QueryEnumerator rows)
		{
			List<Scheme> schemes = new List<Scheme>();

			foreach (var row in rows)
			{
				// Fancy removal of soft delete
				Scheme scheme = SchemeFromDocument (row.Document);
				// For example, a scheme with Deleted set and UserApplied set is kept, while one
				// with only Deleted set is dropped.
				bool keep = !scheme.Deleted || scheme.UserApplied;
				if (keep) {
					schemes.Add(SchemeFromDocument(row.Document));
				}
			}

			// OrderByDescending is deferred, so the sorting runs each time the observer enumerates
			// the result.
			var sortedSchemes = schemes.OrderByDescending (scheme => scheme.WeightingScore);

			// Unlike the question and scenario feeds, this one still posts an empty list.
			_observer.OnNext(sortedSchemes);
		}

		void LiveQueryFired(object sender, QueryChangeEventArgs changed)
		{
			this.PostRows (changed.Rows);
		}

		public static SchemesObservable SchemesSubscribe(IObserver<IEnumerable<Scheme>> observer, View schemesView)
		{
			return new SchemesObservable(observer, schemesView);
		}

		#region IDisposable

		public void Dispose()
		{
			if (!this._disposing)
			{
				this._disposing = true;
				this._observer.OnCompleted();
				if (this._schemesQuery != null)
				{
					this._schemesQuery.Stop();
					this._schemesQuery.Changed -= LiveQueryFired;
					this._schemesQuery = null;
				}
			}
		}

		#endregion
	}
}
