using System;
using DORTALIX.ViewModels;

namespace ObsaVik
{
    /// <summary>
    /// Shared base for the screens that show one content page as HTML under a title.
    /// </summary>
    public abstract class BaseHtmlViewModel : DortalixViewModel
    {
        protected IQuestionService _questionService;
        IDisposable _subscription;
        string _htmlContent;

        protected BaseHtmlViewModel(IQuestionService questionService)
        {
            _questionService = questionService;
        }

        /// <summary>
        /// Not public: the loader calls every public Init, and this one is called by the
        /// subclass's own Init with the service call that supplies its text. The text follows
        /// every later emission.
        /// </summary>
        protected void Init(Func<IQuestionService, IObservable<string>> selector)
        {
            _subscription?.Dispose();
            _subscription = selector(_questionService).Subscribe(html => HtmlContent = html);
        }

        public abstract string Title { get; }

        public string HtmlContent
        {
            get { return _htmlContent; }
            set { SetProperty(ref _htmlContent, value); }
        }
    }
}
