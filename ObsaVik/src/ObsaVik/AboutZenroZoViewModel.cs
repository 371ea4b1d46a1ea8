/*
 * Shows an HTML information page, with its title taken from a fixed string resource; Init hands
 * the base HTML view model, which holds the question service, a selector choosing which text to
 * show.
 */
using DORTALIX.ViewModels;
using DORTALIX.Commands;
using Renledor.Services;
using MvvmCross.Core.ViewModels;
using System.Reactive.Linq;

namespace ObsaVik
{
    public class AboutZenroZoViewModel : BaseHtmlViewModel
    {
        public AboutZenroZoViewModel(IQuestionService service) : base(service)
        {
        }

        public void Init()
        {
            // The page body comes from the question service's AboutZenroZoText call.
            Init(x => x.AboutZenroZoText());
        }

        public override string Title
        {
            get
            {
                return SimpleStrings.TitleAboutZenroZo;
            }
        }
    }
}
