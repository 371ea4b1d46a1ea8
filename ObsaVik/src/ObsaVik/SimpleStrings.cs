/*
 * Holds the app's user-facing English text as public static string fields, grouped under comments
 * that name the screen or component each group serves. Most fields are plain labels, but some are
 * composite format strings with numbered placeholders, some contain "\n" line breaks or
 * asterisk-marked spans, and some must contain another field's text verbatim. The nested
 * FieldResourceManager exposes the same fields through the ResourceManager API. It finds a field
 * by its exact name at the moment of each call and ignores the culture argument, so it always
 * returns the field's current value, including any runtime reassignment. The fields are the only
 * state, and no call order is required.
 */
using System.Globalization;
using System.Resources;

namespace ObsaVik
{
    /// <summary>
    /// These are public static fields, not constants or readonly, so any code can reassign them at
    /// runtime and every reader sees the change. Strings with {n} placeholders must be given at
    /// least that many arguments by string.Format, or it throws FormatException.
    /// </summary>
    public static class SimpleStrings
    {
        #region Public Static Fields

        /// <summary>
        /// Read by name through ResourceManager as well as directly; renaming any field here
        /// changes the key that FieldResourceManager.GetString must be given.
        /// </summary>
        public static string Back = "Back";

        /// <summary>
        /// Validation messages only; no check is made in this class, so the rules they describe
        /// live wherever the fields are shown.
        /// </summary>
        public static string InvalidFirstName = "Please enter your first name";

        public static string InvalidLastName = "Please enter your last name";

        public static string InvalidEmailAddress = "Please enter a valid email address";

        /// <summary>
        /// The "6 or more characters" figure is text only. If the real length rule changes, this
        /// sentence has to be edited by hand.
        /// </summary>
        public static string InvalidPassword = "Please make sure your password is 6 or more characters";

        /// <summary>
        /// A generic fallback message, distinct from MissingText below; the two hold different
        /// wording and are separate fields.
        /// </summary>
        public static string UnknownErrorOccurredMessageText = "Unknown error encountered";

        public static string MissingText = "Text missing";

        /// <summary>
        /// Despite the Key suffix, the value is the full message shown to the user. The field name
        /// is the key FieldResourceManager looks up, and that name is case-sensitive.
        /// </summary>
        public static string DownloadUniversitiesUnknownErrorKey = "Failed to download a list of universities from the server.";

        public static string DownloadDegreeTypesUnknownErrorKey = "Failed to download a list of degree types from the server.";

        public static string DownloadDegreeGradesUnknownErrorKey = "Failed to download a list of degree grades from the server.";

        public static string PostUserProfileUnknownErrorKey = "Failed to post user profile to the server";

        public static string DownloadUserProfileUnknownErrorKey = "Failed to download the user profile";

        public static string DownloadQuestionsUnknownErrorKey = "Questions failed to download. Please check your connection.";

        /// <summary>
        /// Like the other UnknownErrorKey fields, this is a complete sentence with no placeholder,
        /// so it needs no string.Format arguments.
        /// </summary>
        public static string PostMatchSchemesUnknownErrorKey = "Failed to check if there are any matching schemes on the server";

        // SignInSignUp
        // Buttons
        public static string LoginButtonText = "Log In";

        /// <summary>
        /// SignUpButtonText ("Sign Up") and SignupAnchorText ("Sign up") differ in case, so an
        /// exact comparison between them fails.
        /// </summary>
        public static string SignUpButtonText = "Sign Up";

        /// <summary>
        /// The same "Submit" text is also held separately by ActivationCodeSubmitButtonText and
        /// SignupSubmitButtonText. Changing one does not change the others.
        /// </summary>
        public static string SubmitButtonText = "Submit";

        public static string NextButtonText = "Next";

        public static string SaveButtonText = "Save";

        public static string ContinueButtonText = "Continue";

        /// <summary>
        /// This label is quoted word for word inside PreTestCommonDoneText; keep the two the same.
        /// </summary>
        public static string ContinueButtonStartTestText = "Start Test";

        /// <summary>
        /// Holds the same "OK" as MessageAlertDismissButtonText, but the two are independent
        /// fields.
        /// </summary>
        public static string ErrorAlertDismissButtonText = "OK";

        public static string MessageAlertDismissButtonText = "OK";

        /// <summary>
        /// A guest sign-in label; its failure text is UseAsGuestUnknownErrorKey further down.
        /// </summary>
        public static string GuestButtonText = "Use as guest";

        // Welcome
        public static string WelcomeFirstText = "Show employers what you're made of!";

        /// <summary>
        /// The "\n" splits the title word onto its own line. The title word is repeated in
        /// WelcomeSecondFirstTitlePart, and the two must stay identical.
        /// </summary>
        public static string WelcomeSecondFirstLabelText = "You\nare looking for the right employer";

        /// <summary>
        /// Also duplicated as WelcomeScreenViewOneFirstLineLabelText, so a wording change must be
        /// made in three places.
        /// </summary>
        public static string WelcomeSecondFirstTitlePart = "You";

        /// <summary>
        /// The word before "\n" must match WelcomeSecondSecondTitlePart.
        /// </summary>
        public static string WelcomeSecondSecondLabelText = "Employers\nare looking for the right grads";

        public static string WelcomeSecondSecondTitlePart = "Employers";

        /// <summary>
        /// The word before "\n" must match WelcomeSecondThirdTitlePart.
        /// </summary>
        public static string WelcomeSecondThirdLabelText = "ZenroZo\nbrings you together";

        /// <summary>
        /// The product name is written literally into many strings here, not inserted through a
        /// placeholder, so renaming it means editing every string that contains it.
        /// </summary>
        public static string WelcomeSecondThirdTitlePart = "ZenroZo";

        /// <summary>
        /// WelcomeScreenViewThreeFirstLabelText holds the same sentence broken with "\r\n" and
        /// hyphenated as "signed-up", so the two are not equal strings.
        /// </summary>
        public static string WelcomeThirdFirstLabelText = "Top employers have signed up to ZenroZo";

        /// <summary>
        /// The "six" tests here matches the six test titles declared under Select Test Views.
        /// </summary>
        public static string WelcomeThirdSecondLabelText = "To open up as many of their graduate schemes as possible, build your profile then practice and complete six short employer-approved tests.";

        public static string WelcomeFourthFirstLabelText = "You’ll be presented with a choice of well-matched graduate schemes.";

        /// <summary>
        /// WelcomeScreenViewFour*LabelText below carry the same three ideas in different wording;
        /// neither set feeds the other.
        /// </summary>
        public static string WelcomeFourthSecondLabelText = "Select your preferred options to find out more then apply for as many as you like.";

        public static string WelcomeFourthThirdLabelText = "Only the employers you apply to will see your profile and results.";

        /// <summary>
        /// EmailHint and SignupUserNameEntryPlaceholder both hold "Email" as separate fields.
        /// </summary>
        public static string EmailHint = "Email";

        public static string PasswordHint = "Password";

        /// <summary>
        /// Same text as NewPasswordCodeTextFieldHint; the two are independent.
        /// </summary>
        public static string ResetCodeHint = "Reset code";

        public static string FirstNameHint = "First Name";

        public static string LastNameHint = "Last Name";

        /// <summary>
        /// ForgottenPasswordAnchorText is this string without the trailing "?", so an exact search
        /// for the anchor finds it at index 0 here.
        /// </summary>
        public static string ForgottenPasswordText = "Forgotten Password?";

        public static string ForgottenPasswordAnchorText = "Forgotten Password";

        /// <summary>
        /// This contains SignupAnchorText, but with different capitalisation ("Sign up" within
        /// "Sign up for").
        /// </summary>
        public static string SignupForZenroZoText = "Sign up for ZenroZo";

        /// <summary>
        /// A case-sensitive search for "Sign up" finds it at index 0 of SignupForZenroZoText.
        /// </summary>
        public static string SignupAnchorText = "Sign up";

        /// <summary>
        /// This text contains TandCAnchorText and PrivacyPolicyAnchorText verbatim. Renaming either
        /// phrase here without updating the anchor breaks the match between them.
        /// </summary>
        public static string AcceptTandCText = "By continuing you agree to our User Terms, Privacy Policy and preferred settings. ";

        /// <summary>
        /// Appears once in AcceptTandCText; a substring match is case-sensitive, so "User terms"
        /// would not match.
        /// </summary>
        public static string TandCAnchorText = "User Terms";

        /// <summary>
        /// The same words also appear, asterisk-marked, inside CommunicationAllowSearching and
        /// DisabilityLabel2Text, and as SettingsPrivatePolicy and TitlePrivacyPolicy.
        /// </summary>
        public static string PrivacyPolicyAnchorText = "Privacy Policy";

        /// <summary>
        /// This ends with LogInAnchorText verbatim.
        /// </summary>
        public static string AlreadyHaveAnAccountText = "Already have an account? Log in";

        /// <summary>
        /// "Log in" here differs from LoginButtonText ("Log In") in case, so it matches only the
        /// lowercase ending of AlreadyHaveAnAccountText.
        /// </summary>
        public static string LogInAnchorText = "Log in";

        // Headers
        public static string WelcomeLabelText = "Welcome!";

        /// <summary>
        /// WelcomeLabelText and this one differ only in the word "Back".
        /// </summary>
        public static string WelcomeBackLabelText = "Welcome Back!";

        /// <summary>
        /// The ErrorMessage fields from here to NewPasswordUnknownErrorOccurredErrorMessage have no
        /// placeholders, so none of them needs string.Format.
        /// </summary>
        public static string LoginUnknownErrorOccurredMessage = "Failed to post your e-mail and password to the ZenroZo server";

        public static string SignupUnknownErrorOccurredMessage = "There was an error submitting your sign up credentials to the ZenroZo server";

        public static string ActivationUnknownErrorOccurredMessage = "There was an error submitting the activation code to the ZenroZo server";

        public static string ResendActivationCodeUnknownOccurredErrorMessage = "There was an error requesting the ZenroZo server to resend the activation code";

        public static string ResetPasswordUnknownErrorOccurredErrorMessage = "There was an error asking the ZenroZo server to reset the password";

        public static string NewPasswordUnknownErrorOccurredErrorMessage = "There was an error updating the password";

        /// <summary>
        /// Same sentence as InvalidEmailAddress; the two fields are independent, so editing one
        /// leaves the other unchanged.
        /// </summary>
        public static string EnterValidEmailAddressErrorMessage = "Please enter a valid email address";

        public static string UseAsGuestUnknownErrorKey = "There was an error registering a guest user for your device";

        /// <summary>
        /// A title-and-message pair: ActivationCodeResendTitle is the heading and
        /// ActivationCodeResendMessage the body.
        /// </summary>
        public static string ActivationCodeResendTitle = "An activation code has been sent";

        /// <summary>
        /// Identical text to ResetPasswordMessage, held in a separate field.
        /// </summary>
        public static string ActivationCodeResendMessage = "Please check your spam folder if it does not appear in your inbox.";

        // Activation Code
        public static string ActivationCodeHint = "Activation Code";

        /// <summary>
        /// Heading for the activation screen; ActivationCodeHint, ResendCodeButtonText and the
        /// ActivationCodeFragment fields cover the same screen's other text.
        /// </summary>
        public static string AccountValidationLabelText = "Validate your account";

        public static string AccountValidationBlurbText = "We've sent a verification code to the email address you gave us. Please enter that code below.";

        /// <summary>
        /// Same text as ActivationCodeResendCodeButtonText, but a separate field.
        /// </summary>
        public static string ResendCodeButtonText = "Resend Code";

        // Reset Password Views
        public static string ResetPasswordLabelTitle = "Password reset";

        public static string ResetPasswordLabelText = "Please enter your e-mail address to get instructions to reset your password";

        /// <summary>
        /// This is the title of a pair whose body is ResetPasswordMessage.
        /// </summary>
        public static string ResetPasswordTitle = "A code to reset your password has been sent to your email address";

        public static string ResetPasswordMessage = "Please check your spam folder if it does not appear in your inbox.";

        /// <summary>
        /// Same text as EnterPasswordMessage; the two are separate fields.
        /// </summary>
        public static string NewPasswordTitleLabel = "Please enter new password";

        public static string NewPasswordTextFieldHint = "New password";

        public static string NewPasswordCodeMessage = "We sent a password reset code to the email address you provided. Please check your account and type in the code below.";

        public static string EnterPasswordMessage = "Please enter new password";

        public static string NewPasswordCodeTextFieldHint = "Reset code";

        /// <summary>
        /// Hint for the repeat-password entry; NewPasswordTextFieldHint is the first entry.
        /// </summary>
        public static string NewPasswordAgainTextFieldHint = "Repeat password";

        /// <summary>
        /// ShowPasswordLabel and HidePasswordLabel are the two states of one toggle;
        /// SignupShowHidePasswordText combines them in one string.
        /// </summary>
        public static string ShowPasswordLabel = "Show password";

        public static string HidePasswordLabel = "Hide password";

        /// <summary>
        /// A title-and-message pair with NewPasswordMessage.
        /// </summary>
        public static string NewPasswordTitle = "Password has been Reset";

        public static string NewPasswordMessage = "Please log in to ZenroZo with your email address and password.";

        // Profile Prompt Activity
        public static string SkipButtonTitle = "Skip";

        /// <summary>
        /// SkipButtonTitle, CompleteLaterButtonTitle and CreateProfileButtonTitle are separate
        /// labels with no shared value.
        /// </summary>
        public static string CompleteLaterButtonTitle = "Complete Later";

        public static string CreateProfileButtonTitle = "Create Profile";

        public static string CreateProfilePromptLabelText = "Build your profile and optimise the results.";

        // View Profile Fragment
        public static string SchoolAndCollegeLabelText = "School & College";

        /// <summary>
        /// PostGraduateLabelText spells "Postgraduate" as one word, while
        /// PostGraduateUniversityLabelText uses the same field-name casing.
        /// </summary>
        public static string HigherEducationLabelText = "Higher Education";

        public static string PostGraduateLabelText = "Postgraduate";

        // School and College Fragment
        public static string SchoolLabelText = "School Grades*";

        /// <summary>
        /// SchoolLabelText ends with "*" as literal text; this label has none.
        /// </summary>
        public static string CollegeLabelText = "University Entrance - UCAS Tariff";

        /// <summary>
        /// Add and Remove wording are separate fields, so each must be edited on its own.
        /// </summary>
        public static string AddPostGraduateDegreeText = "Add postgraduate degree";

        public static string RemovePostgraduateDegreeText = "Remove postgraduate degree";

        public static string UcasMoreInfoText = "UCAS points are calculated to help universities and colleges account for all of the different post-16 qualifications students can achieve. If you're an international student, your UCAS points may have been calculated when you applied to study in the UK.";

        /// <summary>
        /// GcseEnglishMoreInfoText holds exactly the same text as a separate field.
        /// </summary>
        public static string GcseMathMoreInfoText = "Many grad schemes have minimum education requirements and employers may want to verify your grades. The international equivalent to GCSEs is usually lower secondary/high school exams (use ucas.com to check).";

        public static string GcseEnglishMoreInfoText = "Many grad schemes have minimum education requirements and employers may want to verify your grades. The international equivalent to GCSEs is usually lower secondary/high school exams (use ucas.com to check).";

        public static string MoreInfoButtonTitle = "Tap here for more info";

        /// <summary>
        /// The Maths and English hints differ: the English one adds "Language".
        /// </summary>
        public static string GcseMathGradeHintText = "GCSE Maths grade";

        public static string GcseEnglishGradeHintText = "GCSE English Language grade";

        /// <summary>
        /// Hint for a points total; the matching explanation is UcasMoreInfoText.
        /// </summary>
        public static string UcasPointsHintText = "Total UCAS points";

        // University Fragment
        public static string UndergraduateUniversityLabelText = "Undergraduate University";

        /// <summary>
        /// Undergraduate and postgraduate headings follow the same "Level University/Degree"
        /// pattern as PostGraduateUniversityLabelText and PostGraduateDegreeLabelText.
        /// </summary>
        public static string UndergraduateDegreeLabelText = "Undergraduate Degree";

        /// <summary>
        /// UKSelectionText and InternationalSelectionText are a two-way choice; their wording is
        /// independent of InternationalHeading.
        /// </summary>
        public static string UKSelectionText = "UK";

        public static string InternationalSelectionText = "International";

        public static string UniversityHintText = "University";

        public static string DegreeTypeLabelText = "Degree type";

        public static string SubjectNameLabelText = "Subject";

        public static string GradeLabelText = "Expected / achieved grade";

        /// <summary>
        /// A label only. Year wording with placeholders is in BeforeYear and AfterYear.
        /// </summary>
        public static string GraduationYearLabelText = "Graduation year";

        // Postgraduate Fragment
        public static string PostGraduateUniversityLabelText = "Postgraduate University";

        /// <summary>
        /// Pairs with PostGraduateUniversityLabelText in the same way the undergraduate labels
        /// pair.
        /// </summary>
        public static string PostGraduateDegreeLabelText = "Postgraduate Degree";

        // Thank You Fragment
        public static string ThankYouProfileLabelText = "Thank you for completing\nyour profile";

        /// <summary>
        /// ThankYouProfileLabelText breaks across lines with "\n"; this string has no break.
        /// </summary>
        public static string StartTestsLabelText = "Now you can start testing!";

        // Thank You Activity
        public static string BeginTestsButtonText = "Start Testing";

        /// <summary>
        /// Unlike the download error fields above, this one ends with "Please try again later."
        /// </summary>
        public static string FailedToDownloadReguiredDataError = "Failed to download data for filling in the user profile from the server. Please try again later.";

        // Start Test View
        public static string StartTestingTitle = "Start testing!";

        /// <summary>
        /// Start, Continue, Finished and LockedOut titles are four alternative headings.
        /// </summary>
        public static string ContinueTestingTitle = "Keep testing!";

        public static string FinishedTestingTitle = "You're all done!";

        public static string LockedOutFromTestingTitle = "You've been locked";

        public static string StartTestingFirstLabel = "Explore our six test categories to start discovering you-shaped careers.";

        /// <summary>
        /// Identical to WelcomeFirstText, held separately.
        /// </summary>
        public static string StartTestingSecondLabel = "Show employers what you're made of!";

        // Navigation Bar
        public static string ProfileButtonTitle = "Profile";

        /// <summary>
        /// Navigation labels: Profile, Test and Schemes.
        /// </summary>
        public static string TestButtonTitle = "Test";

        public static string SchemesButtonTitle = "Schemes";

        // Select Test Views
        public static string CriticalThinkingTitle = "Critical Thinking";

        /// <summary>
        /// Each title here has a matching SelectText field whose sentence names the test; renaming
        /// a test means editing both.
        /// </summary>
        public static string VerbalTitle = "Verbal";

        public static string SituationalJudgementTitle = "Situational Judgement";

        public static string PersonalityTitle = "Personality";

        public static string NumericalTitle = "Numerical";

        public static string InductiveReasoningTitle = "Inductive Reasoning";

        /// <summary>
        /// Each SelectText begins "You have chosen the", followed by the test's name.
        /// </summary>
        public static string CriticalThinkingSelectText = "You have chosen the Critical Thinking test. This test assesses your ability to apply clear and reasoned thinking to solving problems.";

        /// <summary>
        /// Ends with a trailing space, as do SituationalJudgementSelectText and
        /// InductiveReasoningSelectText.
        /// </summary>
        public static string VerbalSelectText = "You have chosen the Verbal Reasoning Test. This test assesses your ability to understand, interpret and logically evaluate written information. ";

        public static string SituationalJudgementSelectText = "You have chosen the Situational Judgement test. This test assesses your judgement and decision making in response to workplace situations. ";

        /// <summary>
        /// The only SelectText that says "Questionnaire" rather than "test".
        /// </summary>
        public static string PersonalitySelectText = "You have chosen the Personality Questionnaire. Personality is the combination of characteristics or qualities that form an individual's distinctive character. This questionnaire assesses your preferred style, attitudes and behaviour.";

        public static string NumericalSelectText = "You have chosen the Numerical Reasoning test. This test assesses your ability to understand and evaluate numerical information.";

        public static string InductiveReasoningSelectText = "You have chosen the Inductive Reasoning test. This test assesses your ability to identify patterns, solve problems and apply logical thinking. ";

        // Select Test Fragment
        public static string FullTest = "Full Test";
        /// <summary>
        /// Personality counterpart of FullTest; ExampleQuestions likewise pairs with ExampleTest.
        /// </summary>
        public static string FullPersonalityQuestionnaire = "Full Personality Questionnaire";

        public static string ExampleTest = "Example Test";
        public static string ExampleQuestions = "Example Questions";

        /// <summary>
        /// FullTest, ExampleTest and PracticeTest are three separate labels.
        /// </summary>
        public static string PracticeTest = "Practice Test";

        /// <summary>
        /// Headings for the four pre-test pages: environment, interruptions, instructions and done.
        /// </summary>
        public static string PreTestEnvironment = "Your test environment";

        public static string PreTestInterruptions = "Preventing interruptions";

        public static string PreTestInstructions = "Test instructions";

        /// <summary>
        /// Ends "All set. Good luck!" with a full stop, whereas PreTestCommonDoneText begins "All
        /// set? Good luck!", so the two are not interchangeable in an exact match.
        /// </summary>
        public static string PreTestDone = "All set. Good luck!";

        /// <summary>
        /// The "\n\n" gives a blank line between the two paragraphs.
        /// </summary>
        public static string PreTestCommonEnvironmentText = "It's time to get serious. Treat this test like an assessment for your dream job.\n\nYou cannot retake this test. Your results this time will determine which jobs and schemes you're matched with.";

        public static string PreTestCommonEnvironmentHexagonText = "Get yourself comfortable in a quiet, stress-free zone.";

        /// <summary>
        /// Empty on purpose. The interruptions page relies on its three hexagon texts instead.
        /// </summary>
        public static string PreTestCommonInterruptionsText = string.Empty;

        /// <summary>
        /// Hexagon texts A, B and C are three separate fields.
        /// </summary>
        public static string PreTestCommonInterruptionsHexagonAText = "Turn on Airplane mode to prevent calls or messages locking the test.";

        public static string PreTestCommonInterruptionsHexagonBText = "Connect to a power source or make sure your device is fully charged.";

        public static string PreTestCommonInterruptionsHexagonCText = "Prevent other interruptions or being disturbed while completing the test.";

        /// <summary>
        /// This contains PreTestCommonDoneAnchorText and the quoted ContinueButtonStartTestText
        /// verbatim. The "\n" characters are real line breaks in the displayed text.
        /// </summary>
        public static string PreTestCommonDoneText = "All set? Good luck!\n\nDon't leave the test before it's completed. You may get locked out of the app.\nTap once to select your answer, tap again to submit.\nYou can only take this test once. Show employers what you're made of!\n\nBy clicking \"Start Test\" you confirm that you have read and accepted the Honesty Statement.";

        /// <summary>
        /// The same words are held again by SettingsHonestyStatement and TitleHonestyStatement.
        /// </summary>
        public static string PreTestCommonDoneAnchorText = "Honesty Statement";

        // Do Test Fragment
        public static string DoTestProgressTitleFormat = "Question {0} of {1}";
        /// <summary>
        /// Needs two arguments; for example 3 and 14 give "Scenario 3 of 14".
        /// </summary>
        public static string DoTestScenarioProgressTitleFormat = "Scenario {0} of {1}";

        // Do Example Test Fragment
        public static string ExampleTestShowQuestionText = "Tap anywhere to reveal answer";

        /// <summary>
        /// ExampleTestShowQuestionText, ExampleTestShowAnswerText and ExampleTestDoneText are three
        /// successive prompts, each beginning "Tap anywhere".
        /// </summary>
        public static string ExampleTestShowAnswerText = "Tap anywhere for next question";

        public static string ExampleTestDoneText = "Tap anywhere to exit";

        // Test Instructions Fragment
        public static string TestInstructionsPracticeSituationalJudgement =
            "Rate 4 different actions for 2 workplace scenarios.\n\nNo specialist knowledge needed. Base your responses solely on the information in the test.\n\nScenarios are unrelated. Don't use information from one to respond to another.\n\nThis untimed test takes around 5 minutes. Complete it in one go. ";

        /// <summary>
        /// 5 questions × 30 s = 150 s, or 2.5 minutes of answering time at most.
        /// </summary>
        public static string TestInstructionsPracticeInductiveReasoning =
            "5 questions.\n\n30 seconds per question. Work quickly AND accurately. (You won't be penalised for timing out on this practice run.).\n\nTap once to select your answer, tap again to submit. ";

        /// <summary>
        /// 5 questions × 40 s = 200 s; the verbal and critical thinking practice texts state the
        /// same limit.
        /// </summary>
        public static string TestInstructionsPracticeNumerical =
            "5 questions.\n\n40 seconds per question. Work quickly AND accurately. (You won't be penalised for timing out on this practice run.)\n\nYou can use a calculator... but not the one on your phone.\n\nTap once to select your answer, tap again to submit. The next question automatically appears. ";

        public static string TestInstructionsPracticeVerbal =
            "5 questions.\n\n40 seconds per question. Work quickly AND accurately. (You won't be penalised for timing out on this practice run.)\n\nTap once to select your answer, tap again to submit. The next question automatically appears. ";

        public static string TestInstructionsPracticeCriticalThinking =
            "5 questions.\n\n40 seconds per question. Work quickly AND accurately. (You won't be penalised for timing out on this practice run.)\n\nTap once to select your answer, tap again to submit. ";

        public static string TestInstructionsPracticePersonality =
            "YOU SHOULD NOT BE ABLE TO PRACTICE PERSONALITY";

        /// <summary>
        /// The stated limits are consistent: 15 questions × 40 s = 10 minutes. Change them
        /// together.
        /// </summary>
        public static string TestInstructionsFullNumerical =
            "Are you ready?\n\nAnswer 15 questions in 10 minutes\n\nWork quickly AND accurately. If you don't answer within the 40-second time limit, it counts as a wrong answer and the next question automatically appears.\n\nYou are may use a calculator... but not the one on your phone.";

        /// <summary>
        /// Identical text to TestInstructionsFullCriticalThinking, held separately, so a change to
        /// the stated limits must be made in both.
        /// </summary>
        public static string TestInstructionsFullVerbal =
            "Are you ready?\n\nAnswer 15 questions in 10 minutes\n\nWork quickly AND accurately. If you don't answer within the 40-second time limit, it counts as a wrong answer and the next question automatically appears.";

        public static string TestInstructionsFullCriticalThinking =
            "Are you ready?\n\nAnswer 15 questions in 10 minutes\n\nWork quickly AND accurately. If you don't answer within the 40-second time limit, it counts as a wrong answer and the next question automatically appears.";

        /// <summary>
        /// The stated limits are consistent: 15 questions × 30 s = 7.5 minutes.
        /// </summary>
        public static string TestInstructionsFullInductiveReasoning =
            "Are you ready?\n\nAnswer 15 questions in 7.5 minutes\n\nWork quickly AND accurately. If you don't answer within the 30-second time limit, it counts as a wrong answer and the next question automatically appears.";

        public static string TestInstructionsFullSituationalJudgement =
            "Are you ready?\n\nThis untimed test takes around 20 minutes. Complete it in one go.\n\nRate 4 different actions for 14 workplace scenarios.\n\nNo specialist knowledge needed. Base your responses solely on the information in the scenarios.\n\nScenarios are unrelated. Don't use information from one to respond to another.\n\nRate each action's effectiveness in the given scenario, using this scale:\n@IMAGE\nThings to keep in mind:\n • Tap 'instructions' to access the scale at any point.\n• Follow your first instinct with considering an action's effectiveness.\n • Rate each action independently of the others presented.\n • Read the scenario carefully before rating the actions.\n • Base your ratings solely on the information presented in the scenario, even if you feel you want more detail.\n • You can allocate the same rating to more than one action in a scenario.\n • You must rate all 4 actions to move on, but you can use the 'Back' arrow to  change an answer on a previous scenario. ";

        /// <summary>
        /// 120 statements in 20–30 minutes averages 10–15 seconds per statement.
        /// </summary>
        public static string TestInstructionsFullPersonality =
            "This untimed questionnaire should take 20-30 minutes. You should complete it in one go.\n\nChoose how much you agree or disagree with each of the 120 statements.\n\nDon't give the answer you think you should. Don't think about how you'd like to be portrayed. Be 100% honest and candid.\n\nIt's usually best to go with your first response and don't spend too long on any question.\n\nUse the 'Back' arrow to change your answer to a previous question. ";

        /// <summary>
        /// Shown on its own with no placeholder; the matching toggles are the NaC and Communication
        /// fields.
        /// </summary>
        public static string NotificationsAndCommunicationsInfo = "ZenroZo take Privacy seriously. By allowing us to contact you and/or share your profile we can bring you a richer experience and offer opportunities that sit outside of our matching technology within the App.";

        // Settings Fragment
        public static string SettingsAboutZenroZo = "About ZenroZo";

        /// <summary>
        /// Each Settings label has a Title counterpart further down, and most hold the same words.
        /// SettingsFAQs ("FAQs &amp; Contacts") and TitleFAQs ("FAQs") differ.
        /// </summary>
        public static string SettingsTnCs = "Terms & Conditions";

        public static string SettingsPrivatePolicy = "Privacy Policy";

        public static string SettingsHonestyStatement = "Honesty Statement";

        public static string SettingsFAQs = "FAQs & Contacts";

        public static string SettingsNotifications = "Notifications & Communications";

        public static string SettingsJobOffer = "Job Offer Management";

        public static string SettingsDiversity = "Diversity";

        public static string SettingsDisability = "Disability";

        public static string NaCSchemeMatches = "Notify me when employers schemes match to my profile";

        public static string NaCAboutEvents = "Notify me about events (e.g Career fairs)";

        public static string NaCAboutSomethingElse = "Notify me about something else";

        /// <summary>
        /// Ends without a full stop or object; MatchLevelLow, MatchLevelMedium and MatchLevelHigh
        /// are the three level words declared after it.
        /// </summary>
        public static string NaCMyMatch = "Notify me only when my match is";

        /// <summary>
        /// Three level names in ascending order: Low, Medium, High.
        /// </summary>
        public static string MatchLevelLow = "Low";

        public static string MatchLevelMedium = "Medium";

        public static string MatchLevelHigh = "High";

        public static string TitleAboutZenroZo = "About ZenroZo";

        public static string TitleDisability = "Disability";

        public static string TitleFAQs = "FAQs";

        public static string TitleHonestyStatement = "Honesty Statement";

        /// <summary>
        /// TitleMatchLevel has no Settings counterpart among the Settings labels above.
        /// </summary>
        public static string TitleMatchLevel = "Match Level";

        public static string TitleNotificationsCommunications = "Notifications & Communications";

        public static string TitlePrivacyPolicy = "Privacy Policy";

        public static string TitleSettings = "Settings";

        public static string TitleTnCs = "Terms & Conditions";

        // Select Test Fragment
        public static string SelectTestTimerLabelFormatString = "{0:0.#} mins";

        // Do Test Fragment - Question Progress
        public static string SituationalJudgementQuestionNumber = "Action {0} of {1}";

        // DoTestViewModel
        public static string DoTestViewModelAlertMessageBeforeClose = "Are you sure you want to close the test? It will count as an interruption and could lock you out of ZenroZo.";

        /// <summary>
        /// Uses typographic quotes around ‘OK’, so it does not contain the exact text "'OK'".
        /// </summary>
        public static string DoTestViewModelAlertMessageBeforeClosePracticeTest = "You are about to close the practice test, press ‘OK’ to return to the test selection screen.";

        /// <summary>
        /// A fixed message with no placeholder for the cause.
        /// </summary>
        public static string DoTestViewModelAlertError = "There was a problem downloading this test.";

        // Review Application
        public static string Instructions = "Instructions";

        public static string ReviewApplication = "Review Application";

        /// <summary>
        /// {0} is the scheme and {1} is the employer, in that order. The trailing space is part of
        /// the string.
        /// </summary>
        public static string ApplyingFor = "You are applying for {0} at {1} ";

        public static string YourProfile = "Your Profile";

        public static string YourTestResults = "Your Test Results";

        public static string YourResults = "*Your results*";

        /// <summary>
        /// Takes one argument; for example "Sam" gives "Name: Sam " with a trailing space.
        /// </summary>
        public static string ProfileName = "Name: {0} ";

        /// <summary>
        /// Ends with ": " and has no placeholder, unlike SchoolCollegeScores, which holds the
        /// values.
        /// </summary>
        public static string SchoolCollege = "School & College: ";

        /// <summary>
        /// This takes three arguments, in the order Maths, English, UCAS.
        /// </summary>
        public static string SchoolCollegeScores = "GCSE Maths: {0}\nGCSE English: {1}\nUCAS points: {2} ";

        public static string UndergraduteUniversity = "Undergraduate University: ";

        /// <summary>
        /// Has the same form as UndergraduteUniversity; there is no separate postgraduate scores
        /// format.
        /// </summary>
        public static string PostgraduateUniversity = "Postgraduate University: ";

        /// <summary>
        /// This takes five arguments in the order shown by the labels, from University ({0}) to
        /// Graduation Year ({4}).
        /// </summary>
        public static string UndergraduteUniversityScores = "University: {0}\nSubject Type: {1}\nSubject Name: {2}\nExpected / Achieved grade: {3}\nGraduation Year: {4} ";

        /// <summary>
        /// Same text as YourTestResults, in a separate field.
        /// </summary>
        public static string YourTestResultsHeader = "Your Test Results";

        /// <summary>
        /// This takes six arguments in a fixed order, from Numerical ({0}) to Personality ({5}).
        /// The argument order must follow this order.
        /// </summary>
        public static string YourTestResultsText = "Numerical: {0}\nVerbal: {1}\nInductive Reasoning: {2}\nCritical Thinking: {3}\nSituational Judgement: {4}\nPersonality: {5} ";

        /// <summary>
        /// A fixed confirmation paragraph; ReviewAppTermsConditions follows it as a separate
        /// string.
        /// </summary>
        public static string ReviewAppAboutToSubmit = "Your application will feature these details. Are you happy with them? If so, hit submit. If not, go back and update your profile. Feedback on your application will come directly from the employer, not ZenroZo.";

        public static string ReviewAppTermsConditions = "By tapping submit you agree to our Application Terms & Conditions.";

        // Completed Test Fragment
        public static string PracticeTestCompleted = "Practice test completed";

        /// <summary>
        /// PracticeTestCompleted and TestCompleted differ only in the word "Practice".
        /// </summary>
        public static string TestCompleted = "Test completed";

        /// <summary>
        /// Same text as the end of AllDoneCount, held separately.
        /// </summary>
        public static string AllDone = "All done!";

        /// <summary>
        /// {0} is the count done and {1} is the total, e.g. "3/6 - All done!".
        /// </summary>
        public static string AllDoneCount = "{0}/{1} - All done!";

        /// <summary>
        /// One argument; for example 3 gives "Top 3 strengths...".
        /// </summary>
        public static string TopStrengths = "Top {0} strengths...";

        /// <summary>
        /// {0} is inserted mid-sentence, just before a full stop.
        /// </summary>
        public static string PracticeTestResultsText = "That's the practice test completed.\n\nYou may find the full test more challenging than the practice.\n\nYou can practice desktop versions of our tests by tapping here: {0}.\n\nReady to take the full test and show employers what you're made of?";

        /// <summary>
        /// The asterisks mark the heading span in the same way as YourResults.
        /// </summary>
        public static string ResultsTextCommonText = "*How to read your results*\n\nYour score is given as a percentile score – which is how you scored against others in your peer group (we use a sample group of undergraduates and graduates).\n\nPlease remember, everyone has different skills and abilities. If you scored brilliantly it doesn't mean you will perform well on the other tests. If you have not scored so well, it doesn't mean you won't score brilliantly in the other tests either.";

        // Schemes Fragment
        public static string SchemesTableTitle = "Your Matching Schemes";

        /// <summary>
        /// This is the singular form. Use MatchedSchemesLabelFormat for any other count, so that 1
        /// never reads "1 Matched Schemes".
        /// </summary>
        public static string MatchedSchemesLabel = "1 Matched Scheme";

        /// <summary>
        /// Any count but 1 goes through here; for example 0 gives "0 Matched Schemes".
        /// </summary>
        public static string MatchedSchemesLabelFormat = "{0} Matched Schemes";

        /// <summary>
        /// A title-and-text pair with NoMatchesText, as CalculatingResultsTitle pairs with
        /// CalculatingResultsText.
        /// </summary>
        public static string NoMatchesTitle = "No matches yet...";

        public static string NoMatchesText = "Can you give us more to work with? Try taking more tests and make sure your profile is complete.";

        public static string CalculatingResultsTitle = "Calculating results...";

        public static string CalculatingResultsText = "To see your test results, make sure you have turned off\u200B airplane mode.";

        //
        // WelcomeViewController
        //
        public static string WelcomeScreenViewOneFirstLineLabelText = "You";

        /// <summary>
        /// Read in name order, First to Sixth, these six fields rebuild the three
        /// WelcomeSecond*LabelText sentences split at "\n": You/Employers/ZenroZo, then their
        /// endings. Keep all of them in step.
        /// </summary>
        public static string WelcomeScreenViewOneFifthLineLabelText = "ZenroZo";

        public static string WelcomeScreenViewOneFourthLineLabelText = "are looking for the right grads";

        public static string WelcomeScreenViewOneSecondLineLabelText = "are looking for the right employer";

        public static string WelcomeScreenViewOneSixthLineLabelText = "brings you together";

        public static string WelcomeScreenViewOneThirdLineLabelText = "Employers";

        /// <summary>
        /// A rewording of WelcomeFourthFirstLabelText; the two are not linked.
        /// </summary>
        public static string WelcomeScreenViewFourFirstLabelText = "We'll match you to a selection of suitable graduate opportunities.";

        public static string WelcomeScreenViewFourSecondLabelText = "Choose the ones you want to explore and apply to as many as you like!";

        public static string WelcomeScreenViewFourThirdLabelText = "Your profile and results are only seen by employers you apply to.";

        /// <summary>
        /// "\r\n" is used here, whereas the rest of the file uses "\n".
        /// </summary>
        public static string WelcomeScreenViewThreeFirstLabelText = "Top employers have\r\nsigned-up to ZenroZo";

        /// <summary>
        /// Parallel to WelcomeThirdSecondLabelText but worded differently.
        /// </summary>
        public static string WelcomeScreenViewThreeSecondLabelText = "Find you-shaped careers by building your profile then practicing and completing six short employer-approved assessments.";

        //
        // JobApplyFragment
        //
        public static string ApplicationSubmitSuccess = "Application Sent";

        /// <summary>
        /// Success, failure and in-progress texts for one submission are three separate fields.
        /// </summary>
        public static string ApplicationSubmitFailed = "Send failed. Please try again.";

        public static string ApplicationSubmitting = "Submitting application...";

        /// <summary>
        /// Apply and Applied are the before and after states of one action.
        /// </summary>
        public static string Apply = "Apply";

        public static string Applied = "Applied";

        public static string ContinueToApply = "Continue to apply";

        /// <summary>
        /// ContinueToApply and Cancel below are separate fields, not derived from this text.
        /// </summary>
        public static string AlertForExternalURLJobApply = "You are about to be taken to an external website to view this grad scheme. ZenroZo does not control this content, and cannot guarantee a consistent mobile experience once you leave the app.";

        public static string Cancel = "Cancel";

        /// <summary>
        /// The scheme detail headings from here to ClosingDateTitle are plain labels with no
        /// placeholders.
        /// </summary>
        public static string SchemesPlacesTitle = "Available openings";

        public static string EstimatedStartDateTitle = "Estimated start date";

        public static string EntryRequirementsTitle = "Entry requirements";

        public static string StartingSalaryTitle = "Starting salary";

        public static string ClosingDateTitle = "Closing date";

        public static string SchemeDetailsTitle = "Scheme details";

        public static string SchemeCertificationTitle = "Scheme certified by";

        /// <summary>
        /// "Profile" here is separate from ProfileButtonTitle, which holds the same word.
        /// </summary>
        public static string CompanyProfile = "Profile";

        public static string UKEmployees = "UK employees";

        public static string UKOffices = "UK offices";

        public static string GradIntake = "Total graduate intake";

        /// <summary>
        /// The leading "*" is literal text in the heading.
        /// </summary>
        public static string InternationalHeading = "*International and EU Students";

        /// <summary>
        /// This appears verbatim at two places inside InternationalText.
        /// </summary>
        public static string InternationalAnchor = "www.ucas.com";

        /// <summary>
        /// A case-sensitive search finds InternationalAnchor once here, after "as well as".
        /// </summary>
        public static string InternationalText = "Many employers have minimum education requirements for their grad schemes. For international and EU students, it can be difficult to exactly match your home academic achievements with those in the UK.\n\nCheck with your university as well as www.ucas.com, so you can be as accurate as possible.";

        //
        // ActivationCodeFragment
        //
        public static string ActivationCodeResendCodeButtonText = "Resend Code";

        /// <summary>
        /// ActivationCodeTextEntryPlaceholderText ("Code") is shorter than ActivationCodeHint
        /// ("Activation Code").
        /// </summary>
        public static string ActivationCodeSubmitButtonText = "Submit";

        public static string ActivationCodeTextEntryPlaceholderText = "Code";

        //
        // SignupFragment
        //

        public static string SignupFirstNameEntryPlaceholder = "Name";

        /// <summary>
        /// "Surname" here and LastNameHint ("Last Name") are different strings for the same kind of
        /// field.
        /// </summary>
        public static string SignupLastNameEntryPlaceholder = "Surname";

        public static string SignupPasswordEntryPlaceholder = "Password";

        /// <summary>
        /// Combines the show and hide states in one label, unlike ShowPasswordLabel and
        /// HidePasswordLabel.
        /// </summary>
        public static string SignupShowHidePasswordText = "Show/hide password";

        public static string SignupSubmitButtonText = "Submit";

        /// <summary>
        /// Same "Email" text as EmailHint.
        /// </summary>
        public static string SignupUserNameEntryPlaceholder = "Email";

        //
        // SchemeParallaxImagesFragment
        //

        public static string DownloadingImages = "Downloading images...";

        //
        // SplashActivity
        //

        public static string GetReady = "Get ready...";

        //
        // JobAdvertVM
        //

        public static string StartDateCloseDateFormat = "dd/MM/yyyy";

        //
        // JobAdvertView
        //

        public static string CompanyURLLabel = "Company website";

        //
        // DivDyear
        //
        public static string BeforeYear = "Before {0}";

        /// <summary>
        /// One argument; for example 1990 gives "After 1990", mirroring BeforeYear.
        /// </summary>
        public static string AfterYear = "After {0}";

        //
        // Div
        //

        public static string DivGenderIdentity = "Gender Identity";

        /// <summary>
        /// Diversity field labels; each is a plain string with no placeholder.
        /// </summary>
        public static string DivYearBorn = "Birth year";

        public static string DivEthnicGroup = "Ethnic group";

        public static string DivSexualOrientation = "Sexual orientation";

        public static string DivReligion = "Religion or belief";

        /// <summary>
        /// The asterisks are part of the string and mark the span "Privacy Policy". Keep them
        /// around the same words.
        /// </summary>
        public static string CommunicationAllowSearching = "Allow employers and graduate recruiters to search my profile in accordance with our *Privacy Policy*.";

        /// <summary>
        /// The asterisks mark "Selected Partners" in the same way.
        /// </summary>
        public static string CommunicationReceiveFromEmployers = "I would like to receive emails direct from employers and *Selected Partners*.";

        /// <summary>
        /// Unlike the two Communication fields above, this one has no asterisk-marked span.
        /// </summary>
        public static string CommunicationReceiveFromRenledor = "I would like to receive marketing emails from ZenroZo.";

        /// <summary>
        /// A fixed message with no placeholder for the error detail.
        /// </summary>
        public static string DiversityInformationUpdateFailureMessage = "Error occurred while updating. Please check your connection.";


        //
        // Dis
        //

        public static string DisabilityText = "Time adjustment: ";

        /// <summary>
        /// The first of two disability labels; DisabilityLabel2Text carries the asterisk-marked
        /// span.
        /// </summary>
        public static string DisabilityLabel1Text = "Supporting diversity and social mobility is a fundamental aim of ZenroZo.";

        /// <summary>
        /// This contains an asterisk-marked "Privacy Policy" span and a "\n" line break.
        /// </summary>
        public static string DisabilityLabel2Text = "We collect diversity information to help identify barriers to workforce inequality. We treat your details in the strictest confidence and use them as anonymous statistics for reporting purposes, outlined in our *Privacy Policy*.\nWe may also use it to show you opportunities and offers relevant to you.";

        //
        // Ts
        //
        public static string SelectTestInterruptionWarning = "You were interrupted while taking a test. Be careful, if you are interrupted again you will be unable to take any more tests";

        /// <summary>
        /// This is shown on the first interruption; FullTestInterruptionSecondAlert is shown once
        /// tests are locked. Keep the wording of the two consistent.
        /// </summary>
        public static string FullTestInterruptionFirstAlert = "Warning: Your test has been interrupted and will be reset. If you are interrupted again your tests will be locked.";

        /// <summary>
        /// Pairs with FullTestInterruptionFirstAlert; SelectTestInterruptionWarning carries a
        /// similar warning on the selection screen.
        /// </summary>
        public static string FullTestInterruptionSecondAlert = "Locked: Your tests have been locked due to recurring interruptions. Please contact ZenroZo for further information.";

        //
        // Status Checks
        //

        public static string DownloadingImagesDone = "Downloading images done";

        /// <summary>
        /// A fixed message with no placeholder for the error.
        /// </summary>
        public static string ForcedLogout = "An unexpected error occurred. Please login again.";

        //
        // DoTestSituationalJudgement, DoTestInductiveReasoning,  DoTestSituationalJudgement
        //

        public static string Percentile = "PERCENTILE";

        /// <summary>
        /// Percentile and Explanation are all caps in the string itself; Warning and
        /// RevealTheAnswer are not.
        /// </summary>
        public static string Warning = "Warning";

        public static string RevealTheAnswer = "Reveal the answer";

        public static string Explanation = "EXPLANATION";

        #endregion

        /// <summary>
        /// Looks a key up as the name of one of the fields above; an unknown key gives null.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new FieldResourceManager();

        /// <summary>
        /// The only subclass of ResourceManager here, and it overrides only the two-argument
        /// GetString. The base class's one-argument GetString forwards to that override with a null
        /// culture, so it also reaches the field lookup.
        /// </summary>
        class FieldResourceManager : ResourceManager
        {
            /// <summary>
            /// The culture argument is never read, so every culture gets the same English value.
            /// </summary>
            public override string GetString(string name, CultureInfo culture)
            {
                // Type.GetField finds public fields by exact, case-sensitive name. GetValue(null)
                // reads the static field's current value, and "as string" gives null for an
                // unknown name. A null name makes GetField throw ArgumentNullException.
                return typeof(SimpleStrings).GetField(name)?.GetValue(null) as string;
            }
        }
    }
}
