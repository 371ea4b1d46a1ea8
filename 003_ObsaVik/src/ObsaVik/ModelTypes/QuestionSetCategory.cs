namespace ObsaVik.ModelTypes
{
    public enum QuestionSetCategory
    {
        /// <summary>
        /// None is the default value, 0.
        /// </summary>
        None,
        SituationalJudgement,
        Verbal,
        Personality,
        InductiveReasoning,
        CriticalThinking,
        Numerical,
        Scenario = SituationalJudgement,
        Scenarios = SituationalJudgement,
        Elqs = Personality,
        Na = None,
        PreTest = None,
        Hypertext = None,
        Map = None,
        University = None
    }
}
