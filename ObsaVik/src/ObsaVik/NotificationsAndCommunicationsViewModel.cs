/*
 * Lists the current user's communication preferences as grouped, toggleable rows and writes
 * changes back through the user service. Init reads the user once, builds three single-option
 * sections in RawItems, flattens them to section/option pairs and groups them into Items. Toggling
 * a row copies its value onto the matching user flag and then posts and saves the user; selecting
 * the match row opens the match-level screen, and the link command opens the privacy policy for
 * the two employer options. Init must run before Items is read, or Items stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using Renledor.Services;

namespace ObsaVik
{
	public class NotificationsAndCommunicationsViewModel : DortalixViewModel
	{		
        IUserService _userService;

        public NotificationsAndCommunicationsViewModel (IUserService userService)
		{
            _userService = userService;
		}

		public void Init()
		{	
			// Options are snapshotted from CurrentUser here; later toggles change the user but do
			// not rebuild Items.
			Items = FlattenedItems(_userService.CurrentUser).GroupBy(x => x.Key, x => x.Value);
		}

		DelegateCommand<string> _rowSelectedCommand;
		public DelegateCommand<string> RowSelectedCommand
		{
			get
			{	
				if (_rowSelectedCommand == null) 
				{
					_rowSelectedCommand = new DelegateCommand<string>(
						typedItem => {
							// Only the NaCMyMatch row navigates, to MatchLevelViewModel; any other
							// string is ignored.
							if (typedItem == SimpleStrings.NaCMyMatch)
                            {
                                ShowViewModel<MatchLevelViewModel>();
                            }
					});
				}

				return _rowSelectedCommand;
			}
		}


        DelegateCommand<CommunicationOption> _rowToggleCommand;
        public DelegateCommand<CommunicationOption> RowToggleCommand
        {
            get
            {	
                // Created on first read and reused afterwards.
                _rowToggleCommand = _rowToggleCommand ?? new DelegateCommand<CommunicationOption>(
                    async communicationOption => {
                        var user = _userService.CurrentUser;
                    // Each Id sets exactly one user flag to the row's Value; for example, toggling
                    // the AllowSearching row off sets AllowSearchingByEmployers to false. An Id
                    // outside these three changes nothing but still reaches the save below.
                    switch (communicationOption.Id)
                    {
                        case CommunicationOptionId.ReceiveCommunicationsFromRenledor:
                            user.ReceiveCommunicationsFromRenledor = communicationOption.Value;
                            break;
                        case CommunicationOptionId.ReceiveCommunicationsFromEmployer:
                            user.ReceiveCommunicationsFromEmployers = communicationOption.Value;
                            break;
                        case CommunicationOptionId.AllowSearching:
                            user.AllowSearchingByEmployers = communicationOption.Value;
                            break;
                    }
                    
                    // Runs after the switch so the posted user already carries the new value.
                    await _userService.PostAndSaveUserAsync();
                });
            
                return _rowToggleCommand;
            }
        }

        /// <summary>
        /// Builds three sections, each holding a single option whose Value is copied from the
        /// matching flag on the given user; titles come from SimpleStrings.
        /// </summary>
        Dictionary<string, List<CommunicationOption>>RawItems(User user)
        {
            return  new Dictionary<string, List<CommunicationOption>>
			{
                {
                    "Section1", new List<CommunicationOption>
						{
                            new CommunicationOption
                            {
                                Id = CommunicationOptionId.ReceiveCommunicationsFromRenledor, 
                                Title = SimpleStrings.CommunicationReceiveFromRenledor,
                                Value = user.ReceiveCommunicationsFromRenledor
                            }
						}
                },
                {
                    "Section2", new List<CommunicationOption>
						{
							new CommunicationOption
							{
                                Id = CommunicationOptionId.ReceiveCommunicationsFromEmployer, 
								Title = SimpleStrings.CommunicationReceiveFromEmployers,
                                Value = user.ReceiveCommunicationsFromEmployers
							}
                        }
                },
                {
					"Section3", new List<CommunicationOption>
						{
							new CommunicationOption
							{
                                Id = CommunicationOptionId.AllowSearching, 
                                Title = SimpleStrings.CommunicationAllowSearching,
                                Value = user.AllowSearchingByEmployers
							}
                        }
                },
            };
        }

        /// <summary>
        /// Null until Init assigns it through the setter.
        /// </summary>
        IEnumerable<IGrouping<string, CommunicationOption>> _items;
		public IEnumerable<IGrouping<string, CommunicationOption>> Items
		{
			get
			{
				return _items;
			}
			set
			{
                SetProperty (ref _items, value);
			}
		}

        /// <summary>
        /// Yields a (section, option) pair for every option in RawItems so GroupBy in Init can
        /// regroup them; with one option per section, Items ends up as three groups of one.
        /// </summary>
        IEnumerable<KeyValuePair<string, CommunicationOption>> FlattenedItems(User user)
		{
            var items = RawItems(user);

			foreach (var section in items.Keys) 
			{	
                foreach (var item in items[section]) {
					yield return new KeyValuePair<string, CommunicationOption>(section, item);
                }
			}
		}

        OneTimeCommand<CommunicationOptionId> _linkCommand;
        public OneTimeCommand<CommunicationOptionId> LinkCommand
        {
            get
            {
                // The DelegateCommand is wrapped in OneTimeCommand and built once on first read.
                _linkCommand = _linkCommand ?? new OneTimeCommand<CommunicationOptionId>(new DelegateCommand<CommunicationOptionId>(
                    id => {
                        // Both employer options link to the privacy policy; the Renledor option and
                        // any other Id open nothing.
                        switch (id)
                        {
                            case CommunicationOptionId.ReceiveCommunicationsFromEmployer:
                                ShowViewModel<PrivacyPolicyViewModel>();
                                break;
                            case CommunicationOptionId.AllowSearching:
                                ShowViewModel<PrivacyPolicyViewModel>();
                                break;
                            default:
                                break;
                        }
                    }
                ));
                return _linkCommand;
            }
        }
	}
}
