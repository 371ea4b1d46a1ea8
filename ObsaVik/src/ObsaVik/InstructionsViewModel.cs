/*
 * Loads the question set for a category and type through the task cache, then exposes the HTML of
 * its instruction pre-test screen as the bindable Html property, which Init fills.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Threading.Tasks;
using System.Linq;

using MvvmCross.Core.ViewModels;

using DORTALIX.Commands;
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik
{	
	public class InstructionsViewModel : BaseTestViewModel
	{

		public InstructionsViewModel(  Renledor.Services.ITestCompositeService services) : base(services)
		{
		}

		const string _instructionScreen = "instruction";
		
		public async Task Init(QuestionSetCategory category, QuestionSetType type)
		{
			InitQuestionSet( category, type);
			// The factory turns the question service's observable into a task and is passed to the
			// cache, so the request may be skipped when this key already holds a result.
			var cache_key = TaskCacheServiceKeys.QuestionSet(category, type);
			// Request the question set and cache it.
			var questionSet = await _services.TaskCacheService.Cache( () => _services.QuestionService.QuestionSet(category, type).ToTask(), cache_key );
			
			var screens = questionSet.PreTestScreens;
			var preTestScreen = (screens.Where (x=> x.Screen == _instructionScreen)).FirstOrDefault();
			// If no pre-test screen is named instruction, Html keeps its previous value.
			if(preTestScreen != null)
				Html = preTestScreen.Html;
			
		}

		string _html;
		public string Html 
		{ 
			get {return _html; }
			set { this.SetProperty(ref _html, value); }
		}
	}
}
