/*
 * Checks a string against an email-address pattern, matching case-insensitively with a 250 ms
 * timeout.
 */
using System.Text.RegularExpressions;
using System;

namespace DORTALIX
{
    public class EmailUtility
    {
        public static bool IsValidEmailAddress(string input)
        {
            // Null or empty input is rejected before the regex runs.
            if (string.IsNullOrEmpty(input))
                return false;

            try
            {
                return Regex.IsMatch(input,
                    @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                      @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                // A match that exceeds the timeout counts as invalid instead of throwing.
                return false;
            }
        }
    }
}
