/*
 * Shows the terms and conditions page by handing the question service to the base HTML view model
 * and a lambda calling TermsAndConditionsText to Init.
 */
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core;
using MvvmCross.Platform;
using System.Reactive.Linq;
namespace ObsaVik
{
	public class TermsConditionsViewModel : BaseHtmlViewModel
	{
        public TermsConditionsViewModel (IQuestionService service)
			: base(service)
		{
		}

        public void Init()
        {
            Init(x => x.TermsAndConditionsText());
        }

        public override string Title => SimpleStrings.TitleTnCs;
    }
}
