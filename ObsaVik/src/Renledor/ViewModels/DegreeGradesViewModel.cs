/*
 * Subscribes to the degree grades from the question service and replaces Items with a read-only
 * copy each time the source emits. Title is set right away, before any list arrives.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DORTALIX.ViewModels;
using Renledor.Services;
using ObsaVik;

namespace Renledor.ViewModels
{
	public class DegreeGradesViewModel 
		: ItemsViewModel, IListWithTitleViewModel<string>
	{
		public DegreeGradesViewModel(IQuestionService questionService) : base(questionService)
		{
		}

		public void Init(string title)
		{
			_questionService.DegreeGrades()
							 .Subscribe(x=> Items = new ReadOnlyCollection<string>(x.ToList()));
			Title = title;
		}
	}
}
