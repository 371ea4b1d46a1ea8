/*
 * Holds one scheme's listing data as public fields and derives display helpers from them. It
 * builds a one-line summary from the non-blank sector, type, start year and locations. A static
 * date check filters out placeholder dates, and flags report whether a certification, a logo URL
 * or downloaded logo bytes are present. Other code calls the same date check, so the summary and
 * the detail screen agree on which start dates count as set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ObsaVik.ModelTypes
{
    public class Scheme
    {
        public static DateTime NotADate = DateTime.MinValue;
        /// <summary>
        /// Only its year is compared, so any date in 1970 is treated as unset, not just the epoch
        /// instant.
        /// </summary>
        public static DateTime UnixBigBang = new DateTime(1970, 1, 1);

        public string Id;
        public string Name;
        public string Company;
        public string CompanyTagLine;
        public string CompanyUrl;
        public string CompanyProfile;
        public string CompanyFacebookLink;
        public string CompanyTwitterLink;
        public double WeightingScore;
        public string Details;
        public string JobSector;
        public string JobType;
        public List<string> Locations;
        public DateTime EstimatedStartDate; // aka LatestStartDate
        public DateTime StartDate;
        public DateTime ClosingDate;
        public DateTime DateAdded;
        public string StartingSalary;
        public string LinkToApply;
        public string HowToApply;
        public string SchemeLogoUrl;
        public byte[] SchemeLogoData;
        public string SchemeLogoMediaType;
        public bool UserApplied;
        public string PlacesAvailable;
        public string SchemeCertification;
        public string UKEmployees;
        public string UKOffices;
        public string GraduateIntake;
        public string EntryRequirements;
        public bool Deleted;

        public Scheme()
        {
        }

        public string DetailsSummary()
        {
            // first get the locations as a comma-separated list
            var locations = string.Empty;
            if (Locations != null)
            {
                locations = string.Join(", ", Locations);
            }

            //Set Year to nothing if not set for az 1737
            var startyear = string.Empty;
            if (IsAcceptableDate(StartDate))
            {
                startyear = StartDate.Year.ToString();
            }

            // !! This code will break if we ever localise this client because the delimiter
            // and the format has been hardcoded here. We should really have a separate property for
            // the DetailsSummary string, in the correct language.
            var majorDetails = new[] { JobSector, JobType, startyear, locations };
            // Blank and whitespace-only parts are dropped before joining; e.g. sector "Finance",
            // no job type, start 2018-09-01 and locations London and Leeds give "Finance | 2018 |
            // London, Leeds".
            var details = majorDetails.Where(description => !string.IsNullOrWhiteSpace(description));

            return string.Join(" | ", details);
        }

        /// <summary>
        /// Returns false for MinValue and for any date in year 1970 or year 1; e.g. 2018-09-01
        /// passes and 1970-06-15 does not.
        /// </summary>
        public static bool IsAcceptableDate(DateTime date)
        {
            return date != NotADate && date.Year != UnixBigBang.Year && date.Year != 1;

        }

        public bool HasCertification
        {
            get
            {
                return !string.IsNullOrEmpty(SchemeCertification);
            }
        }

        public bool HasLogo
        {
            get
            {
                return !string.IsNullOrEmpty(SchemeLogoUrl);
            }
        }

        public bool HasCachedLogo
        {
            get
            {
                // An empty array counts as no cached logo, and HasLogo checks only the URL, so
                // HasLogo can be true while this is false.
                return (SchemeLogoData != null && SchemeLogoData.Length > 0);
            }
        }      
    }
}
