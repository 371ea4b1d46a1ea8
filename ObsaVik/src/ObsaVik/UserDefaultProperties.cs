/*
 * Plain mutable struct mirroring the IUserDefaults fields, passed whole to the storage service to
 * save and load.
 */
namespace ObsaVik
{
    public struct UserDefaultProperties
    {
        public BootState BootState;
        public UserState UserState;
        public string Scheme;
        public string Host;
        public string AccessToken;
        public string UserId;
        public int Port;
    }
}
