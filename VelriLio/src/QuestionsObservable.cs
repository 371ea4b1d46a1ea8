/*
 * Feeds an observer the questions of one question set, read from a Couchbase Lite view. It posts
 * once from an immediate run of the query, then again each time the live query reports changed
 * rows. Callers create it through QuestionsSubscribe, and disposing it completes the observer and
 * stops the live query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Couchbase.Lite;
using ObsaVik.ModelTypes;

namespace VelriLio
{
	public class QuestionsObservable : IDisposable
	{
		bool _disposing;
		LiveQuery _liveQuery;
		IObserver<IEnumerable<Question>> _observer;

		private QuestionsObservable(IObserver<IEnumerable<Question>> observer, QuestionSet questionSet, View questionsView)
		{
			_observer = observer;

			var query = questionsView.CreateQuery();
			// Before makes the view index catch up with the database before the query runs, so the
			// first post reflects current documents.
			query.IndexUpdateMode = IndexUpdateMode.Before;
			query.StartKey = new List<object>() { questionSet.Id };
			// Keys are compound arrays starting with the set id, and the empty dictionary sorts
			// after other values in Couchbase collation, so every key of the form [id, anything]
			// falls inside the range.
			query.EndKey = new List<object>() { questionSet.Id, new Dictionary<string, object>(){} };

			this.PostRows (query.Run ());

			_liveQuery = query.ToLiveQuery ();
			_liveQuery.Changed += LiveQueryFired;
			_liveQuery.Start ();
		}

		Question QuestionFromDocument(Document doc)
		{
			var res = new Question();
			res.FillFromDocument(doc);
			return res;
		}

		void PostRows(QueryEnumerator rows)
		{
			List<Question> questions = new List<Question>();

			foreach (var row in rows)
			{
				try
				{
					questions.Add(QuestionFromDocument(row.Document));
				}
				catch (Exception ex)
				{
					// A row that fails to convert is reported with its document attached and
					// skipped, so the remaining questions are still posted.
					ex.Data["Document"] = row.Document;
					Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Error);
				}
			}

			// An empty result posts nothing, so the observer keeps its previous list.
			if (questions.Count () > 0)
			{
				_observer.OnNext(questions);
			}
		}

		void LiveQueryFired (object sender, QueryChangeEventArgs changed)
		{
			this.PostRows (changed.Rows);
		}

		public static QuestionsObservable QuestionsSubscribe(IObserver<IEnumerable<Question>> observer, QuestionSet questionSet, View questionsView)
		{
			return new QuestionsObservable (observer, questionSet, questionsView);
		}

		#region IDisposable

		public void Dispose()
		{
			// The flag makes later calls no-ops, so OnCompleted is sent once.
			if (!this._disposing)
			{
				this._disposing = true;
				this._observer.OnCompleted();
				this._liveQuery.Stop();
				this._liveQuery.Changed -= LiveQueryFired;
			}
		}

		#endregion

	}
}
