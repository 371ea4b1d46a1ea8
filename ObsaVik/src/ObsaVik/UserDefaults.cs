/*
 * Keeps the app's session state (boot screen, user state, access token, user id and the last
 * activation code) in Rx BehaviorSubjects, so a subscriber gets the current value at once and
 * every later change. Update methods push a value and, unless told not to, write a snapshot of the
 * subjects plus Scheme, Host and Port through the storage service resolved from Mvx.
 * UpdateFromFactory reads that snapshot back. Incoming activation links are parsed with UriHelpers
 * and published, and reset-password links are turned into navigation. The one shared instance is
 * reached through SharedUserDefaults.
 */
using System;
using System.Threading.Tasks;

using MvvmCross.Platform;

using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace ObsaVik {
    public class UserDefaults : IUserDefaults {
        /// <summary>
        /// Scheme, Host and Port are assigned only in UpdateFromFactory, so until it runs they hold
        /// null, null and 0.
        /// </summary>
        public string Scheme {
            get;
            private set;
        }
        public string Host {
            get;
            private set;
        }
        public int Port {
            get;
            private set;
        }

        private BehaviorSubject<BootState> _bootStateSubject;
        private BehaviorSubject<UserState> _userStateSubject;
        private BehaviorSubject<string> _accessTokenSubject;

        private BehaviorSubject<string> _userIdSubject;
        private BehaviorSubject<ActivationCode> _activationCodeSubject;

        /// <summary>
        /// Private, so the only instance comes from SharedUserDefaults. The seeds are boot state
        /// Processing, user state Downloaded, empty strings for token and id, and an ActivationCode
        /// with all fields null.
        /// </summary>
        private UserDefaults ()
        {
			_bootStateSubject = new BehaviorSubject<BootState>(ObsaVik.BootState.Processing);
            _userStateSubject = new BehaviorSubject<UserState>(ObsaVik.UserState.Downloaded);
            _accessTokenSubject = new BehaviorSubject<string>(string.Empty);
            _userIdSubject = new BehaviorSubject<string>(string.Empty);
            _activationCodeSubject = new BehaviorSubject<ActivationCode>(new ActivationCode());
        }

		/// <summary>
		/// AsObservable lets callers subscribe but not publish, so values change only through the
		/// methods of this class.
		/// </summary>
		public IObservable<BootState> BootState()
		{
			return _bootStateSubject.AsObservable();
		}

        public IObservable<UserState> UserState()
        {
            return _userStateSubject.AsObservable();
        }

        public IObservable<string> AccessToken()
        {
            return _accessTokenSubject.AsObservable();
        }

        public IObservable<ActivationCode> ActivationCode()
        {
            return _activationCodeSubject.AsObservable();
        }

        public IObservable<string> UserId()
        {
            return _userIdSubject.AsObservable();
        }

        /// <summary>
        /// Snapshots the subject values at the moment it runs, so whichever publish came last
        /// decides what gets written. The activation code is not part of the snapshot and is never
        /// stored.
        /// </summary>
        private async Task Persist ()
        {
            var properties = new UserDefaultProperties {
                BootState = this._bootStateSubject.Value,
                UserState = this._userStateSubject.Value,
                Scheme = this.Scheme,
                Host = this.Host,
                Port = this.Port,
                AccessToken = this._accessTokenSubject.Value,
				UserId = this._userIdSubject.Value
            };

            try {
                if (this._userStateSubject.Value == ObsaVik.UserState.Activated && this._accessTokenSubject.Value == null) {
                    throw new InvalidOperationException("Access token is null, when the user is activated");
                }

                if (this._userStateSubject.Value == ObsaVik.UserState.Guest && this._accessTokenSubject.Value == null) {
                    throw new InvalidOperationException("Access token is null, when the user is guest");
                }
            }
            catch (Exception e) {
                e.Data["UserId"] = this._userIdSubject.Value;
            }

            // The storage service is resolved from the Mvx container on every call, so it must be
            // registered before the first persisting update.
            var storage = Mvx.Resolve<IUserDefaultsStorageService>();

            await storage.Persist(properties);
        }

        /// <summary>
        /// OnNext runs synchronously, so subscribers see the new value before this returns. The
        /// persist step is awaited inside an async void method, so callers do not wait for the
        /// write.
        /// </summary>
        private async void PublishState<StateType>(BehaviorSubject<StateType> stateSubject, StateType newState, bool persist)
        {
            stateSubject.OnNext(newState);
            if (persist) {
                await Persist();
            }
        }

        private async void PublishBootState(BootState newBootState, bool persist)
        {
            _bootStateSubject.OnNext(newBootState);
            if (persist) {
                await Persist();
            }
        }

        private async void PublishAccessToken(string newAccessToken, bool persist)
        {
            _accessTokenSubject.OnNext(newAccessToken);
            if (persist) {
                await Persist();
            }
        }

        private async void PublishUserId (string newUserId, bool persist)
        {
            _userIdSubject.OnNext(newUserId);
            if (persist) {
                await Persist();
            }
        }

        /// <summary>
        /// Allows only listed moves and returns whether the state changed: Welcome to SignUp, Login
        /// or TestHexagon; SignUp to EnterVerficationCode or Login; Login to SignUp,
        /// CreateProfilePrompt or TestHexagon; EnterVerficationCode to CreateProfilePrompt;
        /// CreateProfilePrompt to TestHexagon; and any state to Welcome.
        /// </summary>
        public bool UpdateBootState (BootState to, bool persist = true)
        {
            var currentBootState = this._bootStateSubject.Value;

            // A move to the current state is refused, so ShowWelcome to ShowWelcome returns false
            // even though the catch-all Welcome rule below would accept it.
            if (currentBootState == to) {
                return false;
            }

            if (currentBootState == ObsaVik.BootState.ShowWelcome) {
                if (to == ObsaVik.BootState.ShowSignUp || to == ObsaVik.BootState.ShowLogin || to == ObsaVik.BootState.ShowTestHexagon) {
					this.PublishState(this._bootStateSubject, to, persist);
                    return true;
                }
            }

            if (currentBootState == ObsaVik.BootState.ShowSignUp) {
                if (to == ObsaVik.BootState.ShowEnterVerficationCode || to == ObsaVik.BootState.ShowLogin) {
                    this.PublishState(this._bootStateSubject, to, persist);
                    return true;
                }
            }

            if (currentBootState == ObsaVik.BootState.ShowLogin) {
                if (to == ObsaVik.BootState.ShowSignUp || to == ObsaVik.BootState.ShowCreateProfilePrompt || to == ObsaVik.BootState.ShowTestHexagon) {
                    this.PublishState(this._bootStateSubject, to, persist);
                    return true;
                }
            }

            if (currentBootState == ObsaVik.BootState.ShowEnterVerficationCode && to == ObsaVik.BootState.ShowCreateProfilePrompt) {
                this.PublishState(this._bootStateSubject, to, persist);
                return true;
            }

			if (currentBootState == ObsaVik.BootState.ShowCreateProfilePrompt && to == ObsaVik.BootState.ShowTestHexagon) {
                this.PublishState(this._bootStateSubject, to, persist);
                return true;
            }

            // This is the only way out of the initial Processing state. For example, Processing to
            // ShowLogin matches no rule above and returns false, while Processing to ShowWelcome
            // publishes.
            if (to == ObsaVik.BootState.ShowWelcome) {
                this.PublishState(this._bootStateSubject, to, persist);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike UpdateBootState, these setters accept any value, including a repeat or null, and
        /// always report true.
        /// </summary>
        public bool UpdateUserState (UserState newUserState, bool persist = true)
        {
            PublishState(this._userStateSubject, newUserState, persist);
			return true;
        }

        public bool UpdateAccessToken (string newAccessToken, bool persist = true)
        {
            PublishState(this._accessTokenSubject, newAccessToken, persist);
            return true;
        }

        public bool UpdateUserId (string newUserId, bool persist = true)
        {
            PublishState(this._userIdSubject, newUserId, persist);
            return true;
        }

        /// <summary>
        /// Blanks only Code on the instance already held and republishes that same object, so
        /// Endpoint and UserId stay. Since Persist does not store the activation code, persisting
        /// here writes only the other fields.
        /// </summary>
        public bool ClearActivationCode (bool persist = true)
        {
            var newActivationCode = _activationCodeSubject.Value;
            newActivationCode.Code = string.Empty;
            PublishState(this._activationCodeSubject, newActivationCode, persist);
            return true;
        }

        /// <summary>
        /// Resets to ShowWelcome, Downloaded, a null token and a null id. Persist reads every
        /// subject when it runs, so the final persisting call writes all four values.
        /// </summary>
        public void ClearForLogout ()
        {
            // Only the last update persists the changes.
            UpdateBootState(ObsaVik.BootState.ShowWelcome, persist: false);
            UpdateUserState(ObsaVik.UserState.Downloaded, persist: false);
            UpdateAccessToken(null, persist: false);
            UpdateUserId(null, persist: true);
        }

        /// <summary>
        /// Loads the stored properties and republishes them. Boot and user state are always pushed,
        /// while token and id are pushed only when stored non-null and different by ordinal
        /// comparison, so subscribers do not get a repeat. Nothing is persisted back, and the
        /// method always returns true.
        /// </summary>
        public async Task<Boolean> UpdateFromFactory () {
            var userDefaultContainer = Mvx.Resolve<IUserDefaultsStorageService>();

            var properties = await userDefaultContainer.Get();
            this.Scheme = properties.Scheme;
            this.Host = properties.Host;
            this.Port = properties.Port;

            // These bypass UpdateBootState, so a stored state is restored even when it would not
            // be a permitted move.
            this._bootStateSubject.OnNext(properties.BootState);
            this._userStateSubject.OnNext(properties.UserState);

            if (properties.AccessToken != null) {
                if (!this._accessTokenSubject.Value.Equals(properties.AccessToken, StringComparison.Ordinal)) {
                    this._accessTokenSubject.OnNext(properties.AccessToken);
                }
            }

			if (properties.UserId != null) {
				if (!this._userIdSubject.Value.Equals(properties.UserId, StringComparison.Ordinal)) {
					this._userIdSubject.OnNext(properties.UserId);
				}
			}

            return true;
        }

        /// <summary>
        /// Parsing and publishing run inside the started task, so ActivationCode subscribers are
        /// called on the thread running that task.
        /// </summary>
        public Task ProcessActivationUri (Uri uri)
        {
            return Task.Factory.StartNew (() => {
                var activationCode = UriHelpers.ParseActivationCodeUri(uri);
                _activationCodeSubject.OnNext(activationCode);
            });
        }

        /// <summary>
        /// The token goes into a bundle as a property named token, and that same bundle is passed
        /// to two requests, the welcome root first and then the new-password screen, which are
        /// dispatched in that order.
        /// </summary>
        public Task ProcessResetPasswordUri (Uri uri)
        {
            return Task.Factory.StartNew(() => {
                var resetPasswordToken = UriHelpers.ParseResetPasswordUri(uri);
                var viewDispatcher = MvvmCross.Platform.Mvx.Resolve<MvvmCross.Core.Views.IMvxViewDispatcher>();
                var parameterBundle = new MvvmCross.Core.ViewModels.MvxBundle();
                parameterBundle.Write(new { token = resetPasswordToken });

                viewDispatcher.ShowViewModel(new MvvmCross.Core.ViewModels.MvxViewModelRequest<ObsaVik.ViewModels.WelcomeRootViewModel>(parameterBundle, null, new MvvmCross.Core.ViewModels.MvxRequestedBy()));
                viewDispatcher.ShowViewModel(new MvvmCross.Core.ViewModels.MvxViewModelRequest<ObsaVik.ViewModels.NewPasswordViewModel>(parameterBundle, null, new MvvmCross.Core.ViewModels.MvxRequestedBy()));
            });
        }

        private static UserDefaults s_sharedUserDefaults = null;

        /// <summary>
        /// Created on first read and returned on every read after that; the getter does no locking.
        /// </summary>
        public static IUserDefaults SharedUserDefaults
        {
            get {
                if (s_sharedUserDefaults == null) {
                    s_sharedUserDefaults = new UserDefaults();
                }
                return s_sharedUserDefaults;
            }
        }
    }
}
