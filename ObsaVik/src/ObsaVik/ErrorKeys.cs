/*
 * Gathers fixed string values under constant names, one for each failing operation, such as
 * signup, login, activation, resending a code, password resets, the various downloads and posts,
 * and using the app as a guest.
 */
using DORTALIX;

namespace ObsaVik {
    /// <summary>
    /// Each member is a const, so its value is copied into every compiled caller, and changing a
    /// value means rebuilding those callers too. At runtime only the value travels, never the name,
    /// so renaming a constant changes nothing that is passed on, while editing a value changes it
    /// for every user of that constant.
    /// </summary>
    public class ErrorKeys {
        public const string GenericUnknownErrorKey = "UnknownErrorOccurredMessageText";
        public const string SignupUnknownErrorKey = "SignupUnknownErrorOccurredMessage";
        public const string LoginUnknownErrorKey = "LoginUnknownErrorOccurredMessage";
        public const string ActivationCodeUnknownErrorKey = "ActivationUnknownErrorOccurredMessage";
        public const string ResendActivationCodeUnknownErrorKey = "ResendActivationCodeUnknownOccurredErrorMessage";
        public const string ResetPasswordUnknownErrorKey = "ResetPasswordUnknownErrorOccurredErrorMessage";
        public const string NewPasswordUnknownErrorKey = "NewPasswordUnknownErrorOccurredErrorMessage";
        public const string EnterValidEmailAddressErrorKey = "EnterValidEmailAddressErrorMessage";
        public const string UseAsGuestUnknownErrorKey = "UserAsGuestUnknownErrorKey";
        public const string DownloadUniversitiesUnknownErrorKey = "DownloadUniversitiesUnknownErrorKey";
        public const string DownloadDegreeTypesUnknownErrorKey = "DownloadDegreeTypesUnknownErrorKey";
        public const string DownloadDegreeGradesUnknownErrorKey = "DownloadDegreeGradesUnknownErrorKey";
        public const string DownloadQuestionSetsUnknownErrorKey = "DownloadQuestionSetsUnknownErrorKey";
        public const string DownloadQuestionsUnknownErrorKey = "DownloadQuestionsUnknownErrorKey";
        public const string DownloadScenariosUnknownErrorKey = "DownloadScenariosUnknownErrorKey";
        public const string PostUserProfileUnknownErrorKey = "PostUserProfileUnknownErrorKey";
        public const string DownloadUserProfileUnknownErrorKey = "DownloadUserProfileUnknownErrorKey";
        public const string PostMatchSchemesUnknownErrorKey = "PostMatchSchemesUnknownErrorKey";
        public const string PostTestDataErrorKey = "PostTestDataErrorKey";
    }
}
