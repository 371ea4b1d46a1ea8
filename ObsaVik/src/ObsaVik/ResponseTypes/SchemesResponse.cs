/*
 * Base for replies that carry schemes. It holds the JSON key names of a scheme object and
 * BuildScheme, which turns one deserialised object into a Scheme. Subclasses deserialise the body
 * into a list of dictionaries and call BuildScheme per element; this class's own
 * AssignFromHttpResponseContent does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Renledor.Services;
using ObsaVik.ModelTypes;

namespace ObsaVik.ResponseTypes
{
    public class SchemesResponse : BaseResponse
    {
        /// <summary>
        /// These keys must match the server's field names exactly; a renamed field on either side
        /// leaves the matching Scheme field unassigned.
        /// </summary>
        private const string _schemeNameKey = "schemeName";
        private const string _companyKey = "company";
        private const string _companyUrlKey = "companyURL";
        private const string _companyTwitterKey = "twitterLink";
        private const string _companyFacebookKey = "facebookLink";
        private const string _UKOfficesKey = "UKOfficesCount";
        private const string _UKEmployeesKey = "UKEmployeeCount";
        private const string _graduateIntakeKey = "graduateIntakeCount";
        private const string _companyProfileKey = "companyProfile";
        private const string _companyTaglineKey = "companyTagline";
        private const string _idKey = "id";
        private const string _totalWeightingScoreKey = "totalWeightingScore";
        private const string _schemeDetailsKey = "schemeDetails";
        private const string _jobSectorKey = "jobSector";
        private const string _jobTypeKey = "jobType";
        private const string _locationKey = "location";
        private const string _placesAvailableKey = "placesAvailable";
        private const string _estimatedStartDateKey = "estimatedStartDate";
        private const string _startDateKey = "startDate";
        private const string _closingDateKey = "closingDate";
        private const string _linkToApplyKey = "linkToApply";
        private const string _startingSalaryKey = "startingSalary";
        private const string _howToApplyKey = "howToApply";
        private const string _schemeLogoUrlKey = "logoImageUrl";
        private const string _entryRequirementsKey = "entryRequirements";
        private const string _schemeCertificationKey = "schemeCertification";
        private const string _schemeDeletedKey = "schemeDeleted";

        public SchemesResponse(HttpResponseMessage response) : base(response) {}


        /// <summary>
        /// Fills a new Scheme from one dictionary in four groups: the required id, the optional
        /// text and number fields, the dates and score with explicit fallbacks, and the locations
        /// split into a list.
        /// </summary>
        protected Scheme BuildScheme(Dictionary<string, object> schemeDict)
        {
            var scheme = new Scheme();

            // The id is the one required key: the indexer throws KeyNotFoundException when it is
            // absent. ToString turns a numeric id such as 42 into "42".
            var idObj = schemeDict[_idKey];
            scheme.Id = idObj.ToString();

            // Each call passes the target field by ref together with its key, so the field is only
            // touched through AssignIfExists.
            schemeDict.AssignIfExists(ref scheme.Company, _companyKey);
            schemeDict.AssignIfExists(ref scheme.CompanyUrl, _companyUrlKey);
            schemeDict.AssignIfExists(ref scheme.CompanyTwitterLink, _companyTwitterKey);
            schemeDict.AssignIfExists(ref scheme.CompanyFacebookLink, _companyFacebookKey);
            schemeDict.AssignIfExists(ref scheme.CompanyProfile, _companyProfileKey);
            schemeDict.AssignIfExists(ref scheme.CompanyTagLine, _companyTaglineKey);
            schemeDict.AssignIfExists(ref scheme.UKOffices, _UKOfficesKey);
            schemeDict.AssignIfExists(ref scheme.UKEmployees, _UKEmployeesKey);
            schemeDict.AssignIfExists(ref scheme.GraduateIntake, _graduateIntakeKey);
            schemeDict.AssignIfExists(ref scheme.Id, _idKey);
            schemeDict.AssignIfExists(ref scheme.Name, _schemeNameKey);
            schemeDict.AssignIfExists(ref scheme.Details, _schemeDetailsKey);
            schemeDict.AssignIfExists(ref scheme.JobSector, _jobSectorKey);
            schemeDict.AssignIfExists(ref scheme.JobType, _jobTypeKey);
            schemeDict.AssignIfExists(ref scheme.PlacesAvailable, _placesAvailableKey);
            schemeDict.AssignIfExists(ref scheme.LinkToApply, _linkToApplyKey);
            schemeDict.AssignIfExists(ref scheme.StartingSalary, _startingSalaryKey);
            schemeDict.AssignIfExists(ref scheme.HowToApply, _howToApplyKey);
            schemeDict.AssignIfExists(ref scheme.SchemeLogoUrl, _schemeLogoUrlKey);
            schemeDict.AssignIfExists(ref scheme.EntryRequirements, _entryRequirementsKey);
            schemeDict.AssignIfExists(ref scheme.SchemeCertification, _schemeCertificationKey);

            // Dates take Scheme.NotADate as the fallback value passed in, so callers can compare
            // against it to tell a missing date.
            scheme.EstimatedStartDate =
                schemeDict.GetValueOrFallback(_estimatedStartDateKey, Scheme.NotADate);
            scheme.StartDate =
                schemeDict.GetValueOrFallback(_startDateKey, Scheme.NotADate);
            scheme.ClosingDate =
                schemeDict.GetValueOrFallback(_closingDateKey, Scheme.NotADate);
            // A weighting score of -1.0 is the fallback passed in for a missing total score, and
            // Deleted falls back to false.
            scheme.WeightingScore =
                schemeDict.GetValueOrFallback(_totalWeightingScoreKey, -1.0);
            scheme.Deleted =
                schemeDict.GetValueOrFallback(_schemeDeletedKey, false);

            // The location is one newline-separated string. For example, "London\nLeeds" becomes
            // ["London","Leeds"]. When it is null or empty, Locations is not assigned here.
            var locations = default(string);
            schemeDict.AssignIfExists(ref locations, _locationKey);
            if (!string.IsNullOrEmpty(locations))
            {
                scheme.Locations = locations.Split('\n').ToList();
            }
            return scheme;
        }

        /// <summary>
        /// Intentionally empty: subclasses override this to parse their own bodies.
        /// </summary>
        protected override void AssignFromHttpResponseContent(HttpContent responseContent)
        {
        }
    }
}
