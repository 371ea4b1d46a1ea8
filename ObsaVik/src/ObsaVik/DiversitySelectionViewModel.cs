/*
 * Init picks one of the question service's data streams by category and subscribes to it, so each
 * value it emits replaces Items. RowSelectedCommand then writes the picked string into the
 * matching field of a mapped copy of the current user and posts that copy. Init must run before
 * the command fires, because the command reads the category Init stores, and the subscription
 * stays in the dispose bag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DORTALIX;
using DORTALIX.Commands;
using Renledor.Services;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;
using ObsaVik;
using AutoMapper;
using System.Runtime.ExceptionServices;


namespace ObsaVik
{
	/// <summary>
	/// Lists the choices for one diversity category and saves the one the user picks.
	/// </summary>
	public class DiversitySelectionViewModel :DortalixViewModel
	{
		private DiversityCategory _divCategory;
		private IQuestionService _questionService;
		private Renledor.Services.IUserService _userService;
		private Renledor.Services.IUserFeedbackService _userFeedbackService;
		private AutoMapper.IMapper _mapper;
		private DisposeBag _disposeBag = new DisposeBag();
		/// <summary>
		/// Starts empty, so Items is never null before the first data arrives.
		/// </summary>
		private List<string> _items = new List<String>();

		public DiversitySelectionViewModel(IQuestionService questionService, Renledor.Services.IUserService userService, IUserFeedbackService userFeedbackService,
		AutoMapper.IMapper mapper)
		{
			_questionService = questionService;
			_userService = userService;
			_userFeedbackService = userFeedbackService;
			_mapper = mapper;
		}

		/// <summary>
		/// A second call adds a second subscription to the bag, and both keep updating Items.
		/// </summary>
		public void Init(DiversityCategory divCategory)
		{
			_divCategory = divCategory;

			IObservable<IEnumerable<string>> observableData = null;

			// This chain must cover the same categories in the same way as the chain in
			// RowSelectedCommand, or a category could list choices that are then saved to no
			// field.
			if (divCategory == DiversityCategory.DivGenderIdentity)
			{
				observableData = _questionService.GenderData();
			}
			else if (divCategory == DiversityCategory.DivEthnicGroup)
			{
				observableData = _questionService.EthnicityData();
			}
			else if (divCategory == DiversityCategory.DivSexualOrientation)
			{
				observableData = _questionService.SexualOrientationData();
			}
			else if (divCategory == DiversityCategory.DivYearBorn)
            {
				observableData = _questionService.BornYearData();
			}
			else if (divCategory == DiversityCategory.DivReligion)
            {
				observableData = _questionService.ReligionData();
			}

			// Items is replaced and raised when the data arrives, and an unknown category leaves
			// observableData null.
			_disposeBag.Add(observableData.Subscribe(x => SetProperty(ref _items, x.ToList<string>(), nameof(Items))));

		}

		public IEnumerable<string> Items
		{
			get
			{
				return _items;
			}
		}

		AsyncDelegateCommand<string> _rowSelectedCommand;


		/// <summary>
		/// Built once, on the first read, and reused for every later read.
		/// </summary>
		public AsyncDelegateCommand<string> RowSelectedCommand
		{
			get 
			{
				if (_rowSelectedCommand == null)
				{
					_rowSelectedCommand = new AsyncDelegateCommand<string>(

						async (string typedItem) =>
						{
							// The user is mapped to a fresh copy, so the current user stays
							// unchanged if the save fails.
							var user = _mapper.Map<Renledor.Services.User>(_userService.CurrentUser);

							// A category with no branch here leaves the copy unchanged, yet it is
							// still posted and the view still closes if the post succeeds.
							if (_divCategory == DiversityCategory.DivGenderIdentity)
							{
								user.Gender = typedItem;
							}
							else if (_divCategory == DiversityCategory.DivEthnicGroup)
							{
								user.Ethnicity = typedItem;
							}
							else if (_divCategory == DiversityCategory.DivSexualOrientation)
							{
								user.SexualOrientation = typedItem;
							}
							else if (_divCategory == DiversityCategory.DivYearBorn)
							{
								user.BornYear = typedItem;
							}
							else if (_divCategory == DiversityCategory.DivReligion)
							{
								user.Religion = typedItem;
							}

							var success = await _userService.PostAndSaveUserAsync(user);

							if (success)
							{
								// The view closes only on a successful save; on failure it stays
								// open and shows an alert.
								Close(this);
							}
							else
							{
								_userFeedbackService.ShowAlert(new UserFeedbackDetails() 
								{ 
									Ok = SimpleStrings.MessageAlertDismissButtonText,
									Message = SimpleStrings.DiversityInformationUpdateFailureMessage
								});
							}

						});
				}

				return _rowSelectedCommand;
			}
		}
	}
}
