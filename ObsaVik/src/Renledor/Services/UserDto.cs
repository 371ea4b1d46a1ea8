/*
 * Mirrors the server's user record using the server's own names, such as the Bachelor and
 * PostGraduate fields, ReceiveComFrom flags and DisabilityTimeMultiplier, which differ from
 * User's. LegacyUserProfile deserializes fetched JSON into it and builds post forms from it.
 * AsPostDictionary posts only part of the record: Id, ActivationCode, Activated, DateCreated and
 * DisabilityTimeMultiplier are filled from JSON but never sent back.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renledor.Services
{
	public class UserDto
	{
		public UserDto()
		{
		}

		#region Properties

		public string Id { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string Email { get; set; }

		public string ActivationCode { get; set; }

		public bool Activated { get; set; }

		public string GcseMathsGrade { get; set; }

		public string GcseEnglishGrade { get; set; }

		/// <summary>
		/// Not nullable, so if the JSON omits it, it keeps DateTime.MinValue.
		/// </summary>
		public DateTime DateCreated { get; set; }

		public double DisabilityTimeMultiplier { get; set; }

		public bool ReceiveComFromEmp { get; set; }

		public bool ReceiveComFromRenledor { get; set; }

		public bool DetailsSearchableByEmp { get; set; }

		/// <summary>
		/// Included in AsPostDictionary, though full-profile posts remove this key before sending.
		/// </summary>
		public int InterruptionCount { get; set; }

        public string BachelorUniversity { get; set; }

        public string BachelorDegreeType { get; set; }

        public string BachelorAttainment { get; set; }

        public string BachelorDegreeYear { get; set; }

        public string BachelorDegreeSubjectText { get; set; }

		public bool TakingPostGraduateDegree { get; set; }

        public string PostGraduateUniversity { get; set; }

        public string PostGraduateDegreeType { get; set; }

        public string PostGraduateAttainment { get; set; }

        public string PostGraduateDegreeYear { get; set; }

        public string PostGraduateDegreeSubjectText { get; set; }

		/// <summary>
		/// A plain int, so an absent value is posted as 0 rather than left out.
		/// </summary>
		public int TotalUcasPoints { get; set; }

		public string SexualOrientation { get; set; }

		public string Religion { get; set; }

		public string Ethnicity { get; set; }

		public string Gender { get; set; }

		public string BornYear { get; set; }

		#endregion

		/// <summary>
		/// Builds the form posted to the server, using the server's key spelling and casing, such
		/// as "GCSEMathsGrade" and "receiveComFromRENLEDOR".
		/// </summary>
		public IDictionary<string, object> AsPostDictionary()
		{
			// Returns a new dictionary on every call, so a caller may remove keys without
			// affecting later calls; null strings stay in as null entries rather than being left
			// out.
			return new Dictionary<string, object>
			{
				{"firstName", FirstName},
				{"lastName", LastName},
				{"email",Email},
				{"GCSEMathsGrade",GcseMathsGrade},
				{"GCSEEnglishGrade",GcseEnglishGrade},
				{"totalUCASPoints",TotalUcasPoints},
                {"ethnicity",Ethnicity},
                {"sexualOrientation",SexualOrientation},
                {"religion",Religion},
                {"gender",Gender},
                {"bornYear",BornYear},
				{"receiveComFromEmp",ReceiveComFromEmp},
				{"receiveComFromRENLEDOR",ReceiveComFromRenledor},
				{"detailsSearchableByEmp",DetailsSearchableByEmp},
				{"interruptionCount",InterruptionCount},
				{"bachelorUniversity",BachelorUniversity},
				{"bachelorDegreeType",BachelorDegreeType},
				{"bachelorAttainment",BachelorAttainment},
				{"bachelorDegreeYear",BachelorDegreeYear},
				{"bachelorDegreeSubjectText",BachelorDegreeSubjectText},
				{"takingPostGraduateDegree",TakingPostGraduateDegree},
				{"postGraduateUniversity",PostGraduateUniversity},
				{"postGraduateDegreeType",PostGraduateDegreeType},
				{"postGraduateAttainment",PostGraduateAttainment},
				{"postGraduateDegreeYear",PostGraduateDegreeYear},
				{"postGraduateDegreeSubjectText",PostGraduateDegreeSubjectText}
			};
		}

	}
}
