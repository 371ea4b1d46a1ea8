/*
 * Keeps a local Couchbase Lite store of lookup lists, content pages, question sets, questions,
 * scenarios and schemes, and exposes them as Rx streams while refreshing them from a REST service.
 * OpenAsync must run first. It fetches the database, seeds each fixed document with an empty value
 * when missing, publishes the stored values into the subjects, and defines the views. A live query
 * on the question-sets view then feeds _questionSets on every change. Most database work goes
 * through one IScheduler, and writes other than open and close wait on a readiness task that
 * OpenAsync completes and DatabaseClosed replaces. The Update*Async methods call the service,
 * check Success and usually a non-empty payload, queue a write, and return a Task<bool> built from
 * an observable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using DORTALIX;
using Couchbase.Lite;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.RequestTypes;
using ObsaVik.ResponseTypes;
using Xamarin;

namespace VelriLio
{
	/// <summary>
	/// This is part data model and part CRUD service that wraps access to the CouchBase Lite database.
	/// </summary>
	public class VelriLio
	{
        #region document names
		/// <summary>
		/// _defaultDatabaseName names the database the shared instance opens. The ids below name
		/// single fixed documents that OpenAsync looks up or creates, seeding them with empty
		/// values so later reads of their keys find something.
		/// </summary>
		const string _defaultDatabaseName = "velrilio";
		const string _universitiesDocumentName = "knownUniversities";
        const string _degreeInfoDocumentName = "degreeInfo";
        const string _genderDocumentName = "gender";
        const string _ethnicityDocumentName = "ethnicity";
        const string _sexualOrientationDocumentName = "sexualOrientation";
        const string _religionDocumentName = "religion";
        const string _bornYearDocumentName = "bornYear";
        const string _graduationYearDocumentName = "graduationYear";
        const string _userProfileDocumentName = "userProfile";

        /// <summary>
        /// Content page ids. Each also serves as the key into _pages, so PageObservable finds a
        /// page only under exactly these strings or under a slug that PersistOrUpdateContent has
        /// since added.
        /// </summary>
        const string _aboutUsDocumentName = "aboutUs";
        const string _faqsDocumentName = "faq";
        const string _honestyStatementDocumentName = "honestyStatement";
        const string _privacyPolicyDocumentName = "privacyPolicy";
        const string _tncsDocumentName = "TnCs";
        const string _disabilityDocumentName = "disability";

        /// <summary>
        /// Values of the "type" property. Each view's map function emits only documents whose type
        /// matches, and GetOrCreateTypeDocument writes this value when it creates a document, so
        /// new documents are indexed by the right view.
        /// </summary>
        const string _questionSetDocumentType = "questionSet";
        const string _questionDocumentType = "question";
        const string _scenarioDocumentType = "scenario";
        const string _schemesDocumentType = "scheme";

        /// <summary>
        /// Prefixes put in front of a server id to form a document id: a question set whose Id is
        /// "7" is stored as "questionSetId7". _questionSetIdPrefix is also the property name the
        /// questions view reads for a question's set id.
        /// </summary>
        const string _questionSetIdPrefix = "questionSetId";
        const string _questionIdPrefix = "questionId";
        const string _scenarioIdPrefix = "scenarioId";
        const string _schemeIdPrefix = "schemeId";
        #endregion

        #region page document names
        /// <summary>
        /// Type stamped on content page documents created by PersistOrUpdateContent(Page), unlike
        /// the placeholders SetupPageDocument makes, which carry only the html property.
        /// </summary>
        const string _pageDocumentType = "page";
        #endregion
        
		#region document keys
		/// <summary>
		/// Property names inside the fixed documents. Each Setup method seeds its key with an empty
		/// list and each Persist method overwrites it, so Properties[key] holds a value once setup
		/// has run.
		/// </summary>
		const string _ukUniversitiesKey = "UKUniversities";
		const string _degreeTypesKey = "DegreeTypes";
		const string _degreeGradesKey = "DegreeGrades";
        const string _genderKey = "GenderK";
        const string _ethnicityKey = "EthnicityK";
        const string _sexualOrientationKey = "SexualOrientationK";
        const string _religionKey = "ReligionK";
        const string _bornYearKey = "BornYearK";
        const string _graduationYearKey = "GraduationYearK";
		/// <summary>
		/// Every lookup Persist method also stores the service's download time under this key,
		/// beside the list itself; degree types and grades share one such value in their common
		/// document.
		/// </summary>
		const string _downloadDateTimeKey = "DownloadDateTime";
        /// <summary>
        /// Every view's map checks this property first, so a document without it is never emitted
        /// by any view.
        /// </summary>
        const string _typeKey = "type";

        /// <summary>
        /// Each page document keeps its markup under this key; SetupPageDocument seeds
        /// "&lt;html&gt;&lt;/html&gt;" here and reads it back as the first value of the page's
        /// stream.
        /// </summary>
        const string _htmlKey = "html";
		#endregion

		#region views
		/// <summary>
		/// View names are stored in the database along with their index. The views are defined
		/// again on each open, and the Setup methods keep the View objects in the fields below for
		/// later queries.
		/// </summary>
		const string _questionSetsViewName = "questionSetsView";
		const string _questionsViewName = "questionsView";
		const string _scenariosViewName = "scenariosView";
        const string _schemesViewName = "schemesViewName";

		View _questionSetsView;
		View _questionsView;
		View _scenariosView;
        View _schemesView;
        #endregion

        #region original model
        /// <summary>
        /// _questionSetsQuery is the grouped query built at open; _questionSetsLiveQuery reruns it
        /// when matching documents change and pushes its rows into _questionSets.
        /// </summary>
        Query _questionSetsQuery;
        LiveQuery _questionSetsLiveQuery;

        /// <summary>
        /// Source of all server data; the Update*Async methods and ApplyToScheme subscribe to its
        /// observables and persist what comes back.
        /// </summary>
        IRestService _restService;

	    string _databaseName;

	    /// <summary>
	    /// Null until OpenAsync succeeds, and null again after CloseAsync or a failed open;
	    /// OpenAsync uses this null check to decide whether to run every setup step.
	    /// </summary>
	    Database _db;

	    /// <summary>
	    /// One queue for database work: open, close, every scheduled write and the SubscribeOn of
	    /// the read streams all go through it.
	    /// </summary>
	    IScheduler _scheduler;

	    /// <summary>
	    /// Cached fixed documents, set by the Setup methods at open and used by the Persist
	    /// methods' Update calls. Queued writes reach them only after the readiness wait in
	    /// ScheduleActionSafely, which follows setup.
	    /// </summary>
	    Document _universitiesDocument;
        Document _genderDocument;
        Document _ethnicityDocument;
        Document _sexualOrientationDocument;
        Document _religionDocument;
        Document _bornYearDocument;
        Document _graduationYearDocument;
        Document _degreeInfoDocument;

		/// <summary>
		/// The universities and degree lists replay only their latest value and start with none, so
		/// a reader sees nothing until open or a download pushes a list.
		/// </summary>
		ISubject<IEnumerable<string>> _ukUniversities;
		ISubject<IEnumerable<string>> _degreeTypes;
		ISubject<IEnumerable<string>> _degreeGrades;
        /// <summary>
        /// The profile lists start with an empty list, so readers get an empty enumeration at once,
        /// then the stored list once OpenAsync publishes it, then each download.
        /// </summary>
        ISubject<IEnumerable<string>> _genderData;
        ISubject<IEnumerable<string>> _ethnicityData;
        ISubject<IEnumerable<string>> _sexualOrientationData;
        ISubject<IEnumerable<string>> _religionData;
        ISubject<IEnumerable<string>> _bornYearData;
        ISubject<IEnumerable<string>> _graduationYearData;

        /// <summary>
        /// Category name to the question sets in that category, as built by the question-sets
        /// view's reduce. It starts as an empty dictionary, which QuestionSets() filters out and
        /// HasQuestionSets() reports as false.
        /// </summary>
        ISubject<Dictionary<string, List<QuestionSet>>> _questionSets;
	    /// <summary>
	    /// Page id or slug to a stream of that page's HTML. It is null until OpenAsync, rebuilt on
	    /// each open, and replaced by an enlarged copy when PersistOrUpdateContent meets a new
	    /// slug.
	    /// </summary>
	    Dictionary<string, ISubject<string>> _pages;

		/// <summary>
		/// Only stores its arguments and creates the subjects; nothing touches the database until
		/// OpenAsync runs on the given scheduler.
		/// </summary>
		public VelriLio(string dataBaseName, IRestService restService, IScheduler scheduler)
		{
			_databaseName = dataBaseName;
			_restService = restService;

            _ukUniversities = new ReplaySubject<IEnumerable<string>>(1);
            _degreeTypes = new ReplaySubject<IEnumerable<string>>(1);
            _degreeGrades = new ReplaySubject<IEnumerable<string>>(1);
		    _genderData = new BehaviorSubject<IEnumerable<string>>(new List<string>());
            _ethnicityData = new BehaviorSubject<IEnumerable<string>>(new List<string>());
            _sexualOrientationData = new BehaviorSubject<IEnumerable<string>>(new List<string>());
            _religionData = new BehaviorSubject<IEnumerable<string>>(new List<string>());
            _bornYearData = new BehaviorSubject<IEnumerable<string>>(new List<string>());
            _graduationYearData = new BehaviorSubject<IEnumerable<string>>(new List<string>());

            _questionSets = new BehaviorSubject<Dictionary<string, List<QuestionSet>>>(new Dictionary<string, List<QuestionSet>>() );

			_scheduler = scheduler;
		}

		/// <summary>
		/// Private and used by SharedDatabase. It takes the default name, the shared REST service
		/// and an EventLoopScheduler, which runs scheduled actions one at a time on its own thread.
		/// </summary>
		VelriLio() : this(_defaultDatabaseName, RestService.SharedRestService, new EventLoopScheduler())
		{
		}
        #endregion
        #region methods developed by us
        #region task completion sources and their methods

        /// <summary>
        /// Incomplete before the first open, completed by DatabaseOpened, and swapped for a fresh
        /// incomplete source by DatabaseClosed, so scheduled writes wait whenever the database has
        /// not been opened since the last close.
        /// </summary>
        TaskCompletionSource<bool> _isReadyToOpenTaskCompletionSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// Returns the task of whichever source is current at call time. A task obtained before a
        /// close stays completed even after DatabaseClosed swaps in a new source.
        /// </summary>
        public Task<bool> IsReadyToOpen()
        {
            return _isReadyToOpenTaskCompletionSource.Task;
        }

        /// <summary>
        /// Set by CloseAsync and never replaced in this class, so after the first close every later
        /// await on it continues at once.
        /// </summary>
        TaskCompletionSource<bool> _isReadyToCloseTaskCompletionSource = new TaskCompletionSource<bool>();

        public Task<bool> IsReadyToClose()
        {
            return _isReadyToCloseTaskCompletionSource.Task;
        }

        /// <summary>
        /// TrySetResult ignores repeat calls, so opening an already open database leaves the
        /// completed task as it is.
        /// </summary>
        public void DatabaseOpened()
        {
            _isReadyToOpenTaskCompletionSource.TrySetResult(true);
        }

        /// <summary>
        /// Waits for the close signal, then installs a fresh open source, which holds back writes
        /// queued from then on until the next DatabaseOpened.
        /// </summary>
        public async Task DatabaseClosed()
        {
            await IsReadyToClose();
            _isReadyToOpenTaskCompletionSource = new TaskCompletionSource<bool>();
        }
        #endregion

        #region Scheduling helpers
        IDisposable ScheduleActionSafely(Action action, IObserver<bool> result = null)
        {
            // Each write waits until the database has been opened at least once, so updates queued
            // before OpenAsync are held, not lost. Exceptions are reported to Insights and
            // swallowed, so they never reach the caller; a caller's result is answered with false.
            return _scheduler.Schedule(async () =>
            {
                // The lambda is async, so the scheduler treats it as finished at this await. When
                // the task is incomplete, the rest of the action resumes once it completes instead
                // of holding the queue, which lets OpenAsync, the action that completes it, still
                // run.
                var completed = await IsReadyToOpen();
                if (completed)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Insights.Report(ex);
                        // Only the failure path answers result. On success the action itself must
                        // push and complete it, as the Task-returning persist methods do inside
                        // their actions.
                        result?.OnNext(false);
                        result?.OnCompleted();
                    }
                }
                else
                {
                    Insights.Report(new Exception { Source = "ScheduleActionSafely" });
                }

            });
        }

        IDisposable ScheduleActionSafelyOpenOrClose(Action action, IObserver<bool> result)
        {
            // Open and close bypass the readiness wait because OpenAsync is what marks the
            // database as ready. Waiting here would block the scheduler forever. A failure answers
            // the caller's result with false, so its task does not wait forever, and leaves the
            // database unset, so the next open sets it up again.
            return _scheduler.Schedule(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogService.SharedLogService.Error(string.Format("Database action raised exception {0}", ex));
                    Insights.Report(ex);
                    _db = null;
                    result.OnNext(false);
                    result.OnCompleted();
                }
            });
        }
        #endregion

        #region setup helper methods - call these when the db opens
        /// <summary>
        /// Reads the stored universities list, or first saves a document holding an empty list, and
        /// pushes the list so UKUniversities() readers get it. It runs inside OpenAsync on the
        /// scheduler.
        /// </summary>
        void SetupUniversitiesDocument()
		{
			_universitiesDocument = _db.GetExistingDocument (_universitiesDocumentName);
			if (_universitiesDocument == null) 
			{
				_universitiesDocument = _db.GetDocument (_universitiesDocumentName);
				var documentProperties = new Dictionary<string, object> 
				{
					{ _ukUniversitiesKey, new List<string>() }
				};
				_universitiesDocument.PutProperties (documentProperties);
			}
			// The stored value is converted to List<string> before it is pushed; on a first open
			// it is the empty list just saved.
			_ukUniversities.OnNext(_universitiesDocument.Properties [_ukUniversitiesKey].JObjectOrDotNetConversion<List<string>>());
		}

		/// <summary>
		/// Same read-or-seed pattern for one document that holds two lists. Both keys are seeded
		/// together, and each of the two subjects gets its own list.
		/// </summary>
		void SetupDegreeInfoDocument()
		{
			_degreeInfoDocument = _db.GetExistingDocument (_degreeInfoDocumentName);
			if (_degreeInfoDocument == null) 
			{
				_degreeInfoDocument = _db.GetDocument (_degreeInfoDocumentName);
				var documentProperties = new Dictionary<string, object> 
				{
					{ _degreeTypesKey, new List<string>() },
					{ _degreeGradesKey, new List<string>() }
				};
				_degreeInfoDocument.PutProperties (documentProperties);
			}
            _degreeTypes.OnNext(_degreeInfoDocument.Properties[_degreeTypesKey].JObjectOrDotNetConversion<List<string>>());
            _degreeGrades.OnNext(_degreeInfoDocument.Properties[_degreeGradesKey].JObjectOrDotNetConversion<List<string>>());
        }

        /// <summary>
        /// Same read-or-seed pattern as the universities document. The gender, ethnicity, sexual
        /// orientation, religion, born-year and graduation-year setups differ only in id, key and
        /// subject.
        /// </summary>
        void SetupGenderDocument()
        {
            _genderDocument = _db.GetExistingDocument(_genderDocumentName);
            if (_genderDocument == null)
            {
                _genderDocument = _db.GetDocument(_genderDocumentName);
                var documentProperties = new Dictionary<string, object>
                {
                    { _genderKey, new List<string>() }
                };
                _genderDocument.PutProperties(documentProperties);
            }
            _genderData.OnNext(_genderDocument.Properties[_genderKey].JObjectOrDotNetConversion<List<string>>());
        }

        void SetupEthnicityDocument()
        {
            _ethnicityDocument = _db.GetExistingDocument(_ethnicityDocumentName);
            if (_ethnicityDocument == null)
            {
                _ethnicityDocument = _db.GetDocument(_ethnicityDocumentName);
                var documentProperties = new Dictionary<string, object>
                {
                    { _ethnicityKey, new List<string>() }
                };
                _ethnicityDocument.PutProperties(documentProperties);
            }
            _ethnicityData.OnNext(_ethnicityDocument.Properties[_ethnicityKey].JObjectOrDotNetConversion<List<string>>());
        }

        void SetupSexualOrientationDocument()
        {
            _sexualOrientationDocument = _db.GetExistingDocument(_sexualOrientationDocumentName);
            if (_sexualOrientationDocument == null)
            {
                _sexualOrientationDocument = _db.GetDocument(_sexualOrientationDocumentName);
                var documentProperties = new Dictionary<string, object>
                {
                    { _sexualOrientationKey, new List<string>() }
                };
                _sexualOrientationDocument.PutProperties(documentProperties);
            }
            _sexualOrientationData.OnNext(_sexualOrientationDocument.Properties[_sexualOrientationKey].JObjectOrDotNetConversion<List<string>>());
        }

        void SetupReligionDocument()
        {
            _religionDocument = _db.GetExistingDocument(_religionDocumentName);
            if (_religionDocument == null)
            {
                _religionDocument = _db.GetDocument(_religionDocumentName);
                var documentProperties = new Dictionary<string, object>
                {
                    { _religionKey, new List<string>() }
                };
                _religionDocument.PutProperties(documentProperties);
            }
            _religionData.OnNext(_religionDocument.Properties[_religionKey].JObjectOrDotNetConversion<List<string>>());
        }

        void SetupBornYearDocument()
        {
            _bornYearDocument = _db.GetExistingDocument(_bornYearDocumentName);
            if (_bornYearDocument == null)
            {
                _bornYearDocument = _db.GetDocument(_bornYearDocumentName);
                var documentProperties = new Dictionary<string, object>
                {
                    { _bornYearKey, new List<string>() }
                };
                _bornYearDocument.PutProperties(documentProperties);
            }
            _bornYearData.OnNext(_bornYearDocument.Properties[_bornYearKey].JObjectOrDotNetConversion<List<string>>());
        }

        void SetupGraduationYearDocument()
        {
            _graduationYearDocument = _db.GetExistingDocument(_graduationYearDocumentName);
            if (_graduationYearDocument == null)
            {
                _graduationYearDocument = _db.GetDocument(_graduationYearDocumentName);
                var documentProperties = new Dictionary<string, object>
                {
                    { _graduationYearKey, new List<string>() }
                };
                _graduationYearDocument.PutProperties(documentProperties);
            }
            _graduationYearData.OnNext(_graduationYearDocument.Properties[_graduationYearKey].JObjectOrDotNetConversion<List<string>>());
        }



        /// <summary>
        /// Returns the stored HTML for a page id, first saving a document holding
        /// "&lt;html&gt;&lt;/html&gt;" if none exists. A non-string html value gives null through
        /// the as cast.
        /// </summary>
        string SetupPageDocument(string documentName)
        {

            var document = _db.GetExistingDocument(documentName);
            if (document == null)
            {
                document = _db.GetDocument(documentName);
                var properties = new Dictionary<string, object> { { _htmlKey, "<html></html>" } };
                document.PutProperties(properties);
            }
            return document.UserProperties[_htmlKey] as string;
        }

        /// <summary>
        /// Builds a new dictionary and new subjects on every open. Streams handed out by
        /// PageObservable before a close stay on the old subjects and get no later updates.
        /// </summary>
        void SetupPageDocuments()
        {
            _pages = new Dictionary<string, ISubject<string>>
            {
                {_aboutUsDocumentName, new BehaviorSubject<string>(SetupPageDocument(_aboutUsDocumentName))},
                {_faqsDocumentName, new BehaviorSubject<string>(SetupPageDocument(_faqsDocumentName)) },
                {_honestyStatementDocumentName, new BehaviorSubject<string>(SetupPageDocument(_honestyStatementDocumentName))},
                {_tncsDocumentName, new BehaviorSubject<string>(SetupPageDocument(_tncsDocumentName))},
                {_privacyPolicyDocumentName, new BehaviorSubject<string>(SetupPageDocument(_privacyPolicyDocumentName))},
                {_disabilityDocumentName, new BehaviorSubject<string>(SetupPageDocument(_disabilityDocumentName))}
            };
        }

		/// <summary>
		/// Map/reduce view grouping question set documents by category. Its reduce returns a
		/// dictionary rather than a number, so the query's reduced row carries the whole category
		/// map.
		/// </summary>
		View SetupQuestionSetsView()
		{
            _questionSetsView = _db.GetView(_questionSetsViewName);
            _questionSetsView.SetMapReduce(
                (doc, emit) => 
                {
                    // The cast assumes type is a string; documents of any other type are skipped
                    // without emitting.
                    if (doc.ContainsKey(_typeKey) && ((string)doc[_typeKey] == _questionSetDocumentType))
                    {
                        // The key is the category and the value the document id; the reduce uses
                        // the id to load the full document.
                        emit(doc["category"], doc["_id"]);
                    }
                }, 
                (keys, values, rereduce) =>
                {
                    var retval = new Dictionary<string, List<QuestionSet>>();
                    // Keys and values arrive as parallel lists, so pairing them by position
                    // rebuilds each category-and-id pair the map emitted.
                    var kvPairs = Enumerable.Zip(keys, values, (first, second) => 
                    { 
                        return  new KeyValuePair<string, string>((string) first, (string) second); 
                    });
                    // A rereduce would pass earlier dictionaries instead of ids, which this code
                    // does not merge; it only logs, and the result is an empty dictionary.
                    if (!rereduce)
                    {

                        foreach (var kvPair in kvPairs)
                        {
                            // A row whose document can no longer be found is logged and skipped,
                            // so that set drops out of the map rather than failing the query.
                            var document = _db.GetExistingDocument(kvPair.Value);
                            if (document != null)
                            {
                                if (!retval.ContainsKey(kvPair.Key))
                                {
                                    retval.Add(kvPair.Key, new List<QuestionSet>());
                                }
                                // Each reduce builds fresh QuestionSet objects from the stored
                                // documents, so every live query change pushes new instances
                                // rather than updated old ones.
                                var questionSet = new ObsaVik.ModelTypes.QuestionSet();
                                questionSet.FillFromDocument(document);
                                retval[kvPair.Key].Add(questionSet);
                            }
                            else
                            {
                                LogService.SharedLogService.Error("Attempted to retrieve a non-existent question set document");
                            }
                        }

                    }
                    else
                    {
                        LogService.SharedLogService.Error("Cannot handle rereduce for question sets");

                    }
                    return retval;
                }, 
                "1.0");
            return _questionSetsView;
		}

		/// <summary>
		/// Runs the grouped query once, so _questionSets holds the stored sets right after open,
		/// then keeps it current with a live query. It needs _db and the fixed documents, and runs
		/// before the other views are defined.
		/// </summary>
		void SetupQuestionSetsQuery()
		{

            var view = SetupQuestionSetsView();
            _questionSetsQuery = view.CreateQuery();
            var rows = _questionSetsQuery.Run();
            foreach (var row in rows)
            {
                // Only a dictionary value is pushed. Anything else is logged, and _questionSets
                // keeps its previous map.
                if (row.Value is Dictionary<string, List<QuestionSet>>)
                {
                    _questionSets.OnNext((Dictionary<string, List<QuestionSet>>)row.Value);
                }
                else
                {
                    LogService.SharedLogService.Error(string.Format("Unexpected type encountered in the question sets query, this is probably a bug {0}", row.Value));
                }
            }
            _questionSetsLiveQuery = _questionSetsQuery.ToLiveQuery();
			// Changed delivers the full result each time. A null row value is passed on as null,
			// which QuestionSets() filters out and HasQuestionSets() turns into false.
			_questionSetsLiveQuery.Changed += (sender, e) => 
			{
				foreach (var row in e.Rows)
				{
					if (row.Value == null || row.Value is Dictionary<string, List<QuestionSet>>)
					{
						_questionSets.OnNext((Dictionary<string, List<QuestionSet>>) row.Value);
					}
					else
					{
						LogService.SharedLogService.Error(string.Format("Unexpected type encountered in the question sets query, this is probably a bug {0}", row.Value));
					}
				}
			};

            // The handler is attached before Start, so the first results the live query delivers
            // reach it.
            _questionSetsLiveQuery.Start();
		}

		/// <summary>
		/// Map-only view indexing questions by set, difficulty and id for QuestionsObservable to
		/// query; this class defines it but runs no query on it itself.
		/// </summary>
		View SetupQuestionsView()
		{
			_questionsView = _db.GetView(_questionsViewName);
			_questionsView.SetMap((doc, emit) =>
				{
					if (doc.ContainsKey (_typeKey) && ((string)doc [_typeKey] == _questionDocumentType)) 
					{
						// Starts null and is passed by ref along with the set-id property name. A
						// question whose document lacks that property is indexed under a null set
						// id.
						string questionSetId = null;
						doc.AssignIfExists(ref questionSetId, _questionSetIdPrefix);

						// A missing difficulty becomes -1.0, so within its set such a question
						// sorts before every question with a non-negative difficulty.
						var difficulty = doc.GetValueOrFallback("difficulty", -1.0);
						// Array keys collate element by element, so rows come grouped by set id,
						// then ordered by ascending difficulty, with the document id breaking
						// ties; the value repeats the id.
						emit(new List<object> { questionSetId, difficulty, doc["_id"] }, doc ["_id"]);
					}

				}, "1.0");
			return _questionsView;
		}

		/// <summary>
		/// Map-only view keyed by scenario document id with a null value; ScenariosObservable reads
		/// it together with the questions view.
		/// </summary>
		View SetupScenariosView()
		{
			_scenariosView = _db.GetView (_scenariosViewName);
			_scenariosView.SetMap ((doc, emit) => 
				{
					if (doc.ContainsKey (_typeKey) && ((string)doc [_typeKey] == _scenarioDocumentType)) 
					{
                        emit(doc["_id"], null);
					}

				},"1.0");
			return _scenariosView;
		}

		/// <summary>
		/// Map-only view of scheme documents keyed by weighting score, so its queries return
		/// schemes in ascending score order. The value is the server id that Scheme(schemeId)
		/// compares against.
		/// </summary>
		View SetupSchemesView()
		{
			_schemesView = _db.GetView (_schemesViewName);
			_schemesView.SetMap ((doc, emit) => 
				{
					if (doc.ContainsKey (_typeKey) && ((string)doc [_typeKey] == _schemesDocumentType)) 
					{
						// Both properties are read with the indexer, so a scheme document lacking
						// either one throws from the map.
						emit (doc["weightingScore"], doc["serverId"]);
					}
				},"1.0");
			return _schemesView;
		}
        #endregion

		#region methods to provide reactive streams of data
        /// <summary>
        /// Fails at once with DocumentNotFoundException when called before the first open, while
        /// _pages is null, or for an unknown page id. A known page replays its current HTML and
        /// then each distinct change.
        /// </summary>
        IObservable<string> PageObservable(string pageName)
        {
            if (_pages != null && _pages.ContainsKey(pageName))
            {
                // AsObservable hides the subject so callers cannot push into it;
                // DistinctUntilChanged drops an update that repeats the same HTML string.
                return _pages[pageName].AsObservable().SubscribeOn(_scheduler).DistinctUntilChanged();
            }
            else
            {
                return Observable.Throw<string>(new DocumentNotFoundException(string.Format("Could not find a document for content page {0}", pageName)));
            }
        }
		#endregion
		#region methods to persist data to Cbl
        #region private methods for data persistence
		/// <summary>
		/// Queues the write, then pushes the list to the subject straight away on the caller's
		/// thread. Readers therefore see the new list before the document is saved, and they see it
		/// even if the save later fails.
		/// </summary>
		void PersistUKUniversities(List<string> ukUniversities, DateTime downLoadDateTime)
		{
			ScheduleActionSafely(() => 
			{
				_universitiesDocument.Update(rev => 
				{
					// Returning true tells Update to save the changed properties as a new revision
					// of the cached document.
					rev.Properties[_ukUniversitiesKey] = ukUniversities;
                    rev.Properties[_downloadDateTimeKey] = downLoadDateTime;
					return true;
				});
			});
			_ukUniversities.OnNext(ukUniversities);
		}

		/// <summary>
		/// Degree types and grades share one document, so each write changes only its own list key
		/// but both refresh the shared download time.
		/// </summary>
		void PersistDegreeTypes(List<string> degreeTypes, DateTime downLoadDateTime)
		{
			ScheduleActionSafely(() => 
				{
					_degreeInfoDocument.Update(rev => 
					{
						rev.Properties[_degreeTypesKey] = degreeTypes;
                        rev.Properties[_downloadDateTimeKey] = downLoadDateTime;
						return true;
					});
				});
			_degreeTypes.OnNext(degreeTypes);
		}
		void PersistDegreeGrades(List<string> degreeGrades, DateTime downLoadDateTime)
		{
			ScheduleActionSafely(() => 
				{
					_degreeInfoDocument.Update(rev => 
					{
						rev.Properties[_degreeGradesKey] = degreeGrades;
                        rev.Properties[_downloadDateTimeKey] = downLoadDateTime;
						return true;
					});
				});
			_degreeGrades.OnNext(degreeGrades);
		}

        /// <summary>
        /// The gender through graduation-year persist methods all repeat this shape: schedule an
        /// Update of the cached document, then push to the subject without waiting for the write.
        /// </summary>
        void PersistGenderData(List<string> genderData, DateTime downLoadDateTime)
        {
            ScheduleActionSafely(() =>
            {
                _genderDocument.Update(rev =>
                {
                    rev.Properties[_genderKey] = genderData;
                    rev.Properties[_downloadDateTimeKey] = downLoadDateTime;
                    return true;
                });
            });
            _genderData.OnNext(genderData);
        }

        void PersistEthnicityData(List<string> ethnicityData, DateTime downLoadDateTime)
        {
            ScheduleActionSafely(() =>
            {
                _ethnicityDocument.Update(rev =>
                {
                    rev.Properties[_ethnicityKey] = ethnicityData;
                    rev.Properties[_downloadDateTimeKey] = downLoadDateTime;
                    return true;
                });
            });
            _ethnicityData.OnNext(ethnicityData);
        }

        void PersistSexualOrientationData(List<string> sexualOrientationData, DateTime downLoadDateTime)
        {
            ScheduleActionSafely(() =>
            {
                _sexualOrientationDocument.Update(rev =>
                {
                    rev.Properties[_sexualOrientationKey] = sexualOrientationData;
                    rev.Properties[_downloadDateTimeKey] = downLoadDateTime;
                    return true;
                });
            });
            _sexualOrientationData.OnNext(sexualOrientationData);
        }

        void PersistReligionData(List<string> religionData, DateTime downLoadDateTime)
        {
            ScheduleActionSafely(() =>
            {
                _religionDocument.Update(rev =>
                {
                    rev.Properties[_religionKey] = religionData;
                    rev.Properties[_downloadDateTimeKey] = downLoadDateTime;
                    return true;
                });
            });
            _religionData.OnNext(religionData);
        }

        void PersistBornYearData(List<string> bornYearData, DateTime downLoadDateTime)
        {
            ScheduleActionSafely(() =>
            {
                _bornYearDocument.Update(rev =>
                {
                    rev.Properties[_bornYearKey] = bornYearData;
                    rev.Properties[_downloadDateTimeKey] = downLoadDateTime;
                    return true;
                });
            });
            _bornYearData.OnNext(bornYearData);
        }

        void PersistGraduationYearData(List<string> graduationYearData, DateTime downLoadDateTime)
        {
            ScheduleActionSafely(() =>
            {
                _graduationYearDocument.Update(rev =>
                {
                    rev.Properties[_graduationYearKey] = graduationYearData;
                    rev.Properties[_downloadDateTimeKey] = downLoadDateTime;
                    return true;
                });
            });
            _graduationYearData.OnNext(graduationYearData);
        }


        /// <summary>
        /// Fetches a document by id, or creates it with only the type property so the matching
        /// view's map will index it; callers then fill in the rest.
        /// </summary>
        Document GetOrCreateTypeDocument (string documentId, string documentType)
		{
			Document retval = null;
			try 
			{
				retval = _db.GetExistingDocument (documentId);
				if (retval == null) {
					retval = _db.GetDocument (documentId);
					retval.PutProperties (new Dictionary<string, object> {
						{ _typeKey,  documentType}
					});
				}
			} 
			catch (Exception exception) 
			{
				// Context is attached to the exception's Data so a report carries the database,
				// the id and the type that were involved.
				exception.Data["GetOrCreateTypeDocument._db"] = _db;
				exception.Data["GetOrCreateTypeDocument.DocumentId"] = documentId;
				exception.Data["GetOrCreateTypeDocument.DocumentType"] = documentType;
				// The full text, with the original stack trace, is saved first because throw
				// exception restarts the trace at this method.
				exception.Data["GetOrCreateTypeDocument.StackTrace"] = exception.ToString();
				throw exception;
			}

			return retval;
		}

        /// <summary>
        /// Writes one question set under its prefixed id and returns false instead of throwing. A
        /// null set fails at questionSet.Id and is logged as having a missing server id.
        /// </summary>
        bool PersistOrUpdateQuestionSet(string category, QuestionSet questionSet)
        {
            try
            {
                // String.Format turns a null Id into an empty string, so a null or empty Id gives
                // the bare prefix as the document id.
                var documentId = String.Format("{0}{1}", _questionSetIdPrefix, questionSet.Id);
                var document = GetOrCreateTypeDocument(documentId, _questionSetDocumentType);
                questionSet.UpdateDocument(category, document);
                return true;
            }
            catch (Exception ex)
            {
                if (questionSet != null && 
                    !string.IsNullOrEmpty(questionSet.Id))
                {
                    LogService.SharedLogService.Error(string.Format("Persisting question set {0} raised exception {1}", questionSet.Id, ex));
                }
                else
                {
                    LogService.SharedLogService.Error(string.Format("Persisting question set with missing server id raised exception {0}", ex));
                }
                return false;
            }
        }


	    /// <summary>
	    /// Runs on the caller's thread, not the scheduler, and deletes every document the
	    /// all-documents query returns. A document that fails to delete is skipped, and any outer
	    /// error, such as a null _db, is ignored. The cached Document fields, the subjects and
	    /// _pages keep their old contents.
	    /// </summary>
	    public void DeleteDataForLogout()
	    {
            try
            {
                var documentsQuery = _db.CreateAllDocumentsQuery();
                var docInfoEnumerator = documentsQuery.Run();
                foreach (var row in docInfoEnumerator)
                {
                    try
                    {
                        var document = row.Document;
                        document.Delete();
                    }
                        // ReSharper disable once EmptyGeneralCatchClause
                    catch (Exception)
                    {
                        
                    }
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }
	        
	    }

        /// <summary>
        /// Writes every set of every category in one transaction. The task resolves with the
        /// transaction's result once the scheduled action has run, which is after the database has
        /// been opened.
        /// </summary>
        Task<bool> PersistOrUpdateQuestionSets(Dictionary<string, List<QuestionSet>> questionSets)
        {
            var observableResult = new AsyncSubject<bool>();

            ScheduleActionSafely(() =>
            {
                var transactionResult = _db.RunInTransaction(() =>
                {
                    var retval = true;
                    foreach (var questionSetPair in questionSets)
                    {
                        foreach (var questionSet in questionSetPair.Value)
                        {
                            // && short-circuits, so after the first failure later sets are not
                            // attempted. With sets A, B and C where B fails, C is never written,
                            // and the false return makes Couchbase Lite roll the transaction back,
                            // undoing A as well.
                            retval = retval && PersistOrUpdateQuestionSet(questionSetPair.Key, questionSet);
                        }
                    }
                    return retval;
                });
                // The result is only pushed if the action runs without throwing. An exception is
                // swallowed by ScheduleActionSafely, which answers false.
                observableResult.OnNext(transactionResult);
                observableResult.OnCompleted();
            }, observableResult);
            return observableResult.ToTask();
        }

        /// <summary>
        /// Same shape as PersistOrUpdateQuestionSet for a single question, without a category
        /// argument.
        /// </summary>
        bool PersistOrUpdateQuestion(Question question)
        {
            try
            {
                var documentId = String.Format("{0}{1}", _questionIdPrefix, question.Id);
                var document = GetOrCreateTypeDocument(documentId, _questionDocumentType);
                question.UpdateDocument(document);
                return true;
            }
            catch (Exception ex)
            {
                if (question != null &&
                    !string.IsNullOrEmpty(question.Id))
                {
                    LogService.SharedLogService.Error(string.Format("Persisting question {0} raised exception {1}", question.Id, ex));
                }
                else
                {
                    LogService.SharedLogService.Error(string.Format("Persisting question with missing server id raised exception {0}", ex));
                }
                return false;
            }
        }

        /// <summary>
        /// Uses one transaction for all questions. As with question sets, the first failure stops
        /// the loop, and the false return rolls back the questions already written.
        /// </summary>
        Task<bool> PersistOrUpdateQuestions(List<Question> questions)
        {
            var observableResult = new AsyncSubject<bool>();

            ScheduleActionSafely(() =>
            {
                var transactionResult = _db.RunInTransaction(() =>
                {
                    var retval = true;
                    foreach (var question in questions)
                        {
                            retval = retval && PersistOrUpdateQuestion(question);
                        }
                    
                    return retval;
                });
                observableResult.OnNext(transactionResult);
                observableResult.OnCompleted();
            }, observableResult);
            return observableResult.ToTask();
        }

        /// <summary>
        /// Saves a question's attachments onto the document with its prefixed id and returns false
        /// on any error. GetDocument returns the existing document or a new empty one for that id.
        /// </summary>
        bool PersistQuestionAttachment(Question question)
        {
            try
            {
                var documentId = String.Format("{0}{1}", _questionIdPrefix, question.Id);
                var document = _db.GetDocument(documentId);
                if (document != null)
                {
                    question.SaveAttachments(document);

                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                if (question != null &&
                    !string.IsNullOrEmpty(question.Id))
                {
                    LogService.SharedLogService.Error(string.Format("Persisting question {0} raised exception {1}", question.Id, ex));
                }
                else
                {
                    LogService.SharedLogService.Error(string.Format("Persisting question with missing server id raised exception {0}", ex));
                }
                return false;
            }
        }

        /// <summary>
        /// Running count for the current attachment batch. It is shared state that each
        /// PersistQuestionAttachments run resets at its start.
        /// </summary>
        Progress _currentImagePersistProgress;

        /// <summary>
        /// Starts with a default Progress, so subscribers to ImagePersistProgress get a value at
        /// once and then every count reported during a batch.
        /// </summary>
        ISubject<Progress> _progressSubject = new BehaviorSubject<Progress>(new Progress());

        /// <summary>
        /// Exposes the subject itself typed as IObservable; nothing in this class completes it.
        /// </summary>
        public IObservable<Progress> ImagePersistProgress
        {
            get { return _progressSubject; }

        }

        Task<bool> PersistQuestionAttachments(List<Question> questions)
        {
            var observableResult = new AsyncSubject<bool>();

            ScheduleActionSafely(() =>
            {
                var transactionResult = _db.RunInTransaction(() =>
                {
                    var retval = true;
                    // Max is the question count, so 10 questions report Current 0 up to 10. Progress
                    // is a struct, so each report sent is a copy of the count at that moment.
                    _currentImagePersistProgress = new Progress {Current = 0, Max = questions.Count};
                    _progressSubject.OnNext(_currentImagePersistProgress);
                    foreach (var question in questions)
                    {
                        // Progress still advances for questions skipped after a failure. With 4
                        // questions and the second failing, the counts sent go 0, 1, 2, 3, 4,
                        // although only two questions were tried.
                        retval = retval && PersistQuestionAttachment(question);
                        
                        _currentImagePersistProgress.Current++;
                        _progressSubject.OnNext(_currentImagePersistProgress);
                    }

                    return retval;
                });
                observableResult.OnNext(transactionResult);
                observableResult.OnCompleted();
            }, observableResult);
            return observableResult.ToTask();
        }

        /// <summary>
        /// Writes all pages in one transaction, then updates the page streams. The delegate returns
        /// true, so the transaction commits whenever no page write throws.
        /// </summary>
        void PersistOrUpdateContent(List<Page> contents)
        {
            ScheduleActionSafely(() =>
            {
                _db.RunInTransaction(() =>
                {
                    foreach (var content in contents)
                    {
                        PersistOrUpdateContent(content);
                    }
                    return true;
                });
                foreach (var content in contents)
                {
                    // A slug not set up at open gets a new stream, but only after this runs.
                    // Readers asking earlier get an error. The stream goes into a copy, so readers
                    // on other threads never see the dictionary change under them.
                    if (_pages.ContainsKey(content.Slug))
                    {
                        // An existing stream gets the new HTML; PageObservable's
                        // DistinctUntilChanged hides it from subscribers when the text has not
                        // changed.
                        _pages[content.Slug].OnNext(content.Html);
                    }
                    else
                    {
                        _pages = new Dictionary<string, ISubject<string>>(_pages) { { content.Slug, new BehaviorSubject<string>(content.Html) } };
                    }
                }
            });
        }

        /// <summary>
        /// Stores one page with its slug as the document id, stamping the page type only on
        /// creation, then lets the page write its own properties. It has no try/catch, so errors
        /// propagate to the transaction that calls it.
        /// </summary>
        void PersistOrUpdateContent(Page page)
        {
                var document = _db.GetExistingDocument(page.Slug);
                if (document == null)
                {
                    document = _db.GetDocument(page.Slug);
                    document.PutProperties(new Dictionary<string, object>
                {
                    { _typeKey,  _pageDocumentType}
                });
                }

                page.UpdateDocument(document);
        }


        /// <summary>
        /// Same shape as the question writer. The log text here depends only on scenario being
        /// non-null, so a scenario with an empty Id is still logged by that Id.
        /// </summary>
        bool PersistOrUpdateScenario(Scenario scenario)
        {
            try
            {
                var documentId = String.Format("{0}{1}", _scenarioIdPrefix, scenario.Id);
                var document = GetOrCreateTypeDocument(documentId, _scenarioDocumentType);
                scenario.UpdateDocument(document);
                return true;
            }
            catch (Exception ex)
            {
                if (scenario != null)
                {

                    LogService.SharedLogService.Error(string.Format("Persisting scenario {0} raised exception {1}",
                        scenario.Id, ex));
                }
                else
                {
                    LogService.SharedLogService.Error(string.Format("Persisting scenario with missing server id raised exception {0}", ex));
                }
                return false;
            }
        }

        /// <summary>
        /// Writes scenarios in one transaction with the same stop-at-first-failure rule. An empty
        /// list commits nothing and gives true.
        /// </summary>
        Task<bool> PersistOrUpdateScenarios(List<Scenario> scenarios)
        {
            var observableResult = new AsyncSubject<bool>();

            ScheduleActionSafely(() =>
            {
                var transactionResult = _db.RunInTransaction(() =>
                {
                    var retval = true;
                    foreach (var scenario in scenarios)
                    {
                        retval = retval && PersistOrUpdateScenario(scenario);
                    }
                    
                    return retval;
                });
                observableResult.OnNext(transactionResult);
                observableResult.OnCompleted();
            }, observableResult);
            return observableResult.ToTask();
        }

        /// <summary>
        /// Writes the scheme and then its logo attachments. Unlike the other writers it returns
        /// nothing, so a failure is only logged and never changes the caller's result.
        /// </summary>
        void PersistOrUpdateScheme(Scheme scheme)
        {
            try
            {
                var documentId = String.Format("{0}{1}", _schemeIdPrefix, scheme.Id);
                var document = GetOrCreateTypeDocument(documentId, _schemesDocumentType);
                scheme.UpdateDocument(document);

                // A failed logo save is logged, but the scheme document written just before is
                // kept.
                if (!scheme.UpdateAttachments(document))
                {
                    LogService.SharedLogService.Error(string.Format("Failed to cache the logo for scheme {0}", scheme.Id));
                }
            }
            catch (Exception ex)
            {
                if (scheme != null &&
                    !string.IsNullOrEmpty(scheme.Id))
                {

                    LogService.SharedLogService.Error(string.Format("Persisting scheme {0} raised exception {1}", scheme.Id, ex));
                }
                else
                {
                    LogService.SharedLogService.Error(string.Format("Persisting scheme with missing server id raised exception {0}", ex));
                }
            }

        }

        /// <summary>
        /// Merges the matched and applied lists, flags the applied ones, and replaces every cached
        /// scheme document with the merged set. For example, matched {A, B} and applied {B, C}
        /// store A unflagged and B and C flagged, with C appended because it is no longer matched.
        /// </summary>
        Task<bool> PersistOrUpdateSchemes(List<Scheme> matchedSchemes, List<Scheme> appliedSchemes)
        {
            //Mark all matched schemes that have also been applied
            var matchesToUpdate = from x in matchedSchemes
                join y in appliedSchemes on x.Id equals y.Id
                select new {x,y};

            // The flags are set on the caller's Scheme objects. B from the matched list is flagged
            // here because that object, not its applied twin, is the one that gets stored.
            foreach (var itemToUpdate in matchesToUpdate)
            {
                itemToUpdate.x.UserApplied = true;
            }

            //have to do this to mark the remaining applied schemes as user applied
            foreach (var scheme in appliedSchemes)
            {
                scheme.UserApplied = true;
            }
            //Find those applied schemes that are no longer matched

            var appliedSchemesNotMatched = from a in appliedSchemes
                                           join b in matchedSchemes
                                           on a.Id equals b.Id into gj
                from subschemes in gj.DefaultIfEmpty()
                where subschemes == null
                select a;

            var schemes = matchedSchemes;
            if (appliedSchemesNotMatched != null)
            {
                // The left join keeps applied schemes with no matched partner; ToList runs that
                // query now, over the lists as they stand.
                schemes = matchedSchemes.Concat(appliedSchemesNotMatched.ToList()).ToList();
            }

            var observableResult = new AsyncSubject<bool>();

            ScheduleActionSafely(() =>
            {
                // The cached rows are read before the transaction and each one is deleted inside
                // it, so the deletes and the rewrite commit together.
                var cachedSchemes = _schemesView.CreateQuery().Run();
                _db.RunInTransaction(() =>
                {
                    foreach (var row in cachedSchemes)
                    {
                       row.Document.Delete();
                    }

                    foreach (var scheme in schemes)
                    {
                        PersistOrUpdateScheme(scheme);
                    }
                    return true;
                });
                // The result is true whenever the action finishes without throwing; failures of
                // single schemes are only logged by PersistOrUpdateScheme.
                observableResult.OnNext(true);
                observableResult.OnCompleted();

            }, observableResult);
            return observableResult.ToTask();
        }

        /// <summary>
        /// Queues an update of only the applied flag on the scheme's stored document, creating a
        /// typed document if there is none. Errors go to Insights with the scheme id and company,
        /// and nothing reports back to the caller.
        /// </summary>
        void UpdateSchemeApplied(Scheme scheme)
        {
            ScheduleActionSafely(() =>
            {
                try
                {
                    var documentId = String.Format("{0}{1}", _schemeIdPrefix, scheme.Id);
                    var document = GetOrCreateTypeDocument(documentId, _schemesDocumentType);
                    if (document != null)
                    {
                        scheme.UpdateUserApplied(document);
                    }

                }
                catch (Exception exception)
                {
                    exception.Data["Scheme.Id"] = scheme.Id;
                    exception.Data["Scheme.Company"] = scheme.Company;
                    Insights.Report(exception, Insights.Severity.Error);
                }
            });
        }
        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Exposes the current handle, which is null whenever the database is closed.
        /// </summary>
        internal Database Database
        {
            get { return _db; }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
        }
        #endregion

        #region public methods for reading data
        /// <summary>
        /// Take(1) on a replay-one subject gives the latest list and then completes. Before open or
        /// any download it waits for the first push.
        /// </summary>
        public IObservable<IEnumerable<string>> UKUniversities()
		{
            return _ukUniversities.Take(1);
		}

        /// <summary>
        /// Same one-shot read of the latest degree types.
        /// </summary>
        public IObservable<IEnumerable<string>> DegreeTypes()
		{
            return _degreeTypes.Take(1);
		}

        /// <summary>
        /// Same one-shot read of the latest degree grades.
        /// </summary>
        public IObservable<IEnumerable<string>> DegreeGrades()
		{
            return _degreeGrades.Take(1);
		}

        /// <summary>
        /// Runs on the caller's thread and needs an open database; GetDocument gives the profile
        /// document, creating it in memory if none exists yet.
        /// </summary>
        public Document UserProfileDocument()
        {
            return _db.GetDocument(_userProfileDocumentName);
        }

        /// <summary>
        /// Never completes. Subscribers get the current list (an empty one before open) and then
        /// every list pushed later by setup or a download; the other profile-list readers below
        /// behave the same way.
        /// </summary>
        public IObservable<IEnumerable<string>> GenderData()
        {
            return _genderData.AsObservable();
        }

        public IObservable<IEnumerable<string>> EthnicityData()
        {
            return _ethnicityData.AsObservable();
        }

        public IObservable<IEnumerable<string>> SexualOrientationData()
        {
            return _sexualOrientationData.AsObservable();
        }

        public IObservable<IEnumerable<string>> ReligionData()
        {
            return _religionData.AsObservable();
        }

        public IObservable<IEnumerable<string>> BornYearData()
        {
            return _bornYearData.AsObservable();
        }

        public IObservable<IEnumerable<string>> GraduationYearData()
        {
            return _graduationYearData.AsObservable();
        }
            
        //Question Sets
        public IObservable<IDictionary<string, List<QuestionSet>>> QuestionSets()
        {
            // Emits only non-empty category maps, so a subscriber waits past the initial empty
            // dictionary until stored sets arrive through open or the live query.
            return from questionSets in _questionSets.AsObservable().SubscribeOn(_scheduler)
                   where questionSets != null && questionSets.Keys.Count() > 0
                   select questionSets;
        }

	    public IObservable<bool> HasQuestionSets()
	    {
            // Emits on every change: false for the initial empty map and for a null row from the
            // live query, true once any category exists.
            return from questionSets in _questionSets.AsObservable().SubscribeOn(_scheduler)
                   select  questionSets != null && questionSets.Keys.Count() > 0;
	    }


		/// <summary>
		/// The subscription logic lives in QuestionsObservable, which gets the set and the
		/// questions view. Each subscription starts on the scheduler, and a repeated value is
		/// dropped.
		/// </summary>
		public IObservable<IEnumerable<Question>> Questions(QuestionSet questionSet)
		{
            return Observable.Create<IEnumerable<Question>>(observer => QuestionsObservable.QuestionsSubscribe(observer, questionSet, _questionsView)).SubscribeOn(_scheduler).DistinctUntilChanged();
		}

        /// <summary>
        /// Finds the first set in the category with the given type. _questionSets replays its
        /// current map at once, so a call made before sets are loaded fails straight away with
        /// DocumentNotFoundException rather than waiting.
        /// </summary>
        public IObservable<QuestionSet> QuestionSet(QuestionSetCategory category, QuestionSetType type)
        {
            return Observable.Create<QuestionSet>(observer =>
            {
                // The inner subscription is returned as the disposable, so unsubscribing detaches
                // from _questionSets.
                return _questionSets.AsObservable().Subscribe(questionSets =>
                {
                    QuestionSet questionSet = null;
                    var categoryString = category.ToDatabaseName();
                    if (questionSets != null && questionSets.ContainsKey(categoryString))
                    {
                        var questionSetsInCategory = questionSets[categoryString];
                        questionSet = questionSetsInCategory.FirstOrDefault(questionSetInCategory => questionSetInCategory.Type == type);
                    }

                    if (questionSet != null)
                    {
                        // OnCompleted makes the created observer ignore later maps, so at most one
                        // set is emitted.
                        observer.OnNext(questionSet);
                        observer.OnCompleted();
                    }
                    else
                    {
                        var exception = new DocumentNotFoundException(string.Format("Question set for category {0} and type {1} not found in the database.", category, type));
                        observer.OnError(exception);
                    }
                });
            }).SubscribeOn(_scheduler).DistinctUntilChanged();
        }

        /// <summary>
        /// Same lookup as QuestionSet, but it returns the category's whole list. The list is the
        /// one held in the current map, not a copy.
        /// </summary>
        public IObservable<List<QuestionSet>> QuestionSets(QuestionSetCategory category)
        {
            return Observable.Create<List<QuestionSet>>(observer =>
            {
                return _questionSets.AsObservable().Subscribe(questionSets =>
                {
                    List<QuestionSet> questionSetsToReturn = null;
                    var categoryString = category.ToDatabaseName();
                    if (questionSets != null && questionSets.ContainsKey(categoryString))
                    {
                        questionSetsToReturn = questionSets[categoryString];
                    }

                    if (questionSetsToReturn != null)
                    {
                        observer.OnNext(questionSetsToReturn);
                        observer.OnCompleted();
                    }
                    else
                    {
                        var exception = new DocumentNotFoundException(string.Format("Question sets for category {0} not found in the database.", category));
                        observer.OnError(exception);
                    }
                });
            }).SubscribeOn(_scheduler).DistinctUntilChanged();
        }

        /// <summary>
        /// Delegates to ScenariosObservable, which needs both the questions and the scenarios
        /// views. Like Questions, each subscription starts on the scheduler and drops repeated
        /// values.
        /// </summary>
        public IObservable<IEnumerable<Scenario>> Scenarios(QuestionSet questionSet)
        {
            return Observable.Create<IEnumerable<Scenario>>(observer => ScenariosObservable.ScenariosSubscribe(observer, questionSet, _questionsView, _scenariosView)).SubscribeOn(_scheduler).DistinctUntilChanged();
        }

        /// <summary>
        /// Each page-text method is PageObservable for one fixed page id, so each fails the same
        /// way before open.
        /// </summary>
        public IObservable<String> AboutZenroZoText()
	    {
            return PageObservable(_aboutUsDocumentName);
	    }

	    public IObservable<string> DisabilityText()
	    {
	        return PageObservable(_disabilityDocumentName);
	    }

	    public IObservable<string> FaqText()
        {
            return PageObservable(_faqsDocumentName);
        }

        public IObservable<string> HonestyStatementText()
        {
            return PageObservable(_honestyStatementDocumentName);
        }

        public IObservable<string> PrivacyPolicyText()
        {
            return PageObservable(_privacyPolicyDocumentName);
        }

        public IObservable<string> TermsAndConditionsText()
        {
            return PageObservable(_tncsDocumentName);
        }

        /// <summary>
        /// Delegates to SchemesObservable over the schemes view. The view field is set only by
        /// OpenAsync, so subscribing earlier passes a null view.
        /// </summary>
        public IObservable<IEnumerable<Scheme>> Schemes()
        {
            return Observable.Create<IEnumerable<Scheme>>(observer => SchemesObservable.SchemesSubscribe(observer, _schemesView ))
                        .SubscribeOn(_scheduler).DistinctUntilChanged();
        }

        /// <summary>
        /// Queues a scan of every scheme row for one whose server id equals schemeId; the task
        /// gives null when none matches.
        /// </summary>
        public Task<Scheme> Scheme(string schemeId)
        {
            var observableResult = new AsyncSubject<Scheme>();

            ScheduleActionSafely(() =>
            {
                var query = _schemesView.CreateQuery();
                var rows = query.Run();
                Scheme foundScheme = null;
                foreach (var row in rows)
                {
                    // The loop has no break, so if several rows carry the same id, the last one in
                    // weighting-score order wins.
                    if (schemeId == row.Value as string)
                    {
                        foundScheme = new Scheme();
                        foundScheme.FillFromDocument(row.Document);
                    }
                }
                observableResult.OnNext(foundScheme);
                observableResult.OnCompleted();
            });

            return observableResult.ToTask();
        }
        #endregion

        #region public methods for synchronization with server
        /// <summary>
        /// The questions stored for the set now, then completion: unlike Questions(), a set with
        /// no stored questions completes without a value instead of waiting for one.
        /// </summary>
        IObservable<IEnumerable<Question>> StoredQuestions(QuestionSet questionSet)
        {
            return Observable.Create<IEnumerable<Question>>(observer =>
            {
                QuestionsObservable.QuestionsSubscribe(observer, questionSet, _questionsView).Dispose();
                return Disposable.Empty;
            }).SubscribeOn(_scheduler);
        }

        /// <summary>
        /// Loads the questions once, asks the service for their images, and stores them. No stored
        /// questions, an empty image list or any error gives false rather than a faulted task.
        /// </summary>
        public Task<bool> UpdateQuestionImagesAsync(QuestionSet questionSet)
        {
            // Chains three steps: load the stored questions, request their images from the
            // service, and save the returned questions' attachments, giving the task its single
            // bool.
            var observable = Observable.Create<bool>(
                    observer => StoredQuestions(questionSet)
                        .SelectMany(questions =>
                        {
                            var questionImagesData = new QuestionImagesData
                                {
                                    Questions = questions.ToList()
                                };
                            // The request carries every stored question of the set; the response
                            // lists the ones that have images.
                            return _restService.GetQuestionImages(questionImagesData);
                        })
                        .SelectMany(async questionImagesResponse =>
                            {
                                var questionsWithImages = questionImagesResponse.QuestionsWithImages;
                                var success = questionsWithImages != null && questionsWithImages.Count() > 0;
                                if (success)
                                {
                                    // Awaits the whole scheduled transaction, so the task resolves
                                    // only after the attachments are saved; meanwhile, counts
                                    // reach ImagePersistProgress.
                                    success = await PersistQuestionAttachments(questionsWithImages);
                                }
                                else
                                {
                                    success = false;
                                }
                                return success;
                            })


                        .Subscribe(res =>
                        {
                            observer.OnNext(res);
                            observer.OnCompleted();
                        }, ex =>
                        {
                            LogService.SharedLogService.Error(String.Format("Update question images raised exception {0}", ex));
                            observer.OnNext(false);
                            observer.OnCompleted();
                        }, () =>
                        {
                            // Only the set with no stored questions gets here without a result
                            // (after one, the observer has completed and ignores this).
                            observer.OnNext(false);
                            observer.OnCompleted();
                        })
                );
            return observable.ToTask();
        }
        /// <summary>
        /// Maps the service stream to bools: true only for a successful, non-empty list, which is
        /// also queued for storage. The task finishes when the service completes or fails and takes
        /// the last bool, false on error.
        /// </summary>
        public Task<bool> UpdateUniversitiesAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetUniversities().Subscribe(
                    res => 
                    {
                        // A successful response with zero universities counts as a failure and
                        // leaves the stored list as it is.
                        var result = (res.Success && res.UKUniversities.Count > 0);
                        if (result)
                        {
                            PersistUKUniversities(res.UKUniversities, res.DownloadDate);
                        }
                        // Sends the result without completing; completion follows the service
                        // stream.
                        observer.OnNext(result);
                    }, 
                    ex => 
                    {
                        observer.OnNext(false);
                        observer.OnCompleted();
                    }, 
                    () => 
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }

        /// <summary>
        /// Same pattern as UpdateUniversitiesAsync, for the degree type list.
        /// </summary>
        public Task<bool> UpdateDegreeTypesAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetDegreeTypes().Subscribe(
                    res => 
                    {
                        var result = (res.Success && res.DegreeTypes.Count > 0);
                        if (result)
                        {
                            PersistDegreeTypes(res.DegreeTypes, res.DownloadDate);
                        }
                        observer.OnNext(result);
                    }, 
                    ex => 
                    {
                        observer.OnNext(false);
                        observer.OnCompleted();
                    },
                    () => 
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }

        /// <summary>
        /// Same pattern for degree grades, which are stored in the same document as the degree
        /// types.
        /// </summary>
        public Task<bool> UpdateDegreeGradesAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetDegreeGrades().Subscribe(
                    res => 
                    {
                        var result = (res.Success && res.DegreeGrades.Count > 0);
                        if (result)
                        {
                            PersistDegreeGrades(res.DegreeGrades, res.DownloadDate);
                        }
                        observer.OnNext(result);
                    }, 
                    ex => 
                    {
                        observer.OnNext(false);
                        observer.OnCompleted();
                    },
                    () => 
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }

        /// <summary>
        /// Gender list refresh with the same pattern: an unsuccessful or empty response gives false
        /// and keeps the stored list.
        /// </summary>
        public Task<bool> UpdateGenderAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetGender().Subscribe(
                    genderResponse =>
                    {
                        var result = (genderResponse.Success && genderResponse.GenderData.Count > 0);
                        if (result)
                        {
                            PersistGenderData(genderResponse.GenderData, genderResponse.DownloadDate);
                        }
                        observer.OnNext(result);
                    },
                    ex =>
                    {
                        observer.OnNext(false);
                        observer.OnCompleted();
                    },
                    () =>
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }

        /// <summary>
        /// Ethnicity list refresh with the same pattern and the same empty-response rule.
        /// </summary>
        public Task<bool> UpdateEthnicityAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetEthnicity().Subscribe(
                    ethnicityResponse =>
                    {
                        var result = (ethnicityResponse.Success && ethnicityResponse.EthnicityData.Count > 0);
                        if (result)
                        {
                            PersistEthnicityData(ethnicityResponse.EthnicityData, ethnicityResponse.DownloadDate);
                        }
                        observer.OnNext(result);
                    },
                    ex =>
                    {
                        observer.OnNext(false);
                        observer.OnCompleted();
                    },
                    () =>
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }

        /// <summary>
        /// Sexual orientation list refresh with the same pattern and the same empty-response rule.
        /// </summary>
        public Task<bool> UpdateSexualOrientationAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetSexualOrientation().Subscribe(
                    sexualOrientationResponse =>
                    {
                        var result = (sexualOrientationResponse.Success && sexualOrientationResponse.SexualOrientationData.Count > 0);
                        if (result)
                        {
                            PersistSexualOrientationData(sexualOrientationResponse.SexualOrientationData, sexualOrientationResponse.DownloadDate);
                        }
                        observer.OnNext(result);
                    },
                    ex =>
                    {
                        observer.OnNext(false);
                        observer.OnCompleted();
                    },
                    () =>
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }

        /// <summary>
        /// Religion list refresh with the same pattern and the same empty-response rule.
        /// </summary>
        public Task<bool> UpdateReligionAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetReligion().Subscribe(
                    religionResponse =>
                    {
                        var result = (religionResponse.Success && religionResponse.ReligionData.Count > 0);
                        if (result)
                        {
                            PersistReligionData(religionResponse.ReligionData, religionResponse.DownloadDate);
                        }
                        observer.OnNext(result);
                    },
                    ex =>
                    {
                        observer.OnNext(false);
                        observer.OnCompleted();
                    },
                    () =>
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }

        /// <summary>
        /// Born-year list refresh with the same pattern and the same empty-response rule.
        /// </summary>
        public Task<bool> UpdateBornYearAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetBornYear().Subscribe(
                    bornYearResponse =>
                    {
                        var result = (bornYearResponse.Success && bornYearResponse.BornYearData.Count > 0);
                        if (result)
                        {
                            PersistBornYearData(bornYearResponse.BornYearData, bornYearResponse.DownloadDate);
                        }
                        observer.OnNext(result);
                    },
                    ex =>
                    {
                        observer.OnNext(false);
                        observer.OnCompleted();
                    },
                    () =>
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }

        /// <summary>
        /// Graduation-year list refresh with the same pattern and the same empty-response rule.
        /// </summary>
        public Task<bool> UpdateGraduationYearAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetGraduationYear().Subscribe(
                    graduationYearResponse =>
                    {
                        var result = (graduationYearResponse.Success && graduationYearResponse.GraduationYearData.Count > 0);
                        if (result)
                        {
                            PersistGraduationYearData(graduationYearResponse.GraduationYearData, graduationYearResponse.DownloadDate);
                        }
                        observer.OnNext(result);
                    },
                    ex =>
                    {
                        observer.OnNext(false);
                        observer.OnCompleted();
                    },
                    () =>
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }

        /// <summary>
        /// The stored sets reach QuestionSets() subscribers through the live query set up at open,
        /// not through this method; the bool only says whether the write transaction succeeded.
        /// </summary>
        public Task<bool> UpdateQuestionSetsAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetQuestionSets().SelectMany(async res =>
                    {
                        // A null or empty set map gives false without queuing any write.
                        var success = (res.Success && 
                            (res.QuestionSets != null) && 
                            res.QuestionSets.Count() > 0);
                        if (success)
                        {
                            // Waits for the queued transaction, which itself waits until the
                            // database has been opened.
                            success = await PersistOrUpdateQuestionSets(res.QuestionSets);
                        }
                        else
                        {
                            success = false;
                        }
                        return success;
                    }).Subscribe(res =>
                    {
                        // Each response's bool is forwarded; the task takes the last one when the
                        // service stream completes.
                        observer.OnNext(res);
                    }, ex =>
                    {
                        LogService.SharedLogService.Error(string.Format("Update question sets failed with exception {0}", ex));
                        observer.OnNext(false);
                        observer.OnCompleted();
                    }, () =>
                    {
                        observer.OnCompleted();
                    })
                ).ToTask();
        }
        /// <summary>
        /// Unlike most other updates, only Success is checked, so an empty scenario list is passed
        /// on and gives true with nothing written.
        /// </summary>
        public Task<bool> UpdateScenariosAsync()
        {
            return Observable.Create<bool>(
                observer => _restService.GetScenarios().SelectMany(async res =>
                {
                    var success = res.Success;
                    if (success)
                    {
                        success = await PersistOrUpdateScenarios(res.Scenarios);

                    }
                    else
                    {
                        success = false;
                    }
                    return success;
                }).Subscribe(res =>
                {
                    observer.OnNext(res);
                }, ex =>
                {
                    LogService.SharedLogService.Error(string.Format("Update scenarios failed with exception {0}", ex));
                    observer.OnNext(false);
                    observer.OnCompleted();
                }, () =>
                {
                    observer.OnCompleted();
                })
                ).ToTask();
        }

        /// <summary>
        /// questionSet.Id is read before the observable is built, so a null set throws from this
        /// call instead of faulting the task.
        /// </summary>
        public Task<bool> UpdateQuestionsAsync(QuestionSet questionSet)
        {
            var questionsData = new QuestionsData
                {
                    QuestionSetId = questionSet.Id
                };
            return Observable.Create<bool>(
                observer => _restService.GetQuestions(questionsData).SelectMany(async res =>
                {
                    // Needs Success and at least one question; otherwise the result is false and
                    // nothing is stored.
                    var success = res.Success && res.Questions.Count > 0;
                    if (success)
                    {
                        success = await PersistOrUpdateQuestions(res.Questions);

                    }
                    else
                    {
                        success = false;
                    }
                    return success;
                }).Subscribe(res =>
                {
                    observer.OnNext(res);
                }, ex =>
                {
                    LogService.SharedLogService.Error(string.Format("Update questions failed with exception {0}", ex));
                    observer.OnNext(false);
                    observer.OnCompleted();
                }, () =>
                {
                    observer.OnCompleted();
                })
                ).ToTask();
        }


        /// <summary>
        /// ContentData is built from the requested slugs. Pages come back with their slug, which
        /// becomes both the document id and the stream key.
        /// </summary>
        public Task<bool> UpdateContentAsync(List<string> slugs)
        {
            var contentData = new ContentData(slugs);
                
            // The task takes the last result when the service stream completes. A service error
            // gives false, as for the other updates, so the stored pages are shown.
            return _restService
                .GetContent(contentData)
                .Select((res) =>
                {
                    var result = (res.Success && res.Pages.Count > 0);
                    if (result)
                    {
                        // Only queues the write, so a true result means the pages were accepted,
                        // not yet that they are saved.
                        PersistOrUpdateContent(res.Pages);
                    }
                    return result;
                }).Catch<bool, Exception>(ex =>
                {
                    LogService.SharedLogService.Error(string.Format("Update content failed with exception {0}", ex));
                    return Observable.Return(false);
                }).ToTask();
        }

        /// <summary>
        /// Fetches matched and applied schemes, downloads logos for each successful response, and
        /// replaces the cached schemes once both lists are in.
        /// </summary>
        public Task<bool> UpdateSchemesAsync() 
        {

            var schemesObservable = _restService.PostMatchSchemes()
                        .SelectMany(async schemesResponse =>
                                    {
                                        if (schemesResponse.Success)
                                        {
                                            // Save any logos that we need to:
                                            var schemeImagesData = new SchemeImagesData();
                                            schemeImagesData.Schemes = schemesResponse.Schemes;
                                            // The image request is awaited before the response
                                            // moves on, so combining waits for the logos; the
                                            // image result itself is not examined.
                                            await _restService.GetSchemeImages(schemeImagesData).ToTask();
                                        }
                                        return schemesResponse;
                                    });

            var appliedSchemesObservable = _restService.GetSchemesApplied()
                             .SelectMany(async appliedSchemesResponse => 
                                        {
                                            if (appliedSchemesResponse.Success)
                                            {
                                                // Save any logos that we need to:
                                                var schemeImagesData = new SchemeImagesData();
                                                schemeImagesData.Schemes = appliedSchemesResponse.Schemes;
                                                await _restService.GetSchemeImages(schemeImagesData).ToTask();
                                            }
                                            return appliedSchemesResponse;
                                        });

            // CombineLatest emits once both streams have emitted, and again whenever either one
            // emits; the task takes the last value when both complete.
            var persisted = schemesObservable
                .CombineLatest(appliedSchemesObservable, (schemesResponse, appliedResponse) =>
                {
                    if (schemesResponse.Success && appliedResponse.Success)
                    {
                        // .Result blocks the thread delivering the later response until the
                        // scheduled write finishes, including any wait for the database to be
                        // opened.
                        return PersistOrUpdateSchemes(schemesResponse.Schemes, appliedResponse.Schemes).Result;
                    }
                    // If either response failed, the stored schemes are left as they are and the
                    // result is false.
                    return false;
                });
            return persisted.ToTask();
        }

        /// <summary>
        /// Posts the application; only on success is the scheme flagged locally and a write of the
        /// flag queued. The bool is the server's answer, not the outcome of the write.
        /// </summary>
        public Task<bool> ApplyToScheme(Scheme scheme)
        {
            var postObservable = _restService.PostSchemeIdApply(scheme.Id);
            return postObservable.Select(res =>
            {
                if (res.Success)
                {
                    scheme.UserApplied = true;
                    UpdateSchemeApplied(scheme);
                }
                return res.Success;
            }).ToTask();
        }




        #endregion

        #region OpenAsync and CloseAsync

        /// <summary>
        /// Runs on the scheduler without the readiness wait. On a first open it fetches the
        /// database and sets up documents, pages, the query and the views in order; when already
        /// open it skips setup. Either way it marks the database ready and answers true.
        /// </summary>
        public Task<bool> OpenAsync()
        {
            LogService.SharedLogService.Info("Received request to open the database.");
            var observableResult = new AsyncSubject<bool>();
            ScheduleActionSafelyOpenOrClose(() =>
                {
                    if (_db == null)
                    {
                        _db = Manager.SharedInstance.GetDatabase(_databaseName);
                        // Limits the stored revision tree to a depth of one, so older revisions
                        // are pruned as documents are updated.
                        _db.SetMaxRevTreeDepth(1);
                        // The fixed documents are set up before the query and views, since
                        // SetupQuestionSetsQuery runs its query at once and the reduce reads
                        // documents through _db.
                        SetupUniversitiesDocument();
                        SetupDegreeInfoDocument();
                        SetupGenderDocument();
                        SetupEthnicityDocument();
                        SetupSexualOrientationDocument();
                        SetupReligionDocument();
                        SetupBornYearDocument();
                        SetupGraduationYearDocument();
                        SetupPageDocuments();
                        SetupQuestionSetsQuery();
                        SetupQuestionsView();
                        SetupScenariosView();
                        SetupSchemesView();
                        LogService.SharedLogService.Info("Database opened");
                    }
                    // Completes the readiness task, releasing writes that were waiting for an
                    // open.
                    DatabaseOpened();
                        observableResult.OnNext(true);
                        observableResult.OnCompleted();
                }, observableResult);
            return observableResult.ToTask();
        }

        /// <summary>
        /// Runs on the scheduler after everything already queued. A second close, when _db is
        /// already null, still signals and answers true.
        /// </summary>
        public Task<bool> CloseAsync()
        {
            LogService.SharedLogService.Info("Received request to close the database.");
            var observableResult = new AsyncSubject<bool>();
            ScheduleActionSafelyOpenOrClose(() =>
                {
                    if (_db != null)
                    {
                        _db = null;
                        // Closes the shared manager that handed out the database. _db is cleared
                        // first, so a throwing Close still leaves the next open to start over.
                        Manager.SharedInstance.Close();
                        LogService.SharedLogService.Info("Database closed");
                    }
                    // Writes queued before this have run, so writes queued after it wait for the next open.
                    _isReadyToCloseTaskCompletionSource.TrySetResult(true);
                    // Not awaited: the close task was just completed, so the await inside
                    // continues at once, and the fresh open source is installed before this call
                    // returns.
                    DatabaseClosed();
                    observableResult.OnNext(true);
                    observableResult.OnCompleted();
                }, observableResult);
            return observableResult.ToTask();
        }

        #endregion

        #region static methods
        /// <summary>
        /// Created on the first read of SharedDatabase and kept in this static field from then on.
        /// </summary>
        static VelriLio s_sharedDatabase;
        public static VelriLio SharedDatabase
        {
            get
            {
                // The first read builds the instance with the private defaults; OpenAsync must
                // still be called before any data flows.
                if (s_sharedDatabase == null)
                {
                    s_sharedDatabase = new VelriLio();
                }
                return s_sharedDatabase;
            }
        }
        #endregion
        #endregion
    }
}
