/*
 * Groups four services behind one ITestCompositeService object. The constructor stores each
 * argument as given, including null, and the private setters keep them from being replaced from
 * outside.
 */
using ObsaVik;

namespace Renledor.Services
{
    public class TestCompositeService : ITestCompositeService
    {
        public TestCompositeService(IQuestionService questionService, ITaskCacheService taskCacheService, IUserService userService, IUserFeedbackService userFeedbackService)
        {
            QuestionService = questionService;
            TaskCacheService = taskCacheService;
            UserService = userService;
            UserFeedbackService = userFeedbackService;
        }
        public IQuestionService QuestionService { get; private set; }
        public ITaskCacheService TaskCacheService { get; private set; }
        public IUserService UserService { get; private set; }
        public IUserFeedbackService UserFeedbackService { get; private set; }
    }
}
