using System.Security.Cryptography;

namespace ObsaVik
{
    public static class ValidationUtility
    {
        /// <summary>
        /// The rule SimpleStrings.InvalidPassword states: 6 or more characters.
        /// </summary>
        public static bool IsAcceptablePassword(string password)
        {
            return password != null && password.Length >= 6;
        }

        /// <summary>
        /// A random string of letters and digits.
        /// </summary>
        public static string GetUniqueKey(int length)
        {
            return RandomNumberGenerator.GetString("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length);
        }
    }
}
