/*
 * Turns a question's selected position in Options into that option's own Index value, or -1 when
 * nothing is selected; the results post sends this value for each answer.
 */
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using ObsaVik.ModelTypes;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using ObsaVik.Services;
using ObsaVik.TestsService;

namespace ObsaVik.ViewModels
{
    public static class QuestionExtensions
    {
        public static int SelectedOptionIndex(this Question question)
        {
            var selectedOption = question.SelectedOption;

            return selectedOption == null ? -1 : question.Options[selectedOption.Value].Index;
        }
    }
}
