/*
 * Adapts User objects to the shared REST service's profile-object interface. Each call wraps its
 * data in a private profile type: LegacyUserProfile is mapped from a User for posting, or filled
 * by the fetch call and mapped back into a User; LegacyInterruptionUserProfile carries only the
 * interruption count. The constructor puts the given mapper into a static field that all profile
 * instances read, so profiles only work after a service instance exists. Both posting methods turn
 * any exception from the request into false, while FetchUserAsync lets exceptions propagate to its
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using DORTALIX;
using ObsaVik;
using Newtonsoft.Json;
using System.Reactive.Threading.Tasks;

namespace Renledor.Services
{
    public class LegacyFacadeUserRestService : IUserRestService
    {
        private IRestService _restService;
        public LegacyFacadeUserRestService(IMapper mapper)
        {
            // Takes the shared REST service instance rather than one passed in.
            this._restService = RestService.SharedRestService;
            // Static assignment: the mapper from the most recently constructed service is the one
            // every profile uses.
            BaseLegacyUserProfile.Mapper = mapper;
        }

        public async Task<bool> PostUserAsync(User user)
        {
            // Mapping runs in this constructor, outside the try, so only failures of the request
            // itself become false.
            var profile = new LegacyUserProfile(user);
            try
            {
                // Awaits the observable the REST service returns; any error it signals is caught
                // below and reported as false.
                await _restService.PostUserProfile(profile).ToTask();

                return true;
            } catch(Exception)
            {
                return false;
            }
        }

        public async Task<bool> PostInterruptionCountAsync(int interruptionCount)
        {
            // Posts a form holding just the interruption count, leaving other profile fields out
            // of the request.
            var profile = new LegacyInterruptionUserProfile(interruptionCount);
            try
            {
                await _restService.PostUserProfile(profile).ToTask();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<User> FetchUserAsync()
        {
            // Starts empty; once GetUserProfile completes, the profile's current property values
            // are mapped into the returned User. Errors here are not caught.
            var profile = new LegacyUserProfile();
            await _restService.GetUserProfile(profile).ToTask();
            return profile.CreateUser();
        }

        public bool HasAccessToken
        {
            get { return _restService.HasAccessToken; }
        }

        /// <summary>
        /// Shared property set that the mapper copies to and from User and UserDto; subclasses
        /// decide which of it becomes the posted dictionary.
        /// </summary>
        private abstract class BaseLegacyUserProfile : IUserProfile
        {
            /// <summary>
            /// Null until a LegacyFacadeUserRestService has been constructed.
            /// </summary>
            public static IMapper Mapper;

            /// <summary>
            /// One subclass removes this key from full-profile posts and the other sends only this
            /// key.
            /// </summary>
            protected const string InterruptionCountKey = "interruptionCount";

            public abstract IDictionary<string, object> UserProfileProperties { get; }

            public abstract Task<bool> UpdateFromJsonAsync(string json);

            protected BaseLegacyUserProfile()
            {
            }

            public Task<bool> ClearAsync()
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Completes at once with true, without doing any work.
            /// </summary>
            public Task<bool> UpdateAsync()
            {
                return Task.FromResult(true);
            }

            /// <summary>
            /// Post and changed properties both return the full UserProfileProperties, computed
            /// fresh on each read.
            /// </summary>
            public IDictionary<string, object> UserProfilePostProperties
            {
                get
                {
                    return UserProfileProperties;
                }
            }

            public IDictionary<string, object> UserProfileChangedProperties
            {
                get
                {
                    return UserProfileProperties;
                }
            }

            public bool SyncedWithServer { get; set; }


            public string GcseMathsGrade { get; set; }

            public string GcseEnglishGrade { get; set; }

            /// <summary>
            /// Nullable here, while the matching User property is a plain int.
            /// </summary>
            public int? TotalUcasPoints { get; set; }

            public bool IsUKUndergraduateUniversity { get; set; }

            public string UndergraduateUniversity { get; set; }

            public string UndergraduateDegreeType { get; set; }

            public string UndergraduateSubject { get; set; }

            public string UndergraduateGrade { get; set; }

            public string UndergraduateGraduationYear { get; set; }

            public bool PostGraduateDegree { get; set; }

            public bool IsUKPostGraduateUniversity { get; set; }

            public string PostGraduateUniversity { get; set; }

            public string PostGraduateDegreeType { get; set; }

            public string PostGraduateSubject { get; set; }

            public string PostGraduateGrade { get; set; }

            public string PostGraduateGraduationYear { get; set; }

            public string FirstName { get; set; }

            public string LastName { get; set; }

            public string Email { get; set; }

            public double DisabilityMultiplier { get; set; }

            public string Gender { get; set; }

            public bool ReceiveCommunicationsFromRenledor { get; set; }

            public string Ethnicity { get; set; }

            public bool AllowSearchingByEmployers { get; set; }

            public string SexualOrientation { get; set; }

            public string BornYear { get; set; }

            public bool ReceiveCommunicationsFromEmployers { get; set; }

            public string Religion { get; set; }

            /// <summary>
            /// Set only by the interruption subclass's constructor in the code here; full profiles
            /// strip it from their posted form.
            /// </summary>
            public int InterruptionCount { get; set; }
        }

        private class LegacyUserProfile : BaseLegacyUserProfile
        {
            public LegacyUserProfile()
            {
            }

            public LegacyUserProfile(User user)
            {
                // Copies the user's values into this instance through the configured mapping.
                Mapper.Map(user, this);
            }

            public User CreateUser()
            {
                return Mapper.Map<User>(this);
            }

            public override Task<bool> UpdateFromJsonAsync(string json)
            {
                try
                {
                    // Response JSON is read as a UserDto and then mapped into this profile; any
                    // exception from either step returns false instead of throwing.
                    UserDto dto = JsonConvert.DeserializeObject<UserDto>(json);
                    Mapper.Map(dto, this);
                }
                catch (Exception) 
                {
                    return Task.FromResult(false);
                }


                return Task.FromResult(true);
            }

            public override IDictionary<string, object> UserProfileProperties
            {
                get
                {
                    // Going through UserDto makes the posted keys use the server's spelling from
                    // AsPostDictionary.
                    var dto = Mapper.Map<UserDto>(this);
                    var dictionary = dto.AsPostDictionary();

                    // Posting a full profile therefore never sends the interruption count; that
                    // value goes only through PostInterruptionCountAsync.
                    if (dictionary.ContainsKey(InterruptionCountKey))
                    {
                        dictionary.Remove(InterruptionCountKey);
                    }

                    return dictionary;
                }
            }
        }

        private class LegacyInterruptionUserProfile : BaseLegacyUserProfile
        {
            public LegacyInterruptionUserProfile(int interruptionCount)
            {
                this.InterruptionCount = interruptionCount;
            }

            public override IDictionary<string, object> UserProfileProperties
            {
                get
                {
                    var props = new Dictionary<string, object>();
                    // For a count of 3 the posted form is just interruptionCount = 3.
                    props.Add(InterruptionCountKey, InterruptionCount);

                    return props;
                }
            }

            public override Task<bool> UpdateFromJsonAsync(string json)
            {
                throw new NotImplementedException();
            }
        }
    }

}
