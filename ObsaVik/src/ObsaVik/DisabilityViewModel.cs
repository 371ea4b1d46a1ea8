/*
 * Shows the disability page: the base HTML view model receives the question service, Init hands it
 * a lambda calling DisabilityText, and Title supplies the heading.
 */
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core;
using MvvmCross.Platform;
using System.Reactive.Linq;
namespace ObsaVik
{
	public class DisabilityViewModel : BaseHtmlViewModel
	{
        public DisabilityViewModel (IQuestionService service)
			: base(service)
		{
		}

        public void Init()
        {
            Init(x => x.DisabilityText());
        }

        public override string Title
        {
            get { return SimpleStrings.TitleDisability; }
        }
    }
}
