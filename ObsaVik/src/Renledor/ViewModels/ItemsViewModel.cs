/*
 * Base for list view models. It keeps the question service for subclasses, a plain Title without
 * change notification, and an Items list that starts empty.
 */
using System.Collections.Generic;
using DORTALIX.ViewModels;
using Renledor.Services;
using ObsaVik;

namespace Renledor.ViewModels
{
    public abstract class ItemsViewModel : DortalixViewModel
    {
        internal IQuestionService _questionService;
        public ItemsViewModel(IQuestionService questionService) 
        {
            _questionService = questionService;
        }

        public string Title { get; set; }

        private IReadOnlyList<string> _items = new List<string>();
        public IReadOnlyList<string> Items
        {
            get { return _items; }
            // Assigning a different list instance raises PropertyChanged. Reassigning the same
            // instance does not.
            set { SetProperty(ref _items, value); }
        }
    }
}
