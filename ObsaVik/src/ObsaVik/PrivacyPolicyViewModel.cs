/*
 * Shows the privacy policy page: the question service goes to the base HTML view model, Init
 * passes a lambda calling PrivacyPolicyText, and Title gives the heading.
 */
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core;
using MvvmCross.Platform;
using System.Reactive.Linq;
namespace ObsaVik
{
	public class PrivacyPolicyViewModel : BaseHtmlViewModel
	{
        public PrivacyPolicyViewModel (IQuestionService service)
			: base(service)
		{
		}

        public void Init()
        {
            Init(x => x.PrivacyPolicyText());
        }

        public override string Title
        {
            get { return SimpleStrings.TitlePrivacyPolicy; }
        }
    }
}
