/*
 * Maps QuestionSetCategory values to the strings used around the app. Each category has a storage
 * name, which has spaces and the spelling "Situational Judgement", and a compact interface name
 * that TitleKey extends into a lookup key. TryParse and ToDatabaseName are inverses over the six
 * categories, so a category written with ToDatabaseName parses back to itself. HasScenarios and
 * HasImages each single out one category for special content.
 */
namespace ObsaVik.ModelTypes
{
	public static class QuestionSetStringExtensions
	{
        private static string s_numericalCategoryName = "Numerical";
        private static string s_criticalThinkingCategoryName = "Critical Thinking";
        private static string s_inductiveReasoningCategoryName = "Inductive Reasoning";
        private static string s_personalityCategoryName = "Personality";
        private static string s_verbalCategoryName = "Verbal";
        private static string s_situationalJudgmentCategoryName = "Situational Judgement";

        /// <summary>
        /// Matching uses exact, case-sensitive string equality, so "verbal" or " Verbal" fails. On
        /// no match it returns false and leaves the caller's category as it was passed in.
        /// </summary>
        public static bool TryParse(this string s, ref QuestionSetCategory category)
        {
            var result = true;
            if (s == s_situationalJudgmentCategoryName)
            {
                category = QuestionSetCategory.SituationalJudgement;
            } else if (s == s_verbalCategoryName)
            {
                category = QuestionSetCategory.Verbal;
            } else if (s == s_personalityCategoryName)
            {
                category = QuestionSetCategory.Personality;
            } else if (s == s_inductiveReasoningCategoryName)
            {
                category = QuestionSetCategory.InductiveReasoning;
            } else if (s == s_criticalThinkingCategoryName)
            {
                category = QuestionSetCategory.CriticalThinking;
            } else if (s == s_numericalCategoryName)
            {
                category = QuestionSetCategory.Numerical;
            } else
            {
                result = false;
            }

            return result;
        }

		/// <summary>
		/// Any value outside the six handled cases gives string.Empty, and TryParse rejects that
		/// string.
		/// </summary>
		public static string ToDatabaseName(this QuestionSetCategory category)
		{
			switch (category)
			{
			case QuestionSetCategory.SituationalJudgement:
				{
					return s_situationalJudgmentCategoryName;
				}
			case QuestionSetCategory.Verbal:
				{
					return s_verbalCategoryName;
				}
			case QuestionSetCategory.Personality:
				{
					return s_personalityCategoryName;
				}
			case QuestionSetCategory.InductiveReasoning:
				{
					return s_inductiveReasoningCategoryName;
				}
			case QuestionSetCategory.CriticalThinking:
				{
					return s_criticalThinkingCategoryName;
				}
			case QuestionSetCategory.Numerical:
				{
					return s_numericalCategoryName;
				}
			default:
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Unknown values give null here, while ToDatabaseName gives an empty string. TitleKey
		/// accepts both.
		/// </summary>
		public static string ToUserInterfaceName(this QuestionSetCategory category)
		{
			switch (category)
			{
				case QuestionSetCategory.SituationalJudgement:
				{
					return "SituationalJudgement";
				}
				case QuestionSetCategory.Personality:
				{
					return "Personality";
				}
				case QuestionSetCategory.Verbal:
				{
					return "Verbal";
				}
				case QuestionSetCategory.Numerical:
				{
					return "Numerical";
				}
				case QuestionSetCategory.InductiveReasoning:
				{
					return "InductiveReasoning";
				}
				case QuestionSetCategory.CriticalThinking:
				{
					return "CriticalThinking";
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Appends "Title" to the interface name; for example, CriticalThinking gives
		/// "CriticalThinkingTitle". A category with no interface name falls back to the key
		/// "MissingText".
		/// </summary>
		public static string TitleKey(this QuestionSetCategory category)
		{
			string name = category.ToUserInterfaceName();
			if (string.IsNullOrEmpty(name))
			{
				return "MissingText";
			}
			return name + "Title";
		}

		/// <summary>
		/// Only SituationalJudgement reports scenarios and only InductiveReasoning reports images;
		/// every other category returns false from both.
		/// </summary>
		public static bool HasScenarios(this QuestionSetCategory category)
		{
			return category == QuestionSetCategory.SituationalJudgement;
		}
		
		public static bool HasImages(this QuestionSetCategory category)
		{
			return category == QuestionSetCategory.InductiveReasoning;
		}
	}
}
