/*
 * Stores user defaults in the private Android shared-preferences file "UserDefaults" and reads
 * endpoint settings from a JSON asset. Get and Persist each queue their work on this instance's
 * single event-loop scheduler, so calls on one instance run one at a time in the order they were
 * queued. An AsyncSubject carries the single result, or the error from Get, back to the awaiting
 * caller. Only boot state, user state, access token and user id are written. Scheme, host and port
 * are read from the asset on every Get.
 */
namespace AlvoNia.Storage
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Renledor.Services;
    using ObsaVik;
    using MvvmCross.Platform;
    using Newtonsoft.Json;
    using Services;
    using System.Reactive.Concurrency;
    using System.Reactive.Subjects;
    using PCLStorage;
    using Android.Content;

    public class UserDefaultsStorage : IUserDefaultsStorageService
    {
    		/// <summary>
    		/// EventLoopScheduler runs every scheduled action on one dedicated thread in FIFO
    		/// order, so a Persist queued before a Get has committed before that Get reads.
    		/// </summary>
    		IScheduler _scheduler;
			
			public UserDefaultsStorage()
            {
                _scheduler = new EventLoopScheduler();
            }
	
            /// <summary>
            /// Persist and the Read helpers share these keys. Renaming one leaves values stored
            /// under the old key unread.
            /// </summary>
            static string s_bootStateKey = "ZenroZoBootState";
            static string s_userStateKey = "ZenroZoUserState";
            static string s_accessTokenKey = "accessToken";
            static string s_userIdKey = "userId";
	
			public async Task<UserDefaultProperties> Get ()
            {
                // An AsyncSubject emits only its last value and only after completion. Awaiting it
                // yields that value, or rethrows the exception passed to OnError.
                var observableResult = new AsyncSubject<UserDefaultProperties> ();
                _scheduler.Schedule (() =>
                {
                    try {
                        UserDefaultProperties properties = new UserDefaultProperties ();
                        // Order matters only for the endpoint read, which resolves the configuration
                        // service and opens an asset; if it throws, the awaiting caller gets the
                        // exception.
                        ReadBootState (ref properties);
                        ReadUserState (ref properties);
                        ReadEndpoint (ref properties);
                        ReadAccessToken (ref properties);
                        ReadUserId (ref properties);
                        observableResult.OnNext (properties);
                        observableResult.OnCompleted ();
                    } catch (Exception e) {
                        observableResult.OnError (e);
                    }
                });
                return await observableResult;
            }

            public async Task<bool> Persist (UserDefaultProperties userDefaults)
            {
                var observableResult = new AsyncSubject<bool> ();
                _scheduler.Schedule (() =>
                {
                    var preferences = Android.App.Application.Context.GetSharedPreferences ("UserDefaults", FileCreationMode.Private);
                    var edit = preferences.Edit ();
                    // Enums are stored as their int values and validated with Enum.IsDefined when
                    // read back.
                    edit.PutInt (s_bootStateKey, (int)userDefaults.BootState);
                    edit.PutInt (s_userStateKey, (int)userDefaults.UserState);
                    if (userDefaults.AccessToken != null) {
                        edit.PutString (s_accessTokenKey, userDefaults.AccessToken); 
                    } else {
                        // Removing the key on null means ReadAccessToken's default of null brings
                        // the null back on the next Get.
                        edit.Remove (s_accessTokenKey);
                    }
                    if (userDefaults.UserId != null) {
                        edit.PutString (s_userIdKey, userDefaults.UserId);
                    } else {
                        edit.Remove (s_userIdKey);
                    }
                    // Commit writes synchronously and returns whether the write succeeded, and
                    // that bool becomes Persist's result.
                    observableResult.OnNext (edit.Commit ());
                    observableResult.OnCompleted ();
                });
                return await observableResult;
            }

            private void ReadUserState (ref UserDefaultProperties userDefaultProperties)
            {
                var preferences = Android.App.Application.Context.GetSharedPreferences ("UserDefaults", FileCreationMode.Private);
                var persistedValue = preferences.GetInt (s_userStateKey, 0);
                // A missing key reads as 0; any stored number that is not a defined UserState
                // falls back to Downloaded.
                if (Enum.IsDefined (typeof (UserState), persistedValue)) {
                    userDefaultProperties.UserState = (UserState)persistedValue;
                } else {
                    userDefaultProperties.UserState = UserState.Downloaded;
                }
            }

            private void ReadBootState (ref UserDefaultProperties userDefaultProperties)
            {
                var preferences = Android.App.Application.Context.GetSharedPreferences ("UserDefaults", FileCreationMode.Private);
                var persistedValue = preferences.GetInt (s_bootStateKey, 0);
                if (Enum.IsDefined (typeof (BootState), persistedValue)) {
                    userDefaultProperties.BootState = (BootState)persistedValue;
                    // A saved Processing state (also a fresh install's missing key) is never
                    // resumed: it and any undefined value both load as ShowWelcome.
                    if (userDefaultProperties.BootState == BootState.Processing) {
                        userDefaultProperties.BootState = BootState.ShowWelcome;
                    }
                } else {
                    userDefaultProperties.BootState = BootState.ShowWelcome;
                }
            }

            private void ReadEndpoint (ref UserDefaultProperties userDefaultProperties)
            {
                var configurationService = Mvx.Resolve<IConfigurationService> ();
                // The configured name gets a .json suffix. For example, a name of "staging" opens
                // the asset "staging.json".
                string endpointFileName = $"{configurationService.EndpointFileName}.json";
                string json;
                // A missing asset throws here. Get's catch turns that into an error for the
                // awaiting caller.
                using (var source = new StreamReader(Android.App.Application.Context.Assets.Open(endpointFileName))) {
                    // Trimming removes surrounding whitespace before the JSON is parsed.
                    json = source.ReadToEnd().Trim();
                }
                var endpointSetting = Newtonsoft.Json.JsonConvert.DeserializeObject<AlvoNia.Models.Endpoint>(json);
                userDefaultProperties.Scheme = endpointSetting.Scheme;
                userDefaultProperties.Host = endpointSetting.Host;
                // Convert.ToInt32 accepts a numeric value or numeric text, so "443" becomes 443.
                // Non-numeric text throws FormatException, which also reaches Get's caller.
                userDefaultProperties.Port = Convert.ToInt32(endpointSetting.Port);
            }

            private void ReadAccessToken (ref UserDefaultProperties userDefaultProperties)
            {
                var preferences = Android.App.Application.Context.GetSharedPreferences ("UserDefaults", FileCreationMode.Private);
                // A missing key reads as null, which matches Persist removing the key for a null
                // token.
                userDefaultProperties.AccessToken = preferences.GetString (s_accessTokenKey, null);
            }

            private void ReadUserId (ref UserDefaultProperties userDefaultProperties)
            {
                var preferences = Android.App.Application.Context.GetSharedPreferences ("UserDefaults", FileCreationMode.Private);
                userDefaultProperties.UserId = preferences.GetString (s_userIdKey, null);
            }
    }
}
