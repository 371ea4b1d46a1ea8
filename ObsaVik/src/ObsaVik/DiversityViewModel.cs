/*
 * Shows the current user's five diversity answers as rows, each pairing a localized label with its
 * value. It navigates to the privacy policy, or to a selection screen for the tapped category.
 * Initialize must run before Items has content. For navigation, a row's label string is turned
 * back into its category.
 */
using System.Collections.Generic;
using System.Text;
using DORTALIX;
using DORTALIX.Commands;
using Renledor.Services;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;
using ObsaVik.Extensions;
using System.Runtime.ExceptionServices;

namespace ObsaVik
{
	public class DiversityViewModel : DortalixViewModel
	{
		private IUserService _userService;
		private readonly List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();
		private OneTimeCommand _privacyPolicyCommand;
		private DelegateCommand<string> _rowSelectedCommand;

		public DiversityViewModel(IUserService userService)
		{
			_userService = userService;
		}

		public void Initialize()
		{
			var user = _userService.CurrentUser;

			// Clearing first lets Initialize run again without duplicating rows. The order of the
			// adds sets the row order.
			_items.Clear();

			_items.Add(new KeyValuePair<string, string>(SimpleStrings.ResourceManager.GetString(DiversityCategory.DivGenderIdentity.ToString()), user.Gender));
			_items.Add(new KeyValuePair<string, string>(SimpleStrings.ResourceManager.GetString(DiversityCategory.DivYearBorn.ToString()), user.BornYear));
			_items.Add(new KeyValuePair<string, string>(SimpleStrings.ResourceManager.GetString(DiversityCategory.DivEthnicGroup.ToString()), user.Ethnicity));
			_items.Add(new KeyValuePair<string, string>(SimpleStrings.ResourceManager.GetString(DiversityCategory.DivSexualOrientation.ToString()), user.SexualOrientation));
			_items.Add(new KeyValuePair<string, string>(SimpleStrings.ResourceManager.GetString(DiversityCategory.DivReligion.ToString()), user.Religion));

			// Items returns the same list instance, so bindings need this notification to re-read
			// it.
			RaisePropertyChanged("Items");
		}

		public IEnumerable<KeyValuePair<string, string>> Items
		{
			get
			{
				return _items;
			}
		}

		public OneTimeCommand PrivacyPolicyCommand
		{
			get
			{
				// Created once on first access and reused afterward.
				if (_privacyPolicyCommand == null)
				{
					_privacyPolicyCommand = new OneTimeCommand(
						new DelegateCommand (
							() => 
							{ 
								ShowViewModel<PrivacyPolicyViewModel> ();
							}
						)
					);
				}
				return _privacyPolicyCommand;
			}
		}

		public DelegateCommand<string> RowSelectedCommand
		{
			get 
			{
				if (_rowSelectedCommand == null)
				{
					_rowSelectedCommand = new DelegateCommand<string>(
						(string typedItem) =>
						{
							// The label must match a category's resource string exactly. Otherwise
							// the enum's default value is passed on.
							DiversityCategory divCat = typedItem.GetCategoryFromString<DiversityCategory>();
							ShowViewModel<DiversitySelectionViewModel>(new NavigationParameter<DiversityCategory>(divCat));
						}
					);
				}
				return _rowSelectedCommand; 
			}
		}
	}
}
