using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik
{
	/// <summary>
	/// Serves questions in Id order, one after another, without estimating ability.
	/// </summary>
	public class SequentialTestsService : AbstractTestsService
	{
		protected int _nextQuestionIndex;

		public SequentialTestsService(IStatisticsService statisticsService, IQuestionService questionService, QuestionSetCategory questionSetCategory, QuestionSetType questionSetType) :
			base(statisticsService, questionService, questionSetCategory, questionSetType)
		{
			_nextQuestionIndex = 0;

			SortQuestions();
		}

		public override Question Next()
		{
			// Returns null once every question has been served.
			if (_nextQuestionIndex == TotalQuestionCount)
			{
				return null;
			}

			var nextQuestion = _questionList[_nextQuestionIndex];
			_nextQuestionIndex++;

			return nextQuestion;
		}

		private void SortQuestions()
		{
			_questionList.Sort(SequentialTestQuestionComparer.Default);
	  	}

		public class SequentialTestQuestionComparer: IComparer<Question>	
			
		{
			public static SequentialTestQuestionComparer Default = new SequentialTestQuestionComparer();

			public SequentialTestQuestionComparer()
			{
			}

			/// <summary>
			/// Orders questions by dotted Id, with Order breaking ties.
			/// </summary>
			public int Compare(Question x, Question y)
			{
				// If they are the same object, they are equal.
				if (x == y)
					return 0;

				// Question Ids are encoded such that components are separated by '.'
				// compare each component from left to right
				// component is an integer sort numerically
				// component is a char, sort lexically
				// e.g.
				// 1.1, 1.2,  1.3, 1.4, 1.4.2, 1.4.10  (components of 2nd level are numeric)
				// 1.1, 1.2, 1.3, 1.4, 1.4.a, 1.4.b    (components of 2nd level are lexical)
				// the order defined in the Order metadata property is used as tie breaker only


				var comp1 = x.Id.Split('.');
				var comp2 = y.Id.Split('.');

				for (var i = 0; i < comp1.Length && i < comp2.Length; i++)
				{
					var num1 = 0;
					var num2 = 0;

					// A failed parse leaves zero, so a component of "0" is compared as text.
					Int32.TryParse(comp1[i], out num1);
					Int32.TryParse(comp2[i], out num2);

					//component is a number
					if (num1 != 0 && num2 != 0)
					{
						var comp = num1.CompareTo(num2);
						if (comp != 0)
						{
							return comp;
						}
					}
					else
					{
						//lexical comparison
						var comp = comp1[i].CompareTo(comp2[i]);
						if (comp != 0)
						{
							return comp;
						}
					}

				}

				// When one Id is a prefix of the other, the shorter Id sorts first, for example
				// 1.4 before 1.4.2.
				if (comp1.Length < comp2.Length)
					return -1;

				if (comp2.Length < comp1.Length)
					return 1;
				
				// If ids are same (which can happen for question sets), use order.
				var xOrder = x.Order.HasValue ? x.Order.Value : 0;
				var yOrder =  y.Order.HasValue ? y.Order.Value : 0;

				// return ordering reflecting the ordering within the original question set
				return xOrder.CompareTo(yOrder);
			}

		}

		public override IReadOnlyList<ReadOnlyCollection<bool>> PracticeScenarioResults
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the whole question list, including questions that have not been served yet.
		/// </summary>
		public override IReadOnlyCollection<Question> AnsweredQuestions
		{
			get
			{
				return new ReadOnlyCollection<Question>(_questionList);
			}
		}

		public override double RaschAbilityEstimate
		{
			get
			{
				return 0.0; // no measure
			}
		}
	}
}
