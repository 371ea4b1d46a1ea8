/*
 * Feeds an observer the scenarios of a question set, each carrying the questions whose
 * ScenarioTypeId equals its id. Questions come from a one-off query over the set's key range, and
 * scenarios come from a live query over the whole scenarios view. Each post first refetches the
 * questions if their last result has gone stale and then rebuilds every scenario from the rows.
 * Disposing completes the observer once and stops the live query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Couchbase.Lite;
using ObsaVik.ModelTypes;

namespace VelriLio
{
	public class ScenariosObservable : IDisposable
	{
		bool _disposing;
		LiveQuery _scenariosQuery;
		Query _questionsQuery;
		QueryEnumerator _questionsRows;
		List<Question> _questions;
		IObserver<IEnumerable<Scenario>> _observer;

		private ScenariosObservable(IObserver<IEnumerable<Scenario>> observer, QuestionSet questionSet, View questionsView, View scenariosView)
		{
			_observer = observer;

			// Sets of any other category complete at once and start no query, so Dispose must
			// allow for a null live query and sends no second OnCompleted.
			if(!questionSet.Category.HasScenarios())
			{
				_observer.OnCompleted ();
				_disposing = true;
				return;
			}

			_questionsQuery = questionsView.CreateQuery();
			_questionsQuery.IndexUpdateMode = IndexUpdateMode.Before;
			_questionsQuery.StartKey = new List<object>() { questionSet.Id };
			// The empty dictionary sorts after other values, so the range covers every compound
			// key that starts with the set id.
			_questionsQuery.EndKey = new List<object>() { questionSet.Id, new Dictionary<string, object>(){} };

			// Questions must be loaded before the first PostRows, which reads both _questionsRows
			// and _questions.
			this.FetchQuestions ();

			var scenariosQuery = scenariosView.CreateQuery();
			scenariosQuery.IndexUpdateMode = IndexUpdateMode.Before;
			// No key range is set, so every row of the scenarios view is read.
			this.PostRows (scenariosQuery.Run ());

			_scenariosQuery = scenariosQuery.ToLiveQuery();
			_scenariosQuery.Changed += LiveQueryFired;
			_scenariosQuery.Start ();
		}

		Question QuestionFromDocument(Document doc)
		{
			var res = new Question();
			res.FillFromDocument(doc);
			return res;
		}

		void FetchQuestions()
		{
			_questionsRows = _questionsQuery.Run();

			// Ordering by Order here carries through to each scenario, because the filter in
			// ScenarioFromDocument keeps the list's sequence.
			_questions = _questionsRows.Select(x => QuestionFromDocument(x.Document)).OrderBy(x => x.Order).ToList();
		}

		Scenario ScenarioFromDocument(Document doc)
		{
			var res = new Scenario();
			res.FillFromDocument(doc);

			var query = from question in _questions
			            where res.Id == question.ScenarioTypeId
			            select question;

            res.Questions = query.ToList ();

			return res;
		}

		void PostRows(QueryEnumerator rows)
		{
			// Stale reports that the database changed since the question query ran, and refetching
			// keeps the attached questions in step with the new scenario rows.
			if (_questionsRows.Stale)
			{
				this.FetchQuestions();
			}

			List<Scenario> scenarios = new List<Scenario>();
			
			foreach (var row in rows)
			{
				var scenario = ScenarioFromDocument(row.Document);

				// Scenarios without matching questions are left out; for example, three rows of
				// which only one matches two questions post a list of one.
				if (scenario.Questions != null && scenario.Questions.Count() > 0)
					scenarios.Add(ScenarioFromDocument(row.Document));
			}

			// An empty result posts nothing, so the observer keeps its previous list.
			if (scenarios.Count () > 0)
			{
				_observer.OnNext (scenarios);
			}
		}

		void LiveQueryFired (object sender, QueryChangeEventArgs changed)
		{
			this.PostRows (changed.Rows);
		}

		public static ScenariosObservable ScenariosSubscribe(IObserver<IEnumerable<Scenario>> observer, QuestionSet questionSet, View questionsView, View scenariosView)
		{
			return new ScenariosObservable (observer, questionSet, questionsView, scenariosView);
		}

		#region IDisposable

		public void Dispose()
		{
			if (!this._disposing)
			{
				this._disposing = true;
				this._observer.OnCompleted();
				if (this._scenariosQuery != null)
				{
					this._scenariosQuery.Stop ();
					this._scenariosQuery.Changed -= LiveQueryFired;
					this._scenariosQuery = null;
				}
			}
		}

		#endregion

	}
}
