/*
 * User profile contract in which three string-keyed property dictionaries sit beside typed fields
 * for education, personal details, diversity and communication choices. ClearAsync, UpdateAsync
 * and UpdateFromJsonAsync each return a success flag, and the last takes a JSON string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObsaVik
{
    public interface IUserProfile
    {
        /// <summary>
        /// Three views of profile data keyed by string: all properties, properties for posting, and
        /// changed properties. They hold values as plain object.
        /// </summary>
        IDictionary<string, object> UserProfileProperties { get; }
        IDictionary<string, object> UserProfilePostProperties { get; }
        IDictionary<string, object> UserProfileChangedProperties { get; }

        string GcseMathsGrade { get; set; }
        string GcseEnglishGrade { get; set; }
        /// <summary>
        /// Nullable, so an unset UCAS total can be told apart from zero.
        /// </summary>
        int? TotalUcasPoints { get; set; }
        bool IsUKUndergraduateUniversity { get; set; }
        string UndergraduateUniversity { get; set; }
        string UndergraduateDegreeType { get; set; }
        string UndergraduateSubject { get; set; }
        string UndergraduateGrade { get; set; }
        string UndergraduateGraduationYear { get; set; }
        /// <summary>
        /// Flag for having a postgraduate degree, followed by the PostGraduate fields.
        /// </summary>
        bool PostGraduateDegree { get; set; }
        bool IsUKPostGraduateUniversity { get; set; }
        string PostGraduateUniversity { get; set; }
        string PostGraduateDegreeType { get; set; }
        string PostGraduateSubject { get; set; }
        string PostGraduateGrade { get; set; }
        string PostGraduateGraduationYear { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Email { get; set; }
        /// <summary>
        /// Declared as a double, so fractional multiplier values are allowed.
        /// </summary>
        double DisabilityMultiplier { get; set; }
        string Gender { get; set; }
        string Ethnicity { get; set; }
        string SexualOrientation { get; set; }
        string BornYear { get; set; }
        string Religion { get; set; }
        bool ReceiveCommunicationsFromRenledor { get; set; }
        bool ReceiveCommunicationsFromEmployers { get; set; }
        bool AllowSearchingByEmployers { get; set; }
        /// <summary>
        /// InterruptionCount is an int, matching the argument of
        /// IUserRestService.PostInterruptionCountAsync.
        /// </summary>
        bool SyncedWithServer { get; set; }
        int InterruptionCount { get; set; }

        Task<bool> ClearAsync();
        Task<bool> UpdateAsync();
        Task<bool> UpdateFromJsonAsync(string json);
    }
}
