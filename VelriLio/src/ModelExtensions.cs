/*
 * Maps question sets, questions, pages, scenarios and schemes to and from Couchbase Lite documents
 * by copying each model field into a property under a fixed key. UpdateDocument methods write
 * those properties inside a Document.Update delegate, and FillFromDocument methods read the same
 * keys back from UserProperties into an existing model object. Images and logos are stored as
 * named revision attachments rather than properties. Question options are stored as a list of
 * dictionaries, and each option's image is matched to an attachment by its position in that list.
 * Writing and reading must therefore use the same keys, the same option order and the same
 * attachment names.
 */
using DORTALIX;
using Couchbase.Lite;
using ObsaVik;
using ObsaVik.ContentService;
using ObsaVik.ModelTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelriLio
{
	public static class ModelExtensions
	{
		/// <summary>
		/// Each constant is a document property name, and the write and read methods for a model
		/// must use the same constant. Changing a string means documents that are already stored no
		/// longer match the key the code reads.
		/// </summary>
		public const string CategoryKey = "category";
		public const string ServerIdKey = "serverId";

		/// <summary>
		/// The private keys below are used only inside this class. Some share a string: the label
		/// constants are both "label", and the slug constants are both "slug", so those entries
		/// land on the same property name.
		/// </summary>
		const string _questionSetTypeKey = "questionSetType";
		const string _algorithmKey = "algorithm";
		const string _showInstructionsScreenKey = "showInstructionsScreen";
		const string _showEnvironmentScreenKey = "showEnvironmentScreen";
		const string _showInterruptionsScreenKey = "showInterruptionsScreen";
		const string _showDoneScreenKey = "showDoneScreen";
		const string _normGroupMeanKey = "normGroupMean";
		const string _normGroupSDKey = "normGroupSD";
		const string _timePerQuestionKey = "timePerQuestion";
		const string _questionsPerTestKey = "questionsPerTest";
		const string _guestPermittedKey = "guestPermitted";
		const string _scoresKey = "scores";
		const string _testIdKey = "testId";
		const string _zScoreKey = "ZScore";
		const string _tScoreKey = "TScore";
		const string _rawScoreKey = "rawScore";
		const string _stenScoreKey = "sten";
		const string _percentileKey = "percentile";
		const string _paragraphTextKey = "paragraphText";
		const string _dateCompletedKey = "dateCompleted";
		const string _constructTypeKey = "constructType";
		const string _preTestScreensKey = "preTestScreens";

		public const string QuestionSetIdKey = "questionSetId";
		public const string DifficultyKey = "difficulty";
		const string _codeKey = "code";
		const string _heroTextKey = "heroText";
		const string _scenarioTypeIdKey = "scenarioTypeId";
		const string _heroImageKey = "heroImage";
		const string _heroImageUrlKey = "heroImageUrl";
		const string _blurbKey = "blurb";
		const string _smallTextKey = "smallText";
		const string _optionLayoutKey = "optionLayout";
		const string _timeLimitKey = "timeLimit";
		const string _optionsKey = "options";
		const string _imageMediaTypeKey = "mediaType";
		const string _explanationKey = "explanation";
		const string _orderKey = "order";

		const string _labelKey = "label";
		const string _responseValueKey = "responseValue";
		const string _indexKey = "index";
		const string _imageKey = "image";
		const string _imageUrlKey = "imageUrl";

		/// <summary>
		/// A page stores its own id under "id", not under ServerIdKey, unlike the other models
		/// here.
		/// </summary>
		const string _pageId = "id";
		const string _pageSlug = "slug";
		const string _pageType = "type";
		const string _pageLabel = "label";
		const string _pageHtml = "html";
		const string _pageLastUpdated = "lastUpdated";

		const string _textKey = "text";
		const string _slugKey = "slug";

		const string _companyKey = "company";
		const string _companyUrlKey = "companyURL";
		const string _companyTwitterKey = "twitterLink";
		const string _companyFacebookKey = "facebookLink";
		const string _UKOfficesKey = "UKOfficesCount";
		const string _UKEmployeesKey = "UKEmployeeCount";
		const string _graduateIntakeKey = "graduateIntakeCount";
		const string _companyProfileKey = "companyProfile";
		const string _companyTaglineKey = "companyTagline";

		const string _nameKey = "name";
		public const string WeightingScoreKey = "weightingScore";
		const string _detailsKey = "details";
		const string _jobSectorKey = "jobSector";
		const string _jobTypeKey = "jobType";
		const string _locationsKey = "locations";
		const string _placesAvailableKey = "placesAvailable";
		const string _estimatedStartDatekey = "estimatedStartDate";
		const string _startDatekey = "startDate";
		const string _closingDateKey = "closingDate";
		const string _startingSalaryKey = "startingSalary";
		const string _linkToApplyKey = "linkToApply";
		const string _howToApplyKey = "howToApply";
		const string _schemeLogoUrlKey = "schemeLogoUrl";
		const string _userAppliedKey = "userApplied";
		const string _entryRequirementsKey = "entryRequirements";
		const string _schemeCertificationKey = "schemeCertification";
		const string _schemeDeletedKey = "schemeDeleted";

		/// <summary>
		/// The category is taken from the caller rather than from the question set.
		/// FillFromDocument later turns it into questionSet.Category, so whatever string is passed
		/// here decides that value on reload.
		/// </summary>
		public static void UpdateDocument(this QuestionSet questionSet, string category, Document document)
		{
			// Returning true from the delegate tells Update to save the new revision.
			document.Update(revision =>
			{
				revision.Properties.SetIfExists(CategoryKey, category);
				revision.Properties.SetIfExists(ServerIdKey, questionSet.Id);
				revision.Properties.SetIfExists(_testIdKey, questionSet.TestId);
				// The type is stored as its ToString text and parsed back by QuestionSet.ToType,
				// so the two must agree on spelling.
				revision.Properties.SetIfExists(_questionSetTypeKey, questionSet.Type.ToString());
				revision.Properties.SetIfExists(_algorithmKey, questionSet.Algorithm);
				revision.Properties.SetIfExists(_normGroupMeanKey, questionSet.NormGroupMean);
				revision.Properties.SetIfExists(_normGroupSDKey, questionSet.NormGroupSD);
				revision.Properties.SetIfExists(_timePerQuestionKey, questionSet.TimePerQuestion);
				revision.Properties.SetIfExists(_questionsPerTestKey, questionSet.QuestionsPerTest);
				revision.Properties.SetIfExists(_scoresKey, questionSet.Scores);
				revision.Properties.SetIfExists(_preTestScreensKey, questionSet.PreTestScreens);
				// These five flags are written through the indexer, so every revision saved here
				// contains them. FillFromDocument casts four of them straight out of
				// UserProperties and depends on their presence.
				revision.Properties[_showInstructionsScreenKey] = questionSet.ShowInstructionsScreen;
				revision.Properties[_showEnvironmentScreenKey] = questionSet.ShowEnvironmentScreen;
				revision.Properties[_showInterruptionsScreenKey] = questionSet.ShowInterruptionsScreen;
				revision.Properties[_showDoneScreenKey] = questionSet.ShowDoneScreen;
				revision.Properties[_guestPermittedKey] = questionSet.GuestPermitted;

				return true;
			});
		}

		public static void FillFromDocument(this QuestionSet questionSet, Document document)
		{
			document.UserProperties.AssignIfExists(ref questionSet.Id, ServerIdKey);
			// Starts as "Example" so that ToType still gets a value if the assignment below leaves
			// it untouched; the category uses "Verbal" the same way.
			var inputType = "Example";
			document.UserProperties.AssignIfExists(ref inputType, _questionSetTypeKey);
			questionSet.Type = QuestionSet.ToType(inputType);

			string inputCategory = "Verbal";
			document.UserProperties.AssignIfExists(ref inputCategory, CategoryKey);
			questionSet.Category = QuestionSet.ToCategory(inputCategory);

			document.UserProperties.AssignIfExists(ref questionSet.TestId, _testIdKey);
			document.UserProperties.AssignIfExists(ref questionSet.Algorithm, _algorithmKey);
			document.UserProperties.AssignIfExists(ref questionSet.NormGroupMean, _normGroupMeanKey);
			document.UserProperties.AssignIfExists(ref questionSet.NormGroupSD, _normGroupSDKey);
			document.UserProperties.AssignIfExists(ref questionSet.TimePerQuestion, _timePerQuestionKey);
			document.UserProperties.AssignIfExists(ref questionSet.QuestionsPerTest, _questionsPerTestKey);
			document.UserProperties.AssignIfExists(ref questionSet.GuestPermitted, _guestPermittedKey);
			document.UserProperties.AssignIfExists(ref questionSet.Scores, _scoresKey);
			document.UserProperties.AssignIfExists(ref questionSet.PreTestScreens, _preTestScreensKey);
			// The direct indexer and (bool) cast need each key to exist and hold a boolean; a
			// document lacking one fails here instead of keeping a default.
			questionSet.ShowEnvironmentScreen = (bool)document.UserProperties[_showEnvironmentScreenKey];
			questionSet.ShowInstructionsScreen = (bool)document.UserProperties[_showInstructionsScreenKey];
			questionSet.ShowInterruptionsScreen = (bool)document.UserProperties[_showInterruptionsScreenKey];
			questionSet.ShowDoneScreen = (bool)document.UserProperties[_showDoneScreenKey];
		}

		/// <summary>
		/// Options become plain dictionaries so they can be stored as one list property. List order
		/// follows question.Options, and that order is what links each entry to its numbered image
		/// attachment.
		/// </summary>
		static List<Dictionary<string, object>> SerialisedOptions(this Question question)
		{
			var options = new List<Dictionary<string, object>>();
			foreach (var option in question.Options)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				// Label, response value and index are always written, while the three image
				// entries go through SetIfExists.
				dict[_labelKey] = option.Label;
				dict[_responseValueKey] = option.ResponseValue;
				dict[_indexKey] = option.Index;
				dict.SetIfExists(_imageKey, option.Image);
				dict.SetIfExists(_imageUrlKey, option.ImageUrl);
				dict.SetIfExists(_imageMediaTypeKey, option.ImageMediaType);
				options.Add(dict);
			}
			return options;
		}

		/// <summary>
		/// Returns the same name for every question, so a document holds at most one question image
		/// under this name.
		/// </summary>
		public static string ImageAttachmentName(this Question question)
		{
			return "heroImageAttachment";
		}

		public static string LogoAttachmentName(this Scheme scheme)
		{
			return "schemeLogoAttachment";
		}

		/// <summary>
		/// The number is the option's 1-based position, not option.Index. The third option in the
		/// list, for example, gets "optionImageAttachment3", whatever its Index holds.
		/// </summary>
		public static string ImageAttachmentName(this Question.Option option, int optionNumber)
		{
			return $"optionImageAttachment{optionNumber}";
		}

		public static void SaveAttachments(this Question question, Document document)
		{
			// Skips the whole update once the current revision already carries the question image,
			// so option images are not rewritten either. The ?. lets a document with no current
			// revision get through. A question with no cached image never gets that attachment, so
			// each call runs the update again.
			if (document.CurrentRevision?.GetAttachment(question.ImageAttachmentName()) != null) return;

			document.Update(revision =>
			{
				// The question's own image is written when cached; the option images below are written
				// whether or not it is.
				if (question.HasCachedImage)
				{
					revision.SetAttachment(question.ImageAttachmentName(), question.ImageMediaType, question.ImageData);
				}

				// Counting starts at 1 and goes up for every option, including those without a
				// cached image. This keeps the numbering aligned with DeserialisedOptions.
				int optionNumber = 1;
				foreach (var option in question.Options)
				{
					if (option.HasCachedImage)
					{
						revision.SetAttachment(option.ImageAttachmentName(optionNumber), option.ImageMediaType, option.ImageData);
					}
					optionNumber++;
				}
				return true;
			});

		}

		/// <summary>
		/// Only properties are written here; image bytes go through SaveAttachments. The options
		/// list is rebuilt from question.Options on each call.
		/// </summary>
		public static void UpdateDocument(this Question question, Document document)
		{
			document.Update(revision =>
			{
				revision.Properties.SetIfExists(_optionsKey, question.SerialisedOptions());
				revision.Properties.SetIfExists(_codeKey, question.Code);
				revision.Properties.SetIfExists(QuestionSetIdKey, question.QuestionSetId);
				revision.Properties.SetIfExists(_heroTextKey, question.HeroText);
				revision.Properties.SetIfExists(ServerIdKey, question.Id);
				revision.Properties.SetIfExists(_blurbKey, question.Blurb);
				revision.Properties.SetIfExists(_smallTextKey, question.SmallText);
				revision.Properties.SetIfExists(_optionLayoutKey, question.OptionLayout);
				revision.Properties.SetIfExists(_timeLimitKey, question.TimeLimit);
				revision.Properties.SetIfExists(DifficultyKey, question.Difficulty);
				revision.Properties.SetIfExists(_heroImageKey, question.HeroImage);
				revision.Properties.SetIfExists(_heroImageUrlKey, question.HeroImageUrl);
				revision.Properties.SetIfExists(_imageMediaTypeKey, question.ImageMediaType);
				revision.Properties.SetIfExists(_scenarioTypeIdKey, question.ScenarioTypeId);
				revision.Properties.SetIfExists(_explanationKey, question.Explanation);
				revision.Properties.SetIfExists(_orderKey, question.Order);

				return true;
			});
		}

		/// <summary>
		/// All six page fields go through the indexer, so every key is present after the update,
		/// even when its value is null.
		/// </summary>
		public static void UpdateDocument(this Page page, Document document)
		{
			document.Update(revision =>
			{
				revision.Properties[_pageId] = page.Id;
				revision.Properties[_pageSlug] = page.Slug;
				revision.Properties[_pageType] = page.Type;
				revision.Properties[_pageLabel] = page.Label;
				revision.Properties[_pageHtml] = page.Html;
				revision.Properties[_pageLastUpdated] = page.LastUpdated;

				return true;
			});
		}

		/// <summary>
		/// Fills a new Option from one stored dictionary, the reverse of SerialisedOptions.
		/// </summary>
		static void FillFromDictionary(this Question.Option questionOption, Dictionary<string, object> dictionary)
		{
			dictionary.AssignIfExists(ref questionOption.Label, _labelKey);
			dictionary.AssignIfExists(ref questionOption.ResponseValue, _responseValueKey);
			// The index is read into a nullable so that, when nothing is assigned, Index keeps the
			// value the new Option was constructed with.
			int? optionIndex = null;
			dictionary.AssignIfExists(ref optionIndex, _indexKey);
			if (optionIndex.HasValue)
			{
				questionOption.Index = optionIndex.Value;
			}
			dictionary.AssignIfExists(ref questionOption.Image, _imageKey);
			dictionary.AssignIfExists(ref questionOption.ImageUrl, _imageUrlKey);
			dictionary.AssignIfExists(ref questionOption.ImageMediaType, _imageMediaTypeKey);
		}

		static List<Question.Option> DeserialisedOptions(Document document)
		{
			// The stored options value is converted into a list of dictionaries before use. The
			// indexer requires the options key to be present, so every question document must have
			// it.
			var serialisedOptions = JsonUtility.JObjectOrDotNetConversion<List<Dictionary<string, object>>>(document.UserProperties[_optionsKey]);
			var options = new List<Question.Option>();
			// Uses the same 1-based position counter as SaveAttachments, so option 2 here looks up
			// "optionImageAttachment2".
			int optionNumber = 1;
			foreach (var optionDict in serialisedOptions)
			{
				var option = new Question.Option();

				option.FillFromDictionary(optionDict);
				// An attachment is looked up only for options whose dictionary data marks them as
				// having an image. If the attachment is absent, the media type read from the
				// dictionary stays and ImageData is not set.
				if (option.HasImage)
				{
					var att = document.CurrentRevision.GetAttachment(option.ImageAttachmentName(optionNumber));
					if (att != null)
					{
						option.ImageMediaType = att.ContentType;
						option.ImageData = att.Content.ToArray();
					}
				}

				options.Add(option);
				optionNumber++;
			}
			return options;
		}

		public static void FillFromDocument(this Question question, Document document)
		{
			// Options are restored first, with their attachments, before the scalar fields.
			question.Options = DeserialisedOptions(document);
			document.UserProperties.AssignIfExists(ref question.Code, _codeKey);
			document.UserProperties.AssignIfExists(ref question.QuestionSetId, QuestionSetIdKey);
			document.UserProperties.AssignIfExists(ref question.HeroText, _heroTextKey);
			document.UserProperties.AssignIfExists(ref question.Id, ServerIdKey);
			document.UserProperties.AssignIfExists(ref question.ScenarioTypeId, _scenarioTypeIdKey);
			document.UserProperties.AssignIfExists(ref question.HeroImage, _heroImageKey);
			document.UserProperties.AssignIfExists(ref question.HeroImageUrl, _heroImageUrlKey);
			document.UserProperties.AssignIfExists(ref question.Blurb, _blurbKey);
			document.UserProperties.AssignIfExists(ref question.SmallText, _smallTextKey);
			document.UserProperties.AssignIfExists(ref question.OptionLayout, _optionLayoutKey);
			document.UserProperties.AssignIfExists(ref question.TimeLimit, _timeLimitKey);
			document.UserProperties.AssignIfExists(ref question.Difficulty, DifficultyKey);
			// The stored media type is read first. The attachment's content type overwrites it
			// below whenever the image attachment is found.
			document.UserProperties.AssignIfExists(ref question.ImageMediaType, _imageMediaTypeKey);
			document.UserProperties.AssignIfExists(ref question.Explanation, _explanationKey);
			document.UserProperties.AssignIfExists(ref question.Order, _orderKey);

			// Image bytes come only from the attachment; the document properties do not hold them.
			if (question.HasImage)
			{
				var att = document.CurrentRevision.GetAttachment(question.ImageAttachmentName());
				if (att != null)
				{
					question.ImageMediaType = att.ContentType;
					question.ImageData = att.Content.ToArray();
				}
			}
		}

		/// <summary>
		/// The id is always written, while slug, label and text go through SetIfExists using the
		/// page key constants.
		/// </summary>
		public static void UpdateDocument(this Scenario scenario, Document document)
		{
			document.Update(revision =>
			{
				revision.Properties[ServerIdKey] = scenario.Id;
				revision.Properties.SetIfExists(_pageSlug, scenario.Slug);
				revision.Properties.SetIfExists(_pageLabel, scenario.Label);
				revision.Properties.SetIfExists(_textKey, scenario.Text);

				return true;
			});
		}

		public static void FillFromDocument(this Scenario scenario, Document document)
		{
			document.UserProperties.AssignIfExists(ref scenario.Label, _pageLabel);
			document.UserProperties.AssignIfExists(ref scenario.Text, _textKey);
			document.UserProperties.AssignIfExists(ref scenario.Slug, _pageSlug);
			// Convert.ToInt32 accepts whatever numeric or string form the store returns; a stored
			// long 42 becomes int 42. Without the ServerIdKey property the indexer fails.
			scenario.Id = Convert.ToInt32(document.UserProperties[ServerIdKey]);
		}

		/// <summary>
		/// Returns true only when a cached logo was saved in a new revision. It returns false both
		/// when there is no cached logo and when saving fails, so the two cases can't be told apart
		/// from the result.
		/// </summary>
		public static bool UpdateAttachments(this Scheme scheme, Document document)
		{
			var success = false;

			if (scheme.HasCachedLogo)
			{
				try
				{
					// Creates and saves a revision directly instead of going through Update, so
					// any exception raised by Save lands in the catch below.
					var rev = document.CurrentRevision.CreateRevision();
					rev.SetAttachment(scheme.LogoAttachmentName(), scheme.SchemeLogoMediaType, scheme.SchemeLogoData);
					var result = rev.Save();
					// A null result from Save counts as failure.
					success = result != null;
				}
				catch (Exception ex)
				{
					// Errors are logged and turned into false rather than passed to the caller.
					LogService.SharedLogService.Error($"Attempting to update logotype for scheme {scheme.Id} raised exception {ex}");
					success = false;
				}
			}

			return success;
		}

		public static void UpdateDocument(this Scheme scheme, Document document)
		{
			document.Update(revision =>
			{
				// Id and the deleted flag go through the indexer, so both are present in every
				// saved scheme revision. FillFromDocument reads the id with the indexer and needs
				// it there.
				revision.Properties[ServerIdKey] = scheme.Id;
				revision.Properties[_schemeDeletedKey] = scheme.Deleted;
				revision.Properties.SetIfExists(_companyKey, scheme.Company);
				revision.Properties.SetIfExists(_companyUrlKey, scheme.CompanyUrl);
				revision.Properties.SetIfExists(_companyTwitterKey, scheme.CompanyTwitterLink);
				revision.Properties.SetIfExists(_companyFacebookKey, scheme.CompanyFacebookLink);
				revision.Properties.SetIfExists(_companyProfileKey, scheme.CompanyProfile);
				revision.Properties.SetIfExists(_companyTaglineKey, scheme.CompanyTagLine);
				revision.Properties.SetIfExists(_UKEmployeesKey, scheme.UKEmployees);
				revision.Properties.SetIfExists(_UKOfficesKey, scheme.UKOffices);
				revision.Properties.SetIfExists(_graduateIntakeKey, scheme.GraduateIntake);
				revision.Properties.SetIfExists(_nameKey, scheme.Name);
				revision.Properties.SetIfExists(WeightingScoreKey, scheme.WeightingScore);
				revision.Properties.SetIfExists(_detailsKey, scheme.Details);
				revision.Properties.SetIfExists(_jobSectorKey, scheme.JobSector);
				revision.Properties.SetIfExists(_jobTypeKey, scheme.JobType);
				revision.Properties.SetIfExists(_locationsKey, scheme.Locations);
				revision.Properties.SetIfExists(_placesAvailableKey, scheme.PlacesAvailable);
				// The three dates are read back with a DateTime.MinValue fallback, so a missing
				// date reloads as MinValue.
				revision.Properties.SetIfExists(_estimatedStartDatekey, scheme.EstimatedStartDate);
				revision.Properties.SetIfExists(_startDatekey, scheme.StartDate);
				revision.Properties.SetIfExists(_closingDateKey, scheme.ClosingDate);
				revision.Properties.SetIfExists(_startingSalaryKey, scheme.StartingSalary);
				revision.Properties.SetIfExists(_linkToApplyKey, scheme.LinkToApply);
				revision.Properties.SetIfExists(_howToApplyKey, scheme.HowToApply);
				revision.Properties.SetIfExists(_schemeLogoUrlKey, scheme.SchemeLogoUrl);
				revision.Properties.SetIfExists(_userAppliedKey, scheme.UserApplied);
				revision.Properties.SetIfExists(_entryRequirementsKey, scheme.EntryRequirements);
				revision.Properties.SetIfExists(_schemeCertificationKey, scheme.SchemeCertification);

				return true;
			});
		}

		/// <summary>
		/// Writes only the id and the applied flag. The scheme's other properties stay as they were
		/// in the revision being updated.
		/// </summary>
		public static void UpdateUserApplied(this Scheme scheme, Document document)
		{
			document.Update(revision =>
			{
				revision.Properties[ServerIdKey] = scheme.Id;
				revision.Properties.SetIfExists(_userAppliedKey, scheme.UserApplied);

				return true;
			});
		}

		public static void FillFromDocument(this Scheme scheme, Document document)
		{
			// Any exception in the block below is reported and swallowed. Fields assigned before
			// the failure keep their new values, so the scheme can end up only partly filled.
			try
			{
				{
					// The id is read with the indexer and turned into a string, so a numeric or a
					// string id both become text.
					var id = document.UserProperties[ServerIdKey];
					scheme.Id = id.ToString();
				}
				document.UserProperties.AssignIfExists(ref scheme.Name, _nameKey);
				document.UserProperties.AssignIfExists(ref scheme.Company, _companyKey);
				document.UserProperties.AssignIfExists(ref scheme.CompanyUrl, _companyUrlKey);
				document.UserProperties.AssignIfExists(ref scheme.CompanyTwitterLink, _companyTwitterKey);
				document.UserProperties.AssignIfExists(ref scheme.CompanyFacebookLink, _companyFacebookKey);
				document.UserProperties.AssignIfExists(ref scheme.CompanyProfile, _companyProfileKey);
				document.UserProperties.AssignIfExists(ref scheme.CompanyTagLine, _companyTaglineKey);
				document.UserProperties.AssignIfExists(ref scheme.UKEmployees, _UKEmployeesKey);
				document.UserProperties.AssignIfExists(ref scheme.UKOffices, _UKOfficesKey);
				document.UserProperties.AssignIfExists(ref scheme.GraduateIntake, _graduateIntakeKey);
				{
					// Starts at -1: if the assignment leaves it untouched, WeightingScore becomes
					// -1, and only a null that actually reaches it becomes 0.
					double? weightingScore = -1;
					document.UserProperties.AssignIfExists(ref weightingScore, WeightingScoreKey);
					scheme.WeightingScore = weightingScore ?? 0;
				}
				document.UserProperties.AssignIfExists(ref scheme.Details, _detailsKey);
				document.UserProperties.AssignIfExists(ref scheme.JobSector, _jobSectorKey);
				document.UserProperties.AssignIfExists(ref scheme.JobType, _jobTypeKey);
				document.UserProperties.AssignIfExists(ref scheme.Locations, _locationsKey);
				document.UserProperties.AssignIfExists(ref scheme.PlacesAvailable, _placesAvailableKey);
				document.UserProperties.AssignIfExists(ref scheme.StartingSalary, _startingSalaryKey);
				document.UserProperties.AssignIfExists(ref scheme.LinkToApply, _linkToApplyKey);
				document.UserProperties.AssignIfExists(ref scheme.HowToApply, _howToApplyKey);
				document.UserProperties.AssignIfExists(ref scheme.SchemeLogoUrl, _schemeLogoUrlKey);
				document.UserProperties.AssignIfExists(ref scheme.UserApplied, _userAppliedKey);
				document.UserProperties.AssignIfExists(ref scheme.EntryRequirements, _entryRequirementsKey);
				document.UserProperties.AssignIfExists(ref scheme.SchemeCertification, _schemeCertificationKey);
				scheme.EstimatedStartDate = document.UserProperties.GetValueOrFallback(_estimatedStartDatekey, DateTime.MinValue);
				scheme.StartDate = document.UserProperties.GetValueOrFallback(_startDatekey, DateTime.MinValue);
				scheme.ClosingDate = document.UserProperties.GetValueOrFallback(_closingDateKey, DateTime.MinValue);
				// Deleted falls back to false when the flag can't be read, so a document without
				// it loads as not deleted.
				scheme.Deleted = document.UserProperties.GetValueOrFallback(_schemeDeletedKey, false);

				// The logo bytes and media type are taken from the attachment only when the scheme
				// reports having a logo and the attachment exists.
				if (scheme.HasLogo)
				{
					var att = document.CurrentRevision.GetAttachment(scheme.LogoAttachmentName());
					if (att != null)
					{
						scheme.SchemeLogoMediaType = att.ContentType;
						scheme.SchemeLogoData = att.Content.ToArray();
					}
				}
			}
			catch (Exception ex)
			{
				// The scheme and document are attached to the exception data before it is reported
				// through Xamarin.Insights.
				ex.Data["scheme"] = scheme;
				ex.Data["document"] = document;
				Xamarin.Insights.Report(ex);
			}
		}
	}
}
