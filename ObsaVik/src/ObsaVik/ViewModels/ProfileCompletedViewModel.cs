/*
 * Shows the screen after the profile is finished. Init stores whether the user is on the initial
 * journey and sets the ShowTestHexagon boot state. BeginTestsCommand sets that boot state again,
 * then navigates to the test hexagon screen with the clear-bundle navigation mode.
 */
namespace ObsaVik.ViewModels
{
	using AutoMapper;

	using DORTALIX.Commands;

	using MvvmCross.Core.ViewModels;

	public class ProfileCompletedViewModel : MvxViewModel
	{
		private DelegateCommand _beginTestsCommand;
		
		public BottomBarViewModel BottomBarViewModel = new BottomBarViewModel { CurrentPage = BottomBarPage.Profile };
		
		public ProfileCompletedViewModel()
		{ }

		private void NavigateToTestHexagonView()
		{
			UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowTestHexagon, true);
			this.ShowViewModel<SelectTestsHexagonViewModel>(null, ViewModelConstants.NavigationModeClearBundle);
		}

		public DelegateCommand BeginTestsCommand
		{
			get
			{
				// The command is built on first read and then reused, so every binding gets the
				// same instance.
				if (_beginTestsCommand == null)
					_beginTestsCommand = new DelegateCommand(NavigateToTestHexagonView);
				return _beginTestsCommand;
			}
		}

		private bool _initialJourney;

		public void Init(bool initialJourney)
		{
			this._initialJourney = initialJourney;
			UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowTestHexagon, true);

		}

		public bool InitialJourney
		{
			get
			{
				return this._initialJourney;
			}
			set
			{
				this.SetProperty(ref this._initialJourney, value);
			}
		}


	}
}
