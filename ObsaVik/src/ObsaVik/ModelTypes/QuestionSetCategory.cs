/*
 * Question set categories, with None at zero followed by six test kinds.
 */
namespace ObsaVik.ModelTypes
{
    public enum QuestionSetCategory
    {
        None,
        SituationalJudgement,
        Verbal,
        Personality,
        InductiveReasoning,
        CriticalThinking,
        Numerical
    }
}
