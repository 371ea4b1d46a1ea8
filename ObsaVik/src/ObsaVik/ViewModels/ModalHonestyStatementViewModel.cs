using System;
using ObsaVik.Extensions;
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
            // The statement is a content page, fetched here as the Settings entry does.
            _services.TaskCacheService.Cache(_services.QuestionService.UpdateContentPagesAsync, TaskCacheServiceKeys.QuestionServiceUpdateContentPages, TaskCacheServiceKeys.SuccessPredicate).Forget();
        }

        public string HtmlContent
        {
            get { return _htmlContent; }
            set { SetProperty(ref _htmlContent, value); }
        }
    }
}
