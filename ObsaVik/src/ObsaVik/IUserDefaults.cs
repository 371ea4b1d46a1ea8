/*
 * Contract for app-level user defaults: the connection Scheme, Host and Port, plus observable boot
 * state, user state, activation code, access token and user id.
 */
using System;
using System.Threading.Tasks;

namespace ObsaVik
{
    public interface IUserDefaults
    {
        string Scheme { get; }
        string Host { get; }
        int Port { get; }

        IObservable<BootState> BootState();
        IObservable<UserState> UserState();
        IObservable<ActivationCode> ActivationCode();
        IObservable<string> AccessToken();
        IObservable<string> UserId();
        /// <summary>
        /// Each setter returns a bool and takes an optional persist flag that defaults to true.
        /// </summary>
        bool UpdateBootState(BootState newBootState, bool persist = true);
        bool UpdateUserState(UserState newUserState, bool persist = true);
        bool UpdateAccessToken(string newAccessToken, bool persist = true);
        bool ClearActivationCode(bool persist = true);
        bool UpdateUserId(string newUserId, bool persist = true);
        Task<bool> UpdateFromFactory();
        /// <summary>
        /// Activation and reset-password links arrive as Uri values to be processed asynchronously.
        /// </summary>
        Task ProcessActivationUri(Uri uri);
        Task ProcessResetPasswordUri(Uri uri);
        void ClearForLogout();
    }
}
