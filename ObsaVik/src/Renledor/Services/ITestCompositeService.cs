/*
 * Bundles the question, task cache, user and user feedback services behind one read-only
 * interface.
 */
using ObsaVik;

namespace Renledor.Services
{
    public interface ITestCompositeService
    {
        IQuestionService QuestionService { get; }
        ITaskCacheService TaskCacheService { get; }
        IUserService UserService { get; }
        IUserFeedbackService UserFeedbackService { get; }
    }
}
