/*
 * Searchable university list. Init subscribes to the question service's university list, stores it
 * in _allUniversities, and sets Title and SearchTerm. UpdateSearch runs whenever the list arrives
 * or SearchTerm changes, so the two can happen in either order. A blank term shows the whole list.
 * Otherwise Items holds the names that contain the trimmed term, compared case-insensitively.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DORTALIX.ViewModels;
using Renledor.Services;
using ObsaVik;

namespace Renledor.ViewModels
{
    public class UKUniversitySearchViewModel : ItemsViewModel, ISearchListWithTitleViewModel<string>
    {
        public UKUniversitySearchViewModel(IQuestionService questionService) : base(questionService)
        {
        }

        ReadOnlyCollection<string> _allUniversities;

        public void Init(string title, string searchTerm = "")
        {
            _questionService.UKUniversities()
                .Subscribe(x =>
                {
                    _allUniversities = new ReadOnlyCollection<string>(x.ToList());
                    // Reapplies the current term to each newly emitted list.
                    UpdateSearch();
                });
            Title = title;
            SearchTerm = searchTerm;
        }

        private string _searchTerm;

        private void UpdateSearch()
        {
            // Before the list has loaded there is nothing to filter; its arrival runs this again.
            if (_allUniversities == null)
                return;
            if (string.IsNullOrWhiteSpace(_searchTerm))
            {
                Items = _allUniversities;
                return;
            }
            // Example: the term " Lon " becomes "lon" and keeps any name whose lowercase form
            // contains it, such as one with London in it.
            var sanitized = _searchTerm.Trim().ToLower();
            if (string.IsNullOrWhiteSpace(sanitized))
                return;
            // Each filter builds a new collection, so Items raises PropertyChanged even when the
            // matches are the same.
            Items = new ReadOnlyCollection<string>(_allUniversities.Where(x => x.ToLower().Contains(sanitized)).ToList());
        }

        public string SearchTerm 
        {
            get { return _searchTerm; }
            set
            {
                // Filtering reruns only when the term actually changes.
                if (SetProperty(ref _searchTerm, value))
                {
                    UpdateSearch();
                }
            }
        }
    }
}
