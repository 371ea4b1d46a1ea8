/*
 * The app's user profile model, a plain property bag that the REST facade maps to and from its
 * profile objects and that profile view models edit. Its only logic is the lock rule: a user
 * counts as locked once InterruptionCount reaches InterruptionCountForLocking.
 * ReceiveCommunicationsFromRenledor starts as true on a new instance; every other bool starts
 * false, numbers start at zero and strings at null until a mapper or caller sets them.
 */
using Newtonsoft.Json;

namespace Renledor.Services
{
    public class User
    {
        /// <summary>
        /// Lock threshold: counts 0 and 1 leave the user unlocked, and 2 or more lock them.
        /// </summary>
        public const int InterruptionCountForLocking = 2;

        /// <summary>
        /// The initializer runs on construction, so this stays true unless a mapping or caller sets
        /// it to false.
        /// </summary>
        public bool ReceiveCommunicationsFromRenledor { get; set; } = true;

        public User()
        {
        }

        public bool IsLocked()
        {
            // Uses >=, so reaching the threshold exactly locks: a count of 1 gives false, 2 gives
            // true, 5 gives true, and a negative count never locks.
            return InterruptionCount >= InterruptionCountForLocking;
        }

        //maths gcse grade
        public string GcseMathsGrade
        {
            get;
            set;
        }

        //english gcse grade
        public string GcseEnglishGrade
        {
            get;
            set;
        }

        //ucas points
        public int TotalUcasPoints
        {
            // Not nullable here, so an unset value reads as 0.
            get;
            set;
        }

        public bool IsUKUndergraduateUniversity
        {
            get;
            set;
        }

        //university name
        public string UndergraduateUniversity
        {
            get;
            set;
        }

        //university degree type
        public string UndergraduateDegreeType
        {
            get;
            set;
        }

        //university degree subject
        public string UndergraduateSubject
        {
            get;
            set;
        }

        //university degree grade
        public string UndergraduateGrade
        {
            get;
            set;
        }

        //university graduation year
        public string UndergraduateGraduationYear
        {
            get;
            set;
        }

        //whether studying postgraduate yes or no
        public bool PostGraduateDegree
        {
            get;
            set;
        }

        public bool IsUKPostGraduateUniversity
        {
            get;
            set;
        }

        //university name
        public string PostGraduateUniversity
        {
            get;
            set;
        }

        //university degree type
        public string PostGraduateDegreeType
        {
            get;
            set;
        }

        //university degree subject
        public string PostGraduateSubject
        {
            get;
            set;
        }

        //university degree grade
        public string PostGraduateGrade
        {
            get;
            set;
        }

        //university graduation year
        public string PostGraduateGraduationYear
        {
            get;
            set;
        }

        //first name
        public string FirstName
        {
            get;
            set;
        }

        //last name
        public string LastName
        {
            get;
            set;
        }

        //email
        public string Email
        {
            get;
            set;
        }

        // disability multiplier for tests
        public double DisabilityMultiplier
        {
            get;
            set;
        }

        public string Gender { get; set; }

        public string Ethnicity { get; set; }

        public bool AllowSearchingByEmployers { get; set; }

        public string SexualOrientation { get; set; }

        public string BornYear { get; set; }

        public bool ReceiveCommunicationsFromEmployers { get; set; }

        public string Religion { get; set; }

        /// <summary>
        /// Compared against InterruptionCountForLocking by IsLocked; the REST facade posts it on
        /// its own rather than with the rest of the profile.
        /// </summary>
        public int InterruptionCount { get; set; }
    }
}
