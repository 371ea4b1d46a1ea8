/*
 * Describes a question set: its category, type, norm statistics, timing, screen flags and the
 * pre-test screens shown before it. Static helpers decide whether a category and type pair is
 * adaptive and turn text labels into the two enums.
 */
using System;
using System.Collections.Generic;

namespace ObsaVik.ModelTypes
{
    public class QuestionSet
    {
        public string Algorithm;
        public QuestionSetCategory Category;
        public QuestionSetType Type;
        public string Id;
        public double? NormGroupMean;
        public double? NormGroupSD;
        public double? TimePerQuestion;
        public int? QuestionsPerTest;
        public bool ShowInstructionsScreen;
        public bool ShowEnvironmentScreen;
        public bool ShowInterruptionsScreen;
        public bool ShowDoneScreen;
        public bool GuestPermitted;
        public string TestId;
        /// <summary>
        /// Both lists start empty, so a new instance can be iterated without null checks.
        /// </summary>
        public List<Score> Scores = new List<Score>();
        public List<PreTestScreen> PreTestScreens = new List<PreTestScreen>();

        public QuestionSet() { }

        /// <summary>
        /// Shorthand for the pair overload; a null set throws when its Category is read.
        /// </summary>
        public static bool IsAdaptive(QuestionSet questionSet)
        {
            return IsAdaptive(questionSet.Category, questionSet.Type);
        }

        public static bool IsAdaptive(QuestionSetCategory category, QuestionSetType type)
        {
            // Example sets are never adaptive, whatever their category.
            if (type == QuestionSetType.Example)
            {
                return false;
            }

            return category == QuestionSetCategory.CriticalThinking
                || category == QuestionSetCategory.Numerical
                || category == QuestionSetCategory.Verbal
                || category == QuestionSetCategory.InductiveReasoning;
        }

        public static QuestionSetType ToType(string typeString)
        {
            var type = QuestionSetType.Practice;
            // Spaces are removed first, so a label written with spaces matches the enum name; this
            // TryParse overload is case-sensitive, and a null string throws at Replace.
            Enum.TryParse<QuestionSetType>(typeString.Replace(" ", string.Empty), out type);
            return type;
        }

        public static QuestionSetCategory ToCategory(string categoryString)
        {
            var category = QuestionSetCategory.CriticalThinking;
            // As in ToType, "Inductive Reasoning" parses as InductiveReasoning.
            Enum.TryParse<QuestionSetCategory>(categoryString.Replace(" ", string.Empty), out category);
            return category;
        }
    }
}
