using System;
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// The honesty statement opened from the pre-test screens, shown in the test's colours.
    /// </summary>
    public class ModalHonestyStatementViewModel : BaseTestViewModel
    {
        IDisposable _subscription;
        string _htmlContent;

        public ModalHonestyStatementViewModel(ITestCompositeService services) : base(services)
        {
        }

        public void Init(QuestionSetCategory category, QuestionSetType type)
        {
            InitQuestionSet(category, type);
            _subscription?.Dispose();
            _subscription = _services.QuestionService.HonestyStatementText().Subscribe(html => HtmlContent = html);
        }

        public string HtmlContent
        {
            get { return _htmlContent; }
            set { SetProperty(ref _htmlContent, value); }
        }
    }
}
