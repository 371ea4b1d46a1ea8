using System;
using System.Linq;
using Renledor.ViewModels;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// The graduation years offered in the degree steps, built on the spot: from
    /// StartYearDifference years ago to EndYearDifference years ahead.
    /// </summary>
    public class GraduationYearViewModel : ItemsViewModel
    {
        public GraduationYearViewModel(IQuestionService questionService) : base(questionService)
        {
        }

        public void Init(string title)
        {
            var first = DateTime.Now.Year - ViewModelConstants.StartYearDifference;
            Items = Enumerable.Range(first, ViewModelConstants.StartYearDifference + ViewModelConstants.EndYearDifference + 1)
                .Select(year => year.ToString()).ToList();
            Title = title;
        }
    }
}
