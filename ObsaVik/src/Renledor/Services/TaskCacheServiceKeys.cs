/*
 * Builds short string keys for a task cache. Some keys are fixed one-letter constants. Others are
 * composed from a prefix letter plus the first letter of each enum name.
 */
using System;
using ObsaVik.ModelTypes;

namespace Renledor.Services
{
    public static class TaskCacheServiceKeys
    {
        public const string QuestionServiceUpdateQuestionSets = "a";
        public const string QuestionServiceUpdateRequiredProfileStaticData = "b";
        public const string QuestionServiceUpdateRequiredDiversityData = "c";
        public const string SchemeServiceUpdateSchemes = "d";
        public const string SchemeServiceSchemes = "e";
        public const string QuestionServiceUpdateContentPages = "f";

        public static string QuestionSet(QuestionSetCategory category, QuestionSetType type)
        {
            // Example: a category named Alpha and a type named Beta give "sAB". Only first letters
            // count, so members that start with the same letter map to one key.
            return "s" + category.ToString().Substring(0, 1) + type.ToString().Substring(0, 1);
        }

        public static string Questions(QuestionSet questionSet)
        {
            // Uses the same scheme with the "q" prefix, taking the category and type from the set.
            return "q" + questionSet.Category.ToString().Substring(0, 1) + questionSet.Type.ToString().Substring(0, 1);
        }

        public static string QuestionServiceUpdateQuestionImages(QuestionSet set)
        {
            // Same scheme with the "i" prefix.
            return "i" + set.Category.ToString().Substring(0, 1) + set.Type.ToString().Substring(0, 1);
        }
        /// <summary>
        /// Accepts a bool result only when it is true.
        /// </summary>
        public static readonly Func<bool, bool> SuccessPredicate = x => x;
    }
}
