/*
 * Serves reference lists, question sets, questions, scenarios and content-page text as observables
 * read from a VelriLio database, and starts refreshes of that data through Task<Boolean> update
 * calls. A few members combine results instead of forwarding them. HasRequiredUserProfileStatic
 * merges three list streams into one readiness flag. The two grouped update methods run several
 * refreshes in turn and AND their results. ImageProgress adds image download progress to the
 * database's persist progress. Logout clearing is split between the database and UserDefaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

using ObsaVik;
using ObsaVik.ModelTypes;

namespace VelriLio
{
	/// <summary>
	/// Service facade over the local VelriLio database. Almost every member passes straight through
	/// to it, so read and update behaviour is decided there.
	/// </summary>
	public class QuestionService : IQuestionService
	{
		private VelriLio _database;
		/// <summary>
		/// In-memory flag behind UserTakingFullTest; it is never written to the database, so a new
		/// service instance starts with false.
		/// </summary>
		private bool _userTakingFullTest;

		public QuestionService(VelriLio database)
		{
			// The reference is stored without a null check, so a null database fails with
			// NullReferenceException on the first member call rather than here.
			_database = database;
		}

		public IObservable<IEnumerable<String>> UKUniversities() {
			return _database.UKUniversities ();
		}

		public IObservable<IEnumerable<String>> DegreeTypes() {
			return _database.DegreeTypes ();
		}

		public IObservable<IEnumerable<String>> DegreeGrades() {
			return _database.DegreeGrades ();
		}

		public IObservable<IEnumerable<String>> GenderData() {
			return _database.GenderData ();
		}

		public IObservable<IEnumerable<String>> EthnicityData() {
			return _database.EthnicityData ();
		}

		public IObservable<IEnumerable<String>> SexualOrientationData() {
			return _database.SexualOrientationData ();
		}

		public IObservable<IEnumerable<String>> ReligionData() {
			return _database.ReligionData ();
		}

		public IObservable<IEnumerable<String>> BornYearData() {
			return _database.BornYearData ();
		}

		public IObservable<IEnumerable<String>> GraduationYearData() {
			return _database.GraduationYearData ();
		}

		/// <summary>
		/// Emits true only while the latest universities, degree types and degree grades lists are
		/// all non-empty. CombineLatest emits nothing until each of the three sources has produced
		/// a list. DistinctUntilChanged then passes only changes, e.g. false, then a single true
		/// once grades arrive.
		/// </summary>
		public IObservable<Boolean> HasRequiredUserProfileStatic() {
			return UKUniversities().
				Select((x) => x.Any()).
					CombineLatest(DegreeTypes().Select((x) => x.Any()), (lhs, rhs) => lhs && rhs).
						CombineLatest(DegreeGrades().Select((x) => x.Any()), (lhs, rhs) => lhs && rhs).
					DistinctUntilChanged();
		}

		public IObservable<IDictionary<String, List<QuestionSet>>> QuestionSets() {
			return _database.QuestionSets ();
		}

		public IObservable<Boolean> HasQuestionSets() {
			return _database.HasQuestionSets ();
		}

		public IObservable<QuestionSet> QuestionSet(QuestionSetCategory category, QuestionSetType type) {
			return _database.QuestionSet (category, type);
		}

		public IObservable<List<QuestionSet>> QuestionSets(QuestionSetCategory category) {
			return _database.QuestionSets (category);
		}

		public IObservable<IEnumerable<Question>> Questions(QuestionSet questionSet) {
			return _database.Questions (questionSet);
		}

		public IObservable<IEnumerable<Scenario>> Scenarios(QuestionSet questionSet) {
			return _database.Scenarios (questionSet);
		}

		public IObservable<String> AboutZenroZoText() {
			return _database.AboutZenroZoText ();
		}

		public IObservable<String> DisabilityText() {
			return _database.DisabilityText ();
		}

		public IObservable<String> FaqText() {
			return _database.FaqText ();
		}

		public IObservable<String> HonestyStatementText() {
			return _database.HonestyStatementText ();
		}

		public IObservable<String> PrivacyPolicyText() {
			return _database.PrivacyPolicyText ();
		}

		public IObservable<String> TermsAndConditionsText() {
			return _database.TermsAndConditionsText ();
		}

		private Task<Boolean> UpdateUniversitiesAsync() {
			return _database.UpdateUniversitiesAsync ();
		}

		private Task<Boolean> UpdateDegreeTypesAsync() {
			return _database.UpdateDegreeTypesAsync ();
		}

		private Task<Boolean> UpdateDegreeGradesAsync() {
			return _database.UpdateDegreeGradesAsync ();
		}

		/// <summary>
		/// Each refresh is awaited before the next starts, so they never overlap. All four run even
		/// if an earlier one returns false, and the result is true only if every one returned true.
		/// An exception stops the sequence and propagates to the caller.
		/// </summary>
		async public Task<Boolean> UpdateRequiredProfileStaticDataAsync() {
			var hasUKUniversities = await UpdateUniversitiesAsync ();

			var hasDegreeTypes = await UpdateDegreeTypesAsync ();

			var hasDegreeGrades = await UpdateDegreeGradesAsync ();

			var hasGraduationYears = await UpdateGraduationYearAsync ();

			return hasUKUniversities && hasDegreeTypes && hasDegreeGrades && hasGraduationYears;
		}

		public Task<Boolean> UpdateGenderAsync() {
			return _database.UpdateGenderAsync ();
		}

		public Task<Boolean> UpdateEthnicityAsync() {
			return _database.UpdateEthnicityAsync ();
		}

		public Task<Boolean> UpdateSexualOrientationAsync() {
			return _database.UpdateSexualOrientationAsync ();
		}

		public Task<Boolean> UpdateReligionAsync() {
			return _database.UpdateReligionAsync ();
		}

		public Task<Boolean> UpdateBornYearAsync() {
			return _database.UpdateBornYearAsync ();
		}

		public Task<Boolean> UpdateGraduationYearAsync() {
			return _database.UpdateGraduationYearAsync ();
		}

		/// <summary>
		/// Runs the five diversity refreshes in the same awaited order and combines them with the
		/// same all-true rule.
		/// </summary>
		async public Task<Boolean> UpdateRequiredDiversityDataAsync() {
			var hasGender = await UpdateGenderAsync ();

			var hasEthnicity = await UpdateEthnicityAsync ();

			var hasSexualOrientation = await UpdateSexualOrientationAsync ();

			var hasReligion = await UpdateReligionAsync ();

			var hasBornYears = await UpdateBornYearAsync ();

			return hasGender && hasEthnicity && hasSexualOrientation && hasReligion && hasBornYears;
		}

		public Task<Boolean> UpdateQuestionSetsAsync() {
			return _database.UpdateQuestionSetsAsync ();
		}

		public Task<Boolean> UpdateQuestionsAsync(QuestionSet questionSet) {
			return _database.UpdateQuestionsAsync (questionSet);
		}

		public Task<Boolean> UpdateContentPagesAsync() {
			// A fixed set of six slugs, refreshed in one UpdateContentAsync call; a new content
			// page is refreshed here only once its slug is added to this list.
			var slugs = new List<String>(new [] { "aboutUs", "TnCs", "privacyPolicy", "honestyStatement", "faq", "disability" });

			return UpdateContentAsync (slugs);
		}

		public Task<Boolean> UpdateContentAsync(List<String> slugs) {
			return _database.UpdateContentAsync (slugs);
		}

		public Task<Boolean> UpdateQuestionImagesAsync(QuestionSet questionSet) {
			return _database.UpdateQuestionImagesAsync (questionSet);
		}

		public Task<Boolean> UpdateScenariosAsync() {
			return _database.UpdateScenariosAsync ();
		}

		public Task<Boolean> UpdateSchemesAsync() {
			return _database.UpdateSchemesAsync ();
		}

		public Task<Boolean> OpenAsync() {
			return _database.OpenAsync ();
		}

		public Task<Boolean> CloseAsync() {
			return _database.CloseAsync ();
		}

		public void ClearQuestionDataForLogout() {
			// Clears only database-held question data, while ClearUserDataForLogout clears
			// UserDefaults, so a full logout needs both calls.
			_database.DeleteDataForLogout ();
		}

		public void ClearUserDataForLogout() {
			UserDefaults.SharedUserDefaults.ClearForLogout ();
		}

		public IObservable<Progress> ImageProgress {
			get {
				// Each get builds a new combined stream from the shared images service and the
				// database, so separate subscribers do not share one pipeline.
				var downloadProgress = ImagesService.SharedImagesService.ImageDownloadProgress;

				var persistProgress = _database.ImagePersistProgress;

				// Emits once both sources have reported, then again on every later report from
				// either.
				return downloadProgress.CombineLatest (persistProgress, (d, p) => {
						var progress = new Progress { Current = d.Current + p.Current };

						// Persist Max of 0 means no persist total is known yet, so the download
						// total is counted twice to cover both phases. Download 3/10 with persist
						// 0/0 gives 3/20. Once persist reports 2/10, the result becomes 5/20.
						if (p.Max == 0) {
							progress.Max = d.Max + d.Max;
						} else {
							progress.Max = d.Max + p.Max;
						}

						return progress;
					});
			}
		}

		/// <summary>
		/// Plain get/set over _userTakingFullTest, with no change notification to observers.
		/// </summary>
		public Boolean UserTakingFullTest {
			get { 
				return _userTakingFullTest;
			}
			set {
				_userTakingFullTest = value;
			}
		}
	}

}
