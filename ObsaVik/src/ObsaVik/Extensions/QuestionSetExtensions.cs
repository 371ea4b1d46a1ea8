/*
 * Says whether a question set category allows pre-caching questions. Every category does except
 * InductiveReasoning, and None is included.
 */
using ObsaVik.ModelTypes;

namespace ObsaVik.Extensions
{
    public static class QuestionSetExtensions
    {
        public static bool SupportsPreCachingQuestions(this QuestionSetCategory category)
        {
            return category != QuestionSetCategory.InductiveReasoning;
        }
    }
}
