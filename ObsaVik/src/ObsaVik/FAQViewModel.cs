/*
 * Shows the FAQ page by passing the question service to the base HTML view model and a lambda
 * calling FaqText to its Init.
 */
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core;
using MvvmCross.Platform;
using System.Reactive.Linq;
namespace ObsaVik
{
	public class FAQViewModel : BaseHtmlViewModel
	{
        public FAQViewModel (IQuestionService service)
			: base(service)
		{
		}

        public void Init()
        {
            Init(x => x.FaqText());
        }

        public override string Title => SimpleStrings.TitleFAQs;
    }
}
