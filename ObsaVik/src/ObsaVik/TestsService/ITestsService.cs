/*
 * Test session contract: the total question count, the current question set, Next to step through
 * questions, practice and scenario results, the answered questions, and a Rasch ability estimate.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using ObsaVik.ModelTypes;


namespace ObsaVik.TestsService
{
    public interface ITestsService
    {
        int TotalQuestionCount { get; }
        QuestionSet QuestionSet { get; }
        Question Next();

        IReadOnlyList<bool> PracticeResults { get; }
        IReadOnlyList<ReadOnlyCollection<bool>> PracticeScenarioResults { get; }
        IReadOnlyCollection<Question> AnsweredQuestions { get; }
        double RaschAbilityEstimate { get; }
    }
}
