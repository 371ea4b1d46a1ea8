/*
 * Question and reference data contract. Observable members push string lists, flags, question
 * sets, questions, scenarios and content texts, while each Update method returns a Task<bool>
 * success flag. ImageProgress emits Progress values holding Max and Current counts. OpenAsync and
 * CloseAsync frame the service's use, and the two Clear methods separately drop question data and
 * user data at logout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaVik.ModelTypes;

namespace ObsaVik
{
    public interface IQuestionService
    {
        /// <summary>
        /// Reference lists, each emitted as an enumerable of strings.
        /// </summary>
        IObservable<IEnumerable<string>> UKUniversities();
        IObservable<IEnumerable<string>> DegreeTypes();
        IObservable<IEnumerable<string>> DegreeGrades();
        IObservable<IEnumerable<string>> GenderData();
        IObservable<IEnumerable<string>> EthnicityData();
        IObservable<IEnumerable<string>> SexualOrientationData();
        IObservable<IEnumerable<string>> ReligionData();
        IObservable<IEnumerable<string>> BornYearData();
        IObservable<IEnumerable<string>> GraduationYearData();
        IObservable<bool> HasRequiredUserProfileStatic();
        /// <summary>
        /// The unfiltered form maps string keys to lists of sets, and the overload below narrows
        /// the result to one category.
        /// </summary>
        IObservable<IDictionary<string, List<QuestionSet>>> QuestionSets();
        IObservable<List<QuestionSet>> QuestionSets(QuestionSetCategory category);
        IObservable<bool> HasQuestionSets();
        /// <summary>
        /// Selects a single set by category and type together.
        /// </summary>
        IObservable<QuestionSet> QuestionSet(QuestionSetCategory category, QuestionSetType type);
        IObservable<IEnumerable<Question>> Questions(QuestionSet questionSet);
        IObservable<IEnumerable<Scenario>> Scenarios(QuestionSet questionSet);
        IObservable<string> AboutZenroZoText();
        IObservable<string> DisabilityText();
        IObservable<string> FaqText();
        IObservable<string> HonestyStatementText();
        IObservable<string> PrivacyPolicyText();
        IObservable<string> TermsAndConditionsText();
        Task<bool> UpdateRequiredProfileStaticDataAsync();
        Task<bool> UpdateRequiredDiversityDataAsync();
        Task<bool> UpdateQuestionSetsAsync();
        Task<bool> UpdateScenariosAsync();
        /// <summary>
        /// Both per-set updates take the question set whose questions or images are concerned.
        /// </summary>
        Task<bool> UpdateQuestionsAsync(QuestionSet questionSet);
        Task<bool> UpdateQuestionImagesAsync(QuestionSet questionSet);
        Task<bool> UpdateContentPagesAsync();
        Task<bool> UpdateContentAsync(List<string> slugs);
        Task<bool> OpenAsync();
        Task<bool> CloseAsync();
        IObservable<Progress> ImageProgress { get; }
        void ClearQuestionDataForLogout();
        void ClearUserDataForLogout();
    }
}
