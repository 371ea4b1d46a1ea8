/*
 * REST client contract in which each call returns an IObservable of its response type. The calls
 * cover signup, activation, login, passwords, guest users, reference lists, question sets,
 * questions, content, images, scenarios, user profiles, schemes and tests. Every call except
 * PostSchemeIdApply comes as a pair of overloads, one of which also takes an HttpMessageHandler.
 * Both PostTest overloads require a CancellationToken. Suspend and Resume are declared alongside
 * SuspendToken, and HasAccessToken reports whether a token is held.
 */
using System;
using System.Net.Http;
using System.Threading;
using ObsaVik.RequestTypes;
using ObsaVik.ResponseTypes;

namespace ObsaVik
{
    public interface IRestService
    {
        /// <summary>
        /// The HttpMessageHandler overload lets the caller choose the handler the request passes
        /// through, for example a stub in tests. The same pairing repeats for the calls below.
        /// </summary>
        IObservable<SignupResponse> PostSignupMessage(SignupData signupData, HttpMessageHandler messageHandler);
        IObservable<SignupResponse> PostSignupMessage(SignupData signupData);

        IObservable<ActivationCodeResponse> PostActivationCode(ActivationCodeData activationCodeData, HttpMessageHandler messageHandler);
        IObservable<ActivationCodeResponse> PostActivationCode(ActivationCodeData activationCodeData);

        IObservable<ResendActivationCodeResponse> PostResendActivationCode(ResendActivationCodeData resendActivationCodeData, HttpMessageHandler messageHandler);
        IObservable<ResendActivationCodeResponse> PostResendActivationCode(ResendActivationCodeData resendActivationCodeData);

        IObservable<LoginResponse> PostLoginCredentials(LoginCredentialsData loginCredentialsData, HttpMessageHandler messageHandler);
        IObservable<LoginResponse> PostLoginCredentials(LoginCredentialsData loginCredentialsData);

        IObservable<ResetPasswordResponse> PostResetPassword(ResetPasswordData resetPasswordData, HttpMessageHandler messageHandler);
        IObservable<ResetPasswordResponse> PostResetPassword(ResetPasswordData resetPasswordData);

        IObservable<GuestUserResponse> PostGuestUser(GuestUserData guestUserData, HttpMessageHandler messageHandler);
        IObservable<GuestUserResponse> PostGuestUser(GuestUserData guestUserData);

        IObservable<NewPasswordResponse> PostNewPassword(NewPasswordData newPasswordData, HttpMessageHandler messageHandler);
        IObservable<NewPasswordResponse> PostNewPassword(NewPasswordData newPasswordData);

        /// <summary>
        /// These reference-data GETs take no data argument, only the optional handler.
        /// </summary>
        IObservable<UniversitiesResponse> GetUniversities(HttpMessageHandler messageHandler);
        IObservable<UniversitiesResponse> GetUniversities();

        IObservable<GenderResponse> GetGender(HttpMessageHandler messageHandler);
        IObservable<GenderResponse> GetGender();

        IObservable<EthnicityResponse> GetEthnicity(HttpMessageHandler messageHandler);
        IObservable<EthnicityResponse> GetEthnicity();

        IObservable<SexualOrientationResponse> GetSexualOrientation(HttpMessageHandler messageHandler);
        IObservable<SexualOrientationResponse> GetSexualOrientation();

        IObservable<ReligionResponse> GetReligion(HttpMessageHandler messageHandler);
        IObservable<ReligionResponse> GetReligion();

        IObservable<BornYearResponse> GetBornYear(HttpMessageHandler messageHandler);
        IObservable<BornYearResponse> GetBornYear();

        IObservable<GraduationYearResponse> GetGraduationYear(HttpMessageHandler messageHandler);
        IObservable<GraduationYearResponse> GetGraduationYear();

        IObservable<QuestionSetsResponse> GetQuestionSets(HttpMessageHandler messageHandler);
        IObservable<QuestionSetsResponse> GetQuestionSets();

        /// <summary>
        /// GetQuestions takes a QuestionsData argument describing the request, although it is a
        /// GET.
        /// </summary>
        IObservable<QuestionsResponse> GetQuestions(QuestionsData questionsData, HttpMessageHandler messageHandler);
        IObservable<QuestionsResponse> GetQuestions(QuestionsData questionsData);

        /// <summary>
        /// This GetContent overload without a handler is declared apart from its handler pair
        /// further down.
        /// </summary>
        IObservable<ContentResponse> GetContent(ContentData contentData);

        IObservable<QuestionImagesResponse> GetQuestionImages(QuestionImagesData questionImagesData, HttpMessageHandler messageHandler);
        IObservable<QuestionImagesResponse> GetQuestionImages(QuestionImagesData questionImagesData);

        IObservable<ScenariosResponse> GetScenarios(HttpMessageHandler messageHandler);
        IObservable<ScenariosResponse> GetScenarios();

        IObservable<UserProfileResponse> GetUserProfile(IUserProfile userProfile, HttpMessageHandler messageHandler);
        IObservable<UserProfileResponse> GetUserProfile(IUserProfile userProfile);

        IObservable<UpdateUserProfileResponse> PostUserProfile(IUserProfile profile, HttpMessageHandler messageHandler);
        IObservable<UpdateUserProfileResponse> PostUserProfile(IUserProfile profile);

        IObservable<DegreeTypesResponse> GetDegreeTypes(HttpMessageHandler messageHandler);
        IObservable<DegreeTypesResponse> GetDegreeTypes();

        IObservable<DegreeGradesResponse> GetDegreeGrades(HttpMessageHandler messageHandler);
        IObservable<DegreeGradesResponse> GetDegreeGrades();

        IObservable<ContentResponse> GetContent(ContentData contentData, HttpMessageHandler messageHandler);

        IObservable<SchemesAppliedResponse> GetSchemesApplied(HttpMessageHandler messageHandler);
        IObservable<SchemesAppliedResponse> GetSchemesApplied();

        /// <summary>
        /// PostMatchSchemes sends no data argument, only the optional handler.
        /// </summary>
        IObservable<MatchSchemesResponse> PostMatchSchemes(HttpMessageHandler messageHandler);
        IObservable<MatchSchemesResponse> PostMatchSchemes();

        /// <summary>
        /// This is the only call here without a handler overload, and it identifies the scheme by
        /// its id string.
        /// </summary>
        IObservable<ApplySchemeResponse> PostSchemeIdApply(string schemeId);

        IObservable<SchemeImagesResponse> GetSchemeImages(SchemeImagesData schemeImagesData);
        IObservable<SchemeImagesResponse> GetSchemeImages(SchemeImagesData schemeImagesData, HttpMessageHandler messageHandler);

        /// <summary>
        /// Both PostTest overloads require a CancellationToken, so a test post that is in flight
        /// can be cancelled.
        /// </summary>
        IObservable<TestResponse> PostTest(TestData testData, CancellationToken token);
        IObservable<TestResponse> PostTest(TestData testData, HttpMessageHandler messageHandler, CancellationToken token);

        /// <summary>
        /// Suspend and Resume return nothing, and SuspendToken exposes a CancellationToken that
        /// callers can observe.
        /// </summary>
        void Suspend();
        void Resume();
        CancellationToken SuspendToken { get; }
        /// <summary>
        /// Read-only flag telling whether an access token is held. IUserRestService declares the
        /// same property.
        /// </summary>
        bool HasAccessToken { get; }
    }
}
