/*
 * Shows the honesty statement page: the question service goes to the base HTML view model, Init
 * passes a lambda calling HonestyStatementText, and Title gives the heading.
 */
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core;
using MvvmCross.Platform;
using System.Reactive.Linq;
namespace ObsaVik
{
	public class HonestyStatementViewModel: BaseHtmlViewModel
	{
        public HonestyStatementViewModel (IQuestionService service)
			: base(service)
		{
		}

        public void Init()
        {
            Init(x => x.HonestyStatementText());
        }

        public override string Title
        {
            get { return SimpleStrings.TitleHonestyStatement; }
        }
    }
}
