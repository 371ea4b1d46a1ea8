/*
 * Subscribes to the degree types from the question service and replaces Items with a read-only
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
	public class DegreeTypesViewModel : ItemsViewModel, IListWithTitleViewModel<string>
	{
		public DegreeTypesViewModel(IQuestionService questionService) : base(questionService)
		{
		}

		public void Init(string title)
		{
			_questionService.DegreeTypes()
				.Subscribe(x => Items = new ReadOnlyCollection<string>(x.ToList()));
			Title = title;
		}
	}
}
