/*
 * Presents a fixed, single-section list of match levels; picking any row closes this view model.
 */
using System.Collections.Generic;
using System.Linq;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;

namespace ObsaVik
{
	public class MatchLevelViewModel : DortalixViewModel
	{
		public MatchLevelViewModel()
		{
            // Section1 holds the low, medium and high labels in that order.
            _items = new Dictionary<string, List<string>>
			{
				{
					"Section1", new List<string>
						{ 
                            SimpleStrings.MatchLevelLow,
                            SimpleStrings.MatchLevelMedium,
                            SimpleStrings.MatchLevelHigh
						}
				},
			};
		}

        DelegateCommand<string> _rowSelectedCommand;
        readonly Dictionary<string, List<string>> _items;

		public DelegateCommand<string> RowSelectedCommand
		{
			get
			{
				if (_rowSelectedCommand == null) 
				{
					// Closes this view model whichever string is selected.
					_rowSelectedCommand = new DelegateCommand<string>(
						typedItem => { Close(this); });
				}

				return _rowSelectedCommand;
			}
		}

		public IEnumerable<IGrouping<string, string>> Items
		{
			get
			{
				// Rebuilt on each get by grouping the flattened section/label pairs back by
				// section, giving one group of three.
				return FlattenedItems().GroupBy(x => x.Key, x => x.Value);
			}
		}

		IEnumerable<KeyValuePair<string, string>> FlattenedItems()
		{
			// Yields one pair per label, tagged with its section key.
			foreach (var section in _items.Keys) 
			{	
				foreach (var item in _items[section]) 
					yield return new KeyValuePair<string, string>(section, item);
			}
		}
	}
}
